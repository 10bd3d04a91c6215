/*
 * Drives a player character through a level's intro countdown, normal running, death and respawn,
 * and a timed super mode, and polls the keyboard and on-screen buttons. TStart collects scene
 * objects, pooled sounds and physics components, hides the HUD and enters cutscene mode. TUpdate
 * waits until the character is visible, then a chain of iTween completion callbacks plays the
 * 3-2-1-start countdown, and playerReady restores the HUD and movement. A death enters through
 * reviveAtCheckPoint, which sets killed so that TUpdate runs a per-death-type state machine until
 * the camera tween back to the checkpoint calls completeReviveHandler. castSuper, TFixedUpdate,
 * endSuper and the mana property share _mana and _superTime to fill, drain and reset the super
 * meter.
 */
using UnityEngine;

public class TCharacter : TObject
{
    // -------- const      --------
    protected const int FACING_LEFT = 1;
    protected const int FACING_RIGHT = 2;

    /// <summary>
    /// Phases that TUpdate steps through while killed is true: INIT plays one-time effects, LOOP
    /// waits per death type, LOOP_FINISHED waits deathTick, and WAITING_CAMERA either stops in
    /// GAME_OVER or starts the camera tween and parks in DO_NOTHING so the tween is started only
    /// once.
    /// </summary>
    public enum EDeathState
    {      
        INIT,
        LOOP,
        LOOP_FINISHED,
        WAITING_CAMERA,
        GAME_OVER,
        WIN,
		
		DO_NOTHING
    };

    // -------- vars & gets --------
    public float speedBonus = 0;
    public float baseSpeed = 15.0f;
    public float speedMult = 1.0f;

    /// <summary>
    /// Set to maxLives in TStart and lowered by one on each death. isAlive accepts 0, so with
    /// maxLives 2 the character respawns after the first and second deaths and reaches game over on
    /// the third, at -1.
    /// </summary>
    protected int _lives;
    protected int maxLives = 2; // used mainly for stats

    /// <summary>
    /// Respawn point, first taken from the sprite's start position; completeReviveHandler uses only
    /// its x and y and keeps the current z.
    /// </summary>
    public Vector3 checkpoint;
    /// <summary>
    /// TUpdate starts a hole death once the character's y falls below this. The gizmo plane copies
    /// it only once, in TStart.
    /// </summary>
    public float deathLimit = -7.0f;

    protected tk2dAnimatedSprite sprite = null;
    public FlixelPhysics flixelPhysics = null;
    protected CharacterController _controller = null;
    public CharacterController controller
    {
        get
        {
            return _controller;
        }
    }

    protected CameraManager cameraScript;

    protected int _facing;

    protected bool _hitting;

    // -------- orthe prefab paths --
    public AudioSource deathSoundPrefab;
    public AudioSource deathHoleSoundPrefab;
    public AudioSource castSuperSoundPrefab;
    public AudioSource count1SoundPrefab;
    public AudioSource startSoundPrefab;

    public GameObject DeathHoleParticlePrefab;

    public GameObject SpecialEffectPrefab;
    public GameObject cageEffectPrefab;

    public GameObject electricShockSoundPrefab;

    /// <summary>
    /// Found in TStart by the child name "hitboxTop"; collisionsEnabled switches its rigidbody's
    /// collision detection.
    /// </summary>
    protected THitboxTop hitboxTopScript;

    protected AudioSource superReadySoundPrefab;

    // -------- runtime --------
    protected bool killed;
    private Color colorTrans;
    private Vector3 deathPlane;
    private Vector3 deathPlaneSize;

    protected AudioSource deathSound = null;
    protected AudioSource count1Sound = null;
    protected AudioSource startSound = null;

    protected AudioSource castSuperSound = null;
    protected AudioSource deathHoleSound = null;
    protected AudioSource superReadySound = null;

    protected tk2dButton attackButton = null;
    protected tk2dButton jumpButton = null;
    protected tk2dButton superButton = null;
    protected GameObject superButtonGraphic = null;

    protected EDeathType deathType = EDeathType.DEATH_TYPE_ALIVE;
    protected EDeathState deathState = EDeathState.INIT;

    /// <summary>
    /// Seconds spent in the electrified LOOP phase; playDeathAnimation runs once it passes
    /// shockTick.
    /// </summary>
    protected float shockTimer;
    protected float shockTick = 1f;

    /// <summary>
    /// Seconds spent in LOOP_FINISHED before the camera tween back to the checkpoint may start.
    /// </summary>
    protected float deathTimer;
    protected float deathTick = 1.0f;

    /// <summary>
    /// Seconds spent in the hole LOOP phase, compared with holeTick.
    /// </summary>
    protected float holeTimer;
    protected float holeTick = 1.0f;

    public tk2dTextMesh lifeText;

    /// <summary>
    /// Mana for a full meter; the mana setter clamps to it, and TFixedUpdate drains from it during
    /// a super.
    /// </summary>
    public float requiredMana;

