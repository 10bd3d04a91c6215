/*
 * A player character built on TCharacter that runs a timed dash attack, a super mode and a
 * variable-height jump. TStart scales mana cost, super duration and lives from saved upgrade
 * levels, spawns pooled sounds and shadow effects, and records the collider shapes that later
 * steps restore. TUpdate picks sprite clips and handles the attack and the super cast, while
 * TFixedUpdate drives the jump through jump and stopJump using jumpTimer. castSuper and endSuper
 * swap the controller bounds, layer and hitboxes through setSuperBounds and setNormalBounds.
 * endHitboxAction is the shared exit from an attack. Nothing updates until playerReady moves state
 * from DO_NOTHING to LOOP.
 */
using UnityEngine;
using System.Collections;

public class CharacterNaga : TCharacter {

	/// <summary>
	/// Each pair is a base value plus an upgradeable part, scaled in TStart by the saved level
	/// divided by the number of upgrade levels.
	/// </summary>
	protected const float BASE_REQUIRED_MANA = 25000.0f;
	protected const float UPGRADEABLE_REQUIRED_MANA = 25000.0f;
	
	protected const float BASE_SUPER_DURATION = 4.0f;
	protected const float UPGRADEABLE_SUPER_DURATION = 5.0f;
	
	protected const int BASE_MAX_LIVES = 1;	
	protected const int UPGRADEABLE_MAX_LIVES = 5;
	
	protected const float WATER_SHIELD_LOCAL_POSITION_X_FOR_JUMP = 0.5f;

	/// <summary>
	/// jumpTimer is -1 when no jump may run, 0 when one is armed on the ground, and counts up while
	/// the jump is held.
	/// </summary>
	public float 		jumpPower = 10.0f;
	public float		jumpTimer = 0.0f;
	public float		jumpTick  = 0.3f;
	
	public float 		speedBonusOnHit = 5.0f;
	public float 		jumpBonusOnHit = 6.0f;
	
	public float 		speedBonusOnSuper = 100.0f;
	public float 		jumpBonusOnSuper = 9.0f;
	
	/// <summary>
	/// hitCooldownTimer counts the pause after an attack, and hitTimer counts how long the current
	/// attack has lasted.
	/// </summary>
	protected float 	hitCooldownTimer = 0.0f;
	protected float 	hitCooldownTick = 0.25f;
	protected float 	hitTimer = 0.0f;
	protected float 	hitTick = 1.0f;
	
	public GameObject 	hitboxAction;
	public GameObject 	hitboxPlayer;
	public GameObject 	hitboxTop;
	public GameObject 	hitboxSuper;
	public GameObject 	hitboxDestructor;
	
	protected GameObject waterShield;
	
	public GameObject	shadowEffectPrefab;
	
	public int			numberOfShadows = 2;
	public float		shadowSeparation = 0.1f;
	public float		separationBetweenShadows = 0.1f;
	
	protected TCageEffect[] 	shadowEffects;
	
	/// <summary>
	/// Remains DO_NOTHING, so both update loops stay idle, until playerReady switches it to LOOP.
	/// </summary>
	protected ENagaState 	state = ENagaState.DO_NOTHING;	
	protected bool 			superAnim = false;
	
	protected float 		cageTimer = 0.0f;
	protected float 		cageTick = 0.1f;
	
	protected bool			hitTopWaiting = false;
	/// <summary>
	/// Set while a ground jump is held, so holding the button through a landing does not rearm the
	/// jump.
	/// </summary>
	protected bool			jumpProtector = false;
	
	protected Vector3		hitBoundSize;
	protected Vector3		normalBoundSize;
	
	protected Vector3		hitBoundPosition;
	protected Vector3		normalBoundPosition;
	
	protected Vector3		superCameraPosition;
	protected Vector3		superCameraOffsetPosition;
	
	// super hit ground sound
	public AudioSource		superHitGroundSoundPrefab;
	protected AudioSource	superHitGroundSound;
	
