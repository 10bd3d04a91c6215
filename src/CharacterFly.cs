/*
 * Drives a jumping, spitting character built on TCharacter. It follows the same start, update and
 * fixed-update cycle as the ground character and starts doing nothing until playerReady sets LOOP.
 * It adds up to two extra jumps in the air, each weaker than the one before. Hits become spits
 * through the "shoot" animation event. During the super, hits fire on their own and turn into a
 * fan of four super spits. Forced jumps, such as from a trampoline, are scaled down by
 * trampolineFixer before they are applied.
 */
using UnityEngine;
using System.Collections;
using System;



public class CharacterFly : TCharacter {

	public enum EDinoState {
		LOOP, DO_NOTHING
	}
	
	//constantes
	protected const float BASE_REQUIRED_MANA = 25000;
	protected const float UPGRADEABLE_REQUIRED_MANA = 25000;
	
	protected const float BASE_SUPER_DURATION = 4.0f;
	protected const float UPGRADEABLE_SUPER_DURATION = 5.0f;
	
	protected const int BASE_MAX_LIVES = 1;
	protected const int UPGRADEABLE_MAX_LIVES = 5;
	
	/// <summary>
	/// Number of extra jumps allowed before landing; miniJumpCount is reset to 0 on the ground.
	/// </summary>
	protected const int MAX_MINI_JUMPS = 2;
	//public
	public float jumpTimer;
	public float jumpPower = 10.0f;
	/// <summary>
	/// Upward velocities for the first and second air jumps, chosen in jump by miniJumpCount.
	/// </summary>
	public float jump2Power = 7.0f;
	public float jump3Power = 5.0f;
	public float miniJumpPower = 25.0f;
	public float jumpTick = 0.3f;
	public GameObject hitboxAction;
	public GameObject hitboxPlayer;
	public GameObject hitboxTop;
	public GameObject superSpitPrefab;
	public GameObject spitPrefab;
	public AudioSource superSpitSoundPrefab;
	
	//protected
	protected float hitCooldownTimer;
	/// <summary>
	/// A hit can only restart after its hit-end event once this many seconds have passed.
	/// </summary>
	protected float hitCooldownTick = 0.3f;
	protected bool miniJumpReady;
	protected bool miniJumping;
	
	protected EDinoState state;
	protected bool superAnim;
	protected float cageTimer;
	protected float cageTick = 0.1f;
	
	protected bool hitTopWaiting;
	protected bool jumpProtector;
	/// <summary>
	/// Air jumps used since the last landing or revive, from 0 to MAX_MINI_JUMPS; it selects which
	/// jump power applies.
	/// </summary>
	protected int miniJumpCount;
	/// <summary>
	/// Multiplies every forced jump power. Example: power 20 becomes 14.
	/// </summary>
	protected float trampolineFixer;
	
	public override void TStart () {		
		
		base.TStart();
		
		// upgrades
		if(save.fly != null) {
			// mana requerida 
			float speedUpgradeDistance = UPGRADEABLE_REQUIRED_MANA * save.fly.overdriveSpeedLevel / upgradeManager.fly.overdriveSpeedRequirement.Length;
			requiredMana = BASE_REQUIRED_MANA + speedUpgradeDistance;
			//duracion del super
			float durationUpgradeDistance = UPGRADEABLE_SUPER_DURATION * save.fly.overdriveDurationLevel / upgradeManager.fly.overdriveDurationRequirement.Length;
			_superDuration = BASE_SUPER_DURATION + durationUpgradeDistance;
			// vidas
			int lifesUpgradeDistance = Mathf.RoundToInt(UPGRADEABLE_MAX_LIVES * save.fly.lifeLevel / upgradeManager.fly.lifeRequirement.Length);
			maxLives = BASE_MAX_LIVES + lifesUpgradeDistance;
		} else {
			requiredMana = BASE_REQUIRED_MANA;
			_superDuration = BASE_SUPER_DURATION;
			maxLives = BASE_MAX_LIVES;
			
			print("loading minimal upgrade values for testing mode");
		}
		_lives = maxLives;

		//cambiar texto de vidas
		updateLifeText();
		
		state = EDinoState.DO_NOTHING;
		jumpTimer = -1;
		miniJumpCount = 0;
		_hitting = false;
		miniJumpReady = true;
		miniJumping = false;
		hitCooldownTimer = hitCooldownTick + 1;
		hitboxAction.active = false;
		superAnim = false;
		hitTopWaiting = false;
		jumpProtector = false;
		// Gravity for this character is set to -50.
		flixelPhysics.gravity = -50f;
		trampolineFixer = 0.7f;
		if(sprite.anim.GetClipIdByName("run") != sprite.clipId) {
			sprite.Play("run");
		}
	}
	
