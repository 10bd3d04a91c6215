/*
 * Shows the results after a lost stage. Start turns the player's score, enemy count, collected DNA
 * and longest held combo into a DNA reward and banks it through saveData. It then starts a chain
 * of iTween counters, where each oncomplete handler starts the next, and the chain ends by fading
 * in the score-screen button. Pressing that button slides the panels. On the first visit the score
 * counts down to zero while a bar fills toward the level's gold score, cracking and possibly
 * stamping the city, and then the back, retry and DNA-screen buttons fade in. Each screen switch
 * disables the buttons of the screen being left, and one shared fadeColor carries the alpha for
 * every fade.
 */
using UnityEngine;
using System.Collections.Generic;

public class TFinishedScreenLost : MonoBehaviour
{

	/////////////////////////////////////DNA COMPUTE MULTIPLICATORS/////////////////////////////////////////////

	protected const int BASE_SCORE_DNA = 100000;
	/// <summary>
	/// BASE_SCORE_DNA is the first score threshold for a DNA step. After each step, Start raises
	/// the threshold by this value times the new step count, so steps are earned above 100000,
	/// 110000, 130000, 160000 and so on.
	/// </summary>
	protected const int SCORE_DNA_MULT = 10000;
	/// <summary>
	/// Enemies counted per unit of enemy DNA before scaling.
	/// </summary>
	protected const int NUMBER_OF_ENEMIES_FOR_DNA = 100;
	/// <summary>
	/// Seconds of the player's record held combo per extra step of the combo multiplier, so 25
	/// seconds gives 1 + 2 = x3.
	/// </summary>
	protected const float TIME_OF_MAX_COMBO_FOR_DNA = 10f;
	/// <summary>
	/// Each DNA part is multiplied by this, by the level's multiplier and by 0.25. With a level
	/// multiplier of 1, every part is therefore scaled by 0.75 and rounded.
	/// </summary>
	public const float DNA_MULTIPLICATOR = 3f;

	/// <summary>
	/// Its levelProperties supplies the DNA multiplier, gold score and world image, and its
	/// levelData decides whether saveData records anything.
	/// </summary>
	protected GlobalData data;

	//COMMUNS BUTTONS

	protected Transform backButton;
	protected tk2dSprite backSpriteScript;
	protected tk2dButton backButtonScript;

	protected Transform retryButton;
	protected tk2dSprite retrySpriteScript;
	protected tk2dButton retryButtonScript;

	//MENU NAVIGATION BUTTONS

	protected Transform scoreScreenButton;
	protected Transform cityGroup;
	protected tk2dSprite scoreScreenSpriteScript;
	protected tk2dButton scoreScreenButtonScript;

	protected tk2dSprite cityImage;
	protected tk2dSprite cityDestroyed;
	protected tk2dAnimatedSprite cityFrame;
	protected tk2dSprite cityBar;

	protected Transform dnaScreenButton;
	protected tk2dSprite dnaScreenSpriteScript;
	protected tk2dButton dnaScreenButtonScript;

	//SCORE ELEMENTS

	protected Transform finalScore;
	protected Transform finalGame;
	protected Transform finalOver;

	protected Transform finalScoreNumber;
	protected tk2dTextMesh finalScoreNumberText;

	protected Transform finalDNATotal;
	protected tk2dTextMesh finalDNATotalText;

	//DNA ELEMENTS

	protected Transform finalDNACollectedNumber;
	protected tk2dTextMesh finalDNACollectedNumberText;

	protected Transform finalDNAComboMultNumber;
	protected tk2dTextMesh finalDNAComboMultNumberText;

	protected Transform finalDNAEnemyNumber;
	protected tk2dTextMesh finalDNAEnemyNumberText;

	protected Transform finalDNAScoreNumber;
	protected tk2dTextMesh finalDNAScoreNumberText;

	protected Transform DNAScreen;
	protected Transform scoreScreen;
	protected Transform finalDNA;

