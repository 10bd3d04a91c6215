/*
 * Larger pooled spit with the same start, loop and death states as TSpit, but with no timer or
 * piercing: it ends only on a platform hit, and it despawns at once if it leaves the view while
 * looping. setSpeed turns a single speed into x and y velocity from the current z rotation, and
 * both velocities are zeroed again on despawn.
 */
using UnityEngine;

public class TSuperSpit : MonoBehaviour
{
    public enum ESpitState{INIT, LOOP, FINISHED, DO_NOTHING};
    
    protected FlixelPhysics fPhysics;
    protected tk2dAnimatedSprite sprite;
    
    protected float speed;
    
    protected ESpitState state;
    
    protected bool _alive;
    
    public TSuperSpit()
    {
        
    }
    
    private void Awake()
    {
        this.fPhysics = GetComponent<FlixelPhysics>();
        this.sprite = GetComponent<tk2dAnimatedSprite>();
        this.state = ESpitState.DO_NOTHING;
        this._alive = false;
    }
    
    public void setSpeed(float speed)
    {
        this.speed = speed;
        
        // Example: speed 10 at a z rotation of 90 degrees gives about (0, 10), and at 0 degrees
        // gives (10, 0). Rotation is read only here, so it must be set before this call.
        float newSpeedX = speed * Mathf.Cos(transform.localRotation.eulerAngles.z * Mathf.Deg2Rad);
        float newSpeedY = speed * Mathf.Sin(transform.localRotation.eulerAngles.z * Mathf.Deg2Rad);
        
        this.fPhysics.velocityX = newSpeedX;
        this.fPhysics.velocityY = newSpeedY;
        
		}
        
    /* EVENTS *///////////////////
    private void OnSpawned()
    {
        this.state = ESpitState.INIT;
               
        this.sprite.Play("superSpitStart");
            
        this._alive = true;
    }
    
    private void OnDespawned()
    {
        // OnSpawned does not touch velocity, so zeroing it here keeps a reused spit still until
        // setSpeed is called.
        this.sprite.Play("superSpitHax");
        this.fPhysics.velocityX = 0;
        this.fPhysics.velocityY = 0;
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
                if(!this.sprite.isPlaying())
                {
                    this.sprite.Play("superSpitLoop");
                    this.state = ESpitState.LOOP;
                }
            break;
            
            case ESpitState.LOOP:
                // As in TSpit, leaving the view while looping despawns without the death clip.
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
        this.sprite.Play("superSpitDeath");
        // Both axes stop so the death clip plays in place.
        this.fPhysics.velocityX = 0f;
        this.fPhysics.velocityY = 0f;
        
        this.state = ESpitState.FINISHED;
    }
    
    public void kill()
    {
        this._alive = false;
        this.state = ESpitState.DO_NOTHING;
        
        PoolManager.Pools["SpawningPool"].Despawn(this.transform);
    }
    
    public void OnTriggerEnter(Collider other)
    {
        // Only platform layers end the super spit; enemy hitboxes do not.
        if( other.gameObject.layer == LayerMask.NameToLayer("platform") || other.gameObject.layer == LayerMask.NameToLayer("destroyablePlatform"))
        {
            startFinishAnimation();
        }
    }
    
    
    /* GETTERS / SETTERS */////////////
    public bool alive
    {
        get{
            return this._alive;
        }
    }
}
