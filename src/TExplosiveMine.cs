/*
 * Floating mine TUnit. Each recycle turns its physics off and starts a looping iTween value from 0
 * to 0.25 over 2 seconds, ping-ponging back and forth, which moves its local y through
 * updateYPosition. killUnit stops the tween. Its settings come from airMineData.
 */
using UnityEngine;

public class TExplosiveMine : TUnit
{
    protected Vector3 positionT;

    public TExplosiveMine()
    {
    }
    
    public override void recycle()
    {
        base.recycle();
        
        this.physicsScript.physicsEnabled = false;
        
        playTween();
    }
    
    public override TUnitData getUnitData()
    {
        return GameObject.Find("UnitDataManager").GetComponent<TUnitDataManager>().airMineData;
    }
    
    public override void TStart()
    {
        base.TStart();
        positionT = this.transform.localPosition;
    }

    public override void killUnit()
    {
        iTween.Stop(this.gameObject);
    }

    protected void playTween()
    {
        // Each tween step sends updateYPosition a value near 0 to 0.25, and easeInOutBack can
        // overshoot that range. Local y is replaced outright, so the bob centres near local y = 0,
        // not near the position stored in TStart.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 0.25f, "time", 2f, "onupdatetarget", this.gameObject,  "onupdate",  "updateYPosition",  "easetype", iTween.EaseType.easeInOutBack, "looptype", iTween.LoopType.pingPong));
    }
    
    public void updateYPosition(float yPos)
    {
        this.positionT.x = this.transform.localPosition.x;
        this.positionT.y = yPos;
        this.positionT.z = this.transform.localPosition.z;
            
        this.transform.localPosition = this.positionT;
    }
    
    public override void TUpdate()
    {
        base.TUpdate();
    }
}
