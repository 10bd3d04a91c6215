/*
 * Tank TUnit that, during TUpdate and only while visible from the main camera, moves through
 * integer states. It spends two visible updates, then plays its aim clip, and afterwards restarts
 * shoot each time no clip is playing. Recycle turns its physics off, and settings come from
 * tankData.
 */
using UnityEngine;

public class TTank : TUnit
{
    protected int state;
    protected tk2dAnimatedSprite sprite;
    
    protected float waitTimer = 0f;
    protected float waitTick = 0.25f;
    
    public TTank()
    {
    }
    
    public override void TStart()
    {
        base.TStart();
        
        this.sprite = GetComponent<tk2dAnimatedSprite>();
        // The state is set to 0 only here in TStart, so the aim sequence starts from its beginning
        // only after TStart.
        this.state = 0;
    }
    
    public override void recycle()
    {
        base.recycle();
        
        this.physicsScript.physicsEnabled = false;
    }
    
    public override void TUpdate()
    {
        base.TUpdate();
        
        if(this.renderer.IsVisibleFrom(Camera.main))
        {
            switch(this.state)
            {
                // States 0 and 1 each use up one visible update, so aim starts on the third
                // visible update.
                case 0:
                    this.state = 1;
                
                break;
                
                case 1:
                    this.state = 2;
                break;
                
                case 2:
                    this.sprite.Play("aim");
                    this.state = 3;
                    break;
                
                case 3:
                    // After aim ends, shoot is played again each time the previous clip has
                    // stopped, which repeats it while the tank stays visible.
                    if(!this.sprite.isPlaying())
                    {
                        this.sprite.Play("shoot");
                    }
                   break;
           }
        }
    }

    public override TUnitData getUnitData()
    {
        return GameObject.Find("UnitDataManager").GetComponent<TUnitDataManager>().tankData;
    }
}
