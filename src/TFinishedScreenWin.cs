/*
 * Runs the win screen shown after a stage. In Start it reads the player's result, turns score,
 * kills, eaten DNA and combo time into DNA, and saves the best score and the DNA gain. It also
 * sets up sprites, sounds and buttons, with every button hidden and disabled. An intro slide ends
 * in completedIntroAnimation, which starts a chain of iTween counters; each counter's completion
 * callback launches the next row, until the total is shown and the score-screen button fades in.
 * The screen swaps between a DNA panel and a score panel by sliding both. The first visit to the
 * score panel drains the score into the city bar, may stamp the city destroyed, and only then
 * enables back, retry and the DNA button.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Every child this component drives is found by name under its transform in Start, so the scene
/// must keep these child names and their nesting under DNAScreen and ScoreScreen.
/// </summary>
public class TFinishedScreenWin : MonoBehaviour {

	#region Members
	/*
	 * chooseMenu, backMenu, retryMenu
	 */
	
	public enum EWinState{
		/// <summary>
		/// Start sets state to DO_NOTHING, and the Update switch has no work in any case, so the
		/// screen's flow runs through iTween completion callbacks instead.
		/// </summary>
		INIT = 0,
		LOOP ,
		FINISHED,
		DO_NOTHING
	}
	
	//BONUS DNA
	
	protected const int BASE_SCORE_DNA = 100000;
	/// <summary>
	/// Score-to-DNA thresholds: the first DNA needs a score above BASE_SCORE_DNA, and after the
	/// n-th DNA the next threshold rises by SCORE_DNA_MULT times n, so the thresholds run 100000,
	/// 110000, 130000, 160000, 200000.
	/// </summary>
	protected const int SCORE_DNA_MULT = 10000;
	
	/// <summary>
	/// One enemy DNA is given per this many kills, rounded to the nearest integer in Start.
	/// </summary>
	protected const int NUMBER_OF_ENEMIES_FOR_DNA = 100;
	
	/// <summary>
	/// The combo multiplier gains 1 for each full span of this length in
	/// player.recordHoldedComboTime.
	/// </summary>
	protected const float TIME_OF_MAX_COMBO_FOR_DNA = 10.0f;
	
	/// <summary>
	/// Flat amount added to the stage-finish bonus, so fFinishStageDNA is 10 when score, enemy and
	/// collected DNA are all zero.
	/// </summary>
	protected const int BASE_FINISH_DNA = 10;
	
	/// <summary>
	/// Applied, together with the level's own dnaMultiplicator, to score, enemy and collected DNA
	/// before any bonus is derived from them.
	/// </summary>
	public const float DNA_MULTIPLICATOR = 3.0f;
	
	/// <summary>
	/// Base length in seconds of the intro slide; later rows add 0.15 s steps to it so they land
	/// one after another.
	/// </summary>
	public const float INTRO_ANIMATION_DURATION = 1.5f;
	
	
	//GENERAL DATA
	protected GlobalData data = null;
	
	
	//SCREENS
		
	//Back Buttons and Scripts
	protected Transform backButton = null;
	/// <summary>
	/// The button sprites start at alpha 0 and the button scripts start disabled until their panel
	/// is revealed.
	/// </summary>
	protected tk2dSprite backSpriteScript = null;
	protected tk2dButton backButtonScript = null;
		
	//Retry Buttons and Scripts
	protected Transform retryButton = null;
	protected tk2dSprite retrySpriteScript = null;
	protected tk2dButton retryButtonScript = null;
	
	//Change screen Buttons and Scripts
	protected Transform scoreScreenButton = null;
	
	
	/// <summary>
	/// Parent of the city image and frame; it is the object shaken while the score drains into the
	/// bar.
	/// </summary>
	protected Transform cityGroup = null;
	protected tk2dSprite scoreScreenSpriteScript = null;
	protected tk2dButton scoreScreenButtonScript = null;
	
	
	//SCORE
	
	protected tk2dSprite cityImage = null;
	/// <summary>
	/// Its local x scale is the bar fill, from 0 to 1 of the gold target; its bounds width also
	/// places the medal markers.
	/// </summary>
	protected tk2dSprite cityBar = null;
	/// <summary>
	/// Stamp whose renderer is switched on only when the bar fills completely.
	/// </summary>
	protected tk2dSprite cityDestroyed;
	/// <summary>
	/// Its clips frame2 and frame3 mark a fill past a quarter and past half of the bar.
	/// </summary>
	protected tk2dAnimatedSprite cityFrame;
	
	//DNAScreen
	
	protected Transform dnaScreenButton = null;
	protected tk2dSprite dnaScreenSpriteScript = null;
	protected tk2dButton dnaScreenButtonScript = null;
	
	//field for keeping track of the fading to black of the board
	protected Color fadeColor;	
	
	//Score boars
	
	protected Transform finalScore = null;

	protected Transform title = null;
	protected Transform portrait = null;
	protected tk2dAnimatedSprite portraitSprite = null;
	
	//Score Number Strings and Scripts
	protected Transform finalScoreNumber = null;
	protected tk2dTextMesh finalScoreNumberText = null;
	
	//DNA
	protected Transform finalDNATotal = null;
	protected tk2dTextMesh finalDNATotalText = null;
	
	//FIELDS CONTAINING THE TEXTS (2 FORMATS)
	
	//SCORE
	protected Transform finalDNACollectedNumber = null;
	/// <summary>
	/// Each DNA row's text mesh is written only through its matching update method, which also
	/// commits it.
	/// </summary>
	protected tk2dTextMesh finalDNACollectedNumberText = null;
	protected Transform finalDNAComboMultNumber = null;
	protected tk2dTextMesh finalDNAComboMultNumberText = null;
	
	//BONUS
	protected Transform finalDNAEnemy = null;
	protected Transform finalDNAScore = null;
	protected Transform finalDNANumber = null;
	protected Transform finalDNAComboMult = null;
	protected Transform finalDNAEnemyNumber = null;
	protected tk2dTextMesh finalDNAEnemyNumberText = null;
	protected Transform finalDNAScoreNumber = null;
	protected tk2dTextMesh finalDNAScoreNumberText = null;
	protected Transform finalDNABonusFinish = null;
	protected Transform finalDNABonusFinishNumber = null;
	protected tk2dTextMesh finalDNABonusFinishText = null;
	protected Transform finalDNAMedalBonus = null;
	protected Transform finalDNAMedalBonusNumber = null;
	protected tk2dTextMesh finalDNAMedalBonusText = null;
	
	
	/// <summary>
	/// The panels slide horizontally in local space. On the DNA view, DNAScreen sits at x 0 and
	/// scoreScreen at x 2; on the score view, DNAScreen goes to -2 and scoreScreen to 0.
	/// </summary>
	protected Transform DNAScreen = null;
	protected Transform scoreScreen = null;
	protected Transform finalDNA = null;
	
	protected TPlayer player;

	
	//SCORE
	protected Transform medalBronze;
	protected Transform medalSilver;
	protected Transform medalGold;
	
	/// <summary>
	/// After the score-to-DNA loop this holds the first threshold the score did not exceed.
	/// </summary>
	protected int requiredScoreDNA;
	
	/// <summary>
	/// Raw stage score copied from the player; the counters, the bar drain and the saved best all
	/// read it.
	/// </summary>
	protected int fScore;
	/// <summary>
	/// After Start, fScoreDNA, fEnemiesDNA and fCollectedDNA hold a quarter of their scaled values
	/// for display, while fTotalDNA was computed from the full values.
	/// </summary>
	protected int fScoreDNA;
	protected int fEnemiesDNA;
	/// <summary>
	/// Sum of the medal steps newly reached this run; zero hides the medal row and skips its slide.
	/// </summary>
	protected int fMedalDNA;
	protected int fFinishStageDNA;
	protected int fCollectedDNA;
	/// <summary>
	/// Always a whole number stored as a float: 1 plus the count of full combo spans. The display
	/// rounds it to an int.
	/// </summary>
	protected float fComboMultiplicatorDNA;
	protected int fTotalDNA;
	
	protected EWinState state;
	
	//BONUS MEDALS
	protected float objetiveScoreGold;
	protected float objetiveScoreSilver;
	protected float objetiveScoreBronze;
	
	protected SaveDataManager save;
	/// <summary>
	/// True until the score panel is first opened; only that first visit drains the score into the
	/// bar.
	/// </summary>
	protected bool firstTime;
	
	public GameObject finalScoreSoundPrefab;
	public GameObject fanfareSoundPrefab;
	public GameObject fanfareEndSoundPrefab;
	public GameObject crackedCristalSoundPrefab;
	public GameObject explosionSoundPrefab;
	
	/// <summary>
	/// Each of these is spawned from the pool in Start and parented to this object.
	/// </summary>
	protected AudioSource fanfareSound;
	protected AudioSource fanfareEndSound;
	protected AudioSource finalScoreSound;
	protected AudioSource crackedCristalSound;
	protected AudioSource explosionSound;
	
	/// <summary>
	/// Set in Start to the save array of the current mode; an unrecognized mode leaves it
	/// unchanged.
	/// </summary>
	public CommonSaveData[] saveDatas;
	#endregion
	
	/// <summary>
	/// Scratch copy used by setMedals: localPosition returns a struct copy, so it is edited here
	/// and then assigned back.
	/// </summary>
	protected Vector3 vectorT;
	/// <summary>
	/// Cleared by completedTotalDNATextHandler and completedScoreToZeroHandler, which end the two
	/// counting phases.
	/// </summary>
	protected bool loopScoreAudio;

	#region HandlerMethods
	/// <summary>
	/// Everything the screen shows is derived once here, in this order: lookups, portrait, DNA
	/// math, medal targets and marker placement, zeroed texts, hidden buttons, saving, sounds,
	/// button wiring, then the intro slide.
	/// </summary>
	void Start () {
		SoundManager.instance().stopMusic();
		
		loopScoreAudio = false;
		
		data = GlobalData.instance();
		save = SaveDataManager.instance();
		
		vectorT = new Vector3();
		
		//Find all childs explicitly
		DNAScreen = transform.FindChild("DNAScreen");
		scoreScreen = transform.FindChild("ScoreScreen");
		// CityGroup, FinalDNA and the buttons are nested under the panels, so the panel lookups
		// must come first.
		cityGroup = scoreScreen.transform.FindChild("CityGroup");
		finalDNA = DNAScreen.transform.FindChild("FinalDNA");
		
		backButton = scoreScreen.transform.FindChild("BackButton");
		retryButton = scoreScreen.transform.FindChild("RetryButton");
		scoreScreenButton = DNAScreen.transform.FindChild("ScoreScreenButton");
		dnaScreenButton= scoreScreen.transform.FindChild("DNAScreenButton");
		
		// FinalScoreNumber, FinalScore, Title and Portrait hang directly under this object and
		// stay visible on both panels; the panel switch handlers move them.
		finalScoreNumber = transform.FindChild("FinalScoreNumber");

		finalScore = transform.FindChild("FinalScore");
		
		
		medalBronze = scoreScreen.transform.FindChild("MedalBronze");
		medalSilver = scoreScreen.transform.FindChild("MedalSilver");
		medalGold = scoreScreen.transform.FindChild("MedalGold");
		
		title = transform.FindChild("Title");
		portrait = transform.FindChild("Portrait");
		
		//DNA props
		
		finalDNACollectedNumber = DNAScreen.transform.FindChild("FinalDNACollectedNumber");
		finalDNAComboMultNumber = DNAScreen.transform.FindChild("FinalDNAComboMultNumber");
		finalDNAEnemyNumber = DNAScreen.transform.FindChild("FinalDNAEnemyNumber");
		finalDNAScoreNumber = DNAScreen.transform.FindChild("FinalDNAScoreNumber");
		finalDNATotal = DNAScreen.transform.FindChild("FinalDNATotalNumber");
		
		finalDNAEnemy = DNAScreen.transform.FindChild("FinalDNAEnemy");
		finalDNAScore = DNAScreen.transform.FindChild("FinalDNAScore");
		finalDNANumber = DNAScreen.transform.FindChild("FinalDNANumber");
		finalDNAComboMult = DNAScreen.transform.FindChild("FinalDNAComboMult");
		finalDNAMedalBonus = DNAScreen.transform.FindChild("FinalDNAMedalBonus");
		finalDNAMedalBonusNumber = DNAScreen.transform.FindChild("FinalDNAMedalBonusNumber");
		finalDNABonusFinish = DNAScreen.transform.FindChild("FinalDNABonusFinish");
		finalDNABonusFinishNumber = DNAScreen.transform.FindChild("FinalDNABonusFinishNumber");
		//Score props
		cityImage = cityGroup.transform.FindChild("CityImage").gameObject.GetComponent<tk2dSprite>();
		cityBar = scoreScreen.transform.FindChild("CityBar").gameObject.GetComponent<tk2dSprite>();
		cityDestroyed = scoreScreen.transform.FindChild("CityDestroyed").gameObject.GetComponent<tk2dSprite>();
		cityFrame = cityGroup.transform.FindChild("CityFrame").gameObject.GetComponent<tk2dAnimatedSprite>();
		
		//Score Number Scripts
		finalScoreNumberText = finalScoreNumber.gameObject.GetComponent<tk2dTextMesh>();
		
		//INIT BUTTON SCRIPTS AND SPRITES
		backSpriteScript = backButton.gameObject.GetComponent<tk2dSprite>();
		backButtonScript = backButton.gameObject.GetComponent<tk2dButton>();
		
		retrySpriteScript = retryButton.gameObject.GetComponent<tk2dSprite>();
		retryButtonScript = retryButton.gameObject.GetComponent<tk2dButton>();
		
		scoreScreenSpriteScript = scoreScreenButton.gameObject.GetComponent<tk2dSprite>();
		scoreScreenButtonScript = scoreScreenButton.gameObject.GetComponent<tk2dButton>();
		
		dnaScreenSpriteScript = dnaScreenButton.gameObject.GetComponent<tk2dSprite>();
		dnaScreenButtonScript = dnaScreenButton.gameObject.GetComponent<tk2dButton>();
		
		//INIT TEXT SCRIPTS
		finalDNACollectedNumberText = finalDNACollectedNumber.gameObject.GetComponent<tk2dTextMesh>();
		finalDNAComboMultNumberText = finalDNAComboMultNumber.gameObject.GetComponent<tk2dTextMesh>();
		finalDNAEnemyNumberText = finalDNAEnemyNumber.gameObject.GetComponent<tk2dTextMesh>();
		finalDNAScoreNumberText = finalDNAScoreNumber.gameObject.GetComponent<tk2dTextMesh>();
		finalDNAMedalBonusText = finalDNAMedalBonusNumber.gameObject.GetComponent<tk2dTextMesh>();
		finalDNABonusFinishText = finalDNABonusFinishNumber.gameObject.GetComponent<tk2dTextMesh>();
		finalDNATotalText = finalDNATotal.gameObject.GetComponent<tk2dTextMesh>();
		
		//PLAYER (FOR DATA OF STAGE RECORD)
		player = GameObject.Find("Player").GetComponent<TPlayer>();
		
		
		//PORTRAIT UPDATE
		portraitSprite = portrait.gameObject.GetComponent<tk2dAnimatedSprite>();
		// A clip is played only when it is not already the current one, so a portrait that is
		// already correct is not restarted. Characters other than these three fall back to the
		// dino clip.
		switch (data.currentCharacter) {
		case ECharacter.CHARACTER_DINO:
			if(portraitSprite.anim.GetClipIdByName("dino") != portraitSprite.clipId) {
				portraitSprite.Play("dino");
			}
			break;
		case ECharacter.CHARACTER_NAGA:
			if(portraitSprite.anim.GetClipIdByName("naga") != portraitSprite.clipId) {
				portraitSprite.Play("naga");
			}
			break;
		case ECharacter.CHARACTER_FLY:
			if(portraitSprite.anim.GetClipIdByName("fly") != portraitSprite.clipId) {
				portraitSprite.Play("fly");
			}
			break;
		default:
			print("Character not found: "+this);
			if(portraitSprite.anim.GetClipIdByName("dino") != portraitSprite.clipId) {
				portraitSprite.Play("dino");
			}
			break;
		}
		
		
		//DNA WORK
		switch (save.currentMode){
			case SaveDataManager.ECurrentMode.NORMAL:
				saveDatas = save.datasNormal;
				break;
			case SaveDataManager.ECurrentMode.SURVIVAL:
				saveDatas = save.datasSurvival;
				break;
			case SaveDataManager.ECurrentMode.CHALLENGE:
				saveDatas = save.datasChallenge;
				break;
			default:
				break;
		}
		
		
		//CALCULATE DNA
		//DNA GIVEN BY MULTIPLICATORS
		float dnaMultiplicator;
		// A levelProperties that is not a LevelProperties, including null, gives a multiplier of
		// 1.
		if(data.levelProperties is LevelProperties){
			dnaMultiplicator = (data.levelProperties as LevelProperties).dnaMultiplicator;
		}
		else{
			dnaMultiplicator = 1.0f;
		}
		
		
		//SCORE DNA
		fScore = player.score;
		
		//BONUS SCORE TO DNA CONVERTION
		fScoreDNA = 0;
		requiredScoreDNA = BASE_SCORE_DNA;
		// Counts how many rising thresholds the score strictly exceeds. For example, a score of
		// 150000 passes 100000, 110000 and 130000 but not 160000, so fScoreDNA is 3; a score of
		// exactly 100000 gives 0.
		while(true){
			if(fScore > requiredScoreDNA){
				//count score dna
				fScoreDNA += 1;
				requiredScoreDNA += SCORE_DNA_MULT*fScoreDNA;
			}else{
				break;
			}
		}
		
		// Scaled by both multipliers and rounded: 3 score DNA with a level multiplier of 1 becomes
		// 9.
		fScoreDNA = Mathf.RoundToInt(fScoreDNA*DNA_MULTIPLICATOR*dnaMultiplicator);
		
		
		//ENEMIES DNA
		fEnemiesDNA = Mathf.RoundToInt((float)player.enemyCounter/NUMBER_OF_ENEMIES_FOR_DNA);
		
		
		// Enemy DNA is kills divided by NUMBER_OF_ENEMIES_FOR_DNA, rounded by Mathf.RoundToInt,
		// which sends halves to the even integer: 149 kills give 1, 150 give 2, 250 also give 2.
		// The result is then scaled like the score DNA.
		fEnemiesDNA = Mathf.RoundToInt(fEnemiesDNA*DNA_MULTIPLICATOR*dnaMultiplicator);
		
		//DNA EATEN
		fCollectedDNA = player.dna;
		
		// Eaten DNA is scaled the same way. The combo, finish, medal and total values all build on
		// these three scaled amounts.
		fCollectedDNA = Mathf.RoundToInt(fCollectedDNA*DNA_MULTIPLICATOR*dnaMultiplicator);
	
		//DNA BONUS COMBO MULTIPLICATOR
		
		fComboMultiplicatorDNA = 1.0f + Mathf.Floor(player.recordHoldedComboTime/TIME_OF_MAX_COMBO_FOR_DNA);
	
		//DNA FINISHED STAGE BONUS
		fFinishStageDNA = Mathf.RoundToInt((fScoreDNA+fEnemiesDNA+fCollectedDNA)*0.75f)+BASE_FINISH_DNA;
		
		//DNA MEDAL BONUS
		fMedalDNA = calculateBonusMedalDna();
		
		//TOTAL DNA
		fTotalDNA = Mathf.RoundToInt((((fScoreDNA+fEnemiesDNA+fCollectedDNA)*0.25f)+fFinishStageDNA)*fComboMultiplicatorDNA)+fMedalDNA;	
	
		//NORMALIZE FOR ANIMATIONS
		fEnemiesDNA = Mathf.RoundToInt(fEnemiesDNA*0.25f);
		// Worked through the preceding steps: scaled score, enemy and collected DNA of 9, 3 and 12
		// (sum 24) with combo time 25 give a multiplier of 1 + floor(2.5) = 3. The finish bonus is
		// then round(24 × 0.75) + 10 = 28, and the total is round((24 × 0.25 + 28) × 3) = 102 plus
		// the medal bonus. The rows are then cut to a quarter for display (3 to 1, 12 to 3, 9 to
		// 2).
		fCollectedDNA = Mathf.RoundToInt(fCollectedDNA*0.25f);
		fScoreDNA = Mathf.RoundToInt(fScoreDNA*0.25f);
		
		//GET INFO OF TARGET SCORES FOR BONUS MEDALS
		
		if(data.levelProperties != null){
			// Medal targets come from the level. Without levelProperties, fixed large targets are
			// used, so the bar fill and the markers still have a nonzero gold divisor.
			objetiveScoreGold = data.levelProperties.scoreGold;
			objetiveScoreSilver = data.levelProperties.scoreSilver;
			objetiveScoreBronze = data.levelProperties.scoreBronze;
		}else{
			//BONUS!!! WORST CASE SCENARIO
			objetiveScoreGold = 100000000;
			objetiveScoreSilver = 90000000;
			objetiveScoreBronze = 80000000;
		}
		
		//MEDALS POSITION ON TIMEBAR
		setMedals();
		
		//AJUST TO DISPLAY COLLECTION
		if(fMedalDNA == 0){
			// With no medal bonus the medal row stays hidden; initAnimations also skips its slide
			// and shortens the final delay.
			finalDNAMedalBonus.renderer.enabled = false;
			finalDNAMedalBonusNumber.renderer.enabled = false;
		}
		
		//INIT VARIABLES TO ZERO
		updateScoreText(0);
		// Every counter starts at zero; the chain launched after the intro counts each one up to
		// its final value.
		updateEnemiesDNAText(0);
		updateScoreDNAText(0);
		updateCollectedDNAText(0);
		updateComboMultDNAText(0);
		updateBonusFinishText(0);
		updateMedalBonusText(0);
		updateTotalDNAText(0);
		

		state = EWinState.DO_NOTHING;
		//INIT FADECOLOR FIELD
		//sprites of the board
		fadeColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		
		//Back Button Sprite
		backSpriteScript.color = fadeColor;
		
		//Retry Button Sprite
		retrySpriteScript.color = fadeColor;
		
		//DNA Screen Button Sprite
		dnaScreenSpriteScript.color = fadeColor;
		
		//Score Screen Button Sprite
		scoreScreenSpriteScript.color = fadeColor;
		
		//Buttons initially offline
		//Back Button Scripts
		backButtonScript.enabled = false;
		
		//Retry Button Scripts
		retryButtonScript.enabled = false;
		
		//DNA Screen Button
		dnaScreenButtonScript.enabled = false;
		
		//Score Screen Button
		scoreScreenButtonScript.enabled = false;
		
		// saveData must run after calculateBonusMedalDna so the medal bonus is measured against
		// the best score from before this run. Saved first, the best would already be at least
		// fScore, and the bonus would always come out 0.
		saveData();
		
		// Each sound object is taken from the pool named SpawningPool and parented at this
		// object's local origin; the AudioSource is read from the spawned object's audio
		// component.
		finalScoreSound = PoolManager.Pools["SpawningPool"].Spawn(finalScoreSoundPrefab.transform).audio;
		finalScoreSound.transform.parent = transform;
		finalScoreSound.transform.localPosition = Vector3.zero;
		
		crackedCristalSound = PoolManager.Pools["SpawningPool"].Spawn(crackedCristalSoundPrefab.transform).audio;
		crackedCristalSound.transform.parent = transform;
		crackedCristalSound.transform.localPosition = Vector3.zero;
		
		explosionSound = PoolManager.Pools["SpawningPool"].Spawn(explosionSoundPrefab.transform).audio;
		explosionSound.transform.parent = transform;
		explosionSound.transform.localPosition = Vector3.zero;
	
		fanfareSound = PoolManager.Pools["SpawningPool"].Spawn(fanfareSoundPrefab.transform).audio;
		fanfareSound.transform.parent = transform;
		fanfareSound.transform.localPosition = Vector3.zero;
		
		fanfareEndSound = PoolManager.Pools["SpawningPool"].Spawn(fanfareEndSoundPrefab.transform).audio;
		fanfareEndSound.transform.parent = transform;
		fanfareEndSound.transform.localPosition = Vector3.zero;

		//register button events
		backButtonScript.targetObject = this.gameObject;
		// tk2dButton sends the named message to targetObject when pressed, so these strings must
		// match the handler method names in this class.
		backButtonScript.messageName = "backButtonHandler";
		
		retryButtonScript.targetObject = this.gameObject;
		retryButtonScript.messageName = "retryButtonHandler";
		
		dnaScreenButtonScript.targetObject = this.gameObject;
		dnaScreenButtonScript.messageName = "changeToDNAScreenHandler";
		
		scoreScreenButtonScript.targetObject = this.gameObject;
		scoreScreenButtonScript.messageName = "changeToScoreScreenHandler";
		
		
		

		// The city picture copies collection, sprite id and color from the level's world image
		// sprite; without level properties the scene's own picture stays.
		if(data.levelProperties != null){
			
			tk2dSprite cityImageSprite = data.levelProperties.worldImage.GetComponent<tk2dSprite>();
			
			cityImage.collection = cityImageSprite.collection;
			cityImage.spriteId = cityImageSprite.spriteId;
			cityImage.color = cityImageSprite.color;
			
		}
		
		firstTime = true;
		// The intro slide starts the whole counting chain through its completion callback, while
		// the fanfare starts alongside it.
		initAnimations();
		
		fanfareSound.Play();
	}
	
	public void setMedals(){
		
		// Places each medal marker along the bar at its target's share of the gold target: the
		// bar's local x plus that share of the bar's bounds width. Gold always lands at the full
		// width; with the fallback targets, silver lands at 0.9 and bronze at 0.8 of the width.
		float cityBarScale = cityBar.GetBounds().size.x;
		
		//Gold
		vectorT = medalGold.transform.localPosition;
		vectorT.x = cityBar.transform.localPosition.x + (objetiveScoreGold*cityBarScale)/objetiveScoreGold;
		medalGold.transform.localPosition = vectorT;
		
		//Silver
		vectorT = medalSilver.transform.localPosition;
		vectorT.x = cityBar.transform.localPosition.x + (objetiveScoreSilver*cityBarScale)/objetiveScoreGold;
		medalSilver.transform.localPosition = vectorT;
		
		//Bronze
		vectorT = medalBronze.transform.localPosition;
		vectorT.x = cityBar.transform.localPosition.x + (objetiveScoreBronze*cityBarScale)/objetiveScoreGold;
		medalBronze.transform.localPosition = vectorT;
		
	}
	
	/// <summary>
	/// Looks up the stored best score of the current character and turns it into the medal bonus;
	/// no levelData, or an unknown character, gives 0.
	/// </summary>
	public int calculateBonusMedalDna(){
		
		if(data.levelData == null){
			return 0;
		}
		
		switch (data.currentCharacter) {
			case ECharacter.CHARACTER_DINO:
				return getBonusDNAPerMedal(data.levelData.scoreDino);
			case ECharacter.CHARACTER_NAGA:
				return getBonusDNAPerMedal(data.levelData.scoreNaga);
			case ECharacter.CHARACTER_FLY:
				return getBonusDNAPerMedal(data.levelData.scoreFly);
			case ECharacter.CHARACTER_BEAR:
				return getBonusDNAPerMedal(data.levelData.scoreBear);
			case ECharacter.CHARACTER_HYDRA:
				return getBonusDNAPerMedal(data.levelData.scoreHydra);
			default:
				print("Character not found: " + this);
				return 0;
		}
		
	}
	
	//bonus medal dna is only applied the first medal. for example previous best score bronze now silver, bonus applied is only from bronze to silver
	public int getBonusDNAPerMedal(int bestScore){
			// Only medal steps crossed this run pay, and fScore must already hold this run's
			// score. For example, a previous best between bronze and silver with this score at or
			// above gold gives 50 + 100 = 150.
			int bonus = 0;
	
			// b s g      b s g	
			if(bestScore < data.levelProperties.scoreBronze){
				if(fScore >= data.levelProperties.scoreBronze){
					bonus += 25;
				}
				if(fScore >= data.levelProperties.scoreSilver){
					bonus += 50;
				}
				if(fScore >= data.levelProperties.scoreGold){
					bonus += 100;
				}
				//case the medal desn't change
			}else if(bestScore < data.levelProperties.scoreSilver){
				if(fScore >= data.levelProperties.scoreSilver){
					bonus += 50;
				}
				if(fScore >= data.levelProperties.scoreGold){
					bonus += 100;
				}
				//case the medal desn't change
			}else if(bestScore < data.levelProperties.scoreGold){
				if(fScore >= data.levelProperties.scoreGold){
					bonus += 100;
				}
				//case the medal desn't change
			}
			
			
			return bonus;
		}

	#endregion
	
	/// <summary>
	/// Each element slides in from a local offset to where the scene placed it (MoveFrom): portrait
	/// and title with easeOutExpo, the score and DNA rows with easeInExpo. Row durations grow by
	/// 0.15 s, so the rows land at 1.65, 1.8, 1.95, 2.1 and 2.25 s, the optional medal row at 2.4
	/// s, and the total last.
	/// </summary>
	public void initAnimations(){
		
		
		iTween.EaseType easeIn = iTween.EaseType.easeOutExpo ;
		
		iTween.EaseType easeOut = iTween.EaseType.easeInExpo;
		
		//BACKGROUND ASSETS
		
		iTween.MoveFrom(portrait.gameObject,iTween.Hash("x",-2.0f,"time",INTRO_ANIMATION_DURATION,"islocal",true,"easetype",easeIn));
		
		iTween.MoveFrom(title.gameObject,iTween.Hash("y",1.0f,"time",INTRO_ANIMATION_DURATION,"islocal",true,"easetype",easeIn));
		
		
		//SCORE ASSETS
		
		iTween.MoveFrom(finalScore.gameObject,iTween.Hash("x",2.0f,"time",INTRO_ANIMATION_DURATION,"islocal",true,"easetype",easeOut));
		
		iTween.MoveFrom(finalScoreNumber.gameObject,iTween.Hash("x",2.0f,"time",INTRO_ANIMATION_DURATION,"islocal",true,"easetype",easeOut));
		
		//BONUS ASSETS
		
		//ENEMY BONUS
		
		iTween.MoveFrom(finalDNAEnemy.gameObject,iTween.Hash("x",2.0f,"time",INTRO_ANIMATION_DURATION+0.15f,"islocal",true,"easetype",easeOut));
		
		iTween.MoveFrom(finalDNAEnemyNumber.gameObject,iTween.Hash("x",2.0f,"time",INTRO_ANIMATION_DURATION+0.15f,"islocal",true,"easetype",easeOut));
		
		//SCORE TO DNA BONUS
		
		iTween.MoveFrom(finalDNAScore.gameObject,iTween.Hash("x",2.0f,"time",INTRO_ANIMATION_DURATION+0.3f,"islocal",true,"easetype",easeOut));
		
		iTween.MoveFrom(finalDNAScoreNumber.gameObject,iTween.Hash("x",2.0f,"time",INTRO_ANIMATION_DURATION+0.3f,"islocal",true,"easetype",easeOut));
		
		//EATED DNA BONUS
		
		iTween.MoveFrom(finalDNACollectedNumber.gameObject,iTween.Hash("x",2.0f,"time",INTRO_ANIMATION_DURATION+0.45f,"islocal",true,"easetype",easeOut));
		
		iTween.MoveFrom(finalDNANumber.gameObject,iTween.Hash("x",2.0f,"time",INTRO_ANIMATION_DURATION+0.45f,"islocal",true,"easetype",easeOut));
		
		//COMBO BONUS
		
		iTween.MoveFrom(finalDNAComboMult.gameObject,iTween.Hash("x",2.0f,"time",INTRO_ANIMATION_DURATION+0.6f,"islocal",true,"easetype",easeOut));
		
		iTween.MoveFrom(finalDNAComboMultNumber.gameObject,iTween.Hash("x",2.0f,"time",INTRO_ANIMATION_DURATION+0.6f,"islocal",true,"easetype",easeOut));
		
		//STAGE END BONUS
		
		iTween.MoveFrom(finalDNABonusFinish.gameObject,iTween.Hash("x",2.0f,"time",INTRO_ANIMATION_DURATION+0.75f,"islocal",true,"easetype",easeOut));
		
		iTween.MoveFrom(finalDNABonusFinishNumber.gameObject,iTween.Hash("x",2.0f,"time",INTRO_ANIMATION_DURATION+0.75f,"islocal",true,"easetype",easeOut));
		
		//BONUS MEDAL
		float lastDelay;
		// lastDelay makes the total row land 0.15 s after the last visible row: a 0.9 s delay
		// without the medal row, 1.05 s with it.
		if(fMedalDNA == 0){
			
			lastDelay = 0.75f;
			
		}else{
			
			lastDelay = 0.90f;
			
			iTween.MoveFrom(finalDNAMedalBonus.gameObject,iTween.Hash("x",2.0f,"time",INTRO_ANIMATION_DURATION+lastDelay,"islocal",true,"easetype",easeOut));
		
			iTween.MoveFrom(finalDNAMedalBonusNumber.gameObject,iTween.Hash("x",2.0f,"time",INTRO_ANIMATION_DURATION+lastDelay,"islocal",true,"easetype",easeOut));
		
		}
		
		//TOTAL BONUS
		
		iTween.MoveFrom(finalDNA.gameObject,iTween.Hash("x",2.0f,"time",INTRO_ANIMATION_DURATION+lastDelay+0.15f,"islocal",true,"easetype",easeOut));
		
		// Only the total row carries the oncomplete callback; its time is the longest, so
		// completedIntroAnimation fires after every row has arrived.
		iTween.MoveFrom(finalDNATotal.gameObject,iTween.Hash("x",2.0f,"time",INTRO_ANIMATION_DURATION+lastDelay+0.15f,"islocal",true,"easetype",easeOut,"oncompletetarget",this.gameObject,"oncomplete","completedIntroAnimation"));
			

	}
	
	/// <summary>
	/// Starts the first counter of the chain. A zero target gets a zero duration, so that step
	/// finishes at once and the chain continues.
	/// </summary>
	public void completedIntroAnimation(){
	
		float scoreAnimationTime;
		
		if(fScore == 0){
			scoreAnimationTime = 0.0f;
		}else{
			scoreAnimationTime = 1.0f;
		}
		
		
		// Interpolates from 0 to fScore, calling updateScoreText with each value, then
		// completedScoreTextHandler.
		iTween.ValueTo ( this.gameObject, iTween.Hash("from", 0, "to", fScore, "time", scoreAnimationTime, "onupdatetarget",this.gameObject,"onupdate","updateScoreText", "oncompletetarget",this.gameObject,"oncomplete","completedScoreTextHandler"));
		
		// The looping count sound plays when any source is non-zero. Update restarts the sound
		// whenever it stops while this flag is set.
		if(fEnemiesDNA != 0 || fScoreDNA != 0 || fCollectedDNA != 0 || fComboMultiplicatorDNA > 1.0f || fTotalDNA != 0){
			
			loopScoreAudio = true;
		}
		
		
	}
	
	
	/// <summary>
	/// Writes the run's result only when levelData exists. It raises the character's best score if
	/// beaten, marks the level completed, adds fTotalDNA (the full total, not the display rows) to
	/// the saved DNA, writes the save, then records analytics.
	/// </summary>
	public void saveData() {
		//UPDATE CONTAINERS
			
		if(data.levelData != null){
			
			switch (data.currentCharacter) {
				case ECharacter.CHARACTER_DINO:
					if(fScore > data.levelData.scoreDino){
						data.levelData.scoreDino = fScore;
					}
					break;
				case ECharacter.CHARACTER_NAGA:
					if(fScore > data.levelData.scoreNaga){
						data.levelData.scoreNaga = fScore;
					}
					break;
				case ECharacter.CHARACTER_FLY:
					if(fScore > data.levelData.scoreFly){
						data.levelData.scoreFly = fScore;
					}
					break;
				case ECharacter.CHARACTER_BEAR:
					if(fScore > data.levelData.scoreBear){
						data.levelData.scoreBear = fScore;
					}
					break;
				case ECharacter.CHARACTER_HYDRA:
					if(fScore > data.levelData.scoreHydra){
						data.levelData.scoreHydra = fScore;
					}
					break;
				default:
					print("Character not found for score");
					break;
			}
			
			data.levelData.completed = true;
			
			save.dna = save.dna + fTotalDNA;
			
			//WRITE HDD
			save.saveData();
			
			
			//LOG 
			
			// stage ended
  			Dictionary<string,string> eventProperties = new Dictionary<string,string>();
		    eventProperties.Add("monster", string.Empty+save.currentCharacter);
		    eventProperties.Add("score",string.Empty+fScore);
		   	// The event name joins the mode and the level name; this reads
		   	// data.levelProperties.name, so the save path expects levelProperties to be present
		   	// alongside levelData.
		   	T6WavesAPIManager.recordEvent("ON_STAGE_END_"+save.currentMode+"_"+data.levelProperties.name,eventProperties);
		
		
			// Tutorial completion is reported only for the level named Tutorial.
			if(data.levelProperties.name == "Tutorial"){
				T6WavesAPIManager.TrackTutorialCompletion("c");
			}
		
			if(data.levelProperties.name == "Aurora"){
				//this is the last stage for demo
				Debug.Log("ACTION FINISHED: "); 	
	
	
			}	
			
		}
		
	}
	
	#region UpdateMethods
	/// <summary>
	/// Update keeps the count sound looping and maps Escape to the back button. Escape works only
	/// once that button's script is enabled, which happens after the score panel has finished
	/// revealing.
	/// </summary>
	void Update () {	
			
		switch (state) {
			case EWinState.INIT:
				break;
			case EWinState.LOOP:
				
				break;
		}
		
		if(loopScoreAudio && finalScoreSound != null && !finalScoreSound.isPlaying){
			finalScoreSound.Play();
		}
		
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if(backButtonScript.enabled){
				backButtonHandler();
			}
		}			
		
	}			
	#endregion
	
	#region SimpleButtonsMethod
	public void backButtonHandler()
	{
		// Every mode, including an unrecognized one, returns to the stage select scene.
		switch (save.currentMode) {
			case SaveDataManager.ECurrentMode.NORMAL:
				Application.LoadLevel("selectStageMenu");
				break;
			case SaveDataManager.ECurrentMode.SURVIVAL:
				Application.LoadLevel("selectStageMenu");
				break;
			case SaveDataManager.ECurrentMode.CHALLENGE:
				Application.LoadLevel("selectStageMenu");
				break;
			default:
				Application.LoadLevel("selectStageMenu");
				break;
		}
	
	}
	
	
	public void retryButtonHandler()
	{
		// Retry leaves for the upgrade menu scene rather than reloading the stage.
		Application.LoadLevel("upgradeMonsterMenu");
	}
	#endregion
	
	#region ScoreBoardWork
	
	//SCORE
	
	
	public void updateScoreText(int score)
	{
		// tk2dTextMesh shows new text only after Commit, so every update method commits right
		// after assigning.
		finalScoreNumberText.text = string.Empty+score;
		finalScoreNumberText.Commit();
	}
	
	/// <summary>
	/// Second link of the chain: counts enemy DNA in 0.25 s, or instantly when zero, then hands on
	/// to the score DNA row.
	/// </summary>
	public void completedScoreTextHandler()
	{
		
		float enemiesAnimationTime;
		
		if(fEnemiesDNA == 0){
			enemiesAnimationTime = 0.0f;
		}else{
			enemiesAnimationTime = 0.25f;
		}
		
		iTween.ValueTo ( this.gameObject, iTween.Hash("from", 0, "to", fEnemiesDNA, "time", enemiesAnimationTime, "onupdatetarget",this.gameObject,"onupdate","updateEnemiesDNAText", "oncompletetarget",this.gameObject,"oncomplete","completedEnemiesDNATextHandler"));
		
	}
	
	
	public void updateEnemiesDNAText(int dna){
		
		finalDNAEnemyNumberText.text = string.Empty+dna;
		finalDNAEnemyNumberText.Commit();
	}
	
	/// <summary>
	/// Third link: the score DNA row, same timing rule, then the collected row.
	/// </summary>
	public void completedEnemiesDNATextHandler()
	{
		
		float scoreAnimationTime;
		
		if(fScoreDNA == 0){
			scoreAnimationTime = 0.0f;
		}else{
			scoreAnimationTime = 0.25f;
		}
		
		iTween.ValueTo(this.gameObject, iTween.Hash("from",0,"to",fScoreDNA,"time",scoreAnimationTime,"onupdatetarget",this.gameObject,"onupdate","updateScoreDNAText","oncompletetarget",this.gameObject,"oncomplete","completedScoreDNATextHandler"));
		
	}
	
	public void updateScoreDNAText(int dna){
		
		finalDNAScoreNumberText.text = string.Empty+dna;
		finalDNAScoreNumberText.Commit();	
	}
	
	/// <summary>
	/// Fourth link: the collected DNA row, same timing rule, then the combo row.
	/// </summary>
	public void completedScoreDNATextHandler()
	{
		float collectedDNAAnimationTime;
		
		if(fCollectedDNA == 0){
			collectedDNAAnimationTime = 0.0f;
		}else{
			collectedDNAAnimationTime = 0.25f;
		}
		
		
		iTween.ValueTo(this.gameObject, iTween.Hash("from",0,"to",fCollectedDNA,"time",collectedDNAAnimationTime,"onupdatetarget",this.gameObject,"onupdate","updateCollectedDNAText","oncompletetarget",this.gameObject,"oncomplete","completedCollectedDNATextHandler"));
		
	}
	
	public void updateCollectedDNAText(int dna){
		
		finalDNACollectedNumberText.text = string.Empty+dna;
		finalDNACollectedNumberText.Commit();	
	}
	
	public void completedCollectedDNATextHandler()
	{
		float multiplicatorAnimationTime;
		
		// The combo row animates only above 1; a multiplier of exactly 1 jumps straight to x1.
		if(fComboMultiplicatorDNA <=1.0f){
			
			multiplicatorAnimationTime = 0.0f;
		}else{
			
			multiplicatorAnimationTime = 0.25f;
		}
		
		
		// Counts to the rounded multiplier, which equals the stored value since that is always
		// whole.
		iTween.ValueTo(this.gameObject, iTween.Hash("from",0,"to",Mathf.RoundToInt(fComboMultiplicatorDNA),"time",multiplicatorAnimationTime,"onupdatetarget",this.gameObject,"onupdate","updateComboMultDNAText","oncompletetarget",this.gameObject,"oncomplete","completedComboMultDNATextHandler"));
		
	}
	
	
	public void updateComboMultDNAText(int dna){
		
		// Shown with an x prefix, for example x3.
		finalDNAComboMultNumberText.text = string.Empty+"x"+dna;
		finalDNAComboMultNumberText.Commit();	
	}
	
	/// <summary>
	/// The finish and medal rows count over a full second, or instantly when zero.
	/// </summary>
	public void completedComboMultDNATextHandler()
	{
		
		float finishAnimationTime;
		
		if(fFinishStageDNA == 0){
			
			finishAnimationTime = 0.0f;
		}else{
			
			finishAnimationTime = 1.0f;
		}
		
		
		//check finish
		iTween.ValueTo(this.gameObject, iTween.Hash("from",0,"to",fFinishStageDNA,"time",finishAnimationTime,"onupdatetarget",this.gameObject,"onupdate","updateBonusFinishText","oncompletetarget",this.gameObject,"oncomplete","completedFinishBonusTextHandler"));
		
	}
	
	public void completedFinishBonusTextHandler()
	{
		
		float medalAnimationTime;
		
		if(fMedalDNA == 0){
			
			medalAnimationTime = 0.0f;
		}else{
			
			medalAnimationTime = 1.0f;
		}
		
		//count bonus medal
		iTween.ValueTo(this.gameObject, iTween.Hash("from",0,"to",fMedalDNA,"time",medalAnimationTime,"onupdatetarget",this.gameObject,"onupdate","updateMedalBonusText","oncompletetarget",this.gameObject,"oncomplete","completedMedalBonusTextHandler"));
		
	}
	
	/// <summary>
	/// The total counts over a full second, then ends the chain.
	/// </summary>
	public void completedMedalBonusTextHandler()
	{
		
		float finalAnimationTime;
		
		if(fTotalDNA == 0){
			finalAnimationTime = 0.0f;
		}else{
			finalAnimationTime = 1.0f;
		}
		
		//count total
		iTween.ValueTo(this.gameObject, iTween.Hash("from",0,"to",fTotalDNA,"time",finalAnimationTime,"onupdatetarget",this.gameObject,"onupdate","updateTotalDNAText","oncompletetarget",this.gameObject,"oncomplete","completedTotalDNATextHandler"));
		
	}
	
	public void updateTotalDNAText(int dna){
		
		finalDNATotalText.text = string.Empty+dna;
		finalDNATotalText.Commit();	
	}
	
	
	public void updateBonusFinishText(int dna){
		
		finalDNABonusFinishText.text = string.Empty+dna;
		finalDNABonusFinishText.Commit();	
	}
	
	public void updateMedalBonusText(int dna){
		
		finalDNAMedalBonusText.text = string.Empty+dna;
		finalDNAMedalBonusText.Commit();	
	}
	
	/// <summary>
	/// Last link: stops the count loop and plays the closing fanfare. It then fades the
	/// score-screen button from alpha 0 to 1 over 0.25 s through updateToDNAScreen;
	/// completedToDNAScreenHandler enables it, making it the first button the player can press.
	/// </summary>
	public void completedTotalDNATextHandler()
	{
		
		loopScoreAudio = false;
		
		fanfareEndSound.Play();
		
		//all completed
		iTween.ValueTo ( this.gameObject, iTween.Hash("from",0.0f,"to",1.0f,"time",0.25f,"updateToDNAScreen",this.gameObject,"onupdate","updateToDNAScreen","oncompletetarget",this.gameObject,"oncomplete","completedToDNAScreenHandler"));
		
		
	}
	
	#endregion
	
	
	/// <summary>
	/// Slides to the score panel. Both branches make the same move; the first time, completion goes
	/// to the score drain, and later times it goes straight to showing the buttons. The
	/// score-screen button is disabled at once, so it cannot be pressed mid-slide or from the score
	/// panel.
	/// </summary>
	public void changeToScoreScreenHandler()
	{
		
		if(firstTime){
			iTween.MoveTo(finalScore.gameObject,iTween.Hash("x",-0.338f,"y",0.35f,"time",0.25,"islocal",true,"oncompletetarget",this.gameObject,"oncomplete","completedChangeDNAScreenFirstTimeHandler"));
			// Cleared immediately, so a later press can never replay the drain.
			firstTime = false;
		}else{
			iTween.MoveTo(finalScore.gameObject,iTween.Hash("x",-0.338f,"y",0.35f,"time",0.25,"islocal",true,"oncompletetarget",this.gameObject,"oncomplete","completedChangeDNAScreenHandler"));
		}
		
		iTween.MoveTo(finalScoreNumber.gameObject,iTween.Hash("x",0.327f,"y",0.35f,"time",0.25,"islocal",true));
		
		iTween.MoveTo(title.gameObject,iTween.Hash("y",0.75f,"time",0.25,"islocal",true));
		
		iTween.MoveTo(portrait.gameObject,iTween.Hash("x",-3.0f,"time",0.25,"islocal",true));
		
		iTween.MoveTo(DNAScreen.gameObject,iTween.Hash("x",-2.0f,"time",0.25,"islocal",true));
		
		iTween.MoveTo(scoreScreen.gameObject,iTween.Hash("x",0.0f,"time",0.25,"islocal",true));
		
		scoreScreenButtonScript.enabled = false;
		
		
	}
	
	public void changeToDNAScreenHandler()
	{
		
		// Slides back to the DNA panel; completedChangeScoreScreenHandler re-enables the
		// score-screen button when the slide ends.
		iTween.MoveTo(finalScore.gameObject,iTween.Hash("x",0.05f,"y",0.25f,"time",0.25,"islocal",true,"oncompletetarget",this.gameObject,"oncomplete","completedChangeScoreScreenHandler"));
		
		iTween.MoveTo(finalScoreNumber.gameObject,iTween.Hash("x",0.71f,"y",0.25f,"time",0.25,"islocal",true));
		
		iTween.MoveTo(title.gameObject,iTween.Hash("y",0.45f,"time",0.25,"islocal",true));
		
		iTween.MoveTo(portrait.gameObject,iTween.Hash("x",-0.4020691f,"time",0.25,"islocal",true));
		
		iTween.MoveTo(DNAScreen.gameObject,iTween.Hash("x",0.0f,"time",0.25,"islocal",true));
		
		iTween.MoveTo(scoreScreen.gameObject,iTween.Hash("x",2.0f,"time",0.25,"islocal",true));
		
		//update value
		
		updateScoreText(fScore);
		
		
		// The score panel's buttons are disabled but their sprites keep their alpha; the score
		// text was just reset to fScore because the drain leaves it at 0.
		retryButtonScript.enabled = false;
		backButtonScript.enabled = false;
		dnaScreenButtonScript.enabled = false;
		
		
	}
	
	
	/// <summary>
	/// Shows the score panel's buttons at full alpha and enables them with no fade.
	/// </summary>
	public void completedChangeDNAScreenHandler()
	{
		updateToScoreScreen(1.0f);
		completedToScoreScreenHandler();
	}
	
	//ONLY SHAKE
	public void completedChangeDNAScreenFirstTimeHandler()
	{
		
		// Drains the shown score from fScore to 0 over 3 s while updateScoreTextWithBar fills the
		// bar with the drained amount, and shakes the city group for the same 3 s. The count sound
		// loops only when there is score to drain.
		if(fScore > 0){
			loopScoreAudio = true;
		}
		
		iTween.ValueTo ( this.gameObject, iTween.Hash("from",fScore,"to",0,"time",3.0f,"updateToDNAScreen",this.gameObject,"onupdate","updateScoreTextWithBar","oncompletetarget",this.gameObject,"oncomplete","completedScoreToZeroHandler"));
	
		
		Vector3 shakeVector = new Vector3(0.01f,0.01f,0.0f);
	
		iTween.ShakePosition(cityGroup.gameObject,shakeVector,3.0f);
		
		
	}
	
	/// <summary>
	/// Receives the shown, draining value; the fill is the drained part over the gold target,
	/// capped at 1. For example, with fScore 60000 and gold 100000, a shown value of 30000 gives a
	/// fill of 0.3 and plays frame2; the drain ends at 0.6 on frame3, so the city is not destroyed.
	/// </summary>
	public void updateScoreTextWithBar(int score){
	
		
		updateScoreText(score);
		
		Vector3 barScale = cityBar.transform.localScale;
		
		score = fScore-score;
		
		barScale.x = (score*1.0f) / objetiveScoreGold;
		
		if(barScale.x >= 1.0f){
			barScale.x = 1.0f;
		}
		
		cityBar.transform.localScale = barScale;
		
		// Each frame clip and its crack sound start once, when the fill first enters its band.
		// Fills below 0.25, or at 0.75 and above, change no clip.
		if(barScale.x >= 0.25f && barScale.x < 0.50f){
			if(cityFrame.anim.GetClipIdByName("frame2") != cityFrame.clipId){
				cityFrame.Play("frame2");
				crackedCristalSound.Play();
				
			}
		}else if(barScale.x >= 0.50f && barScale.x < 0.75f){
			if(cityFrame.anim.GetClipIdByName("frame3") != cityFrame.clipId){
				cityFrame.Play("frame3");
				crackedCristalSound.Play();
			}
		}

		
	}
	
	/// <summary>
	/// After the drain, a full bar shows the destroyed stamp and waits for its scale tween;
	/// otherwise the buttons appear directly. The clamp sets the fill to exactly 1, so any fScore
	/// at or above the gold target passes this check.
	/// </summary>
	public void completedScoreToZeroHandler()
	{
		
		loopScoreAudio = false;
		
		if(cityBar.transform.localScale.x >= 1.0f){
			
			// The renderer check keeps the stamp from being scaled, and its callback fired, more
			// than once.
			if(!cityDestroyed.renderer.enabled){
				cityDestroyed.renderer.enabled = true;
				
				// Scales the stamp to 0.75 over 0.1 s; completedDestroyedStampHandler runs after
				// it.
				iTween.ScaleTo (cityDestroyed.gameObject, iTween.Hash("x",0.75f,"y",0.75f,"z",0.75f,"time",0.1f,"oncompletetarget",this.gameObject,"oncomplete","completedDestroyedStampHandler"));
					
			}
		}else{
			
			completedChangeDNAScreenHandler();
		}
	}
	
	/// <summary>
	/// Shakes the main camera through its CameraManager, plays the explosion, then reveals the
	/// score panel buttons.
	/// </summary>
	public void completedDestroyedStampHandler(){
		
		CameraManager cam = Camera.mainCamera.GetComponent<CameraManager>();
		
		cam.shakeCamera(0.00f, 0.5f, 0.00f, 0.2f);
	
		explosionSound.Play();
	
		completedChangeDNAScreenHandler();
		
	}
	
	/// <summary>
	/// Runs when the slide to the DNA panel ends: shows the score-screen button at full alpha and
	/// enables it.
	/// </summary>
	public void completedChangeScoreScreenHandler()
	{
		updateToDNAScreen(1.0f);
		completedToDNAScreenHandler();
	}
	
	//GENERAL
	
	public void updateToDNAScreen(float alpha){
		//set fadeColor field to current alpha
		fadeColor.a = alpha;
		
		// fadeColor is shared with updateToScoreScreen; each call overwrites the alpha before
		// assigning, so the sprite gets exactly the alpha passed in.
		scoreScreenSpriteScript.color = fadeColor;
		
	}
	
	public void completedToDNAScreenHandler()
	{
		
		// This is the only control on the DNA panel, so until it is enabled the player cannot
		// leave the panel.
		scoreScreenButtonScript.enabled = true;
		
	}
	
	public void updateToScoreScreen(float alpha){
		//set fadeColor field to current alpha
		fadeColor.a = alpha;
		
		// One alpha fades the DNA button and the back and retry sprites together.
		dnaScreenSpriteScript.color = fadeColor;
		//set the buttons
		backSpriteScript.color = fadeColor;
		retrySpriteScript.color = fadeColor;
		
	}
	
	public void completedToScoreScreenHandler()
	{
		retryButtonScript.enabled = true;
		
		// Enabling back here is also what lets Escape act in Update.
		backButtonScript.enabled = true;
		
		//change menu
		
		dnaScreenButtonScript.enabled = true;
	}
	

}
