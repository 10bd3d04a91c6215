/*
 * Player-tagged trigger that moves the main camera's CameraManager to this trigger's offset when a
 * collider with a TCharacter enters. It calls changeOffset with 1f as the last argument, and only
 * when the manager's offset differs from this one.
 */
using UnityEngine;

public class TCameraZoomer : TTrigger
{
    /// <summary>
    /// Bound applied once in TAwake to offset.z in both directions.
    /// </summary>
    protected const float Z_LIMIT = 3f;
    
    public Vector3 offset;
    
    public TCameraZoomer()
    {
    
    }
    
    public override void TAwake()
    {
        base.TAwake();
        
        this.addTagToWhoTriggers(TTrigger.TAG_PLAYER);

        // Clamps offset.z to the range -3 to 3: for example, 5 becomes 3 and -4 becomes -3. Values
        // assigned to offset after TAwake are not clamped.
        if(this.offset.z > Z_LIMIT)
        {
            this.offset.z = Z_LIMIT;
        }
        else if(this.offset.z < -Z_LIMIT)
        {
            this.offset.z = -Z_LIMIT;        
    	}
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
        TCharacter character = other.GetComponent<TCharacter>();
        
        if(character == null)
        {
            this.used = false;
            return;
        }
        
        CameraManager cManager = Camera.main.GetComponent<CameraManager>();
        
        if(cManager != null)
        {
            // Unity's Vector3 inequality is approximate, so an offset that is already in place is
            // not requested again.
            if(cManager.offset != this.offset)
            {
                cManager.changeOffset(this.offset.x, this.offset.y, this.offset.z, 1f);
 			}
   		}
        else
        {
            print("camera not found for zoom");
            return;
        }
       
    }
 }
