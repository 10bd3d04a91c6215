/*
 * Compounds the entering character's speedMult by speedMult and reapplies velocity; passing two
 * default triggers gives 1.025 × 1.025 ≈ 1.0506.
 */
using UnityEngine;

public class TSpeedUpMult : TTrigger {
	
	public float speedMult = 1.025f;
	
	public TSpeedUpMult () : base() {
		
	}
	
	public override void TAwake() {
		base.TAwake();
		addTagToWhoTriggers(TAG_PLAYER);
	}
	
	public override void TUpdate() {
		base.TUpdate();
	}
	
	public override void recycle() {
		base.recycle();
	}
	
	public override void action(Collider other) {
		TCharacter character = other.GetComponent<TCharacter>();
		if (character==null) {
			used = false;
			return;
		}
		character.speedMult *= speedMult;
		character.setMovementVelocity();
	}
}
