using UnityEngine;

/// <summary>
/// Destructible statue; physics stays off after recycling.
/// </summary>
public class TStatue : TUnit
{
    public TStatue()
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
        // Reads the shared statue stats from UnitDataManager.
        return GameObject.Find("UnitDataManager").GetComponent<TUnitDataManager>().statueData;
    }
}
