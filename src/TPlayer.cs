/*
 * Runs the player side of a level: it spawns the chosen character, keeps the score and a combo
 * counter, and drives the combo HUD, tier announcements and sounds. addCombo raises the combo in
 * tiers whose cost doubles. FixedUpdate shrinks the combo text and drops the combo once the decay
 * time passes without a new hit, and resetCombo records how long the combo was held at its limit.
 * startCharacter must run before Update and FixedUpdate do anything, since both wait for a
 * character; when it dies, Update shows the finish screen once.
 */
using UnityEngine;

public class TPlayer : MonoBehaviour {
	
	// Player
	protected GameObject characterPrefab;
	
	protected GameObject _character; // visual character
	protected TCharacter _characterScript; // pointer to TCharacter script
	
	// Interface Data
	protected int _score;
	protected int _combo;
	protected int _dna;
	
	protected tk2dTextMesh comboText;
	protected tk2dTextMesh scoreText;
	
	protected Vector3 comboTextScale;
	
	public float comboDecayMaxTick;
	public float comboDecayMinTick;	
	protected float comboDecayTick;
	protected float comboDecayTimer;
	protected float comboMaxScale;
	protected bool comboMaxed;
	
	public int comboLimit;
	protected int currentComboCount;
	
	// Combo Bar Data
	protected TComboMetter comboBarScript;
	protected GameObject comboBarFrame;
	protected GameObject comboBarBack;
	public int numberOfComboTiers = 5;
	/// <summary>
	/// Combo points per tier: comboLimit divided by numberOfComboTiers with integer division, so 50
	/// and 5 give 10.
	/// </summary>
	protected int comboTierDivisor;
	
	// Save/Global DATA
	protected GlobalData data;
	protected SaveDataManager save;
	
	// Counters
	protected int _enemyCounter;
	
	// End Level Data
	protected GameObject finishedScreenPrefab;
	protected GameObject finishedScreen;
	
	protected GameObject finishedScreenWinPrefab;
	protected GameObject finishedScreenWin;
	
	/// <summary>
	/// Best time the combo has stayed at comboLimit; it is updated from _lastHoldedComboTime when
	/// the combo resets.
	/// </summary>
	protected float _recordHoldedComboTime;
	protected float _lastHoldedComboTime;
	
	// Combo on fire!
	protected GameObject comboAwesomePrefab;
	protected GameObject comboMonsterPrefab;
	protected GameObject comboInsanePrefab;
	protected GameObject comboUnstoppablePrefab;
	protected GameObject comboItsOnFirePrefab;
	
	protected AudioSource combo1SoundPrefab;
	protected AudioSource combo2SoundPrefab;
	protected AudioSource combo3SoundPrefab;
	protected AudioSource combo4SoundPrefab;
	protected AudioSource combo5SoundPrefab;
	
	protected GameObject HUD;
	
