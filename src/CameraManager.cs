/*
 * Moves the camera each physics step to track either a plain GameObject or a TCharacter, and
 * setting one target clears the other. The position is the target's position plus offset, with
 * superOffset also added for a character, and z is taken from the z captured at Start. The
 * camera's y only changes while the target is above a floor limit. iTween moves pause following
 * until their completion callback turns it back on, and offsets ease through value tweens that
 * update while following continues. Shakes are applied to the parent object.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour {
	/// <summary>
	/// The camera's y follows only while target y plus offset.y is above this value. For example, a
	/// target at y 3 with offset.y 1 gives 4, which is not above 4.1, so the camera keeps its last
	/// y.
	/// </summary>
	protected const float LIMIT_BOT_POSITION = 4.1f;
	public GameObject objectToFollow;
	public GameObject player;
	/// <summary>
	/// Holds the character target, which is exclusive with objectToFollow. updateCameraPosition
	/// checks objectToFollow first.
	/// </summary>
	protected TCharacter characterScript;
	protected Vector3 cameraPosition;
	public Vector3 offset;
	/// <summary>
	/// Extra displacement added on top of offset. It is applied on the character path, in animated
	/// object moves and in setCameraYFromObject, but not when tracking an object each step.
	/// resetCamera zeroes it at once.
	/// </summary>
	protected Vector3 superOffset;


	protected float offsetVel;
	protected float _baseZ;



	public bool following;
	public bool followingOnlyY;

	protected Vector3 shakeVector;

	protected Vector3 defaultCameraPosition;
	protected Vector3 defaultCameraOffset;

	// Use this for initialization
	void Start () {
		// Seeds the working position. If following starts with no target set, the first
		// FixedUpdate moves the camera to the start position plus offset.
		cameraPosition = new Vector3(transform.position.x + offset.x, transform.position.y + offset.y, transform.position.z + offset.z);

		defaultCameraPosition = transform.position;
		// This is the offset that resetCamera eases back to.
		defaultCameraOffset = offset;
		_baseZ = transform.position.z;

		following = true;
		followingOnlyY = false;

		shakeVector = new Vector3();

		superOffset = new Vector3();

	}



	/// <summary>
	/// Only the character branch in updateCameraPosition can run after this, because the object
	/// target is cleared.
	/// </summary>
	public void setCharacterToFollow(TCharacter characterScript){
		this.characterScript = characterScript;
		if (objectToFollow!=null)
			objectToFollow = null;
	}

	public void setCharacterToFollow(TCharacter characterScript, float animationDuration){
		setCharacterToFollow(characterScript);
		// Tweens to the character's current x and y plus offset, without superOffset, and to the
		// current camera z plus offset.z. Once the tween finishes, following recomputes z from
		// _baseZ.
		animateToPosition(characterScript.transform.position.x + offset.x, characterScript.transform.position.y + offset.y, transform.position.z + offset.z, animationDuration);
	}


	/// <summary>
	/// Stopping every tween here also cancels running offset value tweens. Following stays off
	/// until the MoveTo calls onCompletedAnimation.
	/// </summary>
	public void animateToPosition(float x, float y, float z, float animationDuration){
		iTween.Stop(gameObject);
		following = false;
		iTween.MoveTo(gameObject,iTween.Hash("x",x,"y",y,"z",z,"time",animationDuration,"oncompletetarget",gameObject,"onComplete","onCompletedAnimation"));

	}


	/// <summary>
	/// Tweens each offset axis separately. Following is not paused, so the camera keeps tracking
	/// while the offset eases. Only value tweens are stopped, so a pending MoveTo still completes
	/// and re-enables following.
	/// </summary>
	public void animateOffset(float x, float y, float z, float animationDuration){
		iTween.Stop(gameObject, "value");
		// Only the x tween carries the completion callback. All three tweens share one duration,
		// so it fires when the last axis settles.
		iTween.ValueTo(gameObject,iTween.Hash("from",offset.x,"to",x,"time",animationDuration, "onupdatetarget", gameObject, "onupdate","updateOffsetXHandler","oncompletetarget",gameObject,"oncomplete", "completedOffsetHandler"));
		iTween.ValueTo(gameObject,iTween.Hash("from",offset.y,"to",y,"time",animationDuration, "onupdatetarget", gameObject, "onupdate","updateOffsetYHandler"));
		iTween.ValueTo(gameObject,iTween.Hash("from",offset.z,"to",z,"time",animationDuration, "onupdatetarget", gameObject, "onupdate","updateOffsetZHandler"));
	}


	/// <summary>
	/// Each value tween writes one offset axis per step, and the next FixedUpdate picks up the new
	/// value.
	/// </summary>
	public void updateOffsetXHandler(float x){
		offset.x=x;
	}
	public void updateOffsetYHandler(float y){
		offset.y=y;
	}
	public void updateOffsetZHandler(float z){
		offset.z=z;
	}
	public void completedOffsetHandler(){
	}



	public void setObjectToFollow(GameObject objectToFollow){
		this.objectToFollow = objectToFollow;
		if (characterScript!=null)
			characterScript = null;
	}
	
	public void setObjectToFollow(GameObject objectToFollow, float animationDuration){
		setObjectToFollow(objectToFollow);
		// Unlike the character variant, this target includes superOffset on every axis. z is still
		// measured from the current camera z rather than _baseZ.
		animateToPosition(objectToFollow.transform.position.x + offset.x + superOffset.x, objectToFollow.transform.position.y + offset.y + superOffset.y, transform.position.z + offset.z + superOffset.z, animationDuration);
	}



	/// <summary>
	/// superOffset drops to zero immediately, while offset eases back to its start values over one
	/// second.
	/// </summary>
	public void resetCamera(){
		superOffset.x = 0f;
		superOffset.y = 0f;
		superOffset.z = 0f;

		changeOffset(defaultCameraOffset.x, defaultCameraOffset.y, defaultCameraOffset.z, 1f);
	}

	public void changeOffset(float x, float y, float z, float animationDuration){
		animateOffset(x, y, z, animationDuration);
	}


	public void setSuperOffsetX(float x){
		superOffset.x = x;
	}

	public void setSuperOffsetY(float y){
		superOffset.y = y;
	}

	public void setSuperOffsetZ(float z){
		superOffset.z = z;
	}

	/// <summary>
	/// iTween invokes this by name through MoveTo's onComplete.
	/// </summary>
	public void onCompletedAnimation(){
		following = true;
	}


	/// <summary>
	/// Tracks once per physics step. While a MoveTo runs, following is false, so the tween alone
	/// drives the position.
	/// </summary>
	void FixedUpdate () {
		if (following){
			updateCameraPosition();
		}
	}

	/// <summary>
	/// Keeps x and z and ignores the floor limit. With a null obj, it simply reapplies the last
	/// cameraPosition. Following is not changed, so the next FixedUpdate may overwrite y again.
	/// </summary>
	public void setCameraYFromObject(GameObject obj, float offsetY){
		if (obj!=null){
			cameraPosition.x = transform.position.x;
			cameraPosition.y = obj.transform.position.y + offsetY + superOffset.y;
			cameraPosition.z = transform.position.z;
		}
		transform.position = cameraPosition;
	}

	public void updateCameraPosition(){
		// Example: with an object at (10, 5, 0), offset (2, 1, -3) and _baseZ -10, the camera goes
		// to (12, 6, -13), because 6 is above the limit.
		if (objectToFollow!=null){
			// With followingOnlyY set, x and z keep their last values and only y tracks.
			if (!followingOnlyY){
				cameraPosition.x = objectToFollow.transform.position.x + offset.x;

				// From the fixed base z, as for a character, so offset.z does not accumulate.
				cameraPosition.z = _baseZ + offset.z;
			}
			if (objectToFollow.transform.position.y + offset.y > LIMIT_BOT_POSITION){

				cameraPosition.y = objectToFollow.transform.position.y + offset.y;
			}
		}
		else if (characterScript!=null){
			if (!followingOnlyY){
				cameraPosition.x = characterScript.transform.position.x + offset.x + superOffset.x;

				cameraPosition.z = _baseZ + offset.z + superOffset.z;
			}
			if (characterScript.transform.position.y + offset.y > LIMIT_BOT_POSITION){

				cameraPosition.y = characterScript.transform.position.y + offset.y + superOffset.y;
			}
		}
			
		// This runs even with no target, in which case it reapplies the stored position.
		transform.position = cameraPosition;
	}


	public void shakeCamera(float amountX, float amountY, float amountZ, float duration){
		// Stopping the parent's tweens first lets a new shake replace one already running. The
		// camera needs a parent transform for this to work.
		iTween.Stop(transform.parent.gameObject);
		shakeVector.x = amountX;
		shakeVector.y = amountY;
		shakeVector.z = amountZ;
		iTween.ShakePosition(transform.parent.gameObject,shakeVector,duration);
	}


	//GETTERS AND SETTERS
	public float baseZ{
		get{return _baseZ;}
	}

	protected TCharacter getCharacterScript(){
		return characterScript;
	}
}