    protected TSuperMetter manaBarScript;
    protected float _mana = 0.0f;

    protected bool _superInvulnerability;
    protected bool _comboLocked;

    /// <summary>
    /// -1 means no super is active; 0 or more counts the seconds since castSuper, and TFixedUpdate
    /// ends the super once it exceeds _superDuration.
    /// </summary>
    protected float _superTime;
    protected float _superDuration;

    protected Vector3 normalCameraPosition = Vector3.zero;
    protected Vector3 normalCameraOffsetPosition = Vector3.zero;

    protected float forcedJumpPower = 0;

    protected bool forcedJumpOn = false;

    /// <summary>
    /// One-shot flags that TUpdate checks each frame and clears after acting on them: the first
    /// waits for the character to become visible, the second for it to leave the screen after the
    /// win.
    /// </summary>
    protected bool waitingCharacterInPositionForIntroAnimation;
    protected bool waitingCharacterOutsideScreen;

    /// <summary>
    /// Intro timings in seconds. Each countdown number takes 0.15 + 0.75 + 0.1 of introNumbersTick
    /// (0.6 s) and the start label the same shares of introStartTick (0.75 s), so the screen flash
    /// length is 0.5 + 0.6 * 3 + 0.75 = 3.05 s.
    /// </summary>
    protected float waitForPositionForIntroTick = 0.3f;
    protected float introInitTick = 0.5f;
    protected float introEndTick = 0.5f;
    protected float introNumbersTick = 0.6f;
    protected float introStartTick = 0.75f;

    protected GameObject introStar = null;
    protected GameObject jumpGuideStar = null;
    protected GameObject attackGuideStar = null;
    protected GameObject HUD = null;

    protected GameObject flyingUnitSpawner = null;

    /// <summary>
    /// Depth captured in TStart; TFixedUpdate moves the character back to it whenever its z drifts.
    /// </summary>
    protected float zWarder = 0;

    protected SaveDataManager save;
    protected GlobalData data;
    protected UpgradePropertiesManager upgradeManager;

    /// <summary>
    /// True during the intro and the win animation; the stuck check in TUpdate runs only while it
    /// is false.
    /// </summary>
    protected bool cutscene = false;

    /// <summary>
    /// Counts non-cutscene time up to haxStuckTick and is never reset, so the stuck check becomes
    /// active one second into play and then stays active.
    /// </summary>
    protected float haxStuckTimer = 0;
    protected float haxStuckTick = 1.0f;