	// Use this for initialization
	void Start () {
	
		data = GlobalData.instance();
		save = SaveDataManager.instance();
		
		comboBarScript = GameObject.Find("ComboMetter").GetComponent<TComboMetter>();
		comboBarFrame = GameObject.Find("ComboMetterFrame");
		comboBarBack = GameObject.Find("ComboMetterBack");
		
		comboText = GameObject.Find("ComboText").GetComponent<tk2dTextMesh>();
		scoreText = GameObject.Find("ScoreText").GetComponent<tk2dTextMesh>();
		
		HUD = GameObject.Find("HUD");
		
		// Survival mode uses the FinalScreen prefab for the end screen, and other modes use
		// FinalScreenLost.
		if(save.currentMode == SaveDataManager.ECurrentMode.SURVIVAL)
			finishedScreenPrefab = Resources.Load("Prefabs/General/FinalScreen") as GameObject;
		else
			finishedScreenPrefab = Resources.Load("Prefabs/General/FinalScreenLost") as GameObject;
		
		finishedScreenWinPrefab = Resources.Load("Prefabs/General/FinalScreenWin") as GameObject;
		
		//Combo on fire! prefabs
		comboAwesomePrefab = Resources.Load("Prefabs/Interface/ComboAwesome") as GameObject;
		comboMonsterPrefab = Resources.Load("Prefabs/Interface/ComboMonster") as GameObject;
		comboInsanePrefab = Resources.Load("Prefabs/Interface/ComboInsane") as GameObject;
		comboUnstoppablePrefab = Resources.Load("Prefabs/Interface/ComboUnstoppable") as GameObject;
		comboItsOnFirePrefab = Resources.Load("Prefabs/Interface/ComboItsOnFire") as GameObject;;
		
		// Each sound prefab is loaded only to reach its AudioSource, which addCombo plays when a
		// tier is reached.
		combo1SoundPrefab = (Resources.Load("Prefabs/Sounds/Combo1Sound") as GameObject).audio;
		combo2SoundPrefab = (Resources.Load("Prefabs/Sounds/Combo2Sound") as GameObject).audio;
		combo3SoundPrefab = (Resources.Load("Prefabs/Sounds/Combo3Sound") as GameObject).audio;
		combo4SoundPrefab = (Resources.Load("Prefabs/Sounds/Combo4Sound") as GameObject).audio;
		combo5SoundPrefab = (Resources.Load("Prefabs/Sounds/Combo5Sound") as GameObject).audio;
		
		_score = 0;
		_dna = 0;
		
		comboDecayTimer = 0.0f;
		comboDecayTick = comboDecayMaxTick;
		
		resetCombo ();
		updateScoreText ();
		
		// The peak combo text size is 25% larger than the text's scale as set up in the scene. It
		// must be read before the scale is zeroed to hide the text; swapping these lines would
		// make the peak zero.
		comboMaxScale = comboText.scale.x*1.25f;
		comboTextScale = new Vector3(0f,0f,1f);
		comboText.scale = comboTextScale;
		
		currentComboCount = 0;
		comboTierDivisor = Mathf.RoundToInt (comboLimit/numberOfComboTiers);
		
		_enemyCounter = 0;
		
		_recordHoldedComboTime = 0f;
		_lastHoldedComboTime = 0f;
	}
	
	public void startCharacter()
	{
		switch(data.currentCharacter)
		{
			case ECharacter.CHARACTER_DINO:
				characterPrefab = Resources.Load("Prefabs/Characters/Dinolol") as GameObject;
			break;
			case ECharacter.CHARACTER_NAGA:
				characterPrefab = Resources.Load("Prefabs/Characters/Naga") as GameObject;
			break;
			case ECharacter.CHARACTER_FLY:
				characterPrefab = Resources.Load("Prefabs/Characters/Fly") as GameObject;
			break;
			default:
				characterPrefab = Resources.Load("Prefabs/Characters/Naga") as GameObject;
				print ("Error: Character not found");
			break;
		}
		
		// The character is spawned from the spawning pool at the player's position, and its
		// checkpoint is set to that same spot.
		_character = PoolManager.Pools["SpawningPool"].Spawn(characterPrefab.transform).gameObject;
		_characterScript = _character.GetComponent<TCharacter>();
		_character.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);;
		
