/*
 * Keeps spawning flying units from the "SpawningPool" pool at this object's position, at random
 * gaps of 0.1 to 0.2 seconds. Each unit is a random prefab from flyingUnitsPrefabs, parented under
 * the "IntroObjects" object looked up once in Start. A random pooled sound may also play at the
 * same spot.
 */
using System;
using UnityEngine;

public class TFlyingUnitSpawner : MonoBehaviour
{
    public GameObject[] flyingUnitsPrefabs;
    protected float spawnTick;
    protected float spawnTickMax = 0.2f;
    protected float spawnTickMin = 0.1f;
    protected float spawnTimer;
    public GameObject[] soundPrefabs;
    protected GameObject introObjects;

    private void Start()
    {
        this.spawnTimer = 0f;
        this.spawnTick = UnityEngine.Random.Range(this.spawnTickMin, this.spawnTickMax);
        this.introObjects = GameObject.Find("IntroObjects");
    }

    private void Update()
    {
        this.spawnTimer += Time.deltaTime;
        // After each spawn the timer goes back to zero and a new gap is drawn. Any time beyond the
        // gap is dropped rather than carried over.
        if (this.spawnTimer > this.spawnTick)
        {
            this.spawnFlyingUnit();
            this.spawnTimer = 0f;
            this.spawnTick = UnityEngine.Random.Range(this.spawnTickMin, this.spawnTickMax);
        }
    }

    public void spawnFlyingUnit()
    {
        // With no unit prefabs nothing spawns, and no sound plays either.
        if (this.flyingUnitsPrefabs.Length != 0)
        {
            GameObject unitPrefab = this.flyingUnitsPrefabs[UnityEngine.Random.Range(0, this.flyingUnitsPrefabs.Length)];
            Transform unit = PoolManager.Pools["SpawningPool"].Spawn(unitPrefab.transform);
            unit.position = base.transform.position;
            unit.parent = this.introObjects.transform;
            // A sound is optional: a null or empty soundPrefabs array only skips the sound.
            if ((this.soundPrefabs != null) && (this.soundPrefabs.Length > 0))
            {
                // The sound prefab is spawned from the same pool and played through its
                // AudioSource component.
                AudioSource source = PoolManager.Pools["SpawningPool"].Spawn(this.soundPrefabs[UnityEngine.Random.Range(0, this.soundPrefabs.Length)].transform).audio;
                source.transform.position = base.transform.position;
                source.Play();
            }
        }
    }
}
