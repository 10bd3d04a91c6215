/*
 * Enemy jet TUnit that makes two passes: one farther back, then a head-on attack. Each recycle
 * puts its parent object 20 units left of the camera at z = 1, flipped, at 0.75 scale and tinted,
 * then FixedUpdate steps through the states in order. First the jet crosses the screen tracking
 * camera height, then it hides once it leaves the view and waits attackTick seconds. It then
 * reappears full size 20 units right of the camera, level with the player and moving left, with a
 * pooled warning shown until it is seen, and attacks. killUnit returns the parent to the pool once
 * per recycle after more than deathTimerTick seconds off screen. The two sounds are spawned in
 * TStart and reused.
 */
using UnityEngine;

public class TKamikazeJet : TUnit
{
    public enum EKamikazeJetState{WAITING_FOR_SCREEN, WAITING_FOR_OUTSIDE_SCREEN, WAITING_FOR_ATTACK, PRE_ATTACK, ATTACK, DO_NOTHING};
    
    protected const float MAX_Y_OFFSET = 2f;
    /// <summary>
    /// Seconds the jet stays hidden in WAITING_FOR_ATTACK before the attack pass; the test is
    /// &gt;=, so exactly 1 second is enough.
    /// </summary>
    protected float attackTick = 1f;
    /// <summary>
    /// Off-screen seconds allowed in PRE_ATTACK and ATTACK before killUnit runs; the test is
    /// strictly greater.
    /// </summary>
    protected float deathTimerTick = 5f;
    
    /// <summary>
    /// Optional: if it is left unassigned, createWarning does nothing and the attack goes ahead
    /// without a warning.
    /// </summary>
    public GameObject warningPrefab;
    
    protected EKamikazeJetState state;
    protected tk2dAnimatedSprite sprite;
    protected TEnemyDestructor destructor;
    protected TCharacter character;
    
    /// <summary>
    /// Random height above camera y minus 1 for the first pass, chosen in putBack and applied by
    /// correctPositionY.
    /// </summary>
    protected float yOffset;
    protected float attackTime;
    protected float deathTimer;
    
    protected TKamikazeWarning warning;
    
    protected GameObject backSoundPrefab;
    protected GameObject frontSoundPrefab;
    
    protected AudioSource backSound;
    protected AudioSource frontSound;
    
    protected bool alive;
    
    public TKamikazeJet()
    {}
    	    
    public override void TAwake()
    {
        base.TAwake();

        this.sprite = GetComponent<tk2dAnimatedSprite>();
        // Expects a sibling named EnemyDestructor under the same parent; the jet moves and
        // despawns through that parent object.
        this.destructor = TUtils.findChild(this.transform.parent.gameObject, "EnemyDestructor").GetComponent<TEnemyDestructor>();

        this.backSoundPrefab = (GameObject)Resources.Load("Prefabs/Sounds/KamikazeJetBackSound");
        this.frontSoundPrefab = (GameObject)Resources.Load("Prefabs/Sounds/KamikazeJetFrontSound");
        
        this.getCharacter();
    }
    
    public override void TStart()
    {
        base.TStart();
        // Both sounds are taken from the pool once, here, and placed at the jet's starting
        // position; later passes only play them again.
        this.backSound = PoolManager.Pools["SpawningPool"].Spawn(this.backSoundPrefab.transform).audio;
        this.backSound.transform.position = this.transform.position;
        
        this.frontSound = PoolManager.Pools["SpawningPool"].Spawn(this.frontSoundPrefab.transform).audio;
        this.frontSound.transform.position = this.transform.position;
    }
        
    
    public override void recycle()
    {
        base.recycle();
        
        this.putBack();
        
        // Acceleration comes from the player's current x velocity plus 10: a player moving at 30
        // gives 40. The player character must already exist at this point.
        this.physicsScript.accelerationX = this.getCharacter().flixelPhysics.velocityX + 10;
        
        // State, alive and warning are reset on every recycle, so a pooled jet always begins again
        // with the first pass.
        this.state = EKamikazeJetState.WAITING_FOR_SCREEN;
        this.alive = true;
        
        this.warning = null;
    }
    