		_characterScript.checkpoint.x = transform.position.x;
		_characterScript.checkpoint.y = transform.position.y;
		_characterScript.checkpoint.z = transform.position.z;
	}
	
	// Update is called once per frame
	void Update () {
		if(character != null)
		{
			// finishedScreen stays set after the first call, so the finish screen is created only
			// once.
			if( (!_characterScript.isAlive() && finishedScreen == null) )
			{
				createFinishScreen();
			}
		}
	}
	
	public void FixedUpdate()
	{
		if(character != null)
		{
			// Counts time spent at exactly comboLimit; inside FixedUpdate, Time.deltaTime returns
			// the fixed step.
			if(combo == comboLimit)
			{
				_lastHoldedComboTime += Time.deltaTime;
			}
			// Decay runs only while there is a combo and the character has not locked it with
			// comboLocked.
			if(combo > 0 && !_characterScript.comboLocked)
			{
				comboDecayTimer += Time.deltaTime;
				
				// The text shrinks linearly from comboMaxScale to zero across comboDecayTick, so
				// halfway through the tick it is at half size; once the tick has passed, the combo
				// is reset.
				comboTextScale.x = comboMaxScale - (comboMaxScale) * comboDecayTimer / comboDecayTick;
				comboTextScale.y = comboTextScale.x;
				comboText.scale = comboTextScale;
				comboText.Commit();
				if(comboDecayTimer > comboDecayTick)
				{
					resetCombo();
				}
			}
		}
	}
	
	public void initWinAnimation()
	{
		killActiveEnemies ();
		
		if(character != null)
		{
			_characterScript.initWinAnimation();
		}
	}
	
	public void createLostScreen()
	{	
	}
	
	public void createWinScreen() 
	{
		// Stops the character's horizontal motion, hides the HUD, and pins the win screen to the
		// main camera at local z 1 so it moves with the view.
		_characterScript.flixelPhysics.velocityX = 0.0f;
		HUD.SetActiveRecursively(false);
		finishedScreenWin = PoolManager.Pools["SpawningPool"].Spawn(finishedScreenWinPrefab.transform).gameObject;
		finishedScreenWin.transform.parent = Camera.mainCamera.transform;
		finishedScreenWin.transform.localPosition = new Vector3(0.0f, 0.0f, 1.0f);
	}
	
	public void createFinishScreen()
	{
		HUD.SetActiveRecursively(false);
		finishedScreen = PoolManager.Pools["SpawningPool"].Spawn(finishedScreenPrefab.transform).gameObject;
		finishedScreen.transform.parent = Camera.mainCamera.transform;
		finishedScreen.transform.localPosition = new Vector3(0.0f, 0.0f, 1.0f);
	}
	
	public GameObject character
	{
		get { return _character; }
	}
	
	public void reviveAtCheckPoint(EDeathType deathType)
	{	
		// With super invulnerability, every death type except DEATH_TYPE_HOLE is ignored.
		if(_characterScript.superInvulnerability && deathType != EDeathType.DEATH_TYPE_HOLE)
		{
			return;
		}
				
		// Section objects are reset and kamikaze jets are killed before the character revives; the
		// combo and its decay timer are cleared afterwards.
		GameObject.Find("Main").GetComponent<TSectionManager>().resetObjectsOnPlayerDeath();
		
		killActiveEnemies();
		_characterScript.reviveAtCheckPoint(deathType);
		resetCombo();
		comboDecayTimer = 0f;
	}
	
	public void killActiveEnemies()
	{
		TKamikazeJet[] jets = PoolManager.Pools["SpawningPool"].GetComponentsInChildren<TKamikazeJet>(); //HUGE CPU HIT!
		for(int i = 0; i < jets.Length; i++)
		{
			jets[i].killUnit();
		}
	}
	
	public void resetCombo()
	{
		// A combo that ends at comboLimit closes a held stretch, and that stretch's time replaces
		// the record only when it is longer.
		if(combo == comboLimit)
		{
			if(_lastHoldedComboTime > _recordHoldedComboTime)
			{
				_recordHoldedComboTime = _lastHoldedComboTime;
			}
			_lastHoldedComboTime = 0f;
		}
		
		comboMaxed = false;
		_combo = 0;
		currentComboCount = 0;
		
		if(comboBarScript.renderer.enabled)
		{
			comboBarScript.renderer.enabled = false;
			comboBarFrame.renderer.enabled = false;
			comboBarBack.renderer.enabled = false;
		}
		
		comboText.text = "";
		comboText.Commit();
	}
	
	public void updateScoreText()
	{
		scoreText.text = "" + score;
		scoreText.Commit();
	}
	
	public int score
	{
		get { return _score; }
	}
	
	public int dna
	{
		get { return _dna; }
		set { _dna = value; }
	}
	
	public void addScore(int points, int comboPoints)
	{
		// Points scale with the current combo: 100 points and 10 combo points at combo 5 add 150.
		_score += points + comboPoints * combo;
		updateScoreText();
	
		scoreText.Commit();
	}
	
	public int combo
	{
		get { return _combo; }
	}
	
	public void addCombo(int comboIncrement)
	{	
		if(!comboBarScript.renderer.enabled)
		{
			comboBarScript.renderer.enabled = true;
			comboBarFrame.renderer.enabled = true;
			comboBarBack.renderer.enabled = true;
		}
		
		// The tier is the combo divided by comboTierDivisor with integer division, and the next
		// combo step costs 2^tier hits. With a divisor of 10, combo 23 is tier 2 and needs 4 hits.
		int currentTier = Mathf.RoundToInt(_combo/comboTierDivisor);
		int nextTierRequirement = Mathf.RoundToInt(Mathf.Pow(2,currentTier));
		currentComboCount += comboIncrement;	
		
		if(currentComboCount >= nextTierRequirement)
		{		
			if(_combo < comboLimit)
			{
				int tierStartCombo = currentTier*comboTierDivisor;
				// The announcement fires only when the combo sits exactly on a tier's first value
				// (10, 20, 30 or 40 with a divisor of 10); tier 0 has none.
				if(_combo == tierStartCombo)
				{
					if(tierStartCombo == 1*comboTierDivisor)
					{
						spawnComboText(comboAwesomePrefab);
						
						combo1SoundPrefab.Play();
					}
					else if(tierStartCombo == 2*comboTierDivisor)
					{
						spawnComboText(comboMonsterPrefab);
						
						combo2SoundPrefab.Play();
					}
					else if(tierStartCombo == 3*comboTierDivisor)
					{
						spawnComboText(comboInsanePrefab);

						combo3SoundPrefab.Play();
					}
					else if(tierStartCombo == 4*comboTierDivisor)
					{
						spawnComboText(comboUnstoppablePrefab);

						combo4SoundPrefab.Play();
					}
				}
				
				_combo += comboIncrement;
				comboText.text = "" + _combo;
				comboText.Commit();
				// The text jumps back to full size, and FixedUpdate shrinks it again from there.
				comboTextScale.x = comboMaxScale;
				comboTextScale.y = comboMaxScale;
				comboText.scale = comboTextScale;
				currentComboCount = 0;
			}
			else
			{
				// At the limit the combo stops growing. The count is pinned at the requirement so
				// the bar shows full, and the "on fire" text and sound play once until resetCombo
				// clears comboMaxed.
				currentComboCount = nextTierRequirement;
				
				if(!comboMaxed)
				{
					spawnComboText(comboItsOnFirePrefab);
					
					combo5SoundPrefab.Play();
					comboMaxed = true;
				}
			}
		}
		// Recomputed because the combo may have entered a new tier, so the bar shows progress
		// toward the new cost.
		nextTierRequirement = Mathf.RoundToInt(Mathf.Pow(2,(Mathf.RoundToInt(_combo/comboTierDivisor))));
		comboBarScript.updateBar(currentComboCount, nextTierRequirement);
	
		comboDecayTimer = 0.0f;
		// This simplifies to max - combo*(max-min)/comboLimit, so a higher combo decays faster:
		// max 3, min 1, limit 50 and combo 25 give 2 seconds.
		comboDecayTick = comboDecayMinTick + (comboDecayMaxTick-((_combo*(comboDecayMaxTick-comboDecayMinTick)/comboLimit)+comboDecayMinTick));
	}
	
	protected void spawnComboText(GameObject comboTextPrefab)
	{
		Transform comboTextTransform;
		comboTextTransform = PoolManager.Pools["SpawningPool"].Spawn(comboTextPrefab.transform);
		comboTextTransform.parent = HUD.transform;
		// The spawned copy is reparented to the HUD and takes the prefab's own local position
		// relative to it.
		comboTextTransform.localPosition = comboTextPrefab.transform.localPosition;	
		comboTextTransform.GetComponent<TComboText>().init();
	}
	
	public void addMana(float mana)
	{
		_characterScript.mana += mana;		
	}
	
	public void addOneEnemy()
	{
		_enemyCounter++;
	}
	
	public int enemyCounter
	{
		get { return _enemyCounter; }
	}
	
	public float recordHoldedComboTime
	{
		get { return _recordHoldedComboTime; }
	}
}
