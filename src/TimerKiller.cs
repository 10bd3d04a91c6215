/*
 * On each spawn from the "SpawningPool" pool, starts a coroutine that returns this object to that
 * pool after timeToKill seconds.
 */
using System.Collections;
using UnityEngine;

public class TimerKiller : MonoBehaviour
{
    public float timeToKill = 0.25f;

    private void Start()
    {
    }

    /// <summary>
    /// The wait uses scaled time, so timeScale affects when the object is despawned.
    /// </summary>
    public IEnumerator delayedKill()
    {
        yield return new WaitForSeconds(this.timeToKill);
        PoolManager.Pools["SpawningPool"].Despawn(base.transform);
    }

    private void OnSpawned()
    {
        base.StartCoroutine(this.delayedKill());
    }

    private void Update()
    {
    }
}