    // -------- FUNCS      --------
    public override void TStart()
    {
        base.TStart();

        save = SaveDataManager.instance();
        data = GlobalData.instance();
        // Reads the component straight from the loaded prefab asset without instantiating it.
        upgradeManager = ((GameObject)Resources.Load("Prefabs/Globals/UpgradePropertiesManager")).GetComponent<UpgradePropertiesManager>();

        // The objects below are found by name; GameObject.Find returns null when no object
        // matches, and the GetComponent call that follows then throws.
        cameraScript = Camera.mainCamera.GetComponent<CameraManager>();
        attackButton = GameObject.Find("AttackButton").GetComponent<tk2dButton>();
        jumpButton = GameObject.Find("JumpButton").GetComponent<tk2dButton>();
        superButton = GameObject.Find("SuperButton").GetComponent<tk2dButton>();
        superButtonGraphic = GameObject.Find("SuperButtonGraphic");

        lifeText = GameObject.Find("LifeText").GetComponent<tk2dTextMesh>();
		
		hitboxTopScript = TUtils.findChild(gameObject, "hitboxTop").GetComponent<THitboxTop>();
		
		superReadySoundPrefab = ((GameObject)Resources.Load("Prefabs/Sounds/SuperReadySound")).audio;
        count1SoundPrefab = ((GameObject)Resources.Load("Prefabs/Sounds/Count1Sound")).audio;
        startSoundPrefab = ((GameObject)Resources.Load("Prefabs/Sounds/StartSound")).audio;

        flixelPhysics = GetComponent<FlixelPhysics>();
        _controller = GetComponent<CharacterController>();
        sprite = GetComponent<tk2dAnimatedSprite>();
        // Routes sprite animation events to onEvent so that subclasses can react by overriding it.
        sprite.animationEventDelegate = new tk2dAnimatedSprite.AnimationEventDelegate(this.onEvent);

        _superInvulnerability = false;
        _comboLocked = false;
        
        manaBarScript = GameObject.Find("SuperMetter").GetComponent<TSuperMetter>();

        checkpoint = new Vector3(sprite.transform.position.x, sprite.transform.position.y, sprite.transform.position.z);
        
        // _facing starts at 0, so this assignment always passes the setter's equality check and
        // orients the sprite to the right.
        facing = FACING_RIGHT;

        forcedJumpPower = 0;
        forcedJumpOn = false;

        _mana = 0;
        // -1 marks that no super is running.
        _superTime = -1;

        superButtonGraphic.renderer.enabled = false;

        deathPlane = new Vector3(0f, deathLimit, 0f);
        deathPlaneSize = new Vector3(100f, 0.01f, 100f);

        colorTrans = new Color(1f, 1f, 1f, 0.2f);

        _lives = maxLives;
        updateLifeText();

        killed = false;
        deathType = EDeathType.DEATH_TYPE_ALIVE;

        // Each pooled sound is parented to the character so that it plays at the character's
        // position.
        deathSound = PoolManager.Pools["SpawningPool"].Spawn(deathSoundPrefab.transform).audio;
        deathSound.transform.parent = this.transform;
        deathSound.transform.localPosition = Vector3.zero;

        deathHoleSound = PoolManager.Pools["SpawningPool"].Spawn(deathHoleSoundPrefab.transform).audio;
        deathHoleSound.transform.parent = this.transform;
        deathHoleSound.transform.localPosition = Vector3.zero;

        count1Sound = PoolManager.Pools["SpawningPool"].Spawn(count1SoundPrefab.transform).audio;
        count1Sound.transform.parent = this.transform;
        count1Sound.transform.localPosition = Vector3.zero;

        startSound = PoolManager.Pools["SpawningPool"].Spawn(startSoundPrefab.transform).audio;
        startSound.transform.parent = this.transform;
        startSound.transform.localPosition = Vector3.zero;

        normalCameraPosition = cameraScript.transform.localPosition;
        normalCameraOffsetPosition = cameraScript.offset;

        // Starts the forward run before the intro, so the character moves into the camera's view
        // and triggers the intro in TUpdate.
        setMovementVelocity();

        waitingCharacterInPositionForIntroAnimation = true;
        introStar = GameObject.Find("IntroStar");

        HUD = GameObject.Find("HUD");
        // Hidden for the intro; playerReady turns it back on and initWinAnimation hides it again.
        HUD.SetActiveRecursively(false);

        cameraScript.setCameraYFromObject(this.gameObject, cameraScript.offset.y);

        // Child spawner that exists only until TUpdate first sees the character on screen and
        // destroys it.
        flyingUnitSpawner = (GameObject) Instantiate((GameObject) Resources.Load("Prefabs/General/FlyingUnitsSpawner"));
        flyingUnitSpawner.transform.parent = this.transform;
        flyingUnitSpawner.transform.localPosition = Vector3.zero;

        zWarder = transform.position.z;

        cutscene = true;
    }

    /// <summary>
    /// Replaces any existing attack guide star with a new one under the HUD at the prefab's own
    /// local position. It needs HUD from TStart, and actionDown removes the star on the first
    /// press.
    /// </summary>
    public void createAttackGuideStar()
    {
        if (attackGuideStar != null)
        {
            Destroy(attackGuideStar);
            attackGuideStar = null;
        }

        GameObject prefab = Resources.Load("Prefabs/Interface/AttackGuideStar") as GameObject;

        attackGuideStar = Instantiate(prefab) as GameObject;
        attackGuideStar.transform.parent = HUD.transform;

        attackGuideStar.transform.localPosition = prefab.transform.localPosition;
    }

    /// <summary>
    /// Same as createAttackGuideStar for the jump hint; jumpPressed removes the star as soon as
    /// jump is held.
    /// </summary>
    public void createJumpGuideStar()
    {
        if (jumpGuideStar != null)
        {
            Destroy(jumpGuideStar);
            jumpGuideStar = null;
        }

        GameObject prefab = Resources.Load("Prefabs/Interface/JumpGuideStar") as GameObject;

        jumpGuideStar = Instantiate(prefab) as GameObject;
        jumpGuideStar.transform.parent = HUD.transform;

        jumpGuideStar.transform.localPosition = prefab.transform.localPosition;
    }

    /// <summary>
    /// Runs once, from TUpdate, when the character first becomes visible, and starts the countdown
    /// after a short delay.
    /// </summary>
    protected virtual void characterInScreenForIntroAnimation()
    {
        print("rutina");
        cutscene = true;

        StartCoroutine(waitForPosition());
    }

    // utilizo esto en vez de esperar que este entre en el centro de la pantalla, porque si, va mas fluido con la musica.
    public virtual System.Collections.IEnumerator waitForPosition()
    {
        yield return new WaitForSeconds(waitForPositionForIntroTick);

        cameraScript.setCharacterToFollow(this, 1f);

        initIntroStar();

        // The run stops here and restarts in playerReady once the countdown is over.
        flixelPhysics.velocityX = 0;

        TUtils.flashIntro(0f, introInitTick + introNumbersTick * 3 + introStartTick, 0.1f);

        characterInPositionForIntroAnimation();
    }

    protected virtual void characterInPositionForIntroAnimation()
    {
    }

