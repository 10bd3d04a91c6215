/*
 * When a player-tagged character enters, spawns objectForSpawn from the shared pool and calls
 * recycle on the first TRecyclableObject in its hierarchy, so the reused instance starts reset.
 */
using UnityEngine;

public class TSpawner : TTrigger {
	
	public GameObject objectForSpawn;
	
	public TSpawner () : base() {
		
	}
	
	public override void recycle () {
		base.recycle();
	}
	
	public override void TAwake() {
		base.TAwake();
		addTagToWhoTriggers(TAG_PLAYER);
	}
	
	public override void TUpdate() {
		base.TUpdate();
	}
	
	public override void action(Collider other) {
		TCharacter character = other.GetComponent<TCharacter>();
		if (character==null) {
			used = false;
			return;
		}
		if (objectForSpawn!=null) {
			
			Transform spawned = PoolManager.Pools["SpawningPool"].Spawn(objectForSpawn.transform);
			TRecyclableObject recObj = spawned.GetComponentInChildren<TRecyclableObject>();
			if (recObj!=null) {
				recObj.recycle();
			}
			
		} else {
			// A missing prefab only logs, and used stays set, so later entries do not retry.
			print("Invalid Object For Spawn: " + this);
		}
	}
}
