/*
 * Forwards Unity's Awake, Start, Update, FixedUpdate and trigger-enter messages to virtual
 * T-prefixed methods, so subclasses override those instead.
 */
using UnityEngine;

public class TObject : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		TAwake();
	}

	public virtual void TAwake () {
		
	}
	
	
	void Start () {
		TStart();
	}
	public virtual void TStart(){
		
	}
	
	
	void Update () {
		TUpdate();
	}
	public virtual void TUpdate () {
		
	}

	void FixedUpdate () {
		TFixedUpdate();
	}
	public virtual void TFixedUpdate () {
		
	}

	public void OnTriggerEnter(Collider other){
		TOnTriggerEnter(other);
	}

	public virtual void TOnTriggerEnter (Collider other) {

	}
}
