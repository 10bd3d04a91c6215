/*
 * Bounce pad that launches any player-tagged character entering it with forcedJump and plays the
 * "used" clip and a pooled sound. It fires on every entry, and each physics step it copies the
 * sprite's transform so the trigger follows the animated sprite.
 */
using UnityEngine;

public class TTrampoline : TTrigger {
	
	protected GameObject trampolineSprite;
	protected tk2dAnimatedSprite sprite;
	
	protected GameObject trampolineSoundPrefab;
	protected AudioSource trampolineSound;
	
	protected float jumpForce = 60f;
	
	public TTrampoline () : base() {
		
	}
	
	public override void recycle () {
		base.recycle();
	}
	
	public override void TAwake() {
		base.TAwake();
		addTagToWhoTriggers(TAG_PLAYER);
		// Makes TOnTriggerEnter leave used false, so every entry bounces, not just the first.
		disableAfterUse = false;
		trampolineSprite = TUtils.findChild(transform.parent.gameObject, "TrampolineSprite");
		sprite = trampolineSprite.GetComponent<tk2dAnimatedSprite>();
		
		trampolineSoundPrefab = (GameObject)Resources.Load("Prefabs/Sounds/TrampolineSound");
	}
	
	public override void TStart() {
		base.TStart();
		
		// spawn trampoline sound
		trampolineSound = 	PoolManager.Pools["SpawningPool"].Spawn(
																	trampolineSoundPrefab.transform).audio;
		trampolineSound.transform.position = transform.position;
	}
	
	public override void TUpdate () {
		base.TUpdate();
	}
	
	public override void TFixedUpdate () {
		base.TFixedUpdate();
		// Copies world position but local rotation and scale, tracking the sprite as it animates.
		if (transform.position!=trampolineSprite.transform.position) {
			transform.position = trampolineSprite.transform.position;
		}
		if (transform.localRotation!=trampolineSprite.transform.localRotation) {
			transform.localRotation = trampolineSprite.transform.localRotation;
		}
		if (transform.localScale!=trampolineSprite.transform.localScale) {
			transform.localScale = trampolineSprite.transform.localScale;
		}
	}
	
	public override void action(Collider other) {
		TCharacter character = other.GetComponent<TCharacter>();
		if (character==null) {
			used = false;
			return;
		}
		// Avoids restarting the sound when entries come in quick succession.
		if (!trampolineSound.isPlaying) {
			trampolineSound.Play();
		}
		sprite.Play("used");
		character.forcedJump(jumpForce);
	}
}
