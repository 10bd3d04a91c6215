/*
 * Two pooled background props, each driven by a FixedUpdate state machine that returns it to
 * "SpawningPool" once it has stayed off screen too long. TRobotDoodad places itself 20 units right
 * of the main camera when spawned and runs its sprite only while it is visible. TShipDoodad places
 * itself 40 units right, moves left with growing speed, and keeps its height tied to the camera
 * until it is first seen. At that point it shakes the camera, plays its pooled sound and starts
 * the same off-screen countdown. In both, the alive flag makes killUnit act once per spawn.
 */
using UnityEngine;
using System;

public class TRobotDoodad : MonoBehaviour
{	
	/// <summary>
	/// Seconds the robot may stay continuously off screen before killUnit runs; the test is
	/// strictly greater, so exactly 5 seconds is not enough.
	/// </summary>
	protected float deathTimerTick = 5f;
	
    protected ERobotState state;
    protected tk2dAnimatedSprite sprite;
    protected TCharacter character;
    
    protected float deathTimer = 0f;
    
    protected bool alive = false;
   
   	protected GameObject prefab;
    
    public enum ERobotState{CHECKING_SCREEN, DO_NOTHING};
    
    public TRobotDoodad()
    {
    }
    
    public void Awake()
    {
        // Only the y and z of this loaded prefab are read, in OnSpawned, as the robot's spawn
        // height and depth.
        prefab = (GameObject)Resources.Load("Prefabs/Units/ShipDoodad");

        this.sprite = GetComponent<tk2dAnimatedSprite>();
    }
    
    public void Start()
    {
    }
    
    /// <summary>
    /// Pool spawn callback that resets state, alive and the timer so a reused instance starts
    /// fresh; the sprite is played and then paused at once, so it stays frozen until the robot is
    /// seen.
    /// </summary>
    private void OnSpawned()
    {
        this.state = ERobotState.CHECKING_SCREEN;
        this.alive = true;
        this.deathTimer = 0f;

        this.sprite.Play();
        this.sprite.Pause();

        Vector3 posT = this.transform.position;
        // Example: with the camera at x = 100, the robot is placed at x = 120, ahead of the view
        // on the right.
        posT.x = Camera.main.transform.position.x + 20f;
        posT.y = this.prefab.transform.position.y;
        posT.z = this.prefab.transform.position.z;
        this.transform.position = posT;
    }
    
    public void Update()
    {
    }
    
    public void FixedUpdate()
    {
        switch(this.state)
        {
            case ERobotState.CHECKING_SCREEN:
                // Off screen, the sprite pauses and the timer grows by the frame delta, which is
                // the fixed step inside FixedUpdate; on screen, the sprite resumes and the timer
                // restarts, so only one unbroken absence longer than deathTimerTick kills the
                // robot.
                if(!this.renderer.IsVisibleFrom(Camera.main))
                {
                    if(!this.sprite.paused)
                    {
                        this.sprite.Pause();
                    }
                
                    this.deathTimer += Time.deltaTime;
                    
                    if(this.deathTimer > deathTimerTick)
                    {
                        killUnit();
                    }
                }
                else
                {
                    if(this.sprite.paused)
                    {
                        this.sprite.Resume();
                    }

                    this.deathTimer = 0f;
                }
                break;
        }
    }
    public void killUnit()
    {
        // This guard keeps a second call from despawning the same instance again; OnSpawned sets
        // alive back to true for the next use.
        if(this.alive)
        {
            this.alive = false;
            
            this.state = ERobotState.DO_NOTHING;

            PoolManager.Pools["SpawningPool"].Despawn(this.transform);
        }
    }
}

public class TShipDoodad : MonoBehaviour
{
	protected float deathTimerTick = 5f;
	protected const float MAX_Y_OFFSET = 2f;
	
    protected EShipState state;
    protected tk2dAnimatedSprite sprite;
    protected TCharacter character;
    
	protected float yOffset = 0f;
    protected float deathTimer = 0f;
    protected GameObject movementSoundPrefab;
    protected AudioSource movementSound;
    
    protected bool alive = false;
    protected FlixelPhysics physicsScript;
    
    protected GameObject prefab;
    
    public enum EShipState{WAITING_FOR_SCREEN, ON_SCREEN, DO_NOTHING};
    
    public TShipDoodad()
    {
    }
    
    public void Awake()
    {
        prefab = (GameObject)Resources.Load("Prefabs/Units/ShipDoodad");
        this.physicsScript = GetComponent<FlixelPhysics>();
        this.sprite = GetComponent<tk2dAnimatedSprite>();
        this.movementSoundPrefab = (GameObject)Resources.Load("Prefabs/Sounds/ShipDoodadSound");
        // The sound object is taken from the pool once per component here, so "SpawningPool" must
        // already exist when Awake runs.
        this.movementSound = PoolManager.Pools["SpawningPool"].Spawn(this.movementSoundPrefab.transform).audio;
        
        // Caches the player's TCharacter early; getCharacter tries the lookup again later while
        // the cache is still null.
        this.getCharacter();
    }
    
    public void Start()
    {
    }
    
    	    
    /* EVENTS *////////////////////
    private void OnSpawned()
    {
        // Negative velocity and acceleration send the ship leftward at a speed that keeps growing,
        // so it crosses the view from the right.
        this.physicsScript.velocityX = -40f;
        this.physicsScript.accelerationX = -50f;
        
        this.state = EShipState.WAITING_FOR_SCREEN;
        this.alive = true;
        this.deathTimer = 0f;
        
        Vector3 posT = this.transform.position;
        posT.x = Camera.main.transform.position.x + 40f;
        posT.z = this.prefab.transform.position.z;
        
        // Random.Range with float arguments gives a value between 0 and 10; correctPositionY adds
        // it every fixed step until the ship is first seen.
        this.yOffset = UnityEngine.Random.Range(0f, 10f);
        
        this.transform.position = posT;
    }
    
    protected void correctPositionY()
    {
        Vector3 posT = this.transform.position;
        // Example: with camera y = 3 and yOffset = 4, the ship sits at y = 6.
        posT.y = Camera.main.transform.position.y - 1f + this.yOffset;
        this.transform.position = posT;
    }
    //UNITY EVENTS
    public void Update()
    {
    }
    
    public void FixedUpdate()
    {
        switch(this.state)
        {
            case EShipState.WAITING_FOR_SCREEN:
                
                this.correctPositionY();
    
                // First visibility is a one-time change: the camera shakes, the sound plays, and
                // ON_SCREEN stops the vertical tracking.
                if(this.renderer.IsVisibleFrom(Camera.main))
                {
                    Camera.mainCamera.GetComponent<CameraManager>().shakeCamera(0f, 0.25f, 0, 0.5f);
                
                    // The sound is spawned once in Awake and reused for each pass.
                    this.movementSound.Play();
                    this.state = EShipState.ON_SCREEN;
                }
                break;
                
            case EShipState.ON_SCREEN:
                // Same off-screen countdown as the robot, but the sprite is not paused here.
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
    public void killUnit()
    {
        if(this.alive)
        {
            this.alive = false;
            
            // Motion is zeroed before the ship goes back to the pool; OnSpawned sets velocity and
            // acceleration again on the next spawn.
            this.physicsScript.velocityX = 0f;
            this.physicsScript.accelerationX = 0f;
            
            this.state = EShipState.DO_NOTHING;

            PoolManager.Pools["SpawningPool"].Despawn(this.transform);
        }
    }
    
    /// <summary>
    /// Finds the TCharacter on the object named Player and caches it once found; it returns null
    /// while the player or its character is not available, and the lookup is retried on each later
    /// call.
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
}
