/*
 * Static TUnit whose recycle turns its physics off. getUnitData reads bigBuildingData from the
 * UnitDataManager object, which it finds by name on every call.
 */
using UnityEngine;

public class TBigBuilding : TUnit
{
    public TBigBuilding()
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
        return GameObject.Find("UnitDataManager").GetComponent<TUnitDataManager>().bigBuildingData;
    }
}
