/*
 * Drives the end-of-stage sequence. On player entry, action starts the win animation, sinks and
 * shakes the building over DURATION, and fires bursts of pooled explosions. In LOOP, TUpdate
 * starts a new burst whenever the last one ends. The tween's completion callback switches to
 * ENDING, and the win screen appears once the current burst has also finished. recycle clears the
 * flags and parks the state in DO_NOTHING.
 */
using UnityEngine;
using System.Collections;

public class TFinishStage : TTrigger {
	public enum EFinishState {
		INIT,
		LOOP,
		ENDING,
		DO_NOTHING
	};
	
	protected Transform explosions;
	protected Transform buildingSprite;
	protected tk2dAnimatedSprite buildingSpriteTk2d;
	
	protected float DURATION = 3.0f;
	
	protected AudioSource explosionBombSound1Prefab;
	protected AudioSource explosionBombSound2Prefab;
	protected AudioSource explosionBombSound3Prefab;
	protected GameObject explosionBombPrefab;
	
	/// <summary>
	/// Shared scratch vector reused by action, shakeBuilding and createBombExplosion, so its
	/// contents only mean something right after being set.
	/// </summary>
	protected Vector3 vectorT;
	protected bool finishedExplosionsAnimation;
	protected bool _finished;
	protected EFinishState state;
	
	/// <summary>
	/// True only when the building tween has completed and the running explosion burst has
	/// finished; ENDING waits for this before showing the win screen.
	/// </summary>
	public bool finished {
		get { return _finished && finishedExplosionsAnimation; }
	}
	
	public TFinishStage () : base() {
		
	}
	
	public override void TAwake() {
		base.TAwake();
		explosions = transform.Find("Explosions");
		buildingSprite = transform.Find("BuildingContainer").transform.Find("BuildingSprite");
		buildingSpriteTk2d = buildingSprite.GetComponent<tk2dAnimatedSprite>();
		
		explosionBombPrefab = Resources.Load("Prefabs/General/ExplosionNoSound") as GameObject;
		// Each sound is spawned once from the pool here and replayed later, so these fields hold
		// live audio sources.
		explosionBombSound1Prefab = PoolManager.Pools["SpawningPool"].Spawn((Resources.Load("Prefabs/Sounds/ExplosionShort1Sound") as GameObject).transform).audio;
		explosionBombSound2Prefab = PoolManager.Pools["SpawningPool"].Spawn((Resources.Load("Prefabs/Sounds/ExplosionShort2Sound") as GameObject).transform).audio;
		explosionBombSound3Prefab = PoolManager.Pools["SpawningPool"].Spawn((Resources.Load("Prefabs/Sounds/ExplosionShort3Sound") as GameObject).transform).audio;
		
		addTagToWhoTriggers(TAG_PLAYER);
		
		vectorT = new Vector3();
	}
	
	public override void TUpdate() {
		base.TUpdate();
		
		switch (state) {
			case EFinishState.INIT:
				
				break;
				
			case EFinishState.LOOP:
				// Chains bursts: each finished coroutine sets the flag, and clearing it here stops
				// a second burst from starting on the next frame.
				if (finishedExplosionsAnimation) {
					StartCoroutine(createMassiveExplosions(4));
					finishedExplosionsAnimation = false;
				}
				break;
				
			case EFinishState.ENDING:
				if (finished) {
					animationFinished();
				}
				break;
		}
		
	}
	
	public override void recycle() {
		base.recycle();
		_finished = false;
		finishedExplosionsAnimation = false;
		if (explosions!=null) {
			explosions.gameObject.SetActiveRecursively(false);
		}
		
		state = EFinishState.DO_NOTHING;
	}
	
	public void animationFinished () {
		TPlayer player = GameObject.Find("Player").GetComponent<TPlayer>();
		if (player==null) {
			print("Player null: " + this);
			return;
		}
		player.createWinScreen();
		state = EFinishState.DO_NOTHING;
	}
	
