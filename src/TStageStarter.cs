using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Begins the stage: initializes every section manager of the scene, waits until each has its
/// first sections ready, then starts them together.
/// </summary>
public class TStageStarter : MonoBehaviour {

	protected List<TSectionManager> managers = new List<TSectionManager>();

	void Start() {
		foreach (TSectionManager manager in FindObjectsOfType(typeof(TSectionManager))) {
			manager.init();
			managers.Add(manager);
		}
	}

	void Update() {
		// A manager destroyed for quality in init is gone from the next frame on.
		managers.RemoveAll(manager => manager == null);
		foreach (TSectionManager manager in managers) {
			if (!manager.initialized) return;
		}
		foreach (TSectionManager manager in managers) {
			manager.startGame();
		}
		enabled = false;
	}
}