	// super jet sound
	public AudioSource		superJetSoundSoundPrefab;
	protected AudioSource	superJetSound;
	
	
	// super bounds
	public bool				superPlatformDestroyer = true;
	
	public float			platformDestroyerCenterY = 0.6048697f;
	public float			platformDestroyerHeight = 5.125528f;
	public float			platformDestroyerRadius = 1.980418f;
	public float			platformDestroyerOffsetY = 0.59354f;
	
	// saved bounds values
	protected float			savedCenterY;
	protected float			savedHeight;
	protected float			savedRadius;
	
	
	protected BoxCollider 	colliderHit;
	
	
	protected bool			lastGrounded = false;
	
	protected float			savedWaterShieldLocalPositionX;
	
	public enum ENagaState {
		LOOP,
		DO_NOTHING		
	}
	
	public CharacterNaga() : base(){		
		
	}
	
	public override void TStart(){
		base.TStart();
		
		if (save.naga != null) {
			
			// overdrive speed upgrade
			float tempUpgradeValue = BASE_REQUIRED_MANA + UPGRADEABLE_REQUIRED_MANA * 
				save.naga.overdriveSpeedLevel / 
				upgradeManager.naga.overdriveSpeedRequirement.Length; 
			
			requiredMana = tempUpgradeValue;
			
			// overdrive duration upgrade
			tempUpgradeValue = BASE_SUPER_DURATION + UPGRADEABLE_SUPER_DURATION * 
							save.naga.overdriveDurationLevel / 
							upgradeManager.naga.overdriveDurationRequirement.Length; 
			
			_superDuration = tempUpgradeValue;
			
			// life upgrade
			int tempLifeUpgradeValue = Mathf.RoundToInt(
				(BASE_MAX_LIVES + UPGRADEABLE_MAX_LIVES * 
				save.naga.lifeLevel / 
				upgradeManager.naga.lifeRequirement.Length)); 
			
			maxLives = tempLifeUpgradeValue;
			
		} else {
			
			requiredMana = BASE_REQUIRED_MANA;			
			_superDuration = BASE_SUPER_DURATION;			
			maxLives = BASE_MAX_LIVES;
			
			print("loading minimal upgrade values for testing mode");
		}	
		
		
		_lives = maxLives;
		updateLifeText();
		
		state = ENagaState.DO_NOTHING;
		jumpTimer = -1.0f;
		_hitting = false;
		
		waterShield = TUtils.findChild(gameObject,"WaterShield");
		waterShield.renderer.enabled = false;
		
		savedWaterShieldLocalPositionX = waterShield.transform.localPosition.x;
		
		// Both timers start past their ticks, so an attack can begin at once and no attack counts
		// as running.
		hitCooldownTimer = hitCooldownTick + 1.0f;
		hitTimer = hitTick + 1.0f;
		
		hitboxAction.active = false;
		hitboxSuper.active = false;			
			
		superAnim = false;	
		hitTopWaiting = false;
		jumpProtector = false;
		
		colliderHit = hitboxAction.GetComponent<BoxCollider>();
		
		// hitBound keeps the collider as it is set up in the scene and is used for the grounded
		// attack clip. normalBound is a fixed shape used while attacking in the air.
		hitBoundSize = colliderHit.size;
		normalBoundSize = new Vector3(1.661543f, 2.425121f, colliderHit.size.z);
		
		hitBoundPosition = colliderHit.center;
		normalBoundPosition = new Vector3(-0.09322071f, -0.3204436f, colliderHit.center.z);
		
		lastGrounded = false;
		
		// These controller values are saved so that setNormalBounds can undo setSuperBounds.
		savedCenterY = _controller.center.y;
		savedHeight = _controller.height;
		savedRadius = _controller.radius;
		
		// The sounds are parented to the character with zero local offset, so they follow it.
		superHitGroundSound =
			PoolManager.Pools ["SpawningPool"].Spawn (superHitGroundSoundPrefab.transform).audio;
		superHitGroundSound.transform.parent = transform;
        superHitGroundSound.transform.localPosition = Vector3.zero;
		
		
		superJetSound =
			PoolManager.Pools ["SpawningPool"].Spawn (superJetSoundSoundPrefab.transform).audio;
		superJetSound.transform.parent = transform;
        superJetSound.transform.localPosition = Vector3.zero;
		
		superJetSound.Stop();
		
		hitboxDestructor.active = false;
		
		// shadows
		shadowEffects = new TCageEffect[numberOfShadows];
		
		TCageEffect effect;
		
		Vector3 tempOffset = Vector3.zero;
		
		// Each shadow trails further behind the sprite. With the defaults, shadow 0 sits at x -0.1
		// and shadow 1 at x -0.2, both at z 0.09.
		for (int i=0; i<numberOfShadows; i++){
			effect = PoolManager.Pools["SpawningPool"].Spawn(shadowEffectPrefab.transform).GetComponent<TCageEffect>();
			
			effect.setColor(0.0f,0.0f,0.75f);
			tempOffset.x = -(shadowSeparation + separationBetweenShadows * i);
			tempOffset.z = 0.09f;
			effect.setSpriteToFollow(sprite, tempOffset);
			
			shadowEffects[i] = effect;
		}
		
		enableShadows(false);
		
		// Checking the current clip first keeps a clip that is already playing from restarting.
		// The same check is used before every Play below.
		if (sprite.anim.GetClipIdByName("run") != sprite.clipId){
			sprite.Play("run");
		}
	}
	
