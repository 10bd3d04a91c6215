/*
 * Pooled spit projectile run by a FixedUpdate state machine: it plays a start clip, switches to a
 * loop, and ends through a death clip before returning to "SpawningPool". It finishes when it hits
 * a platform, an enemy damager hitbox or its third other enemy hitbox, or when timeToKill seconds
 * have passed. While looping, it despawns at once if it leaves the main camera's view. facing
 * mirrors the x scale.
 */
using UnityEngine;
using System.Collections;

public class TSpit : MonoBehaviour
{
    public enum EFacing{FACING_LEFT, FACING_RIGHT};
    public enum ESpitState{INIT, LOOP, FINISHED, DO_NOTHING};
    
   	/// <summary>
   	/// Number of non-damager enemy hitboxes that ends the spit; the first two are passed through.
   	/// </summary>
   	protected const int PIERCE_LIMIT = 3;
    
    protected FlixelPhysics fPhysics;
    protected tk2dAnimatedSprite sprite;
    
    protected ESpitState state;
    
    protected bool _alive;
    protected int pierceCount;
    protected EFacing _facing;
    
    /// <summary>
    /// Seconds after spawn before delayedKill forces the finish animation.
    /// </summary>
    public float timeToKill = 0.5f;
    
    public TSpit()
    {
        
    }
    
    private void Awake()
    {
        this.fPhysics = GetComponent<FlixelPhysics>();
        this.sprite = GetComponent<tk2dAnimatedSprite>();
        this.state = ESpitState.DO_NOTHING;
        
        this._alive = false;
    }
    
    	    
    /* EVENTS *////////////////////
    private void OnSpawned()
    {
        this.state = ESpitState.INIT;
        
        // A new coroutine starts on every spawn; delayedKill checks the state when it wakes, so a
        // spit that is already finishing or despawned is left alone.
        StartCoroutine(delayedKill());
        
        this.sprite.Play("spitStart");
        
        this.pierceCount = 0;
        this._alive = true;
        
        this.audio.Play();
        
        // Set to right on each spawn; the setter flips x scale only when the value changes, so a
        // spit last used facing left is turned back.
        facing = EFacing.FACING_RIGHT;
    }
    
    private void OnDespawned()
    {
        // Leaves the sprite on the spitHax clip while the spit sits in the pool.
        this.sprite.Play("spitHax");
    }
    
    //UNITY EVENTS
    private void Update()
    {
    }
    
    private void FixedUpdate()
    {
        switch(this.state)
        {
            case ESpitState.INIT:
                // INIT waits until spitStart stops playing before switching to the loop clip.
                if(!this.sprite.isPlaying())
                {
                    this.sprite.Play("spitLoop");
                    this.state = ESpitState.LOOP;
                }
            break;
            
            case ESpitState.LOOP:
                // Leaving the camera view while looping despawns at once and skips the death clip.
                if(!this.renderer.IsVisibleFrom(Camera.main))
                {
                    this.kill();
                }
            break;
            
            case ESpitState.FINISHED:
                if(!this.sprite.isPlaying())
                {
                    this.kill();
                }
            break;
        }
    }
    public void startFinishAnimation()
    {
        this.sprite.Play("spitDeath");
        // Only x velocity is zeroed; y is left as it is.
        fPhysics.velocityX = 0f;
        
        this.state = ESpitState.FINISHED;
    }
    
    public void kill()
    {
        this._alive = false;
        // Setting DO_NOTHING stops both FixedUpdate and delayedKill from acting on the despawned
        // instance.
        this.state = ESpitState.DO_NOTHING;
        
        PoolManager.Pools["SpawningPool"].Despawn(this.transform);
    }
    
    public void OnTriggerEnter(Collider other)
    {
        if( other.gameObject.layer == LayerMask.NameToLayer("platform") || other.gameObject.layer == LayerMask.NameToLayer("destroyablePlatform"))
        {
            startFinishAnimation();
        }
        else if( other.gameObject.layer == LayerMask.NameToLayer("enemyHitbox"))
        {
            if(other.CompareTag("enemyDamagerHitbox"))
            {
                startFinishAnimation();
            }
            else
            {
                // The count goes up before the test: the first and second such hits pierce, and
                // the third, at count 3, starts the finish.
                if(++this.pierceCount >= PIERCE_LIMIT)
                {
                    startFinishAnimation();
                }
            }
        }
    }
    
    
    	/* GETTERS / SETTERS */////////////
    public bool alive
    {
        get{
            return this._alive;   
        }
    }
    
    public IEnumerator delayedKill()
    {
        yield return new WaitForSeconds(timeToKill);
        
        if(this.state != ESpitState.FINISHED && this.state != ESpitState.DO_NOTHING)
        {
            startFinishAnimation();
        }
    }
    
    public EFacing facing
    {
        get{
            return this._facing;
        }
        set{
            // The setter compares with the stored value first, so assigning the same facing never
            // touches the scale; the sign checks keep the scale from being flipped twice.
            if(this._facing != value)
            {
                this._facing = value;
                
                if(this.facing == EFacing.FACING_RIGHT)
                {
                    if(transform.localScale.x < 0)
                    {
                        Vector3 scaleT = transform.localScale;
                        scaleT.x = scaleT.x * -1;
                        transform.localScale = scaleT;
                    }
                }
                else
                {
                    if(transform.localScale.x > 0)
                    {
                        Vector3 scaleT = transform.localScale;
                        scaleT.x = scaleT.x * -1;
                        transform.localScale = scaleT;
                    }
                }
            }
        }
    }
}
