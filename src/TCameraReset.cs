/*
 * Player-tagged trigger that calls resetCamera on the main camera's CameraManager when a collider
 * with a TCharacter enters. Other colliders set used back to false, and a missing CameraManager
 * only prints a message.
 */
using UnityEngine;

public class TCameraReset : TTrigger
{	
    public TCameraReset()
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
        TCharacter character = other.GetComponent<TCharacter>();
        
        if(character == null)
        {
            this.used = false;
            return;
        }
        
        // The manager is looked up on every activation rather than cached, so it is always the
        // main camera's current component.
        CameraManager cManager = Camera.main.GetComponent<CameraManager>();
        
        if(cManager != null)
        {
			cManager.resetCamera();
   		}
        else
        {
            print("camera not found for zoom");
            return;
        }
       
    }
 }