    protected void putBack()
    {
        Vector3 posT = this.transform.parent.position;
        posT.x = Camera.main.transform.position.x - 20f;
        
        // yOffset falls between 0 and 2; for example, camera y 5 and yOffset 1.5 place the parent
        // at y 5.5.
        this.yOffset = UnityEngine.Random.Range(0, MAX_Y_OFFSET);
        posT.y = Camera.main.transform.position.y - 1f + this.yOffset;
        posT.z = 1f;
        this.transform.parent.position = posT;
        
        // Negative x scale mirrors the sprite for the first pass, and 0.75 scale with the bluish
        // tint (0.75, 0.75, 1) marks that pass; putFront undoes all three.
        Vector3 localScaleT = this.transform.localScale;
        localScaleT.x = -0.75f;
        localScaleT.y = 0.75f;
        localScaleT.z = 0.75f;
        this.transform.localScale = localScaleT;
        
        Color colorT = this.sprite.color;
        colorT.r = 0.75f;
        colorT.g = 0.75f;
        colorT.b = 1f;
        this.sprite.color = colorT;
    }
    
    /// <summary>
    /// Attack placement: the parent goes 20 units right of the camera, level with the player, at z
    /// = -0.06, with unmirrored full scale and untinted color.
    /// </summary>
    protected void putFront()
    {
        Vector3 posT = this.transform.parent.position;
        posT.x = Camera.main.transform.position.x + 20f;
        posT.y = this.getCharacter().transform.position.y;
        posT.z = -0.06f;
        this.transform.parent.position = posT;

        Vector3 localScaleT = this.transform.localScale;
        localScaleT.x = 1f;
        localScaleT.y = 1f;
        localScaleT.z = 1f;
        this.transform.localScale = localScaleT;
        
        Color colorT = this.sprite.color;
        colorT.r = 1f;
        colorT.g = 1f;
        colorT.b = 1f;
        this.sprite.color = colorT;
    }
    
    /// <summary>
    /// Keeps the first pass at a fixed height relative to the camera while the jet waits to be
    /// seen.
    /// </summary>
    protected void correctPositionY()
    {
        Vector3 posT = this.transform.parent.position;
        posT.y = Camera.main.transform.position.y - 1f + this.yOffset;
        this.transform.parent.position = posT;
    }

    //UNITY EVENTS
    public override void TUpdate()
    {
        base.TUpdate();
    }

