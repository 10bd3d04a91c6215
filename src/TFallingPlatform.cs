/*
 * Drives a platform that shakes when unlocked and then falls. unlockPlatform starts an iTween
 * shake lasting alertDuration, and the shake's completion callback switches the platform to
 * FALLING with fallingAcceleration. Once it has been off screen for more than 2 seconds,
 * resetPlatform puts back the transform saved in Start and revives each child TPlatformDestructor.
 */
using UnityEngine;

public class TFallingPlatform : MonoBehaviour {

	public enum EFallingPlatformState {
		ALERT = 0,
		FALLING = 1,
		DO_NOTHING = 2
	}

	protected EFallingPlatformState state = EFallingPlatformState.DO_NOTHING;
	public float fallingAcceleration = -50;
	public float alertDuration = 0.5f ;
	protected bool _unlocked = false;
	protected float deathTimer = 0;
	protected float deathTimerTick = 0;

	protected Vector3 startPosition;
	protected Quaternion startRotation;
	protected Vector3 startScale;
	protected FlixelPhysics physics;
	void Start () {
		physics = GetComponent<FlixelPhysics>();
		startPosition = transform.localPosition;
		startRotation = transform.localRotation;
		startScale = transform.localScale;
		deathTimer = 0;
		deathTimerTick = 2;
		// Bounds the vertical velocity to between -35 and 0.
		physics.maxVelocityY = 0;
		physics.minVelocityY = -35;
		state = EFallingPlatformState.DO_NOTHING;
		_unlocked = false;
	}

	public void resetPlatform() {
		iTween.Stop (this.gameObject);
		transform.localPosition = startPosition;
		transform.localRotation = startRotation;
		transform.localScale = startScale;
		_unlocked = false;
		state = EFallingPlatformState.DO_NOTHING;
		deathTimer = 0;
		if (rigidbody != null) {
			physics.velocityY = 0;
			physics.accelerationY = 0;
			if (!rigidbody.isKinematic) {
				rigidbody.velocity = Vector3.zero;
			}
			
		}
		TPlatformDestructor[] destructors = GetComponentsInChildren<TPlatformDestructor>(true);
		for (int i = 0; i < destructors.Length; i++) {
			destructors[i].resetPlatform();
		}
	}
	// Update is called once per frame
	void Update () {
		// ALERT waits here; the move to FALLING comes from completedShakePlatformHandler.
		switch(state) {
		case EFallingPlatformState.ALERT:
			break;
		case EFallingPlatformState.FALLING:
			if (!renderer.IsVisibleFrom(Camera.main)) {
				// The timer adds up only while unseen and resets whenever the platform shows
				// again, so a 1.5 s absence followed by a glimpse starts the count over.
				deathTimer +=  Time.deltaTime;
				if (deathTimer > deathTimerTick) {
					resetPlatform();
				}
			} else {
				deathTimer = 0;
			}
			break;
		}
	}
	public void unlockPlatform() {

		// Runs only once until resetPlatform clears _unlocked.
		if (!unlocked) {
			iTween.Stop(this.gameObject);
			shakePlatform(alertDuration);
			state = EFallingPlatformState.ALERT;
			_unlocked = true;
		}
	}
	public bool unlocked {
		get {return _unlocked;} 
	}
	protected void shakePlatform(float time) {
		// iTween calls the handler by name, so the "oncomplete" string must match that method.
		iTween.ShakePosition(this.gameObject, iTween.Hash("x", 0.5f, "time", time, "oncompletetarget", this.gameObject, "oncomplete", "completedShakePlatformHandler"));
	}
	
	public void completedShakePlatformHandler() {
		if (rigidbody != null) {
			physics.accelerationY = fallingAcceleration;
			state = EFallingPlatformState.FALLING;
			deathTimer  = 0;
		} else {
			print ("rigidbody not found");
		}
	}
}
