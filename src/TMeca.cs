/*
 * Static TUnit whose recycle turns its physics off. getUnitData reads mecaData from the
 * UnitDataManager object, found by name on each call.
 */
using UnityEngine;

public class TMeca : TUnit
{
    public TMeca()
    {
    }
    
    public override void TAwake()
    {
        base.TAwake();
    }
    
    public override void recycle()
    {
        base.recycle();
        
        this.physicsScript.physicsEnabled = false;
    }
    
    public override void TUpdate()
    {
        base.TUpdate();
    }

    public override TUnitData getUnitData()
    {
        return GameObject.Find("UnitDataManager").GetComponent<TUnitDataManager>().mecaData;
    }
}