	public void enableShadows(bool enabled){
		for (int i=0; i<shadowEffects.Length; i++){
			shadowEffects[i].renderer.enabled = enabled;
			shadowEffects[i].enabled = enabled;
		}
	}
	
	protected override void playerReady(){
		base.playerReady();
		state = ENagaState.LOOP;
	}
	
	protected override void characterInScreenForIntroAnimation(){
		base.characterInScreenForIntroAnimation();
		
		if (sprite.anim.GetClipIdByName("stance") != sprite.clipId){
			sprite.Play("stance");
		}
	}
	
	public override void TUpdate(){
		
		base.TUpdate();
		
		switch (state){
		
			// LOOP state - standart game state loop
			case ENagaState.LOOP :	
				
				if (!killed){
					
					// While the super is active, only the super clip is kept playing. The attack
					// input is not read.
					if (!superAnim && !_superInvulnerability){
						
						if (!_hitting){
							
							// The cooldown only counts up until it passes hitCooldownTick, which
							// is 0.25 s after endHitboxAction zeroes it.
							if (hitCooldownTimer <= hitCooldownTick){
								hitCooldownTimer += Time.deltaTime;
							}
							
							// на земле и не ускоряемся
							if (_controller.isGrounded){
								
								if (_controller.velocity.x == 0.0f){
									
									if (sprite.anim.GetClipIdByName("stance") != sprite.clipId){
										sprite.Play("stance");	
									}
									
								} else {
									
									if (sprite.anim.GetClipIdByName("run") != sprite.clipId){
										sprite.Play("run");	
									}
								}
							
							// в воздухе							
							} else {
								
								if (_controller.velocity.y <= 0.0f){
								
									if (sprite.anim.GetClipIdByName("jumpDown") != sprite.clipId){
										sprite.Play("jumpDown");		
									}
								
								} else if (_controller.velocity.y > 0.0f){
									
									if (sprite.anim.GetClipIdByName("jumpUp") != sprite.clipId){
										sprite.Play("jumpUp");	
									}
									
								}
							}				
							
							// An attack can start on the ground or in the air, but only on the
							// ground does it play the hit clip and restore the attack collider. It
							// also raises speedBonus, shows the water shield and shadows, and
							// recomputes velocity.
							if (hitCooldownTimer > hitCooldownTick){
								
								if (sprite.anim.GetClipIdByName("hit") != sprite.clipId && actionDown()){
									
									if (_controller.isGrounded){									
										sprite.Play("hit");								
										colliderHit.size = hitBoundSize;
										colliderHit.center = hitBoundPosition;
									}
									
									hitboxAction.active = true;
									
									hitTimer = 0.0f;
									speedBonus = speedBonusOnHit;
									_hitting = true;									
									waterShield.renderer.enabled = true;
									enableShadows(true);					
									setMovementVelocity();
									
								}						
								
							}
							
						// ускоряемся
						} else {
							
							// The attack branch. hitTimer counts the attack's length, and the
							// clip, collider and shield position follow the grounded state until
							// hitUp starts playing.
							hitTimer += Time.deltaTime;							
																			
							if (sprite.anim.GetClipIdByName("hitUp") != sprite.clipId){
								
								// на земле							
								if (_controller.isGrounded){
									
									if (sprite.anim.GetClipIdByName("hit") != sprite.clipId){
										sprite.Play("hit");
										
										colliderHit.size = hitBoundSize;
										colliderHit.center = hitBoundPosition;
									}
									
									if (waterShield.renderer.enabled){
										
										if (waterShield.transform.localPosition.x != savedWaterShieldLocalPositionX){
											
											Vector3 shieldPos = waterShield.transform.localPosition;
									
											shieldPos.x = savedWaterShieldLocalPositionX;
									
											waterShield.transform.localPosition = shieldPos;
										
										}											
										
									}
								
								// в воздухе								
								} else {
									
									if (_controller.velocity.y <= 0.0f){
										
										if (sprite.anim.GetClipIdByName("jumpDown") != sprite.clipId){
											sprite.Play("jumpDown");
											
											// The collider is reshaped only when the clip changes,
											// so it matches the airborne pose of the attack.
											colliderHit.size = normalBoundSize;
											colliderHit.center = normalBoundPosition;
										}
										
									} else if (_controller.velocity.y > 0.0f){
										
										if (sprite.anim.GetClipIdByName("jumpUp") != sprite.clipId){
											sprite.Play("jumpUp");
											
											colliderHit.size = normalBoundSize;
											colliderHit.center = normalBoundPosition;
										}
										
									}
									
									if (waterShield.renderer.enabled){
										
										// In the air the shield moves to a fixed local x. It
										// returns to the value saved in TStart when the character
										// is grounded.
										if (waterShield.transform.localPosition.x != WATER_SHIELD_LOCAL_POSITION_X_FOR_JUMP){
											
											Vector3 shieldPos = waterShield.transform.localPosition;
									
											shieldPos.x = WATER_SHIELD_LOCAL_POSITION_X_FOR_JUMP;
									
											waterShield.transform.localPosition = shieldPos;
										
										}											
										
									}
								}
								
								
							}						
							
							// After hitTick seconds a grounded attack plays hitUp, whose animation
							// event ends it through onEvent. An airborne attack ends at once.
							if (hitTimer > hitTick){
								
								if (_controller.isGrounded){
									
									if (sprite.anim.GetClipIdByName("hitUp") != sprite.clipId){
										sprite.Play("hitUp");							
									}
								
								} else {
									
									endHitboxAction();								
								}
								
							}
						}
					
						
						// если супер скилл накоплен, нажата соответствующая кнопка и супер еще не активен
						if (superDown() && mana == requiredMana && !_superInvulnerability){
							castSuper();
						}
					
					} else {
						
						if (_superInvulnerability){
							if (sprite.anim.GetClipIdByName("super") != sprite.clipId){
								sprite.Play("super");
							}
						}
					}
					
				}
				
				break;
				
			// DO_NOTHING / YEAH BABY state
			case ENagaState.DO_NOTHING :
				
				break;
				
			default :
				break;			
				
		}
		
		if (superInvulnerability){
			
			// land on ground, make shake and effect
			if (!lastGrounded && _controller.isGrounded){
				Camera.mainCamera.GetComponent<CameraManager>().shakeCamera(0.0f,0.5f,0.0f,0.2f);
				superHitGroundSound.Play();
				
			}
			
			cageTimer += Time.deltaTime;
			
			// An afterimage is spawned every cageTick seconds of super. The timer resets to 0
			// rather than carrying over the remainder.
			if (cageTimer > cageTick){
				
				createCageEffect();
				
				cageTimer = 0.0f;
			}
			
		}
		
		lastGrounded = _controller.isGrounded;		
		
	}
	
