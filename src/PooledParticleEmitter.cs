using UnityEngine;

public class PooledParticleEmitter : MonoBehaviour {
	void Awake () {
	
	}
	/// <summary>
	/// Emission is on while spawned and off while despawned, so pooled copies sit idle.
	/// </summary>
	void OnSpawned(){
		particleEmitter.emit = true;
	}
	void OnDespawned(){
		particleEmitter.emit = false;
	}
	// Update is called once per frame
	void Update () {
	
	}
}
