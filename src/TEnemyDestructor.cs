/*
 * Runs an enemy's death and its rewards. A trigger contact with a player hitbox either destroys
 * the enemy or kills the player, and destruction spawns pooled explosions, a score popup and a
 * crystal that flies toward the combo text, then pays out score, mana and combo through TPlayer.
 * Destruction sets objectToDestroy to the sibling TUnit object and picks a state. Update then
 * moves INIT to LOOP (launch it, wait until off screen) and on to FINISHED, which waits for both
 * crystalObtained and readyToDestroy before objectFinished hides and kills the unit. Awake saves
 * the baseline values that recycle restores; copyFrom loads per-unit data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class TEnemyDestructor:MonoBehaviour{
	/// <summary>
	/// Idle is DO_NOTHING; only the flying explosion passes through INIT and LOOP, and the other
	/// types jump straight to FINISHED.
	/// </summary>
	public enum EDestructionState{
		INIT = 0,
		LOOP = 1,
		FINISHED= 2,
		DO_NOTHING = 3
		
	}
	public enum EExplosionType{
		EXPLOSION_TYPE_NORMAL =0,
		EXPLOSION_TYPE_FLYING = 1,
		EXPLOSION_TYPE_ATOMIC = 2,
		EXPLOSION_TYPE_BOMB = 3,
		EXPLOSION_TYPE_KAMIKAZE = 4,
		EXPLOSION_TYPE_MECA = 5
	}


	[HideInInspector]
	public int points = 100;
	[HideInInspector]	
	public int comboIncrement = 1;
	[HideInInspector]
	public int comboPoints  = 10;
	[HideInInspector]
	public GameObject scorePrefab;
	[HideInInspector]
	public GameObject crystalPrefab;
	[HideInInspector]
	public GameObject explosionPrefab;
	[HideInInspector]
	public GameObject explosionAtomicPrefab;
	[HideInInspector]
	public GameObject explosionBombPrefab;
	[HideInInspector]
	public AudioSource explosionBombSoundPrefab;
	[HideInInspector]
	public GameObject explosionParticlePrefab;

	/// <summary>
	/// The GameObject of the TUnit found under this object's parent; transform syncing and the
	/// reset position both follow it.
	/// </summary>
	protected GameObject spriteBase = null; 
	protected GameObject comboText = null;
	/// <summary>
	/// Non-null only while a destruction is pending; it blocks further triggers and gates every
	/// branch of Update.
	/// </summary>
	protected GameObject objectToDestroy = null;

	/// <summary>
	/// Captured once in Awake and written back by recycle, so values changed by killPlayer or the
	/// mana payout return on the next use.
	/// </summary>
	protected int savedPoints = 100;
	protected int savedComboIncrement = 1;
	protected int savedComboPoints = 10;
	


	
	protected Transform crystalInstance = null;
	protected Transform explosionParticleInstance = null;

	protected TPlayer playerScript;
	protected bool crystalObtained = false;
	protected Vector3 crystalOriginPos;
	protected Vector3 crystalTargetPos;
	protected float crystalTime = 0;
	/// <summary>
	/// Length of the crystal tween in seconds.
	/// </summary>
	protected float crystalTick = 0.25f;
	[HideInInspector]
	public Vector3 explosionAtomicOffset = new Vector3(0, 0.75f, 0);
	
	[HideInInspector]
	public float minAngularVelocity = 5;
	[HideInInspector]
	public float maxAngularVelocity = 10;
	[HideInInspector]
	public float minVelocityX = 20;
	[HideInInspector]
	public float maxVelocityX = 40;
	[HideInInspector]
	public float minVelocityY = 15;
	[HideInInspector]
	public float maxVelocityY = 30;
	[HideInInspector]
	public EDeathType deathType = EDeathType.DEATH_TYPE_NORMAL;
	[HideInInspector]
	public EExplosionType explosionType = EExplosionType.EXPLOSION_TYPE_FLYING;
	[HideInInspector]
	public float manaDrop = 10;
	protected float savedManaDrop;
	protected EDestructionState state = EDestructionState.DO_NOTHING;
	
	protected TCharacter characterScript;
	/// <summary>
	/// Set at once by most explosion types; the bomb-style types set it only when
	/// createMassiveExplosions has spawned its last explosion.
	/// </summary>
	protected bool readyToDestroy = false;
	protected int baseLayer;
	protected Vector3 vectorT;
	protected int numberOfMassiveExplosions;
	protected bool isLowGraphic = false;
	/// <summary>
	/// True for BOMB and KAMIKAZE, whose collision with the player also destroys them without
	/// reward.
	/// </summary>
	protected bool noPointsOnKillPlayer = false;

	protected void Awake() {
		isLowGraphic = TUtils.isQualityLowerOrSameThan (EQualitySettings.FAST);
		numberOfMassiveExplosions = 5;
		playerScript = GameObject.Find ("Player").GetComponent<TPlayer>();
		if (playerScript != null && playerScript.character != null) {
			characterScript = playerScript.character.GetComponent<TCharacter>();
		}
		comboText = GameObject.Find("ComboText");
		if (transform.parent == null) {
			print("Null Parent");
		}
		// spriteBase must be found before recycle runs, because recycle moves this object to its
		// position.
		spriteBase = transform.parent.GetComponentInChildren<TUnit>().gameObject;
		// Saving comes before recycle, which copies these saved values back into the live fields.
		savedManaDrop = manaDrop;
		savedComboIncrement = comboIncrement;
		savedPoints = points;
		savedComboPoints = comboPoints;
		baseLayer = gameObject.layer;
		vectorT = new Vector3();
		recycle ();
	}

	public bool isExplosionLowGraphics() {
		if (isLowGraphic) {
			// Under low quality only NORMAL and ATOMIC return true, so in effect an ATOMIC enemy
			// is downgraded to NORMAL.
			if (explosionType != EExplosionType.EXPLOSION_TYPE_BOMB 
			    && explosionType != EExplosionType.EXPLOSION_TYPE_KAMIKAZE
			    && explosionType != EExplosionType.EXPLOSION_TYPE_MECA
			    && explosionType != EExplosionType.EXPLOSION_TYPE_FLYING) {
				return true;
			}

		}
		return false;
	}
	public GameObject getComboText() {
		if (comboText == null) {
			comboText = GameObject.Find("ComboText");
		}
		return comboText;
	}
	/// <summary>
	/// A destruction still pending is finished first, which deactivates the unit's parent and calls
	/// killUnit, before all flags and rewards go back to their Awake values.
	/// </summary>
	public void recycle(){
		if (objectToDestroy != null) {
			objectFinished();
		}
		crystalObtained = false;
		crystalTime = 0;
		readyToDestroy = false;
		state = EDestructionState.DO_NOTHING;
		manaDrop = savedManaDrop;
		comboIncrement = savedComboIncrement;
		points = savedPoints;
		comboPoints = savedComboPoints;
		crystalOriginPos = Vector3.zero;
		crystalTargetPos = Vector3.zero;
		destroyCrystal();
		StopCoroutine("createMassiveExplosions");
		gameObject.layer = baseLayer;
		// Puts this hitbox back on the sprite base.
		transform.position = spriteBase.transform.position;
	}
	
	/// <summary>
	/// explosionType takes data.explosionType before isExplosionLowGraphics tests it, so low
	/// graphics swaps the new type, not the previous one.
	/// </summary>
	public void copyFrom(TEnemyDestructorData data){
		points = data.points;
		comboIncrement = data.comboIncrement;
		comboPoints = data.comboPoints;
		scorePrefab = data.scorePrefab;
		crystalPrefab = data.crystalPrefab;
		explosionPrefab = data.explosionPrefab;
		explosionBombSoundPrefab = data.explosionBombSoundPrefab;
		explosionBombPrefab = data.explosionBombPrefab;
		explosionAtomicPrefab = data.explosionAtomicPrefab;
		explosionAtomicOffset = data.explosionAtomicOffset;
		explosionParticlePrefab = data.explosionParticlePrefab;
		minAngularVelocity = data.minAngularVelocity;
		maxAngularVelocity = data.maxAngularVelocity;
		minVelocityX = data.minVelocityX;
		maxVelocityX = data.maxVelocityX;
		minVelocityY = data.minVelocityY;
		maxVelocityY = data.maxVelocityY;
		deathType = data.deathType;
		explosionType = data.explosionType;
		if (isExplosionLowGraphics()) {
			explosionType = EExplosionType.EXPLOSION_TYPE_NORMAL;
		} else {
			explosionType = data.explosionType;
		}
		// BOMB and KAMIKAZE are tested after the downgrade, which never changes either of them.
		if (explosionType == EExplosionType.EXPLOSION_TYPE_BOMB 
		    || explosionType == EExplosionType.EXPLOSION_TYPE_KAMIKAZE) {
			noPointsOnKillPlayer = true;
		} else {
			noPointsOnKillPlayer = false;
		}
		manaDrop = data.manaDrop;
	}

	/// <summary>
	/// Writes back the live values, so explosionType may be the downgraded NORMAL and points or
	/// manaDrop may already be zeroed.
	/// </summary>
	public void copyTo(TEnemyDestructorData data){
		data.points = points;
		data.comboIncrement = comboIncrement;
		data.comboPoints = comboPoints;
		data.scorePrefab = scorePrefab;
		data.crystalPrefab = crystalPrefab;
		data.explosionPrefab = explosionPrefab;
		data.explosionBombSoundPrefab = explosionBombSoundPrefab;
		data.explosionBombPrefab = explosionBombPrefab;
		data.explosionAtomicPrefab = explosionAtomicPrefab;
		data.explosionAtomicOffset = explosionAtomicOffset;
		data.explosionParticlePrefab = explosionParticlePrefab;
		data.minAngularVelocity = minAngularVelocity;
		data.maxAngularVelocity = maxAngularVelocity;
		data.minVelocityX = minVelocityX;
		data.maxVelocityX = maxVelocityX;
		data.minVelocityY = minVelocityY;
		data.maxVelocityY = maxVelocityY;
		data.deathType = deathType;
		data.explosionType = explosionType;
		data.manaDrop = manaDrop;
	}

	
	/// <summary>
	/// Nothing happens while objectToDestroy is null, whatever the state.
	/// </summary>
	protected void Update () {
		if(objectToDestroy != null) {
			switch(state)
			{
			case EDestructionState.INIT:
				// Both objects move to the "none" layer so the falling body no longer triggers
				// hits.
				objectToDestroy.layer = LayerMask.NameToLayer("none");
				gameObject.layer = LayerMask.NameToLayer("none");
				CharacterController controller = objectToDestroy.GetComponentInChildren<CharacterController>();
				if (controller != null) {
					controller.detectCollisions = false;
				}
				FlixelPhysics physics =objectToDestroy.GetComponentInChildren<FlixelPhysics>(); 
				physics.physicsEnabled = true;

				// Each launch draws its speeds at random; with the defaults velocityY falls
				// between 15 and 30, and the constant -20 pull then brings the body back down.
				physics.angularVelocity = UnityEngine.Random.Range(minAngularVelocity, maxAngularVelocity);
				physics.velocityX = UnityEngine.Random.Range(minVelocityX, maxVelocityX);
				physics.velocityY = UnityEngine.Random.Range(minVelocityY, maxVelocityY);
				
				physics.gravity = 0;
				physics.accelerationY = -20;
				state = EDestructionState.LOOP;
				break;
			case EDestructionState.LOOP:
				// LOOP lasts until IsVisibleFrom reports the body is no longer visible to the main
				// camera.
				if (!objectToDestroy.renderer.IsVisibleFrom(Camera.main) )
				{
					state = EDestructionState.FINISHED;
				}
				break;
			case EDestructionState.FINISHED:
				// Waits until the crystal has arrived and any explosion burst has ended.
				if (crystalObtained && readyToDestroy) {
					destroyCrystal();
					objectFinished();
					state = EDestructionState.DO_NOTHING;
				}
				break;
			default:
				break;
			}
			
		}
	}

	public void destroyCrystal() 
	{
		// The reference is cleared only when the pool reports the instance as spawned.
		if (crystalInstance != null && PoolManager.Pools["SpawningPool"].IsSpawned(crystalInstance)) {
			PoolManager.Pools["SpawningPool"].Despawn(crystalInstance);
			crystalInstance = null;
		}
	}
	/// <summary>
	/// Deactivates the sprite base's parent and everything under it, lets the unit run killUnit,
	/// and clears objectToDestroy so Update goes idle.
	/// </summary>
	public void objectFinished()
	{
		(objectToDestroy.transform.parent).gameObject.SetActiveRecursively(false);
		TUnit unit = objectToDestroy.GetComponent<TUnit>();
		if (unit != null) {
			unit.killUnit();
		}
		objectToDestroy = null;
	}
	/// <summary>
	/// The crystal tween advances by Time.deltaTime here, so it is timed in physics steps.
	/// </summary>
	public void FixedUpdate() {
		updateCrystalTween ();
		if (spriteBase != null) {
			// The hitbox copies the sprite's position, rotation and scale only while the sprite
			// has a non-kinematic rigidbody.
			if (spriteBase.rigidbody != null && !spriteBase.rigidbody.isKinematic) {
				
				if (transform.position != spriteBase.transform.position)
				{
					transform.position = spriteBase.transform.position;
				}
				if (transform.localRotation != spriteBase.transform.localRotation)
				{
					transform.localRotation = spriteBase.transform.localRotation;
				}
				if (transform.localScale != spriteBase.transform.localScale)
				{
					transform.localScale = spriteBase.transform.localScale;
				}
			}

		} else {
			print("SpriteBase reference null");
			spriteBase = transform.parent.GetComponentInChildren<TUnit>().gameObject;
		}
	}


	public void updateCrystalTween() 
	{
		// With 0.02 s steps, crystalTime reaches 0.26 after 13 steps and passes 0.25; the crystal
		// is then marked obtained and despawned instead of being moved.
		if (!crystalObtained && crystalInstance != null) {
			crystalTime +=  Time.deltaTime;
			if (crystalTime > crystalTick) {
				crystalObtained = true;
				crystalTime = crystalTick;
				destroyCrystal();
				return;
			}
			// The fraction crystalTime / crystalTick runs from 0 to 1 across the tween.
			crystalInstance.localPosition = Vector3.Lerp(crystalOriginPos, crystalTargetPos, crystalTime * 1.0f/crystalTick);
		}
	}
	
	public void OnTriggerEnter(Collider other)
	{
		if (objectToDestroy != null) {
			return;
		}
		// The hitbox's own tag picks the rule set. A super damager is destroyed only by a super
		// hitbox or by super invulnerability, and any other player hitbox contact kills the
		// player.
		if (CompareTag("enemySuperDamagerHitbox")) {
			if (other.CompareTag("playerHitbox") || other.CompareTag("actionHitbox") || other.CompareTag("superHitbox")) {
				if (objectToDestroy == null) {
					if (other.CompareTag("superHitbox") || getCharacterScript().superInvulnerability) {
						
						Camera.mainCamera.GetComponent<CameraManager>().shakeCamera(0, 0.5f, 0, 0.2f);  
						destroyObject();
					} else {
						killPlayer(deathType);
					}
				}
			}
		} else if (CompareTag("enemyDamagerHitbox")) {
			if (objectToDestroy == null) {
				if (other.CompareTag("playerHitbox") || other.CompareTag("actionHitbox") || other.CompareTag("superHitbox")) {
					// While the character is hitting, a contact on the plain playerHitbox neither
					// destroys the enemy nor kills the player.
					if (getCharacterScript().hitting || other.CompareTag("superHitbox") || getCharacterScript().superInvulnerability) {
						if (other.CompareTag("actionHitbox") || other.CompareTag("superHitbox") || getCharacterScript().superInvulnerability) {
							Camera.mainCamera.GetComponent<CameraManager>().shakeCamera(0, 0.5f, 0, 0.2f);  
							destroyObject();
						}
					} else {
						if (other.CompareTag("playerHitbox")) {
							killPlayer(deathType);
						}
					}
					// An action hitbox whose parent has no TCharacter still destroys the enemy, once.
					if (objectToDestroy == null && other.gameObject.transform.parent.GetComponent<TCharacter>()==null && other.CompareTag("actionHitbox")) {
						destroyObject();
					}
				}
			}
		} else {
			// A harmless enemy is destroyed by any of the three player hitbox tags.
			if (other.CompareTag("playerHitbox") || other.CompareTag("actionHitbox") || other.CompareTag("superHitbox")) {
				if (objectToDestroy == null) {
					destroyObject();
				}
			}
		}
	}
	
	
	public void destroyObject() {
		// Set first, so triggers that arrive during destruction are ignored.
		objectToDestroy = spriteBase;
		
		switch (explosionType)
		{
		case EExplosionType.EXPLOSION_TYPE_ATOMIC:
			createAtomicExplosion(explosionAtomicOffset.x, explosionAtomicOffset.y, explosionAtomicOffset.z);
			objectToDestroy.renderer.enabled = false;
			readyToDestroy = true;
			state = EDestructionState.FINISHED;
			break;
			
		// BOMB, MECA and KAMIKAZE stay visible while the burst coroutine runs; FINISHED then waits
		// for the coroutine's readyToDestroy.
		case EExplosionType.EXPLOSION_TYPE_BOMB: 
			StartCoroutine(createMassiveExplosions(numberOfMassiveExplosions));
			state = EDestructionState.FINISHED;
			break;
		
		case EExplosionType.EXPLOSION_TYPE_MECA:
			StartCoroutine(createMassiveExplosions(numberOfMassiveExplosions));
			state = EDestructionState.FINISHED;
			break;

		case EExplosionType.EXPLOSION_TYPE_KAMIKAZE: 
			StartCoroutine(createMassiveExplosions(numberOfMassiveExplosions));
			state = EDestructionState.FINISHED;
			break;
			
		// Only FLYING keeps the renderer on and goes to INIT so the body is launched off screen.
		case EExplosionType.EXPLOSION_TYPE_FLYING:
			createExplosion(0, 0, 0);
			readyToDestroy = true;
			state = EDestructionState.INIT;
			break;
			
		default:
			createExplosion(0, 0, 0);
			objectToDestroy.renderer.enabled = false;
			readyToDestroy = true;
			state = EDestructionState.FINISHED;
			break;
		}
		
		
		// Zero still counts: killPlayer's zeroed rewards produce a "0" popup and a call to
		// addScore(0, 0).
		if (points >= 0)
		{	
			if (scorePrefab != null) {
				Transform scorePopup = PoolManager.Pools["SpawningPool"].Spawn(scorePrefab.transform);
				scorePopup.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
				tk2dTextMesh textMesh = scorePopup.GetComponentInChildren<tk2dTextMesh>();
				textMesh.text = string.Empty + points;
				textMesh.Commit();
			}
			getPlayerScript().addScore(points, comboPoints);
			
		}
		
		
		if (manaDrop > 0) {

			if (getCharacterScript () != null && !getCharacterScript().superInvulnerability) {
				// Mana is scaled by the current combo, so a manaDrop of 10 at combo 3 gives 30. It
				// is then zeroed so it pays only once, and nothing is paid while the character is
				// super-invulnerable.
				getPlayerScript().addMana(manaDrop * getPlayerScript().combo);
				manaDrop = 0;
			}

		}
		if (comboIncrement > 0 && crystalPrefab != null && !isLowGraphic) {
			crystalInstance = PoolManager.Pools["SpawningPool"].Spawn(crystalPrefab.transform);
			crystalInstance.parent = Camera.mainCamera.transform;
			crystalInstance.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
			// The crystal's target is where the ray from the camera toward ComboText crosses the
			// plane at the enemy's depth, turned into camera-local space because the crystal is
			// parented to the camera.
			Plane plane = new Plane(Vector3.forward, crystalInstance.position);
			Vector3 direction = getComboText().transform.position - Camera.mainCamera.transform.position;
			direction.Normalize();
			Ray ray = new Ray(Camera.mainCamera.transform.position, direction);
			float dist;
			plane.Raycast(ray, out dist);
			crystalTargetPos = ray.origin+ray.direction*dist;
			crystalTargetPos = Camera.mainCamera.transform.worldToLocalMatrix.MultiplyPoint(crystalTargetPos);

			crystalOriginPos = crystalInstance.localPosition;
			crystalTime  = 0;
		} else {
			// With no crystal to wait for, FINISHED must not stay blocked on crystalObtained.
			crystalObtained = true;
		}
		
		if (comboIncrement > 0) {
			// The combo is raised after the mana payout, so that payout uses the combo from before
			// this kill.
			getPlayerScript().addCombo(comboIncrement);
		}
		getPlayerScript().addOneEnemy();
		
		
	}
	
	/// <summary>
	/// The parameter hides the deathType field. A BOMB or KAMIKAZE also blows itself up with no
	/// reward, and the player is revived at a checkpoint in every case.
	/// </summary>
	public void killPlayer(EDeathType deathType) {
		if (noPointsOnKillPlayer) {
			comboIncrement = 0;
			points = 0;
			comboPoints = 0;
			manaDrop = 0;
			Camera.mainCamera.GetComponent<CameraManager>().shakeCamera(0, 0.5f, 0, 0.2f);  
			destroyObject();
			state = EDestructionState.FINISHED;
		}
		getPlayerScript().reviveAtCheckPoint(deathType);
	}
	/// <summary>
	/// Looked up again only while the cached reference is null.
	/// </summary>
	public TPlayer getPlayerScript() {
		if (playerScript == null) {
			playerScript = GameObject.Find ("Player").GetComponent<TPlayer>();
		}
		return playerScript;
	}
	public TCharacter getCharacterScript() {
		if (characterScript == null && getPlayerScript() != null && getPlayerScript().character != null) {
			characterScript = playerScript.character.GetComponent<TCharacter>();
		}
		return characterScript;
	}
	/// <summary>
	/// vectorT is a scratch vector shared by every create method and is overwritten on each call.
	/// </summary>
	public void createAtomicExplosion(float offsetX, float offsetY, float offsetZ) {
		if (explosionAtomicPrefab != null)
		{
			Transform explosion = PoolManager.Pools["SpawningPool"].Spawn(explosionAtomicPrefab.transform);
			vectorT.x = transform.position.x + offsetX;
			vectorT.y = transform.position.y + offsetY;
			vectorT.z = transform.position.z + offsetZ;
			explosion.position = vectorT;
		}
	}

	public void destroyExplosionParticleInstance() {
		if (explosionParticleInstance != null && PoolManager.Pools["SpawningPool"].IsSpawned(explosionParticleInstance)) {
			PoolManager.Pools["SpawningPool"].Despawn(explosionParticleInstance);
			explosionParticleInstance = null;
		}
	}
	public void createExplosion(float offsetX, float offsetY, float offsetZ) {
		if (explosionPrefab != null) 
		{
			Transform explosion = PoolManager.Pools["SpawningPool"].Spawn(explosionPrefab.transform);
			vectorT.x = transform.position.x + offsetX;
			vectorT.y = transform.position.y + offsetY;
			vectorT.z = transform.position.z + offsetZ;
			explosion.position = vectorT;
			explosion.localScale = Vector3.one;
		}
	}
	public void createBombExplosion(float offsetX, float offsetY, float offsetZ) {
		if (explosionBombPrefab != null) 
		{
			Transform explosion = PoolManager.Pools["SpawningPool"].Spawn(explosionBombPrefab.transform);
			vectorT.x = transform.position.x + offsetX;
			vectorT.y = transform.position.y + offsetY;
			vectorT.z = transform.position.z + offsetZ;
			explosion.position = vectorT;
			explosion.localScale = Vector3.one;
		}
	}

	
	public void createExplosionParticles(float offsetX, float offsetY, float offsetZ) {
		if (explosionParticlePrefab != null)
		{
			explosionParticleInstance = PoolManager.Pools["SpawningPool"].Spawn(explosionParticlePrefab.transform);
			vectorT.x = transform.position.x + offsetX;
			vectorT.y = transform.position.y + offsetY;
			vectorT.z = transform.position.z + offsetZ;
			explosionParticleInstance.position = vectorT;
		}
	}
	
	/// <summary>
	/// With count 5 it spawns five bomb explosions within ±1.5 on x and y, spaced by 0.01 s waits.
	/// Only after the last one does it let FINISHED proceed.
	/// </summary>
	public IEnumerator createMassiveExplosions (int count){
		float range = 1.5f;

		if (explosionBombSoundPrefab != null) {
			explosionBombSoundPrefab.audio.Play();
		}	
		for (int i = 0; i < count; i++) {
			createBombExplosion(UnityEngine.Random.Range(-range, range), UnityEngine.Random.Range(-range, range), UnityEngine.Random.Range(-0.01f, 0.01f));
			yield return new WaitForSeconds(0.01f);
		}	
		readyToDestroy = true;
	}
}