	public override void TUpdate () {
		base.TUpdate();
		
		switch (state) {
			case EDinoState.LOOP:
				if(killed) break;
				
				if(!_hitting && !superAnim) {
					if(hitCooldownTimer <= hitCooldownTick) hitCooldownTimer += Time.deltaTime;
					//controlar cuando es suelo
					if(_controller.isGrounded) { 
						if(_controller.velocity.x == 0) {
							if(sprite.anim.GetClipIdByName("stance") != sprite.clipId) {
								sprite.Play("stance");
							}
						} else if(sprite.anim.GetClipIdByName("run") != sprite.clipId) {
							sprite.Play("run");
						}
					} else {
						if(_controller.velocity.y <= 0 && sprite.anim.GetClipIdByName("jumpDown") != sprite.clipId) {
							sprite.Play("jumpDown");
						} else if(_controller.velocity.y > 0 && sprite.anim.GetClipIdByName("jumpUp") != sprite.clipId) {
							sprite.Play("jumpUp");
						}
					}
					if(hitCooldownTimer > hitCooldownTick && sprite.anim.GetClipIdByName("hit") != sprite.clipId) {
						//golpe
						if(_superInvulnerability || actionDown()) {
							sprite.Play("hit");
							hitboxAction.active = true;
							_hitting = true;
						}
					}
				}
				
				if(superDown() && mana == requiredMana && !_superInvulnerability) {
					castSuper();
				}
			break;
		}
		
		if(superInvulnerability) {
			cageTimer += Time.deltaTime;
			if(cageTimer > cageTick) {
				createCageEffect();
				cageTimer = 0;
			}
		} 
	}
	
	public void createCageEffect() {
		Transform cageEffectTransform = PoolManager.Pools["SpawningPool"].Spawn(cageEffectPrefab.transform);
		cageEffectTransform.position = new Vector3(transform.position.x, transform.position.y,transform.position.z + 0.09f);
		TCageEffect cageEffect = cageEffectTransform.GetComponent<TCageEffect>();
		cageEffect.setFrame(sprite.collection, sprite.spriteId);
		cageEffect.setRandomColor();
	}
	
	public override void reviveAtCheckPoint(EDeathType deathType) {
		base.reviveAtCheckPoint(deathType);
		// A revive clears used air jumps so the full count is available again.
		miniJumpCount = 0;
		superAnim = false;
	}
	
	public override void castSuper() { 
		base.castSuper(); 
		cameraScript.shakeCamera(0,0.5f,0,0.2f);
		TUtils.flashSuper(0.01f,0,0.2f);
		// A red tint marks the super; endSuper sets it back to white.
		sprite.color = Color.red;
		cageTimer = 0;
		// Unlike the ground character, superAnim is cleared at once, so hitting and animation
		// control go on during the super.
		superAnim = false;
	}
	
	public void createSuperSpits() {
		// Super spits move at twice the character's horizontal velocity.
		float velocity = flixelPhysics.velocityX * 2f;
		createSuperSpit(0, velocity);
		createSuperSpit(20, velocity);
		createSuperSpit(35, velocity);
		// 340 degrees equals -20, so the spits fan out at -20, 0, 20 and 35 degrees.
		createSuperSpit(340, velocity);
		Transform superSpitSound = PoolManager.Pools["SpawningPool"].Spawn(superSpitSoundPrefab.transform);
		superSpitSound.transform.position = transform.position;
		superSpitSound.audio.Play();
	}
	
	public void createSuperSpit(float degrees, float speed) {
		TSuperSpit superSpit = PoolManager.Pools["SpawningPool"].Spawn(superSpitPrefab.transform).GetComponent<TSuperSpit>();
		superSpit.transform.position = new Vector3(transform.position.x + 1.5f, transform.position.y + 0.24f, transform.position.z);
		TSuperSpit mySuperSpit = superSpit.GetComponent<TSuperSpit>();
		// The degrees are converted to radians for this RotateAround call about the z axis.
		mySuperSpit.transform.RotateAround (Vector3.forward, degrees * Mathf.Deg2Rad);
		mySuperSpit.setSpeed (speed);
	}
	
	public void createSpit() {
		TSpit spit = PoolManager.Pools["SpawningPool"].Spawn(spitPrefab.transform).GetComponent<TSpit>();
		spit.transform.position = new Vector3(transform.position.x + 1.5f, transform.position.y + 0.24f, transform.position.z);
		spit.GetComponent<FlixelPhysics>().velocityX = flixelPhysics.velocityX * 2f;
	}
	
	public override void endSuper() {
		base.endSuper();
		sprite.color = Color.white;
	}
	
	public override void collisionsEnabled (bool enabled) {
		base.collisionsEnabled(enabled);
		hitboxPlayer.active = enabled;
		if(!enabled) {
			hitboxAction.active = false;
			_hitting = false;
		}
	}