	public override void action(Collider other) {
		TPlayer player = GameObject.Find("Player").GetComponent<TPlayer>();
		if (player==null) {
			used = false;
			return;
		}
		if (explosions!=null) {
			explosions.gameObject.SetActiveRecursively(true);
		}
		
		// place building sprite on correct local z
		vectorT.x = buildingSprite.localPosition.x;
		vectorT.y = buildingSprite.localPosition.y;
		vectorT.z = buildingSprite.localPosition.z;
		// Forces the building sprite's local z to be non-negative (-0.5 becomes 0.5) before it
		// starts sinking.
		if (vectorT.z<0) {
			vectorT.z *= -1;
		}
		buildingSprite.localPosition = vectorT;
		
		player.initWinAnimation();
		StartCoroutine(createMassiveExplosions(4));
		
		_finished = false;
		// Moves the building down by its own sprite height in local space over DURATION, then
		// calls completedBuildingHandler on this object, which is what advances the state to
		// ENDING.
		iTween.MoveTo(buildingSprite.gameObject, iTween.Hash(	"y",
																-buildingSpriteTk2d.GetBounds().size.y*1,
																"time",
																DURATION,
																"islocal",
																true,
																"oncompletetarget",
																gameObject,
																"easetype",
																iTween.EaseType.easeInExpo,
																"oncomplete",
																"completedBuildingHandler"));
		
		shakeBuilding(0.2f, 0, 0, DURATION);
		
		state = EFinishState.LOOP;
	}
	
	public void completedBuildingHandler () {
		_finished = true;
		if (explosions!=null) {
			explosions.gameObject.SetActiveRecursively(false);
		}
		state = EFinishState.ENDING;
	}
	
	public void shakeBuilding (float amountX, float amountY, float amountZ, float duration) {
		// Stops tweens on this trigger's parent, then shakes the building sprite's parent by the
		// given per-axis amounts for duration seconds.
		iTween.Stop(transform.parent.gameObject);
		vectorT.x = amountX;
		vectorT.y = amountY;
		vectorT.z = amountZ;
		
		iTween.ShakePosition(buildingSprite.parent.gameObject, vectorT, duration);
	}
	
	public IEnumerator createMassiveExplosions (int count) {
		float rangeX = buildingSpriteTk2d.GetBounds().size.x/2;
		float rangeY = buildingSpriteTk2d.GetBounds().size.y;
		playExplosionSound();
		for (int i=0; i<count; i++) {
			// Main explosions sit near the base (y up to 0.5) with size 2 and span ±half the
			// sprite width. Offsets are relative to the trigger because createBombExplosion adds
			// its position back.
			createBombExplosion(Random.Range(-rangeX,rangeX) , Random.Range(0,0.5f) , Random.Range(explosions.transform.position.z-0.01f , explosions.transform.position.z+0.01f) - transform.position.z, 2.0f);
			if (Random.Range(0, 1.0f)>0.5f) {
				createBombExplosion(Random.Range(-rangeX,rangeX) , Random.Range(0,rangeY) , Random.Range(buildingSpriteTk2d.transform.position.z-0.01f , buildingSpriteTk2d.transform.position.z-0.02f) - transform.position.z, Random.Range(0.5f,1.5f));
			}
			// With count 4, one burst lasts about 0.1 seconds of waits before setting the flag
			// that TUpdate and finished read.
			yield return new WaitForSeconds(0.025f);
		}
		finishedExplosionsAnimation = true;
	}
	
	public void playExplosionSound () {
		// Integer Random.Range excludes its max, so this picks 0, 1 or 2, one of the three sounds.
		switch(Random.Range(0,3)) {
			case 0:
				if (explosionBombSound1Prefab!=null) {
					explosionBombSound1Prefab.Play();
				}
				break;
				
			case 1:
				if (explosionBombSound2Prefab!=null) {
					explosionBombSound2Prefab.Play();
				}
				break;
				
			case 2:
				if (explosionBombSound3Prefab!=null) {
					explosionBombSound3Prefab.Play();
				}
				break;
		}
	}
	
	public void createBombExplosion (float offsetX, float offsetY, float offsetZ, float size) {
		if (explosionBombPrefab!=null) {
		
			Transform explosion = PoolManager.Pools["SpawningPool"].Spawn(
																	explosionBombPrefab.transform);
			vectorT.x = transform.position.x + offsetX;
			vectorT.y = transform.position.y + offsetY;
			vectorT.z = transform.position.z + offsetZ;
			explosion.position = vectorT;
			explosion.localScale = Vector3.one*size;
		}
	}
}