	/// <summary>
	/// Found by object name in Start and read only there, for score, enemy count, DNA and combo
	/// time.
	/// </summary>
	protected TPlayer player;

	/// <summary>
	/// Running threshold used only by the step loop in Start.
	/// </summary>
	protected int requiredScoreDNA;
	protected int fScore;
	protected int fScoreDNA;
	protected int fEnemiesDNA;
	protected int fCollectedDNA;
	protected float fComboMultiplicatorDNA;
	/// <summary>
	/// Sum of the three scaled parts times the combo multiplier; this is the amount added to
	/// save.dna.
	/// </summary>
	protected int fTotalDNA;

	protected int state;
	/// <summary>
	/// Denominator of the city bar fill. It is the level's scoreGold, or 9999999 when there are no
	/// level properties, which keeps the bar near empty.
	/// </summary>
	protected float objetiveScore;

	/// <summary>
	/// Each fade handler sets this color's alpha and then assigns it. Color is a struct, so every
	/// sprite receives its own copy.
	/// </summary>
	protected Color fadeColor;

	protected SaveDataManager save;
	/// <summary>
	/// True until the score screen is first shown, so the countdown and city damage run once. Later
	/// visits go straight to enabling the buttons.
	/// </summary>
	protected bool firstTime;

	//AUDIO

	public GameObject finalScoreSoundPrefab;
	public GameObject crackedCristalSoundPrefab;
	public GameObject explosionSoundPrefab;

	protected AudioSource finalScoreSound;
	protected AudioSource crackedCristalSound;
	protected AudioSource explosionSound;

	/// <summary>
	/// Chosen in Start from the save manager by current mode; it keeps its inspector value if the
	/// mode matches no case.
	/// </summary>
	public CommonSaveData[] saveDatas;

	/// <summary>
	/// While true, Update restarts finalScoreSound whenever it stops. It is set during the DNA
	/// count-up and during the first score countdown, and cleared when each of them ends.
	/// </summary>
	protected bool loopScoreAudio;