    /// <summary>
    /// Moves the star to the character's x and y, keeping its own z, spins it and shrinks it from
    /// scale 5 to 1 over introInitTick; the tween's completion starts the countdown chain.
    /// </summary>
    protected void initIntroStar()
    {
        Vector3 starPos = introStar.transform.position;
        starPos.x = this.transform.position.x;
        starPos.y = this.transform.position.y;
        introStar.transform.position = starPos;
        introStar.transform.localScale = Vector3.one * 5f;
        introStar.rigidbody.angularVelocity = Vector3.back * 45f;
        introStar.renderer.enabled = true;

        GameObject introText = GameObject.Find("IntroText");
        introText.renderer.enabled = true;

        // iTween calls the oncomplete method by name on this gameObject, so renaming any
        // completed...Handler method breaks the chain.
        iTween.ScaleTo(introStar.gameObject, iTween.Hash("x", 1f, "y", 1f, "z", 1f, "time", introInitTick, "oncompletetarget", this.gameObject, "oncomplete", "completedIntroStarHandler"));
    }

    /// <summary>
    /// Slides the "3" to local x 15.5 in 0.15 * 0.6 = 0.09 s.
    /// </summary>
    public void completedIntroStarHandler()
    {
        GameObject intro = GameObject.Find("Intro3");
        intro.renderer.enabled = true;

        iTween.MoveTo(intro, iTween.Hash("x", 15.5f, "time", introNumbersTick * 0.15f, "islocal", true, "oncompletetarget", this.gameObject, "oncomplete", "completedIntro3Handler"));
    }

    public void completedIntro3Handler()
    {
        // After a 0.45 s hold, the "3" leaves to x 24 in 0.06 s and its completion brings in the
        // "2"; the count sound plays as the number arrives.
        iTween.MoveTo(GameObject.Find("Intro3"), iTween.Hash("x", 24f, "delay", introNumbersTick * 0.75f, "time", introNumbersTick * 0.1f, "islocal", true, "oncompletetarget", this.gameObject, "oncomplete", "completedIntro3EndHandler"));
        count1Sound.Play();
    }

    /// <summary>
    /// Same entry step as for "3", for the "2".
    /// </summary>
    public void completedIntro3EndHandler()
    {
        GameObject intro = GameObject.Find("Intro2");
        intro.renderer.enabled = true;

        iTween.MoveTo(intro, iTween.Hash("x", 15.5f, "time", introNumbersTick * 0.15f, "islocal", true, "oncompletetarget", this.gameObject, "oncomplete", "completedIntro2Handler"));
    }

    public void completedIntro2Handler()
    {
        iTween.MoveTo(GameObject.Find("Intro2"), iTween.Hash("x", 24f, "delay", introNumbersTick * 0.75f, "time", introNumbersTick * 0.1f, "islocal", true, "oncompletetarget", this.gameObject, "oncomplete", "completedIntro2EndHandler"));
        count1Sound.Play();
    }

    /// <summary>
    /// Same entry step, for the "1".
    /// </summary>
    public void completedIntro2EndHandler()
    {
        GameObject intro = GameObject.Find("Intro1");
        intro.renderer.enabled = true;

        iTween.MoveTo(intro, iTween.Hash("x", 15.5f, "time", introNumbersTick * 0.15f, "islocal", true, "oncompletetarget", this.gameObject, "oncomplete", "completedIntro1Handler"));
    }

    public void completedIntro1Handler()
    {
        iTween.MoveTo(GameObject.Find("Intro1"), iTween.Hash("x", 24f, "delay", introNumbersTick * 0.75f, "time", introNumbersTick * 0.1f, "islocal", true, "oncompletetarget", this.gameObject, "oncomplete", "completedIntro1EndHandler"));
        count1Sound.Play();
    }

    /// <summary>
    /// After the "1" leaves, hides the intro text, slides the flash away, shrinks the star to
    /// nothing over introEndTick and scales in the start label.
    /// </summary>
    public void completedIntro1EndHandler()
    {
        GameObject.Find("IntroText").renderer.enabled = false;

        iTween.MoveTo(GameObject.Find("FlashIntro"), iTween.Hash("x", -25f, "time", introEndTick, "islocal", true));

        iTween.ScaleTo(introStar.gameObject, iTween.Hash("x", 0f, "y", 0f, "z", 0f, "time", introEndTick));

        GameObject intro = GameObject.Find("IntroStart");
        intro.renderer.enabled = true;

        iTween.ScaleTo(intro, iTween.Hash("x", 1f, "y", 1f, "z", 1f, "time", introStartTick * 0.15f, "oncompletetarget", this.gameObject, "oncomplete", "completedIntroStartHandler"));
    }

    public void completedIntroStartHandler()
    {
        // The start label holds for 0.5625 s, then leaves to the left at x -20, and its completion
        // ends the intro.
        iTween.MoveTo(GameObject.Find("IntroStart"), iTween.Hash("x", -20f, "delay", introStartTick * 0.75f, "time", introStartTick * 0.1f, "islocal", true, "oncompletetarget", this.gameObject, "oncomplete", "completedIntroStartEndHandler"));
        startSound.Play();
    }

