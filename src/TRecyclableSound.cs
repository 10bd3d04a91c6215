/*
 * Despawns itself to the spawning pool once its audio stops playing.
 */
using UnityEngine;

public class TRecyclableSound : MonoBehaviour {

	void Start () {
	}

	void OnSpawned(){
	}

	void Update () {
		if (!audio.isPlaying){
			PoolManager.Pools["SpawningPool"].Despawn(transform);
		}
	}
}
