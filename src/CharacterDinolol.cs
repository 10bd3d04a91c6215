/*
 * Drives a jumping, hitting character built on TCharacter. The base class calls TStart, TUpdate
 * and TFixedUpdate. Nothing responds to input until playerReady moves the state to LOOP. TUpdate
 * picks animations and starts hits. TFixedUpdate runs the variable-height jump through jumpTimer,
 * jump and stopJump. Animation frame events reach onEvent, which ends hits, spawns the super
 * fireball and restores time scale once the super cast ends. Hitboxes, cooldowns and the fireball
 * are shared fields that these paths set and clear.
 */
using UnityEngine;
using System.Collections;
using System;


public class CharacterDinolol : TCharacter {

	public enum EDinoState {
		LOOP, DO_NOTHING
	}

	//constantes

	protected const float BASE_REQUIRED_MANA = 25000;
	/// <summary>
	/// Each upgradeable bonus is scaled by the saved level divided by the number of upgrade levels,
	/// then added to the base value.
	/// </summary>
	protected const float UPGRADEABLE_REQUIRED_MANA = 25000;

	protected const float BASE_SUPER_DURATION = 4.0f;
	protected const float UPGRADEABLE_SUPER_DURATION = 5.0f;

	protected const int BASE_MAX_LIVES = 1;
	protected const int UPGRADEABLE_MAX_LIVES = 5;

	//public
	public float jumpTimer;
	public float jumpPower = 10.0f;
	/// <summary>
	/// Seconds of held jump during which upward velocity keeps being reapplied, giving higher jumps
	/// for longer presses.
	/// </summary>
	public float jumpTick = 0.3f;
	/// <summary>
	/// Counts up after a hit ends; another hit is allowed only once it passes hitCooldownTick.
	/// </summary>
	public float hitCooldownTimer;
	public GameObject hitboxAction;
	public GameObject hitboxPlayer;
	public GameObject hitboxTop;
	
	public GameObject fireballPrefab;
	
	public AudioSource hitSoundPrefab;
	
	//protected
	protected TSuperFireball fireball;
	protected float hitCooldownTick = 0.2f;

	public ArrayList test;
	
	protected EDinoState state;
	/// <summary>
	/// True from castSuper until the superCastEnd frame event; while set, TUpdate neither changes
	/// animations nor starts hits.
	/// </summary>
	protected bool superAnim;
	/// <summary>
	/// Accumulates time between cage effect spawns while the super is active.
	/// </summary>
	protected float cageTimer;
	protected float cageTick = 0.1f;

	/// <summary>
	/// Keeps ceiling hits from starting more than one stopJumpByHitTop coroutine at once.
	/// </summary>
	protected bool hitTopWaiting;
	/// <summary>
	/// Set while a jump is applied, so holding the button after landing does not start a new jump
	/// until it is released.
	/// </summary>
	protected bool jumpProtector;

	public override void TStart () {		
		
		base.TStart();
		
		// upgrades
		if(save.dino != null) {
			// mana requerida 
			float speedUpgradeDistance = UPGRADEABLE_REQUIRED_MANA * save.dino.overdriveSpeedLevel / upgradeManager.dino.overdriveSpeedRequirement.Length;
			// Example: level 2 of 4 requirement entries gives 25000 * 2 / 4 = 12500, so
			// requiredMana is 37500.
			requiredMana = BASE_REQUIRED_MANA + speedUpgradeDistance;
			//duracion del super
			float durationUpgradeDistance = UPGRADEABLE_SUPER_DURATION * save.dino.overdriveDurationLevel / upgradeManager.dino.overdriveDurationRequirement.Length;
			// Example: level 1 of 5 gives 5 * 1 / 5 = 1, so the super lasts 5 seconds.
			_superDuration = BASE_SUPER_DURATION + durationUpgradeDistance;
			// vidas
			int lifesUpgradeDistance = Mathf.RoundToInt(UPGRADEABLE_MAX_LIVES * save.dino.lifeLevel / upgradeManager.dino.lifeRequirement.Length);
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
		_hitting = false;
		// Starting above the tick makes the first hit available at once.
		hitCooldownTimer = hitCooldownTick + 1;
		hitboxAction.active = false;
		fireball = null;
		superAnim = false;
		hitTopWaiting = false;
		jumpProtector = false;
		if(sprite.anim.GetClipIdByName("run") != sprite.clipId) {
			sprite.Play("run");
		}
	}
	
	public override void TUpdate () {
		base.TUpdate();		

		switch (state) {
			case EDinoState.LOOP:
				if(killed) break;
				
				// Hitting and casting both own the sprite, so ground or air animations are only
				// chosen when neither is running.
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
					// The hit clip check keeps a held or repeated action from restarting a hit
					// that is already playing.
					if(hitCooldownTimer > hitCooldownTick && sprite.anim.GetClipIdByName("hit") != sprite.clipId && actionDown()) {
						//golpe
						sprite.Play("hit");
						//sonido
						Transform hitSound = PoolManager.Pools["SpawningPool"].Spawn(hitSoundPrefab.transform);
						hitSound.transform.position = transform.position;
						hitSound.audio.Play();
						
						//hitbox
						hitboxAction.active = true;
						_hitting = true;
					}
				}
				
				// Mana must equal requiredMana exactly, not merely reach it.
				if(superDown() && mana == requiredMana && !_superInvulnerability) {
					castSuper();
				}
			break;
		}
		
		// While the super is active, one cage effect is spawned every cageTick seconds, 0.1 s by
		// default.
		if(superInvulnerability) {
			cageTimer += Time.deltaTime;
			if(cageTimer > cageTick) {
				createCageEffect();
				cageTimer = 0;
			}
		}
	}
	