    public void completedIntroStartEndHandler()
    {
        playerReady();
    }

    /// <summary>
    /// Restores play: the HUD comes back, the intro objects are destroyed, the run restarts and
    /// clearing cutscene turns on the stuck check.
    /// </summary>
    protected virtual void playerReady()
    {
        HUD.SetActiveRecursively(true);

        Destroy(GameObject.Find("IntroObjects"));

        setMovementVelocity();

        cutscene = false;
    }

    protected void destroyStartAnimationObjects()
    {
        Destroy(GameObject.Find("IntroObjects"));
    }

    /// <summary>
    /// Begins the win sequence: the camera follows only Y and TUpdate waits for the character to
    /// leave the screen. endSuper also zeroes mana, and the HUD is hidden.
    /// </summary>
    public virtual void initWinAnimation()
    {
        cutscene = true;

        cameraScript.followingOnlyY = true;
        waitingCharacterOutsideScreen = true;

        endSuper();

        HUD.SetActiveRecursively(false);
    }

    /// <summary>
    /// Called once by TUpdate after the win, when the renderer is no longer visible to the main
    /// camera; it stops the horizontal run.
    /// </summary>
    public void isCharacterOutsideScreen()
    {
        print("outsidescreen");
        flixelPhysics.velocityX = 0;
    }

    /// <summary>
    /// _lives reaches -1 on the final death, so any value at or below zero is shown as "x0".
    /// </summary>
    public void updateLifeText()
    {
        if (_lives <= 0)
        {
            lifeText.text = "x" + 0;
            lifeText.Commit();
        }
        else
        {
            lifeText.text = "x" + _lives;
            lifeText.Commit();
        }
    }

    public void setMovementVelocity()
    {
        flixelPhysics.velocityX = (baseSpeed + speedBonus) * speedMult;
    }

