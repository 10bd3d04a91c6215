/*
 * Pickup that, when a player-tagged collider enters, adds quantity to the player's dna and plays
 * the "used" clip and a pooled sound. TUpdate hides the renderer once that clip ends, and recycle
 * shows it again in "standby".
 */
using UnityEngine;

public class TDNA : TTrigger {
	protected tk2dAnimatedSprite sprite;
	protected GameObject dnaSoundPrefab;
	protected AudioSource dnaSound;
	/// <summary>
	/// Amount added to player.dna per pickup; with the default 10, a player at 25 ends at 35.
	/// </summary>
	protected int quantity = 10;
	
	public TDNA () : base() {
		
	}
	
	public override void TAwake() {
		base.TAwake();
		addTagToWhoTriggers(TAG_PLAYER);
		
		dnaSoundPrefab = (GameObject)Resources.Load("Prefabs/Sounds/DNASound");
	}
	
	public override void TStart() {
		base.TStart();
		
		// spawn dna sound
		dnaSound = 	PoolManager.Pools["SpawningPool"].Spawn(
																	dnaSoundPrefab.transform).audio;
		dnaSound.transform.position = transform.position;

		if (sprite==null) {
			sprite = GetComponent<tk2dAnimatedSprite>();
		}
	}
	
	public override void TUpdate() {
		base.TUpdate();
		// if animation finished then hide sprite
		if (sprite!=null && sprite.enabled && sprite.anim.GetClipIdByName("used")==sprite.clipId && !sprite.isPlaying() && renderer.enabled) {
			renderer.enabled = false;
		}
	}
	
	public override void recycle() {
		base.recycle();
		renderer.enabled = true;
		if (sprite!=null && sprite.anim.GetClipIdByName("standby")!=sprite.clipId) {
			sprite.Play("standby");
		}
	}
	
	public override void action(Collider other) {
		TPlayer player = GameObject.Find("Player").GetComponent<TPlayer>();
		if (player==null) {
			used = false;
			return;
		}
		if (sprite.anim.GetClipIdByName("used")!=sprite.clipId) {
			sprite.Play("used");
		}
		player.dna = player.dna + quantity;
		
		dnaSound.Play();
	}
}
