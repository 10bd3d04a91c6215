/*
 * Runs a short death effect for pooled units. On each spawn, a despawn timer starts and the flag
 * is cleared. The first Update after that launches the child FlixelPhysics with random spin and
 * velocity, zero gravity and a downward acceleration of 60, and the object returns to
 * "SpawningPool" after timeToKill seconds.
 */
using System;
using System.Collections;
using UnityEngine;

public class UnitDeathAnimation : MonoBehaviour
{
    protected bool flying;
    protected float minAngularVelocity = 5f;
    protected float maxAngularVelocity = 10f;
    protected float minVelocityX = 30f;
    protected float maxVelocityX = 70f;
    protected float minVelocityY = 10f;
    protected float maxVelocityY = 30f;
    public float timeToKill = 0.25f;

    private void Start()
    {
    }

    public IEnumerator delayedKill()
    {
        yield return new WaitForSeconds(this.timeToKill);
        PoolManager.Pools["SpawningPool"].Despawn(base.transform);
    }

    private void OnSpawned()
    {
        base.StartCoroutine(this.delayedKill());
        // Clearing the flag on each spawn lets a reused pooled object be launched again.
        this.flying = false;
    }

    public void sendFlying()
    {
        // Expects a FlixelPhysics component on this object or a child.
        FlixelPhysics physics = base.GetComponentInChildren<FlixelPhysics>();
        physics.angularVelocity = UnityEngine.Random.Range(this.minAngularVelocity, this.maxAngularVelocity);
        physics.velocityX = UnityEngine.Random.Range(this.minVelocityX, this.maxVelocityX);
        physics.velocityY = UnityEngine.Random.Range(this.minVelocityY, this.maxVelocityY);
        physics.gravity = 0f;
        physics.accelerationY = -60f;
    }

    private void Update()
    {
        // The flag makes the launch happen once per spawn instead of every frame.
        if (!this.flying)
        {
            this.sendFlying();
            this.flying = true;
        }
    }
}
