using UnityEngine;

/// <summary>
/// Integrates velocity, acceleration and drag on each fixed step. Moves through an attached
/// CharacterController when there is one, otherwise writes transform.position directly, so a
/// rigidbody alone only enables the update and is not driven by it.
/// </summary>
[AddComponentMenu("Belnotra Utils/FlixelPhysics")]
//! helper class to implement Flixel API used in animation parameters.
//! see http://flixel.org/docs/physics.html for more details about class usage.
public class FlixelPhysics : MonoBehaviour {

	/* Physics member definitions */
	[HideInInspector]public	float _gravity;				//! gravity force applied every frame and accumulated by physics velocity
	[HideInInspector]public	float velocityX;			//! does attribute [from flixel] linear motion velocity on X axis
	[HideInInspector]public	float velocityY;			// [from flixel] linear motion velocity on Y axis
	[HideInInspector]public	float velocityZ;			// [from flixel] linear motion velocity on Z axis
	[HideInInspector]public	float accelerationX;		//! does atribute [from flixel] rate of velocity change in X axis
	[HideInInspector]public	float accelerationY;		// [from flixel] rate of velocity change in Y axis
	[HideInInspector]public	float accelerationZ;		// [from flixel] rate of velocity change in Z axis
	[HideInInspector]public	float dragX;				//! does atribute [from flixel] define x depth for drag;
	[HideInInspector]public	float dragY;				// [from flixel] define y depth for drag;
	[HideInInspector]public	float dragZ;				// [from flixel] define z depth for drag;
	[HideInInspector]public	float angle;				//! does attribute [from flixel] rotation of the object in degrees, in counter-clockwise direction
	[HideInInspector]public	float angularVelocity;		//! does attribute [from flixel] change of angle in counter-clockwise degrees per second
	[HideInInspector]public	float angularAcceleration;	//! does attribute [from flixel] rotation velocity change in counter-clockwise degrees per second
	[HideInInspector]public	float angularDrag;			//! does attribute [from flixel] rotation drag

	/// <summary>
	/// These wide default bounds leave velocity effectively unclamped unless they are set lower.
	/// </summary>
	[HideInInspector]public	float minVelocityX = -TUtils.DEFAULT_MIN_MAX_VALUE; //! does attribute [from flixel] minimum limit of change velocity by acceleration in X axis limit terminal velocity 
	[HideInInspector]public	float minVelocityY = -TUtils.DEFAULT_MIN_MAX_VALUE; // [from flixel] minimum limit of change velocity by acceleration in Y axis limit terminal velocity 
	[HideInInspector]public	float minVelocityZ = -TUtils.DEFAULT_MIN_MAX_VALUE; // [from flixel] minimum limit of change velocity by acceleration in Z axis limit terminal velocity 
	[HideInInspector]public	float maxVelocityX = TUtils.DEFAULT_MIN_MAX_VALUE;  //! does attribute [from flixel] maximum limit of change velocity by acceleration in X axis limit terminal velocity 
	[HideInInspector]public	float maxVelocityY = TUtils.DEFAULT_MIN_MAX_VALUE;  // [from flixel] maximum limit of change velocity by acceleration in Y axis limit terminal velocity 
	[HideInInspector]public	float maxVelocityZ = TUtils.DEFAULT_MIN_MAX_VALUE;  // [from flixel] maximum limit of change velocity by acceleration in Z axis limit terminal velocity 
	[HideInInspector]public	float minAngular = -TUtils.DEFAULT_MIN_MAX_VALUE;   //! does attribute [from flixel] minimum allowed value for angularVelocity
	[HideInInspector]public	float maxAngular = TUtils.DEFAULT_MIN_MAX_VALUE;    //! does attribute [from flixel] maximum allowed value for angularVelocity
	[HideInInspector]public	bool physicsEnabled = true;   //! enables physics updates if true

	protected	Vector3 		movement;
	protected	CharacterController	controller;

	// Use this for initialization
	public void Start ()
	{
		controller = GetComponent<CharacterController>();
		movement = new Vector3();
	}

	// Update is called once per frame
	public void Update () {
		
	}

	public void FixedUpdate()
	{
		// Nothing moves unless a CharacterController or rigidbody is attached, even when
		// physicsEnabled is true. Inside FixedUpdate, Time.deltaTime is the fixed step length.
		if (controller != null || rigidbody!=null) {
			if (physicsEnabled) {
				updateMotion ();
			}
		}
	}

	/// <summary>
	/// Mirrors copyTo field for field. A field added here must also be added to copyTo and
	/// FlixelPhysicsData, or it is lost in round trips.
	/// </summary>
	public void copyFrom(FlixelPhysicsData source)
	{
		// Assigned through the property, which writes _gravity.
		gravity = source.gravity;
		velocityX = source.velocityX;
		velocityY = source.velocityY;
		velocityZ = source.velocityZ;
		accelerationX = source.accelerationX;
		accelerationY = source.accelerationY;
		accelerationZ = source.accelerationZ;
		dragX = source.dragX;
		dragY = source.dragY;
		dragZ = source.dragZ;
		minVelocityX = source.minVelocityX;
		minVelocityY = source.minVelocityY;
		minVelocityZ = source.minVelocityZ;
		maxVelocityX = source.maxVelocityX;
		maxVelocityY = source.maxVelocityY;
		maxVelocityZ = source.maxVelocityZ;
		angle = source.angle;
		angularVelocity = source.angularVelocity;
		angularAcceleration = source.angularAcceleration;
		angularDrag = source.angularDrag;
		minAngular = source.minAngular;
		maxAngular = source.maxAngular;
		physicsEnabled = source.physicsEnabled;
	}