	/// <summary>
	/// Spawns a pooled afterimage of the current sprite frame, placed slightly behind in z, with a
	/// random color and a 0.4 s lifetime.
	/// </summary>
	public void createCageEffect(){
		Transform effect = PoolManager.Pools["SpawningPool"].Spawn(cageEffectPrefab.transform);
		effect.position = new Vector3(transform.position.x,transform.position.y,transform.position.z + 0.09f);
		TCageEffect cageEffect = effect.GetComponent<TCageEffect>();
		TimerKiller killer = effect.GetComponent<TimerKiller>();
		
		killer.timeToKill = 0.4f;
		
		cageEffect.setFrame(sprite.collection,sprite.spriteId);
		cageEffect.setRandomColor();
	}
	
	/// <summary>
	/// Clears attack and jump flags so the revived character starts idle. The final endHitboxAction
	/// sets hitCooldownTimer back to 0, so the cooldown runs again after revive.
	/// </summary>
	public override void reviveAtCheckPoint(EDeathType deathType){
		
		base.reviveAtCheckPoint(deathType);
		
		// drop bolean flags
		superAnim = false;	
		
		jumpTimer = -1.0f;
		_hitting = false;	
							
		waterShield.renderer.enabled = false;	
		enableShadows(false);
		
		hitCooldownTimer = hitCooldownTick + 1.0f;
		hitTimer = hitTick + 1.0f;
		
		hitboxAction.active = false;
		
		hitTopWaiting = false;
		jumpProtector = false;
		
		colliderHit.size = normalBoundSize;
		colliderHit.center = normalBoundPosition;
		
		endHitboxAction();
		
	}
	
