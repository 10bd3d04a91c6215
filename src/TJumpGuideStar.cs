/*
 * Player-tagged trigger that asks the entering TCharacter to create a jump guide star; colliders
 * without TCharacter reset used, so a later entry can still fire.
 */
using UnityEngine;

public class TJumpGuideStar : TTrigger {
	public TJumpGuideStar () : base() {
		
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
		character.createJumpGuideStar();
	}
}