	public void copyTo(FlixelPhysicsData container)
	{
		container.gravity = gravity;
		container.velocityX = velocityX;
		container.velocityY = velocityY;
		container.velocityZ = velocityZ;
		container.accelerationX = accelerationX;
		container.accelerationY = accelerationY;
		container.accelerationZ = accelerationZ;
		container.dragX = dragX;
		container.dragY = dragY;
		container.dragZ = dragZ;
		container.minVelocityX = minVelocityX;
		container.minVelocityY = minVelocityY;
		container.minVelocityZ = minVelocityZ;
		container.maxVelocityX = maxVelocityX;
		container.maxVelocityY = maxVelocityY;
		container.maxVelocityZ = maxVelocityZ;
		container.angle = angle;
		container.angularVelocity = angularVelocity;
		container.angularAcceleration = angularAcceleration;
		container.angularDrag = angularDrag;
		container.minAngular = minAngular;
		container.maxAngular = maxAngular;
		container.physicsEnabled = physicsEnabled;
	}

	protected void updateMotion() {
		float velocityDelta;
		float displacement; 
		float angleDelta;
		
		angleDelta = 0;
		// Reset every step so that movement holds only this step's displacement.
		movement.x = 0;
		movement.y = 0;
		movement.z = 0;
		
		// Half the velocity change is applied before the displacement and half after, so the step
		// uses the average of the old and new velocity. Example: velocity 10 with a computed
		// velocity of 20 gives a delta of 5, so the step moves by 15 × deltaTime and velocity ends
		// at 20.
		velocityDelta = (TUtils.computeVelocity(angularVelocity,angularAcceleration,angularDrag,minAngular,maxAngular) - angularVelocity)/2;
		angularVelocity += velocityDelta;
		angleDelta += angularVelocity*Time.deltaTime;
		angularVelocity += velocityDelta;
		
		velocityDelta = (TUtils.computeVelocity(velocityX,accelerationX,dragX,minVelocityX,maxVelocityX) - velocityX)/2;
		velocityX += velocityDelta;
		displacement = velocityX*Time.deltaTime;
		velocityX += velocityDelta;
		movement.x += displacement;
		
		// Only the Y axis passes gravity into the velocity computation.
		velocityDelta = (TUtils.computeVelocity(velocityY,accelerationY,dragY,minVelocityY,maxVelocityY,gravity) - velocityY)/2;
		velocityY += velocityDelta;
		displacement = velocityY*Time.deltaTime;
		velocityY += velocityDelta;
		
		movement.y += displacement;
		
		velocityDelta = (TUtils.computeVelocity(velocityZ,accelerationZ,dragZ,minVelocityZ,maxVelocityZ) - velocityZ)/2;
		velocityZ += velocityDelta;
		displacement = velocityZ*Time.deltaTime;
		velocityZ += velocityDelta;

		movement.z += displacement;
		if (controller != null) {
			// Move is skipped when there is no displacement.
			if (movement != Vector3.zero) {
				controller.Move (movement);
			}
			if (angleDelta != 0) {
				controller.transform.RotateAround (Vector3.back, angleDelta * Mathf.Deg2Rad);
			}
		} else {
			if (movement != Vector3.zero) {
				transform.position = movement + transform.position;
			}
			if (angleDelta != 0) {
				transform.RotateAround (Vector3.back, angleDelta * Mathf.Deg2Rad);
			}
		}
	}

	public float gravity {
		get { 
			return _gravity;
		} 
		set {
			_gravity = value;
		}
	}

}

/// <summary>
/// Serializable snapshot of every FlixelPhysics setting, filled by copyTo and applied by copyFrom.
/// Its defaults match the component's.
/// </summary>
[System.Serializable]
public class FlixelPhysicsData
{
	public	FlixelPhysicsData () {}
	public float gravity;
	public float velocityX;
	public float velocityY;
	public float velocityZ;
	public float accelerationX;
	public float accelerationY;
	public float accelerationZ;
	public float dragX;
	public float dragY;
	public float dragZ;
	public float angle;
	public float angularVelocity;
	public float angularAcceleration;
	public float angularDrag;
	public	float minVelocityX = -TUtils.DEFAULT_MIN_MAX_VALUE;
	public	float minVelocityY = -TUtils.DEFAULT_MIN_MAX_VALUE;
	public	float minVelocityZ = -TUtils.DEFAULT_MIN_MAX_VALUE;
	public	float maxVelocityX = TUtils.DEFAULT_MIN_MAX_VALUE;
	public	float maxVelocityY = TUtils.DEFAULT_MIN_MAX_VALUE;
	public	float maxVelocityZ = TUtils.DEFAULT_MIN_MAX_VALUE;
	public	float minAngular = -TUtils.DEFAULT_MIN_MAX_VALUE;
	public	float maxAngular = TUtils.DEFAULT_MIN_MAX_VALUE;
	public	bool physicsEnabled = true;
}