	/// <summary>
	/// Spawns a pooled copy of the sprite's current frame at an offset of 0.09 in z, with a random
	/// color.
	/// </summary>
	public void createCageEffect() {
		Transform cageEffectTransform = PoolManager.Pools["SpawningPool"].Spawn(cageEffectPrefab.transform);
		cageEffectTransform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + 0.09f);
		TCageEffect cageEffect = cageEffectTransform.GetComponent<TCageEffect>();
		cageEffect.setFrame(sprite.collection, sprite.spriteId);
		cageEffect.setRandomColor();
	}
	
	public override void reviveAtCheckPoint(EDeathType deathType) {
		base.reviveAtCheckPoint(deathType);
		superAnim = false;
	}
	
	public override void castSuper() { 
		base.castSuper(); 
		Camera.mainCamera.GetComponent<CameraManager>().shakeCamera(0,0.5f,0,0.2f);
		// The game runs at half speed until the superCastEnd frame event sets the time scale back
		// to 1.
		Time.timeScale = 0.5f;
		sprite.Play("superCast");
		TUtils.flashSuper(0.01f,0,0.2f);
		// Cancels any hit in progress so the cast animation is not cut off by the hit-end event.
		endHitboxAction();
		cageTimer = 0;
		superAnim = true;
	}
	
	public void createFireball() {
		// Only one fireball is kept; a previous one still in the pool is despawned before the new
		// one spawns.
		if(fireball != null && PoolManager.Pools["SpawningPool"].IsSpawned(fireball.transform)) {
			PoolManager.Pools["SpawningPool"].Despawn(fireball.transform);
		}
		
		fireball = PoolManager.Pools["SpawningPool"].Spawn(fireballPrefab.transform).GetComponent<TSuperFireball>();
		fireball.transform.position = new Vector3(transform.position.x + 3, transform.position.y, transform.position.z);
		// The fireball starts 3 units ahead and moves 1.2 times faster than the character
		// horizontally.
		fireball.GetComponent<FlixelPhysics>().velocityX = flixelPhysics.velocityX * 1.2f;
	}
	
	public override void endSuper() {
		base.endSuper();
		if(fireball != null && PoolManager.Pools["SpawningPool"].IsSpawned(fireball.transform)) {
			PoolManager.Pools["SpawningPool"].Despawn(fireball.transform);
		}
	}
	
	public override void collisionsEnabled (bool enabled) {
		base.collisionsEnabled(enabled);
		hitboxPlayer.active = enabled;
		// Turning collisions off also ends any active hit.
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
				
				// controlar cuando es suelo
				if(_controller.isGrounded) {
					// jumpProtector is cleared only on the ground once the button is up, so each
					// jump needs a fresh press.
					if(jumpProtector && !jumpPressed()) {
						jumpProtector = false;
					}
					if(!jumpProtector) {
						jumpTimer = 0;
					}
					// A forced jump lasts until landing; while forcedJumpOn is set, holding jump
					// calls stopJump instead of extending it.
					forcedJumpOn = false;
				}
				
				// jumpTimer of -1 means no jump is allowed until landing resets it to 0.
				if(jumpTimer >= 0 && jumpPressed() && !forcedJumpOn) {
					jump();
				} else {
					stopJump();
				}
			break;
		}
	}
	

	public void jump() {
		// A forced jump applies its power once, then forcedJumpPower is zeroed so later calls do
		// not reapply it.
		if(forcedJumpPower != 0 || forcedJumpOn) {
			flixelPhysics.velocityY = forcedJumpPower;
			forcedJumpPower = 0;
		} else {
			jumpProtector = true;
			jumpTimer += Time.deltaTime;
			// With a 0.02 s fixed step and jumpTick 0.3, upward velocity is reapplied for about
			// fifteen steps.
			if(jumpTimer > jumpTick) {
				stopJump();
				
			} else if(jumpTimer > 0){
				flixelPhysics.velocityY = jumpPower; 
			}
		}
	}
	
	/// <summary>
	/// Setting -1 blocks further jump pushes in the air until a landing sets jumpTimer back to 0.
	/// </summary>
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
		
		if(!killed){
			// Event names are lowercased on both sides, so the match ignores case.
			if(frame.eventInfo.ToLower() == "hit".ToLower()) {
				endHitboxAction();
			} else if(frame.eventInfo.ToLower() == "superCastStart".ToLower()) {
				createFireball();
			} else if(frame.eventInfo.ToLower() == "superCastEnd".ToLower()) {
				superAnim = false;
				Time.timeScale = 1;
			}
		}
	}

	/// <summary>
	/// Resetting the cooldown to 0 starts the wait before the next hit can begin.
	/// </summary>
	public void endHitboxAction() {
		hitboxAction.active = false;
		_hitting = false;
		hitCooldownTimer = 0;
	}
	
	public override void onHitboxHandler (ControllerColliderHit hit) {
		base.onHitboxHandler(hit);
		// An upward move direction of 1 means the character hit something above it.
		if(hit.moveDirection.y == 1) {
			if(hitTopWaiting)
				return;
			StartCoroutine (stopJumpByHitTop());
			hitTopWaiting = true;
		}
	}
	
	/// <summary>
	/// After 0.05 s, the jump is cut and any vertical velocity is zeroed if still airborne.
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
	 	base.forcedJump(power);
		// Sets the forced power and flag, then calls jump so the push is applied right away.
		forcedJumpPower = power;
		forcedJumpOn = true;
		jump();
	}
}