    public override void TFixedUpdate()
    {
        base.TFixedUpdate();
        
        switch(this.state)
        {
            case EKamikazeJetState.WAITING_FOR_SCREEN:
                this.correctPositionY();
    
                if(this.renderer.IsVisibleFrom(Camera.main))
                {
                    this.backSound.Play();
                    this.state = EKamikazeJetState.WAITING_FOR_OUTSIDE_SCREEN;
                }
                break;
                
            // Once the jet has been seen and then leaves the view, its motion stops, and
            // enableJet(false) hides it and turns off its collisions while the attack delay runs.
            case EKamikazeJetState.WAITING_FOR_OUTSIDE_SCREEN:
                if(!this.renderer.IsVisibleFrom(Camera.main))
                {
                    this.attackTime = 0f;

                    this.state = EKamikazeJetState.WAITING_FOR_ATTACK;
                    this.physicsScript.velocityX = 0;
                    this.physicsScript.accelerationX = 0;
                    
                    this.enableJet(false);
                }
                break;
                
            case EKamikazeJetState.WAITING_FOR_ATTACK:
                // attackTime was set to zero on the way into this state, so the wait always
                // measures from the moment the jet left the view.
                this.attackTime += Time.deltaTime;
                
                if(this.attackTime >= attackTick)
                {
                    // The jet becomes visible and collidable again, shows the warning, moves to
                    // the front and heads left at speed 20; deathTimer restarts for the off-screen
                    // checks that follow.
                    this.enableJet(true);
                    
                    this.createWarning();
        
                    this.putFront();
        
                    this.physicsScript.velocityX = -20f;
            
                    this.deathTimer = 0f;
                    
                    this.state = EKamikazeJetState.PRE_ATTACK;
                }
                break;

            case EKamikazeJetState.PRE_ATTACK:
                // Until it is seen, the jet keeps snapping to the player's current y so it arrives
                // in line with the player; if it stays unseen for more than deathTimerTick
                // seconds, it is killed instead.
                if(!this.renderer.IsVisibleFrom(Camera.main))
                {
                    Vector3 posT = this.transform.parent.position;
                    posT.y = this.getCharacter().transform.position.y;
                    this.transform.parent.position = posT;
                
                    this.deathTimer += Time.deltaTime;
                    
                    if(this.deathTimer > deathTimerTick)
                    {
                        killUnit();
                    }
                }
                else
                {
                    // First visibility removes the warning, plays the front sound once and starts
                    // the attack state.
                    this.killWarning();
                    this.frontSound.Play();
                    this.state = EKamikazeJetState.ATTACK;
                }
                break;
                
            case EKamikazeJetState.ATTACK:
                // In ATTACK, off-screen time builds up only while the jet is unseen and resets
                // each time it is visible.
                if(!this.renderer.IsVisibleFrom(Camera.main))
                {
                    this.deathTimer += Time.deltaTime;
                    
                    if(this.deathTimer > deathTimerTick)
                    {
                        killUnit();
                    }
                }
                else
                {
                    this.deathTimer = 0f;
                }
               
                break;
        }   
    }
    public override void killUnit()
    {
        // The guard prevents a double despawn of the parent.
        if(alive)
        {
            this.alive = false;
            // Base killUnit runs first; then the warning is removed, and the parent, not this
            // object, is returned to the pool.
            base.killUnit();
            
            this.killWarning();
            
            PoolManager.Pools["SpawningPool"].Despawn(this.transform.parent);
        }
    }
    
    /// <summary>
    /// Spawns the warning from the pool and calls setWithCamera on its TKamikazeWarning; the
    /// reference is kept so killWarning can despawn it later.
    /// </summary>
    protected void createWarning()
    {
        if(this.warningPrefab != null)
        {
            this.warning = PoolManager.Pools["SpawningPool"].Spawn(this.warningPrefab.transform).GetComponent<TKamikazeWarning>();
            
            this.warning.setWithCamera();
        }
    }
    
    /// <summary>
    /// Does nothing when there is no warning, and clears the reference after despawning so a
    /// repeated call also does nothing.
    /// </summary>
    protected void killWarning()
    {
        if(this.warning != null)
        {
            PoolManager.Pools["SpawningPool"].Despawn(this.warning.transform);
            this.warning = null;
        }
    }
    
    /// <summary>
    /// Switches rendering, rigidbody collision detection and the destructor's BoxCollider on or off
    /// together.
    /// </summary>
    protected void enableJet(bool enable)
    {
        this.renderer.enabled = enable;
        this.rigidbody.detectCollisions = enable;
        this.destructorScript.transform.GetComponent<BoxCollider>().enabled = enable;
    }
    
    /// <summary>
    /// Finds the player's TCharacter and caches it after the first success, returning null until
    /// one is available. recycle, putFront and PRE_ATTACK use its result directly, so the player
    /// character must exist by then.
    /// </summary>
    public TCharacter getCharacter()
    {
        if(this.character == null)
        {
            TPlayer player = GameObject.Find("Player").GetComponent<TPlayer>();
            if(player != null)
            {
                if(player.character != null)
                {
                    this.character = player.character.GetComponent<TCharacter>();
                }
            }
        }
        
        return this.character; 
    }

    /// <summary>
    /// Uses the inherited unitDataManager reference instead of looking the object up by name.
    /// </summary>
    public override TUnitData getUnitData()
    {
        return unitDataManager.GetComponent<TUnitDataManager>().kamikazeJetData;
    }
}
