/*
 * Spawns the assigned object from the shared "SpawningPool" pool when a player-tagged collider
 * sets off this trigger. If no object is assigned, it prints a message and spawns nothing.
 */
using UnityEngine;

public class DoodadSpawnerTrigger : TTrigger
{
    public GameObject objectForSpawn;

    public DoodadSpawnerTrigger()
    {
    
    }
    
    public override void TAwake()
    {
        base.TAwake();
        
        this.addTagToWhoTriggers(TTrigger.TAG_PLAYER);
    }
    
    public override void TUpdate()
    {
        base.TUpdate();
    }
    
    public override void recycle()
    {
        base.recycle();
    }
    
    public override void action(Collider other)
    {
        if(objectForSpawn != null)
        {
            PoolManager.Pools["SpawningPool"].Spawn(this.objectForSpawn.transform);
        }
        else
        {
            print("Invalid Object For Spawn: " + this);
        }
    }
}