	// cast super skill sub-handler
	public override void castSuper(){
		
		base.castSuper();
		
		cameraScript.shakeCamera(0.0f,0.5f,0.0f,0.2f);
		TUtils.flashSuper(0.01f,0.0f,0.2f);
		
		// Ending the attack first keeps its speed bonus from staying in place once the super bonus
		// is set.
		endHitboxAction();
				
		cageTimer = 0.0f;				
		
		hitboxSuper.active = true;
			
		superAnim = false;

		cameraScript.setSuperOffsetZ(-2.0f);
		
		speedBonus = speedBonusOnSuper;
		
		setMovementVelocity();
		
		setSuperBounds();
		
		superJetSound.Play();		
	}
	
	/// <summary>
	/// Only when superPlatformDestroyer is set, enlarges the controller capsule and lifts the
	/// transform by platformDestroyerOffsetY. Then it turns on the destructor hitbox, turns off the
	/// top hitbox and moves the object to a layer by name.
	/// </summary>
	public void setSuperBounds(){
		if (superPlatformDestroyer){
			
			_controller.height = platformDestroyerHeight;
			_controller.radius = platformDestroyerRadius;
			
			Vector3 tempCenter = _controller.center;
			
			tempCenter.y = platformDestroyerCenterY;
			
			_controller.center = tempCenter;
			
			// перемещаем для того чтоб он ровно стоял на платформе
			Vector3 tempPosition = transform.position;
			
			tempPosition.y = tempPosition.y + platformDestroyerOffsetY;
			
			transform.position = tempPosition;
			
			hitboxDestructor.active = true;
			
			hitboxTop.active = false;
			
			gameObject.layer = LayerMask.NameToLayer("DestroyableAndAirPlatIgnored");
		}
	}
	
