/*
 * Player-tagged trigger that asks the entering collider's TCharacter to create an attack guide
 * star. A collider without a TCharacter sets used back to false and changes nothing.
 */
using UnityEngine;

public class TAttackGuideStar : TTrigger
{
    public TAttackGuideStar()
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
        
        character.createAttackGuideStar();
    }
}