	protected override void playerReady() {
		base.playerReady();
		state = EDinoState.LOOP;
	}
	
	protected override void characterInScreenForIntroAnimation() {
		base.characterInScreenForIntroAnimation();
	}
	
	protected override void characterInPositionForIntroAnimation() {
		base.characterInPositionForIntroAnimation();
		if(sprite.anim.GetClipIdByName("stance") != sprite.clipId) {
			sprite.Play("stance");
		}
	}
	
	public override void TFixedUpdate () {
		base.TFixedUpdate();
		
		// control de estado
		switch (state) {
			case EDinoState.LOOP: 
				if(killed) break;
				
				// The release check runs in the air as well. Letting go of jump mid-air clears the
				// protector, so the next press can start an air jump.
				if(jumpProtector && !jumpPressed()) {
					jumpProtector = false;
				}
				// controlar cuando es suelo
				if(_controller.isGrounded) {
					miniJumpCount = 0;
					if(!jumpProtector) {
						jumpTimer = 0;
					}
					forcedJumpOn = false;
				} else if (miniJumpCount < MAX_MINI_JUMPS && jumpPressed()) {
					if(!jumpProtector) {
						jumpTimer = 0;
						miniJumpCount += 1;
					}
					forcedJumpOn = false;	
				}
				
				if(jumpTimer >= 0 && jumpPressed() && !forcedJumpOn) {
					jump();
				} else {
					stopJump();
				}
			break;
		}
	}
	
	public void miniJump() {
		flixelPhysics.velocityY = miniJumpPower;
		miniJumpCount += 1;
	}
	
	public void stopMiniJump() {
		if(!_controller.isGrounded) {
			flixelPhysics.accelerationY = 0;	
		} 
	}
	
	public void jump() {
		if(forcedJumpPower != 0 || forcedJumpOn) {
			flixelPhysics.velocityY = forcedJumpPower;
			forcedJumpPower = 0;
		} else {
			jumpProtector = true;
			jumpTimer += Time.deltaTime;
			if(jumpTimer > jumpTick) {
				stopJump();
				
			} else if(jumpTimer > 0){
				
				// Example: the first air jump makes miniJumpCount 1, so velocity 7 is applied; the
				// second makes it 2, so velocity 5.
				switch(miniJumpCount) {
				case 0:
					flixelPhysics.velocityY = jumpPower;
					break;
				case 1:
					flixelPhysics.velocityY = jump2Power;
					break;
				case 2:
					flixelPhysics.velocityY = jump3Power; 
					break;
				}
			}
		}
	}
	
	public void stopJump() {			
		jumpTimer = -1;
		if(!_controller.isGrounded) {
			flixelPhysics.accelerationY = 0;	
		} 
	}
	
	public override void onEvent(tk2dAnimatedSprite sprite, 
	                            tk2dSpriteAnimationClip clip, 
	                            tk2dSpriteAnimationFrame frame, 
	                            int frameNum){
		
		if(!killed) {
			if(frame.eventInfo.ToLower() == "hit".ToLower()) {
				endHitboxAction();
			} else if(frame.eventInfo.ToLower() == "shoot".ToLower()) {
				// The same "shoot" frame fires one normal spit, or a fan of super spits while the
				// super is active.
				if(!_superInvulnerability) {
					createSpit();
				} else {
					createSuperSpits();
				}
			} else if(frame.eventInfo.ToLower() == "superCastStart".ToLower()) {
				createSuperSpits();
			} else if(frame.eventInfo.ToLower() == "superCastEnd".ToLower()) {
				superAnim = false;
				Time.timeScale = 1;
			}
		}
	}
	
	public void endHitboxAction() {
		hitboxAction.active = false;
		_hitting = false;
		hitCooldownTimer = 0;
	}
	
	public override void onHitboxHandler (ControllerColliderHit hit) {
		base.onHitboxHandler(hit);
		if(hit.moveDirection.y == 1) {
			if(hitTopWaiting)
				return;
			StartCoroutine (stopJumpByHitTop());
			hitTopWaiting = true;
		}
	}
	
	/// <summary>
	/// Same as the ceiling-hit cut-off on the ground character: after 0.05 s the jump ends and
	/// upward motion stops if still airborne.
	/// </summary>
	public IEnumerator stopJumpByHitTop() {
		yield return new WaitForSeconds(0.05f);
		stopJump();
		if(!_controller.isGrounded) {
			flixelPhysics.velocityY = 0;
		}
		hitTopWaiting = false;
	}
	
	//velocidad en la nueva posición
	public override void forcedJump(float power) {
		// The scaled power goes to both the base class and forcedJumpPower, so jump applies the
		// reduced value.
		base.forcedJump(power*trampolineFixer);
		forcedJumpPower = power*trampolineFixer;
		forcedJumpOn = true;
		jump();
	}
}
