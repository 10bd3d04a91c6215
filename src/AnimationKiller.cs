/*
 * Plays the sprite's current clip when a pooled object is spawned, along with a random sound from
 * soundPrefabs, then each frame despawns the object back to "SpawningPool" once the clip has
 * stopped.
 */
using UnityEngine;

public class AnimationKiller : MonoBehaviour
{

    protected tk2dAnimatedSprite sprite;
    public GameObject[] soundPrefabs;

    // Use this for initialization
    void Start()
    {
        sprite = GetComponent<tk2dAnimatedSprite>();

    }

    void OnSpawned()
    {
        if (sprite == null)
        {
            sprite = GetComponent<tk2dAnimatedSprite>();
        }

        // Only a stopped clip is restarted, so the sound plays only when playback begins here.
        if (!sprite.isPlaying())
        {
            sprite.Play(sprite.clipId);
            playRandomSound();
        }
    }

    void playRandomSound()
    {
        if (soundPrefabs != null && soundPrefabs.Length > 0)
        {
            AudioSource sound = PoolManager.Pools["SpawningPool"].Spawn(soundPrefabs[Random.Range(0, soundPrefabs.Length)].transform).audio;
            sound.transform.position = gameObject.transform.position;
            sound.Play();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!sprite.isPlaying())
        {
            PoolManager.Pools["SpawningPool"].Despawn(gameObject.transform);
        }
    }
}
