// Stand-in for the spawn-pool library: SpawnPoolsDict (pools by name), SpawnPool (a component
// that registers itself under its GameObject's name and keeps instances of prefabs to reuse) and
// PrefabPool (one prefab and how many instances to preload). The game reaches the pools through
// its own PoolManager.Pools, which lives in the game's assembly, so the dictionary reads a static
// registry that each live SpawnPool adds itself to in Awake and leaves in OnDestroy.
using System.Collections.Generic;
using UnityEngine;

public class SpawnPoolsDict {
	static Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

	/// <summary>The live pool of that name; a missing or destroyed one throws KeyNotFoundException.</summary>
	public SpawnPool this[string name] {
		get {
			SpawnPool pool;
			if (!pools.TryGetValue(name, out pool) || pool == null) throw new KeyNotFoundException("No spawn pool named " + name);
			return pool;
		}
	}

	internal static void add(SpawnPool pool) { pools[pool.name] = pool; }
	internal static void remove(SpawnPool pool) {
		SpawnPool found;
		if (pools.TryGetValue(pool.name, out found) && ReferenceEquals(found, pool)) pools.Remove(pool.name);
	}
}

public class PrefabPool {
	public Transform prefab;
	public int preloadAmount;
	internal List<Transform> spawned = new List<Transform>();
	internal List<Transform> despawned = new List<Transform>();

	public PrefabPool(Transform prefab) { this.prefab = prefab; }
}

/// <summary>
/// Instances are children of the pool. Spawn reuses a despawned instance of the prefab, else
/// instantiates one, reactivates it whole and sends OnSpawned through its hierarchy; Despawn sends
/// OnDespawned through the hierarchy, puts it back under the pool and deactivates it whole.
/// </summary>
public class SpawnPool : MonoBehaviour {
	List<PrefabPool> prefabPools = new List<PrefabPool>();

	void Awake() { SpawnPoolsDict.add(this); }
	void OnDestroy() { SpawnPoolsDict.remove(this); }

	/// <summary>Registers the prefab and preloads preloadAmount inactive instances.</summary>
	public void CreatePrefabPool(PrefabPool pool) {
		prefabPools.Add(pool);
		for (int i = 0; i < pool.preloadAmount; i++) {
			Transform instance = (Transform)Instantiate(pool.prefab);
			instance.parent = transform;
			instance.gameObject.SetActiveRecursively(false);
			pool.despawned.Add(instance);
		}
	}

	/// <summary>At the prefab's own position and rotation, as Instantiate places a copy.</summary>
	public Transform Spawn(Transform prefab) { return Spawn(prefab, prefab.position, prefab.rotation); }
	public Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation) {
		PrefabPool pool = poolOf(prefab);
		if (pool == null) {
			pool = new PrefabPool(prefab);
			CreatePrefabPool(pool);
		}
		pool.despawned.RemoveAll(t => t == null);
		Transform instance;
		if (pool.despawned.Count > 0) {
			instance = pool.despawned[0];
			pool.despawned.RemoveAt(0);
		} else instance = (Transform)Instantiate(prefab);
		instance.parent = transform;
		instance.position = position;
		instance.rotation = rotation;
		pool.spawned.Add(instance);
		instance.gameObject.SetActiveRecursively(true);
		broadcast(instance, "OnSpawned");
		return instance;
	}

	/// <summary>Does nothing for an instance this pool has not spawned.</summary>
	public void Despawn(Transform instance) {
		PrefabPool pool = poolWith(instance);
		if (pool == null) return;
		pool.spawned.Remove(instance);
		broadcast(instance, "OnDespawned");
		instance.parent = transform;
		instance.gameObject.SetActiveRecursively(false);
		pool.despawned.Add(instance);
	}

	public bool IsSpawned(Transform instance) { return poolWith(instance) != null; }

	/// <summary>The prefab if this pool has a PrefabPool for it, else null.</summary>
	public Transform GetPrefab(Transform prefab) {
		PrefabPool pool = poolOf(prefab);
		return pool != null ? pool.prefab : null;
	}

	PrefabPool poolOf(Transform prefab) {
		foreach (PrefabPool pool in prefabPools) if (pool.prefab == prefab) return pool;
		return null;
	}
	PrefabPool poolWith(Transform instance) {
		if (instance == null) return null;
		foreach (PrefabPool pool in prefabPools) if (pool.spawned.Contains(instance)) return pool;
		return null;
	}
	static void broadcast(Transform root, string message) {
		foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) t.gameObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
	}
}
