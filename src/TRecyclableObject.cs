/*
 * Adds a virtual recycle hook that TSection calls on respawn. The overrides only forward to
 * TObject.
 */
using UnityEngine;

public class TRecyclableObject : TObject {



	public virtual void recycle(){

	}

	public override void TAwake(){
		base.TAwake();
	}
	public override void TStart(){
		base.TStart();
	}
	public override void TUpdate(){
		base.TUpdate();
	}
	public override void TFixedUpdate(){
		base.TFixedUpdate();
	}
}