	// Use this for initialization
	void Start ()
	{
		data = GlobalData.instance ();
		save = SaveDataManager.instance ();

		loopScoreAudio = false;

		// Score labels and title words are direct children of this object. Buttons and DNA numbers
		// sit under the two panels that the screen handlers slide sideways.
		DNAScreen = transform.FindChild ("DNAScreen");
		scoreScreen = transform.FindChild ("ScoreScreen");

		cityGroup = scoreScreen.transform.FindChild ("CityGroup");
		finalDNA = DNAScreen.transform.FindChild ("FinalDNA");

		backButton = scoreScreen.transform.FindChild ("BackButton");
		retryButton = scoreScreen.transform.FindChild ("RetryButton");
		scoreScreenButton = DNAScreen.transform.FindChild ("ScoreScreenButton");
		dnaScreenButton = scoreScreen.transform.FindChild ("DNAScreenButton");

		finalScoreNumber = transform.FindChild ("FinalScoreNumber");
		finalScore = transform.FindChild ("FinalScore");
		finalGame = transform.FindChild ("Game");
		finalOver = transform.FindChild ("Over");

		finalDNACollectedNumber = DNAScreen.transform.FindChild ("FinalDNACollectedNumber");
		finalDNAComboMultNumber = DNAScreen.transform.FindChild ("FinalDNAComboMultNumber");
		finalDNAEnemyNumber = DNAScreen.transform.FindChild ("FinalDNAEnemyNumber");
		finalDNAScoreNumber = DNAScreen.transform.FindChild ("FinalDNAScoreNumber");
		finalDNATotal = DNAScreen.transform.FindChild ("FinalDNATotalNumber");

		cityImage = cityGroup.transform.FindChild ("CityImage").GetComponent<tk2dSprite> ();
		cityBar = scoreScreen.transform.FindChild ("CityBar").GetComponent<tk2dSprite> ();
		cityDestroyed = scoreScreen.transform.FindChild ("CityDestroyed").GetComponent<tk2dSprite> ();
		cityFrame = cityGroup.transform.FindChild ("CityFrame").GetComponent<tk2dAnimatedSprite> ();

		finalScoreNumberText = finalScoreNumber.GetComponent<tk2dTextMesh> ();

		backSpriteScript = backButton.GetComponent<tk2dSprite> ();
		backButtonScript = backButton.GetComponent<tk2dButton> ();
		retrySpriteScript = retryButton.GetComponent<tk2dSprite> ();
		retryButtonScript = retryButton.GetComponent<tk2dButton> ();

		scoreScreenSpriteScript = scoreScreenButton.GetComponent<tk2dSprite> ();
		scoreScreenButtonScript = scoreScreenButton.GetComponent<tk2dButton> ();
		dnaScreenSpriteScript = dnaScreenButton.GetComponent<tk2dSprite> ();
		dnaScreenButtonScript = dnaScreenButton.GetComponent<tk2dButton> ();

		finalDNACollectedNumberText = finalDNACollectedNumber.GetComponent<tk2dTextMesh> ();
		finalDNAComboMultNumberText = finalDNAComboMultNumber.GetComponent<tk2dTextMesh> ();
		finalDNAEnemyNumberText = finalDNAEnemyNumber.GetComponent<tk2dTextMesh> ();
		finalDNAScoreNumberText = finalDNAScoreNumber.GetComponent<tk2dTextMesh> ();
		finalDNATotalText = finalDNATotal.GetComponent<tk2dTextMesh> ();

		player = GameObject.Find ("Player").GetComponent<TPlayer> ();

		switch (save.currentMode) {
		case SaveDataManager.ECurrentMode.NORMAL:
			saveDatas = save.datasNormal;
			break;
		case SaveDataManager.ECurrentMode.SURVIVAL:
			saveDatas = save.datasSurvival;
			break;
		case SaveDataManager.ECurrentMode.CHALLENGE:
			saveDatas = save.datasChallenge;
			break;
		}

		float dnaMultiplyForLevel;

		// The is test is also false for null, so both missing and other-typed level properties
		// give a multiplier of 1.
		if (data.levelProperties is LevelProperties) {
			dnaMultiplyForLevel = (data.levelProperties as LevelProperties).dnaMultiplicator;
		}
		else {
			dnaMultiplyForLevel = 1f;
		}

		fScore = player.score;

		fScoreDNA = 0;
		requiredScoreDNA = BASE_SCORE_DNA;

		// Trace for a score of 170000: it passes 100000, 110000, 130000 and 160000, so the loop
		// stops at 4 steps with the threshold at 200000. A score equal to a threshold does not
		// earn that step, because the test is strict.
		while (true
		       ) {
			if (fScore > requiredScoreDNA) {
				fScoreDNA ++;
				requiredScoreDNA += SCORE_DNA_MULT * fScoreDNA;
			}
			else
				break;
		}

		// Continuing the trace: 4 * 3 * 1 * 0.25 = 3 DNA.
		fScoreDNA = Mathf.RoundToInt (fScoreDNA * DNA_MULTIPLICATOR * dnaMultiplyForLevel * 0.25f);

		// One unit per 100 enemies. For example, 300 enemies give 3, which the next line scales to
		// round(2.25) = 2.
		fEnemiesDNA = Mathf.RoundToInt (player.enemyCounter / NUMBER_OF_ENEMIES_FOR_DNA);

		fEnemiesDNA = Mathf.RoundToInt (fEnemiesDNA * DNA_MULTIPLICATOR * dnaMultiplyForLevel * 0.25f);

		fCollectedDNA = player.dna;
		// For example, 20 collected DNA becomes 20 * 0.75 = 15.
		fCollectedDNA = Mathf.RoundToInt (fCollectedDNA * DNA_MULTIPLICATOR * dnaMultiplyForLevel * 0.25f);

		// Only whole 10-second blocks count, so under 10 seconds gives x1.
		fComboMultiplicatorDNA = 1 + (Mathf.Floor (player.recordHoldedComboTime / TIME_OF_MAX_COMBO_FOR_DNA));

		// With the parts traced above and a 25-second combo, the total is (3 + 2 + 15) * 3 = 60.
		fTotalDNA = Mathf.RoundToInt ((fScoreDNA + fEnemiesDNA + fCollectedDNA) * (fComboMultiplicatorDNA));

		if (data.levelProperties != null)
			objetiveScore = data.levelProperties.scoreGold;
		else
			objetiveScore = 9999999.0f;

		// All counters start at zero and are raised one after another by the tween chain.
		updateScoreText (0);

		updateEnemiesDNAText (0);
		updateScoreDNAText (0);
		updateCollectedDNAText (0);
		updateComboMultDNAText (0);
		updateTotalDNAText (0);

		state = 0;

		// Navigation and menu sprites start fully transparent with their buttons disabled, so
		// nothing can be pressed until a fade or screen switch completes.
		fadeColor = new Color (1, 1, 1, 0);

		backSpriteScript.color = fadeColor;
		retrySpriteScript.color = fadeColor;
		dnaScreenSpriteScript.color = fadeColor;
		scoreScreenSpriteScript.color = fadeColor;

		backButtonScript.enabled = false;
		retryButtonScript.enabled = false;
		dnaScreenButtonScript.enabled = false;
		scoreScreenButtonScript.enabled = false;

		// Has to run after fTotalDNA is computed above, since it adds that value to the saved DNA.
		saveData ();

		//Creando sonido de puntajes

		finalScoreSound = PoolManager.Pools ["SpawningPool"].Spawn (finalScoreSoundPrefab.transform).audio;

		finalScoreSound.transform.parent = this.transform;
		finalScoreSound.transform.localPosition = Vector3.zero;

		// The score sound loops during the count-up only if at least one DNA counter will actually
		// animate.
		if (fEnemiesDNA != 0 || fScoreDNA != 0 || fCollectedDNA != 0 || fComboMultiplicatorDNA > 1 || fTotalDNA != 0) {
			loopScoreAudio = true;
		}

		crackedCristalSound = PoolManager.Pools ["SpawningPool"].Spawn (crackedCristalSoundPrefab.transform).audio;

		crackedCristalSound.transform.parent = this.transform;
		crackedCristalSound.transform.localPosition = Vector3.zero;

		explosionSound = PoolManager.Pools ["SpawningPool"].Spawn (explosionSoundPrefab.transform).audio;

		explosionSound.transform.parent = this.transform;
		explosionSound.transform.localPosition = Vector3.zero;

		//COMMON BUTTONS

		backButtonScript.targetObject = this.gameObject;
		backButtonScript.messageName = "backButtonHandler";
		retryButtonScript.targetObject = this.gameObject;
		retryButtonScript.messageName = "retryButtonHandler";

		//NAVIGATION BUTTONS

		dnaScreenButtonScript.targetObject = this.gameObject;
		dnaScreenButtonScript.messageName = "changeToDNAScreenHandler";

		scoreScreenButtonScript.targetObject = this.gameObject;
		scoreScreenButtonScript.messageName = "changeToScoreScreenHandler";

		float scoreTextTime;

		// A zero score gets a zero-length tween, so the chain moves on at once.
		if (fScore == 0)
			scoreTextTime = 0f;
		else
			scoreTextTime = 1f;

		// Starts the chain. The score count-up is followed by the enemy, score, collected, combo
		// and total DNA counters, each started by the previous oncomplete.
		iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", fScore, "time", scoreTextTime, 
		                                         "onupdatetarget", this.gameObject, "onupdate", "updateScoreText", 
		                                         "oncompletetarget", this.gameObject, "oncomplete", "completedScoreTextHandler"));

		// Copies the sprite collection, id and color of the level's world image into cityImage, so
		// the city shown by the bar matches the stage.
		if (data.levelProperties != null) {
			tk2dSprite worldSprite = data.levelProperties.worldImage.GetComponent<tk2dSprite> ();
			print ("world SCRIPT: " + worldSprite);
			cityImage.collection = worldSprite.collection;
			cityImage.spriteId = worldSprite.spriteId;
			cityImage.color = worldSprite.color;
		}

		firstTime = true;
	}
	
	//Save data
	
	public void saveData(){
		
		// Nothing is recorded or banked without level data. When level data exists, an analytics
		// event named from the mode and level carries the character and score, then the total DNA
		// is added and the save is written. Each call adds fTotalDNA again.
		if(data.levelData != null)
		{
			Dictionary<string,string> parameters = new Dictionary<string,string>();
			parameters.Add("monster", ""+save.currentCharacter);
			parameters.Add("score", ""+fScore);
			
			T6WavesAPIManager.recordEvent("ON_STAGE_LOST_"+save.currentMode+"_"+data.levelProperties.name, parameters);
			
			save.dna += fTotalDNA;
			save.saveData();
		}

	}

	// Update is called once per frame
	void Update ()
	{
		// Replaying whenever the clip ends turns it into a loop for as long as the flag holds.
		if (loopScoreAudio && finalScoreSound != null && !finalScoreSound.isPlaying) {
			finalScoreSound.Play ();
		}

		// Escape acts as back only once the back button is enabled, matching what the on-screen
		// button allows.
		if (Input.GetKeyDown(KeyCode.Escape) && backButtonScript.enabled) //LEER: http://docs.unity3d.com/Documentation/ScriptReference/KeyCode.Escape.html
		{
			backButtonHandler();
		}
	}

	public void backButtonHandler ()
	{
		// Every branch, including default, loads the same stage-select scene.
		switch (save.currentMode) {
		case SaveDataManager.ECurrentMode.NORMAL:
			Application.LoadLevel ("selectStageMenu");
			break;
		case SaveDataManager.ECurrentMode.SURVIVAL:
			Application.LoadLevel ("selectStageMenu");
			break;
		case SaveDataManager.ECurrentMode.CHALLENGE:
			Application.LoadLevel ("selectStageMenu");
			break;
		default:
			Application.LoadLevel ("selectStageMenu");
			break;
		}
	}

	public void retryButtonHandler ()
	{
		// Retry goes to the upgrade scene rather than straight back into the stage.
		Application.LoadLevel ("upgradeMonsterMenu");
	}

	public void updateScoreText (int score)
	{
		// Receives each intermediate integer from iTween, and is also called directly to set a
		// fixed value. Commit rebuilds the text mesh.
		finalScoreNumberText.text = "" + score;
		finalScoreNumberText.Commit ();
	}

	public void completedScoreTextHandler ()
	{

		float evalTime;

		// A zero target gets zero time, so an empty counter is skipped without a pause. The same
		// rule applies in each completed handler that follows.
		if (fEnemiesDNA == 0) {
			evalTime = 0f;
		}
		else {
			evalTime = 0.25f;
		}

		iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", fEnemiesDNA, "time", evalTime, 
		                                         "onupdatetarget", this.gameObject, "onupdate", "updateEnemiesDNAText", 
		                                         "oncompletetarget", this.gameObject, "oncomplete", "completedEnemiesDNATextHandler"));
	}

	public void updateEnemiesDNAText (int dna)
	{
		finalDNAEnemyNumberText.text = "" + dna;
		finalDNAEnemyNumberText.Commit ();
	}

	public void completedEnemiesDNATextHandler ()
	{

		float evalTime;
		
		if (fScoreDNA == 0) {
			evalTime = 0f;
		}
		else {
			evalTime = 0.25f;
		}

		iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", fScoreDNA, "time", evalTime,
		                                         "onupdatetarget", this.gameObject, "onupdate", "updateScoreDNAText", 
		                                         "oncompletetarget", this.gameObject, "oncomplete", "completedScoreDNATextHandler"));
	}

	public void updateScoreDNAText (int dna)
	{
		finalDNAScoreNumberText.text = "" + dna;
		finalDNAScoreNumberText.Commit ();
	}

	public void completedScoreDNATextHandler ()
	{

		float evalTime;
		
		if (fCollectedDNA == 0) {
			evalTime = 0f;
		}
		else {
			evalTime = 0.25f;
		}

		iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", fCollectedDNA, "time", evalTime,
		                                         "onupdatetarget", this.gameObject, "onupdate", "updateCollectedDNAText", 
		                                         "oncompletetarget", this.gameObject, "oncomplete", "completedCollectedDNATextHandler"));

	}

	public void updateCollectedDNAText (int dna)
	{
		finalDNACollectedNumberText.text = "" + dna;
		finalDNACollectedNumberText.Commit ();
	}

	public void completedCollectedDNATextHandler ()
	{

		float evalTime;
		
		// The multiplier is never below 1, so only values above x1 get animation time.
		if (fComboMultiplicatorDNA <= 1) {
			evalTime = 0f;
		}
		else {
			evalTime = 0.25f;
		}

		// Rounded because the update callback takes an int; the value is already whole after the
		// floor in Start.
		iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", Mathf.RoundToInt (fComboMultiplicatorDNA), "time", evalTime,
		                                         "onupdatetarget", this.gameObject, "onupdate", "updateComboMultDNAText", 
		                                         "oncompletetarget", this.gameObject, "oncomplete", "completedComboMultDNATextHandler"));

	}

	public void updateComboMultDNAText (int dna)
	{
		// Shown with an x prefix, for example x3.
		finalDNAComboMultNumberText.text = "x" + dna;
		finalDNAComboMultNumberText.Commit ();
	}

	public void completedComboMultDNATextHandler ()
	{

		float evalTime;
		
		if (fTotalDNA == 0) {
			evalTime = 0f;
		}
		else {
			// The total counts for a full second, longer than the 0.25 seconds given to each part.
			evalTime = 1f;
		}

		iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", fTotalDNA, "time", evalTime,
		                                         "onupdatetarget", this.gameObject, "onupdate", "updateTotalDNAText", 
		                                         "oncompletetarget", this.gameObject, "oncomplete", "completedTotalDNATextHandler"));
	}

	public void updateTotalDNAText (int dna)
	{
		finalDNATotalText.text = "" + dna;
		finalDNATotalText.Commit ();
	}

	public void completedTotalDNATextHandler ()
	{

		// The DNA chain ends here. The looping score sound stops, and the score-screen button
		// fades in over 0.25 seconds before completedToDNAScreenHandler enables it.
		loopScoreAudio = false;

		iTween.ValueTo (gameObject, iTween.Hash ("from", 0.0f, "to", 1.0f, "time", 0.25f, 
		                                         "updateToDNAScreen", this.gameObject,
		                                         "onupdate", "updateToDNAScreen",
		                                         "oncompletetarget", this.gameObject, "oncomplete", "completedToDNAScreenHandler"));


	}

	public void changeToScoreScreenHandler ()
	{

		// On the first visit, the countdown runs once the slide ends. Later visits go straight to
		// showing the buttons.
		if (firstTime) {
			iTween.MoveTo (finalScore.gameObject, iTween.Hash ("y", 0.35f,
			                                                   "time", 0.25,
			                                                   "islocal", true,
			                                                   "oncompletetarget", gameObject,
			                                                   "oncomplete", "completedChangeDNAScreenFirstTimeHandler"));
			firstTime = false;
		} else {
			iTween.MoveTo (finalScore.gameObject, iTween.Hash ("y", 0.35f,
			                                                   "time", 0.25,
			                                                   "islocal", true,
			                                                   "oncompletetarget", gameObject,
			                                                   "oncomplete", "completedChangeDNAScreenHandler"));
		}

		// All six tweens last 0.25 seconds, so the completion of finalScore's tween stands for the
		// whole slide.
		iTween.MoveTo (finalScoreNumber.gameObject, iTween.Hash ("y", 0.35f,
		                                                         "time", 0.25,
		                                                         "islocal", true));


		iTween.MoveTo (finalGame.gameObject, iTween.Hash ("y", 0.75f,
		                                                  "time", 0.25,
		                                                  "islocal", true));

		iTween.MoveTo (finalOver.gameObject, iTween.Hash ("y", 0.75f,
		                                                  "time", 0.25,
		                                                  "islocal", true));

		// The DNA panel moves to x -2 and the score panel to 0; changeToDNAScreenHandler reverses
		// both moves.
		iTween.MoveTo (DNAScreen.gameObject, iTween.Hash ("x", - 2.0f,
		                                                  "time", 0.25,
		                                                  "islocal", true));

		iTween.MoveTo (scoreScreen.gameObject, iTween.Hash ("x", 0.0f,
		                                                    "time", 0.25,
		                                                    "islocal", true));

		// Disabled so it cannot be pressed again; only completedToDNAScreenHandler enables it.
		scoreScreenButtonScript.enabled = false;
	}

	public void changeToDNAScreenHandler ()
	{
		// This completion skips the fade: the score-screen button goes straight to full alpha and
		// is enabled.
		iTween.MoveTo (finalScore.gameObject, iTween.Hash ("y", 0.10659290f,
		                                                   "time", 0.25,
		                                                   "islocal", true,
		                                                   "oncompletetarget", gameObject,
		                                                   "oncomplete", "completedChangeScoreScreenHandler"));

		iTween.MoveTo (finalScoreNumber.gameObject, iTween.Hash ("y", 0.10659290f,
		                                                         "time", 0.25,
		                                                         "islocal", true));


		iTween.MoveTo (finalGame.gameObject, iTween.Hash ("y", 0.4f,
		                                                  "time", 0.25,
		                                                  "islocal", true));

		iTween.MoveTo (finalOver.gameObject, iTween.Hash ("y", 0.4f,
		                                                  "time", 0.25,
		                                                  "islocal", true));

		iTween.MoveTo (DNAScreen.gameObject, iTween.Hash ("x", 0.0f,
		                                                  "time", 0.25,
		                                                  "islocal", true));

		iTween.MoveTo (scoreScreen.gameObject, iTween.Hash ("x", 2.0f,
		                                                    "time", 0.25,
		                                                    "islocal", true));
		// Restores the full score, since the first countdown leaves the label at 0.
		updateScoreText (fScore);

		// These stay disabled until the score screen is shown again.
		retryButtonScript.enabled = false;
		backButtonScript.enabled = false;
		dnaScreenButtonScript.enabled = false;
	}
	
	public void completedChangeDNAScreenHandler ()
	{
		// Skips the fade by setting the three sprites to full alpha at once, then enables their
		// buttons.
		updateToScoreScreen (1.0f);
		completedToScoreScreenHandler ();
	}
	
	public void completedChangeDNAScreenFirstTimeHandler ()
	{

		if (fScore > 0) {
			loopScoreAudio = true;
		}

		// Counts the score from fScore down to 0 over 3 seconds, feeding each value to
		// updateScoreTextWithBar. The city shakes for the same 3 seconds.
		iTween.ValueTo (gameObject, iTween.Hash ("from", fScore, "to", 0, "time", 3.0f,
		                                         "updateToDNAScreen", this.gameObject,
		                                         "onupdate", "updateScoreTextWithBar",
		                                         "oncompletetarget", this.gameObject, "oncomplete", "completedScoreToZeroHandler"));

		Vector3 shakeVector = new Vector3 (0.01f, 0.01f, 0);
		
		iTween.ShakePosition (cityGroup.gameObject, shakeVector, 3.0f);

	}
	
	public void updateScoreTextWithBar (int score)
	{
		// The bar width is the points counted off so far divided by objetiveScore, capped at 1.
		// For example, with fScore 60000 and gold 100000 the bar ends at 0.6, switching to frame2
		// at 25000 points and to frame3 at 50000. The clip-id checks make each switch, and its
		// cracking sound, happen once rather than on every update.
		updateScoreText (score);

		Vector3 barScale = cityBar.transform.localScale;
		
		// The parameter is reused to hold the points counted off so far.
		score = fScore - score;
		
		barScale.x = score * 1.0f / (objetiveScore); // Porcentaje relacionado con el puntaje del mundo
		
		if (barScale.x >= 1.0f) {
			barScale.x = 1.0f;
		}
		
		cityBar.transform.localScale = barScale;
		
		if (barScale.x >= 0.25f && barScale.x < 0.5f) {
			if (cityFrame.anim.GetClipIdByName ("frame2") != cityFrame.clipId) {
				cityFrame.Play ("frame2");
				crackedCristalSound.Play ();
			}
		} else {
			if (barScale.x >= 0.5f && barScale.x < 0.75f) {
				if (cityFrame.anim.GetClipIdByName ("frame3") != cityFrame.clipId) {
					cityFrame.Play ("frame3");
					crackedCristalSound.Play ();
				}
			}
		}
	}
	
	public void completedScoreToZeroHandler ()
	{

		loopScoreAudio = false;

		// A full bar reveals the destroyed stamp and scales it over 0.1 seconds, then hands over
		// to completedDestroyedStampHandler. A bar short of full shows the buttons directly.
		if (cityBar.transform.localScale.x >= 1.0f) {

			if (cityDestroyed.renderer.enabled == false) {

				cityDestroyed.renderer.enabled = true;

				iTween.ScaleTo (cityDestroyed.gameObject, iTween.Hash ("x", 0.75f,
				                                                 "y", 0.75f,
				                                                 "z", 0.75f,
				                                                 "time", 0.1f,
				                                                 "oncompletetarget", this.gameObject,
				                                                 "oncomplete", "completedDestroyedStampHandler"));
			}
		} else {
			completedChangeDNAScreenHandler ();
		}
	}
	
	public void completedDestroyedStampHandler ()
	{
		CameraManager camMng = Camera.mainCamera.GetComponent<CameraManager>();
		// Once the stamp lands, the camera shakes and the explosion sound plays, and then the
		// buttons appear as in completedChangeDNAScreenHandler.
		camMng.shakeCamera(0, 0.5f, 0, 0.2f);

		explosionSound.Play ();

		completedChangeDNAScreenHandler ();
	}

	public void completedChangeScoreScreenHandler ()
	{
		// Mirrors completedChangeDNAScreenHandler for the other screen: full alpha at once, then
		// the button is enabled.
		updateToDNAScreen (1.0f);
		completedToDNAScreenHandler ();
	}

	public void updateToDNAScreen (float alpha)
	{
		// Receives alphas from 0 to 1 from the end-of-chain fade, or 1 when called directly.
		fadeColor.a = alpha;
		scoreScreenSpriteScript.color = fadeColor;
	}

	public void completedToDNAScreenHandler ()
	{
		scoreScreenButtonScript.enabled = true;
	}

	public void updateToScoreScreen (float alpha)
	{
		// The same alpha is applied to the DNA-screen, back and retry sprites together.
		fadeColor.a = alpha;
		dnaScreenSpriteScript.color = fadeColor;
		backSpriteScript.color = fadeColor;
		retrySpriteScript.color = fadeColor;
	}

	public void completedToScoreScreenHandler ()
	{
		retryButtonScript.enabled = true;
		backButtonScript.enabled = true;
		dnaScreenButtonScript.enabled = true;
	}
}