    /// <summary>
    /// Editor gizmo showing the kill plane as a translucent 100 x 0.01 x 100 slab kept under the
    /// character's current x.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = colorTrans;
        deathPlane.x = transform.position.x;
        Gizmos.DrawWireCube(deathPlane, deathPlaneSize);
        Gizmos.DrawCube(deathPlane, deathPlaneSize);
    }

    /// <summary>
    /// Zeroes every velocity, acceleration and drag on the physics component, linear and angular.
    /// </summary>
    public void resetPhysics()
    {
        flixelPhysics.velocityX = 0f;
        flixelPhysics.velocityY = 0f;
        flixelPhysics.velocityZ = 0f;

        flixelPhysics.accelerationX = 0f;
        flixelPhysics.accelerationY = 0f;
        flixelPhysics.accelerationZ = 0f;

        flixelPhysics.dragX = 0f;
        flixelPhysics.dragY = 0f;
        flixelPhysics.dragZ = 0f;

        flixelPhysics.angularVelocity = 0f;
        flixelPhysics.angularAcceleration = 0f;
        flixelPhysics.angularDrag = 0f;
    }

    /// <summary>
    /// Entry point for any kind of death, despite its name: it spends a life, freezes physics and
    /// camera following, drops mana and super, and sets killed so that TUpdate plays the death
    /// sequence. The killed guard keeps two deaths in a row from costing two lives.
    /// </summary>
    public virtual void reviveAtCheckPoint(EDeathType deathType)
    {
        if(killed)
        {
            print("Already killed: " + deathType);
            return;
        }

        _lives--;
        updateLifeText();

        this.deathType = deathType;
        this.killed = true;

        flixelPhysics.physicsEnabled = false;

        cameraScript.following = false;

        sprite.Play("stance");

        resetPhysics();

        // Setting mana below requiredMana hides the super button and redraws the bar at 0.
        mana = 0;

        deathState = EDeathState.INIT;

        endSuper();

        collisionsEnabled(false);

        // Puts the global time scale back to normal speed.
        Time.timeScale = 1;

        setMovementVelocity();
    }

    /// <summary>
    /// Moves the object to the "player" or the "none" layer and switches collision detection on the
    /// top hitbox's rigidbody to match.
    /// </summary>
    public virtual void collisionsEnabled(bool enabled)
    {
        if (enabled)
        {
            gameObject.layer = LayerMask.NameToLayer ("player");
        }
        else
        {
            gameObject.layer = LayerMask.NameToLayer ("none");
        }
        this.hitboxTopScript.gameObject.rigidbody.detectCollisions = enabled;
    }

    /// <summary>
    /// Called by iTween when the camera tween from WAITING_CAMERA finishes. It puts the character
    /// at the checkpoint, turns rendering, physics, collisions and camera following back on, clears
    /// the camera's super offsets and restarts the run.
    /// </summary>
    public virtual void completeReviveHandler()
    {
        transform.position = new Vector3(checkpoint.x, checkpoint.y, transform.position.z);
        killed = false;
        sprite.Play("stance");
        flixelPhysics.physicsEnabled = true;
        renderer.enabled = true;

        collisionsEnabled(true);

        cameraScript.following = true;

        cameraScript.setSuperOffsetX(0f);
        cameraScript.setSuperOffsetY(0f);
        cameraScript.setSuperOffsetZ(0f);

        resetPhysics();
        setMovementVelocity();
    }

    /// <summary>
    /// Zero lives still counts as alive; only -1 or less is game over.
    /// </summary>
    public bool isAlive()
    {
        return this._lives >= 0;
    }

    public void setInStartingPosition()
    {
    }

    public override void TUpdate()
    {
        base.TUpdate();

        if (!killed)
        {
            // First time the renderer is seen by the main camera: start the intro, clear the flag
            // so it happens once, and remove the flying unit spawner.
            if (waitingCharacterInPositionForIntroAnimation && renderer.IsVisibleFrom(Camera.main))
            {
                characterInScreenForIntroAnimation();
                    waitingCharacterInPositionForIntroAnimation = false;

                    Destroy(this.flyingUnitSpawner);
            }

            if (waitingCharacterOutsideScreen && !renderer.IsVisibleFrom(Camera.main))
            {
                isCharacterOutsideScreen();
                waitingCharacterOutsideScreen = false;
            }

            if (!cutscene)
            {
                // Once one second of play has passed, each grounded frame with a horizontal
                // controller velocity of exactly 0 nudges the controller up 0.002 units to free
                // it.
                if (haxStuckTimer < haxStuckTick)
                {
                    haxStuckTimer += Time.deltaTime;
                }

                if (haxStuckTimer >= haxStuckTick && controller.isGrounded)
                {
                    if (controller.velocity.x == 0)
                    {
                        print("player stuck: " + controller.velocity);

                        Vector3 vel = Vector3.zero;
                        vel.y = 0.002f;

                        controller.Move (vel);
                    }
                }
            }

            // A fall below deathLimit is reported through the TPlayer component on the scene
            // object named "Player", not through this instance directly.
            if (transform.position.y < deathLimit)
            {
                GameObject.Find("Player").GetComponent<TPlayer>().reviveAtCheckPoint(EDeathType.DEATH_TYPE_HOLE);
            }
        }
        else
        {
            switch (deathState)
            {
                case EDeathState.INIT:

                    // One-time effects per death type, run on the first killed frame; a normal
                    // death has none here.
                    switch (deathType)
                    {
                        case EDeathType.DEATH_TYPE_NORMAL:
                            break;
                        case EDeathType.DEATH_TYPE_ELECTRIFIED:
                            // Starts the shock clip and its pooled sound only if the shock clip
                            // isn't already playing.
                            if (sprite.anim.GetClipIdByName("shock") != sprite.clipId)
                            {
                                sprite.Play("shock");

                                Transform electricShock = PoolManager.Pools["SpawningPool"].Spawn(electricShockSoundPrefab.transform);
                                electricShock.transform.position = this.transform.position;
                                electricShock.audio.Play();
                            }
                            shockTimer = 0f;
                            break;
                        case EDeathType.DEATH_TYPE_HOLE:
                            // A hole death shakes the camera, flashes the screen, plays the hole
                            // sound and leaves star particles at the spot.
                            Camera.mainCamera.GetComponent<CameraManager>().shakeCamera(0f, 1f, 0f, 0.75f);
                            TUtils.flashScreen(0.01f, 0f, 0.1f);
                            deathHoleSound.Play();
                            instantiateStarParticle();
                            holeTimer = 0f;
                            break;
                        default:
                            print("unknown death");
                            break;
                    }
                    deathState = EDeathState.LOOP;

                    break;
                case EDeathState.LOOP:

                    // A normal death plays the death animation at once, an electrified one after
                    // shockTick (1 s), and a hole death waits holeTick (1 s) with no death
                    // animation; any other type moves on at once.
                    switch (deathType)
                    {
                        case EDeathType.DEATH_TYPE_NORMAL:
                            playDeathAnimation();
                            deathTimer = 0f;
                            deathState = EDeathState.LOOP_FINISHED;
                            break;
                        case EDeathType.DEATH_TYPE_ELECTRIFIED:
                            shockTimer += Time.deltaTime;
                            if (shockTimer > shockTick)
                            {
                                playDeathAnimation();
                                deathTimer = 0f;
                                deathState = EDeathState.LOOP_FINISHED;
                            }
                            break;
                        case EDeathType.DEATH_TYPE_HOLE:
                            holeTimer += Time.deltaTime;
                            if (holeTimer > holeTick)
                            {
                                deathTimer = 0f;
                                deathState = EDeathState.LOOP_FINISHED;
                            }
                            break;
                        default:
                            deathTimer = 0f;
                            deathState = EDeathState.LOOP_FINISHED;
                            break;
                    }

                    break;
                case EDeathState.LOOP_FINISHED:

                    // One more deathTick second, so an electrified death takes about 2 s before
                    // the respawn step.
                    deathTimer += Time.deltaTime;
                    if (deathTimer > deathTick)
                    {
                        deathState = EDeathState.WAITING_CAMERA;
                    }

                    break;
                case EDeathState.WAITING_CAMERA:
                    // At -1 lives the machine stops in GAME_OVER, which does nothing further, and
                    // killed stays true.
                    if (!isAlive())
                    {
                        deathState = EDeathState.GAME_OVER;
                        return;
                    }
                    else
                    {
                        // Hides and freezes the character, then moves the camera over 1 s to the
                        // checkpoint plus the camera offset; completeReviveHandler runs when the
                        // move finishes.
                        renderer.enabled = false;
                        flixelPhysics.physicsEnabled = false;
                        resetPhysics();
                        iTween.MoveTo(cameraScript.gameObject, iTween.Hash("x", checkpoint.x + cameraScript.offset.x, "y", checkpoint.y + cameraScript.offset.y, "z", cameraScript.baseZ + cameraScript.offset.z, "time", 1f, "isLocal", false, "oncompletetarget", this.gameObject, "onComplete", "completeReviveHandler"));
                        deathState = EDeathState.DO_NOTHING;
                    }
                    break;
                case EDeathState.GAME_OVER:
                    break;
                case EDeathState.WIN:
                    break;
                default:
                    break;
            }
        }
    }

    // -------- SUPERS     --------
    public virtual void castSuper()
    {
        if (_superTime >= 0f){
            return;
        }

        GameObject superParticle = PoolManager.Pools["SpawningPool"].Spawn(SpecialEffectPrefab.transform).gameObject;
        superParticle.transform.parent = this.transform;
        superParticle.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);

        castSuperSound = PoolManager.Pools["SpawningPool"].Spawn(castSuperSoundPrefab.transform).audio;
        castSuperSound.transform.parent = this.transform;
        castSuperSound.transform.localPosition = Vector3.zero;

        manaBarScript.superMode = true;

        _superInvulnerability = true;
        _comboLocked = true;

        _superTime = 0f;
    }

    public void instantiateSuperEffects()
    {
    }

    /// <summary>
    /// The particles are not parented, so they stay where the death happened.
    /// </summary>
    public void instantiateStarParticle()
    {
        GameObject starParticle = PoolManager.Pools["SpawningPool"].Spawn(DeathHoleParticlePrefab.transform).gameObject;
        starParticle.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
    }

    // -------- Death      --------
    public void playDeathAnimation()
    {
        if (sprite.anim.GetClipIdByName("death") != sprite.clipId)
        {
            sprite.Play("death");

            flixelPhysics.physicsEnabled = true;
            flixelPhysics.velocityY = 10f;
            flixelPhysics.velocityX = -5f;

            deathSound.Play();
        }
    }

    // -------- nuvele     --------
    public override void TFixedUpdate()
    {
        base.TFixedUpdate();

        // Keeps the character on its starting z plane.
        if (zWarder != transform.position.z)
        {
            Vector3 pos = transform.position;
            pos.z = zWarder;
            transform.position = pos;
        }

        // Drains mana linearly over the super, for example with requiredMana 100 and
        // _superDuration 5, at 2 s mana = 100 - 2 * 100 / 5 = 60; past the duration endSuper runs.
        if (_superTime >= 0.0f){
            _superTime += Time.deltaTime;

            if (_superTime > _superDuration){
                endSuper();
            } else {
                mana = requiredMana - (_superTime*requiredMana/_superDuration);
            }
        }
    }

    /// <summary>
    /// Resets the super to inactive (-1) and clears the flags; setting mana to 0 through the
    /// property hides the super button and shows an empty bar.
    /// </summary>
    public virtual void endSuper()
    {
        _superTime = -1.0f;

        _superInvulnerability = false;
        _comboLocked = false;

        manaBarScript.superMode = false;

        mana = 0;
    }

    /// <summary>
    /// Held-state input: X or E on the keyboard, or the on-screen attack button.
    /// </summary>
    public bool actionPressed()
    {
        return Input.GetKey(KeyCode.X) || Input.GetKey(KeyCode.E) || attackButton.pressed;
    }

    /// <summary>
    /// True only on the frame the action starts; the first such press also removes the attack guide
    /// star.
    /// </summary>
    public bool actionDown()
    {
        bool result = Input.GetKeyDown(KeyCode.X) || Input.GetKeyDown (KeyCode.E) || attackButton.justDown;

        if (attackGuideStar != null && result == true)
        {
            Destroy(attackGuideStar);
            attackGuideStar = null;
        }

        return result;
    }

    public bool actionUp()
    {
        return Input.GetKeyUp(KeyCode.X) || Input.GetKeyUp (KeyCode.E) || attackButton.justUp;
    }

    /// <summary>
    /// True while Up, C or W or the on-screen jump button is held; any held frame removes the jump
    /// guide star.
    /// </summary>
    public bool jumpPressed()
    {
        bool result = Input.GetKey(KeyCode.UpArrow) || Input.GetKey (KeyCode.C) || Input.GetKey (KeyCode.W) || jumpButton.pressed;

        if (jumpGuideStar != null && result == true)
        {
            Destroy(jumpGuideStar);
            jumpGuideStar = null;
        }

        return result;
    }
    
    public bool jumpDown()
    {
        return Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown (KeyCode.C) || Input.GetKeyDown (KeyCode.W) || jumpButton.justDown;
    }

    public bool jumpUp()
    {
        return Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp (KeyCode.C) || Input.GetKeyUp (KeyCode.W) || jumpButton.justUp;
    }

    /// <summary>
    /// Super input: Z or Q on the keyboard, or the on-screen super button.
    /// </summary>
    public bool superPressed()
    {
        return Input.GetKey(KeyCode.Z) || Input.GetKey(KeyCode.Q) || superButton.pressed;
    }

    public bool superDown()
    {
        return Input.GetKeyDown(KeyCode.Z) || Input.GetKeyDown (KeyCode.Q) || superButton.justDown;
    }

    public bool superUp()
    {
        return Input.GetKeyUp(KeyCode.Z) || Input.GetKeyUp (KeyCode.Q) || superButton.justUp;
    }

    // -------- gets / sets--
    public bool hitting
    {
        get
        {
            return _hitting;
        }
    }

    public int lives
    {
        get
        {
            return _lives;
        }
    }

    public int facing
    {
        get
        {
            return _facing;
        }

        // Ignores repeated values. Otherwise it makes the sprite's x scale positive for
        // FACING_RIGHT and negative for any other value, flipping the sign only when it points the
        // wrong way.
        set
        {
            if (_facing == value)
            {
                return;
            }

            _facing = value;

            Vector3 scale;
            if (facing == FACING_RIGHT)
            {
                if (sprite.scale.x < 0)
                {
                    scale = sprite.scale;
                    scale.x *= -1;
                    sprite.scale = scale;
                }
            }
            else
            {
                if (sprite.scale.x > 0)
                {
                    scale = sprite.scale;
                    scale.x *= -1;
                    sprite.scale = scale;
                }
            }               
        }
    }

    public float mana
    {
        get
        {
            return _mana;
        }

        // Values at or above requiredMana are clamped, and the ready effects (full bar, super
        // button shown, bar hidden, ready sound) run only when the meter wasn't already full. For
        // example, with requiredMana 100, setting 120 fills it and plays the sound once, a second
        // 130 does nothing, and 40 redraws the bar at 40/100. Lower values are stored as given.
        set
        {
            if (value >= requiredMana)
            {
                if(_mana != requiredMana){
                    _mana = requiredMana;
                    manaBarScript.updateBar(_mana, requiredMana);
                    superButtonGraphic.renderer.enabled = true;
                    manaBarScript.enableBar(false);

                    superReadySound = PoolManager.Pools["SpawningPool"].Spawn(superReadySoundPrefab.transform).audio;
                    superReadySound.Play();
                }
            }
            else
            {
                superButtonGraphic.renderer.enabled = false;
                manaBarScript.updateBar(value, requiredMana);
                manaBarScript.enableBar(true);
                _mana = value;
            }
        }
    }

    public bool superInvulnerability
    {
        get
        {
            return _superInvulnerability;
        }
    }

    public bool comboLocked
    {
        get
        {
            return _comboLocked;
        }
    }

    /// <summary>
    /// Empty hook that receives sprite animation events, wired up in TStart.
    /// </summary>
    public virtual void onEvent(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum)
    {
    }

    public virtual void forcedJump(float power)
    {

    }
    
    /// <summary>
    /// Unity calls this when the CharacterController hits a collider while moving. Subclass hitbox
    /// handling runs first; then a hit on a "fallingPlatform" collider moving straight down (y
    /// exactly -1) unlocks the TFallingPlatform on that collider's parent.
    /// </summary>
    public void OnControllerColliderHit(ControllerColliderHit hit)
    {
        onHitboxHandler(hit);
        
        if (hit.transform.CompareTag("fallingPlatform"))
        {
            if (hit.moveDirection.y == -1.0f)
            {
                TFallingPlatform platform = hit.transform.parent.GetComponent<TFallingPlatform>();
                if (platform != null)
                {
                    platform.unlockPlatform();
                }
                else
                {
                    print ("Invalid parent of falling platform: " + hit);
                }
            }
        }
    }

    /// <summary>
    /// Empty hook for subclasses, called on every controller hit before the falling-platform check.
    /// </summary>
    public virtual void onHitboxHandler(ControllerColliderHit hit)
    {
    }
}