	/// <summary>
	/// Restores the controller values saved in TStart and lifts the character 0.1 so the smaller
	/// capsule stands on the platform. It also swaps the hitboxes and layer back.
	/// </summary>
	public void setNormalBounds(){
		if (superPlatformDestroyer){
			
			_controller.height = savedHeight;
			_controller.radius = savedRadius;
			
			Vector3 tempCenter = _controller.center;
			
			tempCenter.y = savedCenterY;
			
			_controller.center = tempCenter;
			
			// перемещаем для того чтоб он ровно стоял на платформе
			Vector3 tempPosition = transform.position;
			
			tempPosition.y = tempPosition.y + 0.1f;
			
			transform.position = tempPosition;
			
			hitboxDestructor.active = false;
			
			hitboxTop.active = true;
			
			gameObject.layer = LayerMask.NameToLayer("player");
		}
	}
	
	// end super skill
	public override void endSuper(){
		
		base.endSuper();
		
		hitboxSuper.active = false;
				
		// Camera flash, shake and offset reset are skipped when the super ends by death. Speed,
		// bounds and sound are restored either way.
		if (!killed){
			TUtils.flashSuper(0.01f,0.0f,0.4f);
			Camera.mainCamera.GetComponent<CameraManager>().shakeCamera(0.0f,0.5f,0.0f,0.2f);			
			
			cameraScript.setSuperOffsetZ(0.0f);
		}
		
		speedBonus = 0.0f;		
		
		setMovementVelocity();
		
		setNormalBounds();
		
		if (superJetSound.isPlaying){
			superJetSound.Stop();
		}
	}
	
	public override void completeReviveHandler(){		
		
		base.completeReviveHandler();
	}
		
	/// <summary>
	/// When collisions are turned off, the attack hitbox and _hitting flag are cleared directly,
	/// without endHitboxAction.
	/// </summary>
	public override void collisionsEnabled(bool enabled){
		
		base.collisionsEnabled(enabled);
		
		hitboxPlayer.active = enabled;
		
		if (!enabled){
			hitboxAction.active = false;
			_hitting = false;
			
			// вдруг был включен
			enableShadows(false);
		}
		
	}
	
	public override void TFixedUpdate(){
		
		base.TFixedUpdate();
		
		switch (state){
		
			// LOOP state - standart game state loop
			case ENagaState.LOOP :	
				if (killed){
					
					// nothing to update
					
				} else {
									
					// process jump if on the ground
					if (_controller.isGrounded){
						
						// jumpProtector stays set until the button is released while grounded.
						// Only then is jumpTimer rearmed to 0 on each grounded step.
						if (jumpProtector){
							if (!jumpPressed()) {
								jumpProtector = false;
							}
						}
						
						// not the best place to set boolean flag 
						// when the last possible frame in which jump can be done on the ground 
						if (!jumpProtector){
							jumpTimer = 0.0f;
						}
						
						// Landing clears forcedJumpOn, so forcedJump can fire again.
						forcedJumpOn = false;
						
					}
					
					// Holding jump keeps calling jump. Releasing it, or a forced jump in progress,
					// calls stopJump, which sets jumpTimer to -1, so the jump cannot resume
					// mid-air.
					if ((jumpTimer >=0.0f) && jumpPressed() && !forcedJumpOn){					
						jump();
						
					} else {
						
						stopJump();						
					}
					
				}			
				
				break;
				
			// DO_NOTHING / YEAH BABY state
			case ENagaState.DO_NOTHING :
				
				break;
				
			default :
				break;			
				
		}
	}
	
	// jump sub-handler
	public void jump(){
		
		// если нажат именно полет верхушкой то будет нажат и обычный полет
		// словом если не находишься в состоянии forcedJumpOn то можешь его активировать
		
		// без этой проверки было невозможно сделать еще один верхний полет
		if (forcedJumpPower != 0.0f || forcedJumpOn){
			
			flixelPhysics.velocityY = forcedJumpPower;
			
			forcedJumpPower = 0;
			
		} else {
		
			jumpProtector = true;
			
			// In FixedUpdate, Time.deltaTime is the fixed step. With a 0.02 s step, velocity is
			// applied on about 15 steps before jumpTimer passes jumpTick (0.3) and stopJump ends
			// the jump.
			jumpTimer += Time.deltaTime;
			if (jumpTimer > jumpTick){ 
				
				stopJump();
				
				return; // exit this method
			}
			
			if (jumpTimer > 0.0f){ // не будет выполнятся в первый кадр jumpTimer = 0.0f		
				
				// ускорения с ударом и супером
				if (hitting){
					flixelPhysics.velocityY = jumpPower + jumpBonusOnHit;
				} else if (superInvulnerability){
					flixelPhysics.velocityY = jumpPower + jumpBonusOnSuper;
				} else {
					flixelPhysics.velocityY = jumpPower;
				}
				
			}
		
		}
	}
	
