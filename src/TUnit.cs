/*
 * Base for pooled enemy units. TAwake caches components, saves the starting rotations, and loads
 * the data returned by the getUnitData override. recycle puts the unit back at its parent's
 * origin, restores its physics and destructor values from that data, and reactivates it.
 */
using UnityEngine;

public class TUnit : TRecyclableObject {
	protected TUnitDataManager unitDataManager;
	protected TEnemyDestructor destructorScript;
	protected FlixelPhysics physicsScript;
	protected Quaternion savedRotation;
	protected Quaternion savedRotationParent;
	protected int savedLayer;
	protected CharacterController controller;
	protected TUnitData data;

	/// <summary>
	/// Restores the pooled unit: data is copied into the destructor after its recycle, so the loaded
	/// values win over the baseline recycle restores.
	/// </summary>
	public override void recycle() {
		base.recycle();
		// savedLayer is set by saveForRecycle, which TAwake calls after loading the data.
		gameObject.layer = savedLayer;
		transform.localPosition = Vector3.zero;
		transform.localRotation = savedRotation;
		transform.parent.localRotation = savedRotationParent;
		renderer.enabled = true;
		physicsScript.copyFrom (data.flixelPhysicsData);
		if (destructorScript != null) {
			destructorScript.recycle();
			destructorScript.copyFrom (data.enemyDestructorData);
		}
		// After the destructor's recycle, which hides a unit still flying off from its last pass.
		transform.parent.gameObject.SetActiveRecursively(true);
		if (rigidbody != null && !rigidbody.isKinematic) {
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
		}
		if (controller != null) {
			controller.detectCollisions = true;
		}
	}
	public override void TAwake() {
		base.TAwake();
		unitDataManager = GameObject.Find("UnitDataManager").GetComponent<TUnitDataManager>();
		physicsScript = GetComponentInChildren<FlixelPhysics>();
		destructorScript = transform.parent.GetComponentInChildren<TEnemyDestructor>();
		controller = GetComponent<CharacterController>();
		savedRotation = transform.localRotation;
		savedRotationParent = transform.parent.localRotation;
		data = getUnitData();
		loadUnitData(data);
		saveForRecycle();
	}

	//override me
	public virtual TUnitData getUnitData() {
		print ("OVERRIDE ME: " + this);
		return null;
	}

	public virtual void loadUnitData(TUnitData data) {
		if (data == null) {
			print ("DATA NULL: " + this);
			return;
		}
	}

	public void saveForRecycle() {
		savedLayer = gameObject.layer;
	}
	public override void TStart()
	{
		base.TStart();
	}
	public override void TUpdate() {
		base.TUpdate();
	}
	public override void TFixedUpdate() {
		base.TFixedUpdate();
	}
	/// <summary>
	/// Hook called by the destructor's objectFinished; it does nothing here.
	/// </summary>
	public virtual void killUnit() {
	}
}
