/*
 * Player-tagged trigger that copies the world position of its child named "checkpoint" into the
 * entering TCharacter's checkpoint. The child is found once, in TAwake. Colliders without a
 * TCharacter set used back to false and change nothing.
 */
using UnityEngine;

public class TCheckpoint : TTrigger
{	
    protected Transform start;
    
    public TCheckpoint()
    {
    
    }
    
    public override void recycle()
    {
        base.recycle();
    }
    
    public override void TAwake()
    {
        base.TAwake();
        
        this.addTagToWhoTriggers(TTrigger.TAG_PLAYER);
        start = TUtils.findChild(this.gameObject, "checkpoint").transform;
    }
    	
    public override void TUpdate()
    {
        base.TUpdate();
    }
    
    public override void action(Collider other)
    {
        TCharacter character = other.GetComponent<TCharacter>();
        
        if(character == null)
        {
            this.used = false;
            return;
        }
        // The checkpoint is written one component at a time, so the character keeps its own vector
        // value.
        character.checkpoint.x = this.start.position.x;
        character.checkpoint.y = this.start.position.y;
        character.checkpoint.z = this.start.position.z;
    }
}