	// stop jump sub-handler
	public void stopJump(){
		
		jumpTimer = -1.0f;
		
		// если персонаж еще не коснулся пола, то обнуляем ускорение за счет стопа прыжка
		if (!_controller.isGrounded){
			flixelPhysics.accelerationY = 0.0f;
		}
	}
		
	public override void onEvent(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum) {
		
		if (!killed){
		
			// Both sides are lowercased, so event names match regardless of case. The hit and
			// hitUp events end the attack at that frame.
			if (frame.eventInfo.ToLower() == "hit".ToLower()){
				
				endHitboxAction();
				
			} else if (frame.eventInfo.ToLower() == "hitUp".ToLower()){
				
				endHitboxAction();
				
			} else if (frame.eventInfo.ToLower() == "superCastStart".ToLower()){
				
				// nothing
				
			} else if (frame.eventInfo.ToLower() == "superCastEnd".ToLower()){
				
				superAnim = false;
				
				// The end of the super cast animation restores normal time scale.
				Time.timeScale = 1.0f;
			}
			
		}
	
	}
	
	/// <summary>
	/// Hides the attack visuals, removes the speed bonus and recomputes velocity. Zeroing
	/// hitCooldownTimer starts the 0.25 s pause before another attack.
	/// </summary>
	public void endHitboxAction(){
		hitboxAction.active = false;
		speedBonus = 0.0f;
		_hitting = false;
		waterShield.renderer.enabled = false;	
		enableShadows(false);
		hitCooldownTimer = 0.0f;			
		setMovementVelocity();
	}
	
	public override void onHitboxHandler(ControllerColliderHit hit) {
			
		base.onHitboxHandler(hit);
		
		// A move direction with y equal to 1 means the character struck something above it while
		// moving up.
		if (hit.moveDirection.y == 1.0f){
			
			// для того чтобы не было стопа при столкновении с несколькими одновременно
			// если столкновения в этом кадре уже была обработка, выходим
			if (hitTopWaiting){
				return;
			} 
			
			StartCoroutine(stopJumpByHitTop());
			
			hitTopWaiting = true;
		}
	}
	
	/// <summary>
	/// After 0.05 s, stops the jump and, if still airborne, sets a downward velocity of 10 so the
	/// character falls away from the ceiling.
	/// </summary>
	public IEnumerator stopJumpByHitTop(){
		
		yield return new WaitForSeconds(0.05f);
		
		stopJump();
		
		// если не стоим на земле, устанавливаем резко вниз
		if (!_controller.isGrounded){
			flixelPhysics.velocityY = - 10.0f;
		}
		
		hitTopWaiting = false;
		
		yield break;
	}
	
	public override void forcedJump(float power){
		
		base.forcedJump(power);
		
		// A second forced jump is ignored until landing clears forcedJumpOn in TFixedUpdate.
		if (forcedJumpOn){
			
			return;
						
		} else {
			
			forcedJumpPower = power;					
			
			forcedJumpOn = true;
			
			// jump runs at once, and since forcedJumpOn is now set it takes the forced branch and
			// applies power as the vertical velocity.
			jump();
			
		}
	}
	
	// with stopped character and positioned at the exit of level, show
	// winning animation and continue everything else
	public override void initWinAnimation(){
		base.initWinAnimation();
		// Ending any attack removes its speed bonus and visuals before the win animation.
		endHitboxAction();
	}
		
}
