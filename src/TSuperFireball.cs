/*
 * Pooled fireball that grows in x and y from 0 to full size over 0.2 seconds each time it is
 * spawned, driven by an iTween value tween, and plays its audio. Its z scale is kept unchanged
 * throughout.
 */
using UnityEngine;

public class TSuperFireball : MonoBehaviour
{    
    protected FlixelPhysics fPhysics;
    protected Vector3 scaleT;
    
    public TSuperFireball()
    {
        
    }
    
    private void Start()
    {
        this.fPhysics = GetComponent<FlixelPhysics>();
        
        // Starts collapsed in x and y, before the first spawn's tween runs.
        this.scaleT = new Vector3(0,0,transform.localScale.z);
        transform.localScale = this.scaleT;
    }
    
    	    
    /* EVENTS *////////////////////
    private void OnSpawned()
    {
        this.scaleT.x = 0;
        this.scaleT.y = 0;
        this.scaleT.z = transform.localScale.z;
        transform.localScale = this.scaleT;
    
        // Each step passes a value from 0 to 1 to updateScaleHandler, and completedScaleHandler
        // runs when the 0.2 second tween ends.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.2f, "onupdatetarget", this.gameObject,  "onupdate",  "updateScaleHandler", "oncompletetarget",  this.gameObject, "oncomplete", "completedScaleHandler"));
       
        this.audio.Play();
    }
    
    public void updateScaleHandler(float scale)
    {
        this.scaleT.x = scale;
        this.scaleT.y = scale;
        this.scaleT.z = transform.localScale.z;
        transform.localScale = this.scaleT;
    }
    public void completedScaleHandler()
    {
        // Fixes x and y at exactly 1 once the tween is done.
        this.scaleT.x = 1;
        this.scaleT.y = 1;
        this.scaleT.z = transform.localScale.z;
        transform.localScale = this.scaleT;
    }
    
    //UNITY EVENTS
    private void Update()
    {
    }    
}
