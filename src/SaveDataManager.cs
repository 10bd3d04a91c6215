/*
 * Holds the game's save state as a lazily created singleton: progress per mode, settings,
 * per-monster upgrades and per-level scores for five characters. On first access it loads the
 * level definitions (a LevelPropertiesManager) from a Resources prefab. Those definitions size the
 * save arrays in resetData and supply the medal thresholds that the query methods compare scores
 * against. loadData asks DataGame to read slot 0 and falls back to a fresh save when none exists,
 * unless DataGame reports that slot as corrupted. The medal queries index the save array and the
 * definitions array with the same position, so they rely on the two keeping the same length.
 */
using UnityEngine;


public class SaveDataManager {
	
	
	
	#region constants
	
	public enum EVersion {
		//ONLY USED IN FINAL VERSION
		VERSION_NORMAL_SURVIVAL,
		//ONLY USED DURING DEV OF NEW MODES
		VERSION_ALMOST_RELEASE
	}
	
	public EVersion CURRENT_VERSION = EVersion.VERSION_ALMOST_RELEASE;
	
	public enum ECurrentMode {
		NORMAL,
		SURVIVAL,
		CHALLENGE
	}
	
	/// <summary>
	/// Result of loadData; TDataLoader starts the game on SUCCESSFUL_LOADED and NEW_SAVE and shows
	/// a dialog for the other two.
	/// </summary>
	public enum ESaveStatus{
		SUCCESSFUL_LOADED,
		CORRUPTED_FILE,
		NEW_SAVE,
		DATA_LOADER_NOT_FOUND
	}

	#endregion constants
	
	#region members
	
	public ECurrentMode currentMode;
	public int currentLevelSurvival;
	public int currentLevelNormal;
	public int currentWorldChallenge;
	
	/// <summary>
	/// Taken from QualitySettings.GetQualityLevel on reset; TDataLoader sets it to 0 when it is
	/// above the level allowed by TUtils.lockedQuality before applying it.
	/// </summary>
	public int quality; //Higher the better, 0 lower 1 means high, etc.
	public bool soundEnabled = true;
	public bool introViewed = false; //True if the introduction screen has been seen
	public bool firstTimeBanner = true;
	/// <summary>
	/// Time the daily offer was last allowed; TDataLoader.fourHoursElapsed compares it with now and
	/// moves it to now once four hours have passed.
	/// </summary>
	public System.DateTime timeForBanner;
	
	public ECharacter currentCharacter;
	
	/// <summary>
	/// The element types differ by mode. Normal and survival hold LevelSaveData, while challenge
	/// holds WorldSaveData, one per world, each with nested LevelSaveData. resetData creates these
	/// as LevelSaveData[] and WorldSaveData[], so by array covariance storing the other subclass
	/// into one of them throws ArrayTypeMismatchException.
	/// </summary>
	public CommonSaveData[] datasNormal;
	public CommonSaveData[] datasSurvival;
	public CommonSaveData[] datasChallenge;
	
	//monster xml data
	public MonsterSaveData dino;
	public MonsterSaveData naga;
	public MonsterSaveData fly;
	public MonsterSaveData bear;
	public MonsterSaveData hydra;
	
	public int dna;

	#endregion members
	
	#region private
	
	/// <summary>
	/// Private constructor plus _instance: instance() is the only way to obtain the object.
	/// </summary>
	private SaveDataManager() {}
	protected static SaveDataManager _instance = null;
	
	#endregion private
	
	#region public
	
	/// <summary>
	/// Creates the singleton and loads the level definitions prefab only on the first call; later
	/// calls return the same object without reloading.
	/// </summary>
	public static SaveDataManager instance() {
		if (_instance==null) {
			_instance = new SaveDataManager();
			levelPropertiesManager = (Resources.Load("Prefabs/Globals/LevelDataManager") as GameObject).GetComponent<LevelPropertiesManager>();
		}
		return _instance;
	}
	
	/// <summary>
	/// Static and shared by the singleton; while it is null, loadData reports DATA_LOADER_NOT_FOUND
	/// and resetData returns without touching any field.
	/// </summary>
	protected static LevelPropertiesManager levelPropertiesManager;
	
	/// <summary>
	/// The definitions check comes first because resetData needs them to size the arrays; only then
	/// is slot 0 read.
	/// </summary>
	public ESaveStatus loadData() {
		if(levelPropertiesManager==null) {
			Debug.Log("Level Data Manager Not Found.");
			return ESaveStatus.DATA_LOADER_NOT_FOUND;
		}
		
		if(!DataGame.loadSaveGame(0)) {
			Debug.Log("No saved game found. creating a new one");
			
			// A corrupted slot is reported without writing anything, so the file stays as it is
			// until the caller decides to reset it; a simply missing save is rebuilt and written
			// at once.
			if(DataGame.isCorrupted(0)) {
				Debug.Log("Save data corrupted");
				return ESaveStatus.CORRUPTED_FILE;
			}
			
			createNewSaveData();
			return ESaveStatus.NEW_SAVE;
		}
		
		return ESaveStatus.SUCCESSFUL_LOADED;
	}
	
	/// <summary>
	/// Resets every field, which already writes slot 0. It then lets TUtils analyse and apply
	/// graphics settings, re-reads quality so the stored value reflects any change those calls
	/// made, and writes slot 0 again.
	/// </summary>
	public void createNewSaveData() {
		Debug.Log("Create new save data...");
		resetData();
		
		//Create preferences if not created
		TUtils.analizeGraphicSettings();
		TUtils.setGraphicSettings();
		
		quality = QualitySettings.GetQualityLevel();
		
		saveData();
	}
	
	/// <summary>
	/// Restores defaults and writes slot 0 at the end. timeForBanner is placed two days back, so
	/// the first four-hour check in TDataLoader passes at once (2 days &gt; 4/24 ≈ 0.167 days).
	/// </summary>
	public void resetData() {
		Debug.Log("Reset data...");
		
		if(levelPropertiesManager==null) {
			Debug.Log("Level Data Manager Not Found.");
			return;
		}
		
		timeForBanner = System.DateTime.Now.AddDays(-2.0);
		currentLevelSurvival = 0;
		currentLevelNormal = 0;
		currentWorldChallenge = 0;
		currentMode = ECurrentMode.NORMAL;
		currentCharacter = ECharacter.CHARACTER_NONE;
		
		introViewed = false;
		
		quality = QualitySettings.GetQualityLevel();
		
		// Exact comparison: a listener volume of 0.5 counts as sound off; only exactly 1.0 counts
		// as on.
		soundEnabled = AudioListener.volume == 1.0f;
		
		// Normal passes true, so only its level 0 starts unlocked; every survival level, every
		// challenge world and every level inside those worlds starts locked.
		datasNormal = new LevelSaveData[levelPropertiesManager.levelsNormal.Length];
		for(int i = 0;i < datasNormal.Length;i++) {
			createLevelSaveData(datasNormal, i, true);
		}
		
		datasSurvival = new LevelSaveData[levelPropertiesManager.levelsSurvival.Length];
		for(int i = 0;i < datasSurvival.Length;i++) {
			createLevelSaveData(datasSurvival, i, false);
		}
		
		// Each world gets one nested LevelSaveData per level listed in worldsChallenge[i].levels.
		datasChallenge = new WorldSaveData[levelPropertiesManager.worldsChallenge.Length];
		for(int i = 0;i < datasChallenge.Length;i++) {
			createWorldSaveData(datasChallenge, i, levelPropertiesManager.worldsChallenge[i].levels.Length);
		}
		
		// Only dino starts unlocked; the other four monsters start locked, and every upgrade level
		// starts at 0.
		dino = new MonsterSaveData();
		dino.unlocked = true;
		dino.overdriveDurationLevel = 0;
		dino.overdriveSpeedLevel = 0;
		dino.lifeLevel = 0;
		
		naga = new MonsterSaveData();
		naga.unlocked = false;
		naga.overdriveDurationLevel = 0;
		naga.overdriveSpeedLevel = 0;
		naga.lifeLevel = 0;
		
		fly = new MonsterSaveData();
		fly.unlocked = false;
		fly.overdriveDurationLevel = 0;
		fly.overdriveSpeedLevel = 0;
		fly.lifeLevel = 0;
		
		bear = new MonsterSaveData();
		bear.unlocked = false;
		bear.overdriveDurationLevel = 0;
		bear.overdriveSpeedLevel = 0;
		bear.lifeLevel = 0;
		
		hydra = new MonsterSaveData();
		hydra.unlocked = false;
		hydra.overdriveDurationLevel = 0;
		hydra.overdriveSpeedLevel = 0;
		hydra.lifeLevel = 0;
		
		dna = 0;
		
		DataGame.writeSaveGame(0);
	}
	
	/// <summary>
	/// Builds a zeroed LevelSaveData at arr[index]. With levelOneUnlocked true, locked = index &gt;
	/// 0, so index 0 is unlocked and index 3 is locked; with false, every entry is locked. arr must
	/// accept a LevelSaveData, so passing datasChallenge would throw.
	/// </summary>
	public void createLevelSaveData(CommonSaveData[] arr, int index, bool levelOneUnlocked) {
		LevelSaveData levelData = new LevelSaveData();
		levelData.completed = false;
		if(levelOneUnlocked)
			levelData.locked = index>0;
		else
			levelData.locked = true;
		levelData.scoreDino = 0;
		levelData.scoreNaga = 0;
		levelData.scoreFly = 0;
		levelData.scoreBear = 0;
		levelData.scoreHydra = 0;
		levelData.viewed = false;
		levelData.perfect = false;
		
		arr[index] = levelData;
	}
	
	/// <summary>
	/// Builds a locked, zeroed WorldSaveData whose datas array holds lengthLevelSaveDatas locked
	/// levels; a length of 0 gives an empty array, which the medal totals then simply skip.
	/// </summary>
	public void createWorldSaveData(CommonSaveData[] arr, int index, int lengthLevelSaveDatas) {
		WorldSaveData worldData = new WorldSaveData();
		worldData.completed = false;
		worldData.locked = true;
		worldData.scoreDino = 0;
		worldData.scoreNaga = 0;
		worldData.scoreFly = 0;
		worldData.scoreBear = 0;
		worldData.scoreHydra = 0;
		worldData.viewed = false;
		worldData.datas = new LevelSaveData[lengthLevelSaveDatas];
		for(int i = 0;i < worldData.datas.Length;i++) {
			createLevelSaveData(worldData.datas, i, false);
		}
		
		arr[index] = worldData;
	}
	
	/// <summary>
	/// Writes the current fields through DataGame to slot 0, the same slot loadData reads.
	/// </summary>
	public void saveData() {
		DataGame.writeSaveGame(0);
	}
	
	/// <summary>
	/// Picks the save array and the definitions array for the mode and returns false for an index
	/// outside the save array. It then compares the character's score with that entry's bronze
	/// threshold. In CHALLENGE the index is a world, so the world entry's own scores are compared.
	/// The silver, gold and developer variants below differ only in the threshold they pass.
	/// </summary>
	public bool isBronzeScore(ECurrentMode mode, int index, ECharacter character) {
		CommonSaveData[] saveDataMode;
		CommonProperties[] commonPropertiesMode;
		switch(mode) {
		case ECurrentMode.NORMAL:
			saveDataMode = datasNormal;
			commonPropertiesMode = levelPropertiesManager.levelsNormal;
			break;
		case ECurrentMode.SURVIVAL:
			saveDataMode = datasSurvival;
			commonPropertiesMode = levelPropertiesManager.levelsSurvival;
			break;
		case ECurrentMode.CHALLENGE:
			saveDataMode = datasChallenge;
			commonPropertiesMode = levelPropertiesManager.worldsChallenge;
			break;
		default:
			Debug.Log("Mode not found: " + mode + " " + this);
			return false;
		}
		
		// Only the save array is bounds-checked; the definitions array is read at the same
		// position, which holds as long as resetData sized the save array from those definitions.
		if(index<0 || index>=saveDataMode.Length) {
			Debug.Log("Invalid index in medal: " + index + " " + this);
			return false;
		}
		
		return isMedalScore(mode, index, character, saveDataMode, commonPropertiesMode[index].scoreBronze);
	}
	
	/// <summary>
	/// Same checks as isBronzeScore, compared against the entry's silver threshold.
	/// </summary>
	public bool isSilverScore(ECurrentMode mode, int index, ECharacter character) {
		CommonSaveData[] saveDataMode;
		CommonProperties[] commonPropertiesMode;
		switch(mode) {
		case ECurrentMode.NORMAL:
			saveDataMode = datasNormal;
			commonPropertiesMode = levelPropertiesManager.levelsNormal;
			break;
		case ECurrentMode.SURVIVAL:
			saveDataMode = datasSurvival;
			commonPropertiesMode = levelPropertiesManager.levelsSurvival;
			break;
		case ECurrentMode.CHALLENGE:
			saveDataMode = datasChallenge;
			commonPropertiesMode = levelPropertiesManager.worldsChallenge;
			break;
		default:
			Debug.Log("Mode not found: " + mode + " " + this);
			return false;
		}
		
		if(index<0 || index>=saveDataMode.Length) {
			Debug.Log("Invalid index in medal: " + index + " " + this);
			return false;
		}
		
		return isMedalScore(mode, index, character, saveDataMode, commonPropertiesMode[index].scoreSilver);
	}
	
	/// <summary>
	/// Same checks as isBronzeScore, compared against the entry's gold threshold.
	/// </summary>
	public bool isGoldScore(ECurrentMode mode, int index, ECharacter character) {
		CommonSaveData[] saveDataMode;
		CommonProperties[] commonPropertiesMode;
		switch(mode) {
		case ECurrentMode.NORMAL:
			saveDataMode = datasNormal;
			commonPropertiesMode = levelPropertiesManager.levelsNormal;
			break;
		case ECurrentMode.SURVIVAL:
			saveDataMode = datasSurvival;
			commonPropertiesMode = levelPropertiesManager.levelsSurvival;
			break;
		case ECurrentMode.CHALLENGE:
			saveDataMode = datasChallenge;
			commonPropertiesMode = levelPropertiesManager.worldsChallenge;
			break;
		default:
			Debug.Log("Mode not found: " + mode + " " + this);
			return false;
		}
		
		if(index<0 || index>=saveDataMode.Length) {
			Debug.Log("Invalid index in medal: " + index + " " + this);
			return false;
		}
		
		return isMedalScore(mode, index, character, saveDataMode, commonPropertiesMode[index].scoreGold);
	}
	
	/// <summary>
	/// Same checks as isBronzeScore, compared against the entry's developer threshold.
	/// </summary>
	public bool isDeveloperScore(ECurrentMode mode, int index, ECharacter character) {
		CommonSaveData[] saveDataMode;
		CommonProperties[] commonPropertiesMode;
		switch(mode) {
		case ECurrentMode.NORMAL:
			saveDataMode = datasNormal;
			commonPropertiesMode = levelPropertiesManager.levelsNormal;
			break;
		case ECurrentMode.SURVIVAL:
			saveDataMode = datasSurvival;
			commonPropertiesMode = levelPropertiesManager.levelsSurvival;
			break;
		case ECurrentMode.CHALLENGE:
			saveDataMode = datasChallenge;
			commonPropertiesMode = levelPropertiesManager.worldsChallenge;
			break;
		default:
			Debug.Log("Mode not found: " + mode + " " + this);
			return false;
		}
		
		if(index<0 || index>=saveDataMode.Length) {
			Debug.Log("Invalid index in medal: " + index + " " + this);
			return false;
		}
		
		return isMedalScore(mode, index, character, saveDataMode, commonPropertiesMode[index].scoreDeveloper);
	}
	
	/// <summary>
	/// True when the stored score for the character at cSaveData[index] is at least scoreMedal; an
	/// equal score counts, so 500 against a threshold of 500 gives true. Any character outside the
	/// five listed, such as CHARACTER_NONE, gives false.
	/// </summary>
	protected bool isMedalScore(ECurrentMode mode, int index, ECharacter character, CommonSaveData[] cSaveData, int scoreMedal) {
		switch(character) {
		case ECharacter.CHARACTER_DINO:
			if(cSaveData[index].scoreDino>=scoreMedal)
				return true;
			break;
		case ECharacter.CHARACTER_NAGA:
			if(cSaveData[index].scoreNaga>=scoreMedal)
				return true;
			break;
		case ECharacter.CHARACTER_FLY:
			if(cSaveData[index].scoreFly>=scoreMedal)
				return true;
			break;
		case ECharacter.CHARACTER_BEAR:
			if(cSaveData[index].scoreBear>=scoreMedal)
				return true;
			break;
		case ECharacter.CHARACTER_HYDRA:
			if(cSaveData[index].scoreHydra>=scoreMedal)
				return true;
			break;
		}
		return false;
	}
	
	/// <summary>
	/// Adds one medal per character per level whose score reaches that level's bronze threshold, so
	/// each level contributes 0 to 5. Challenge is counted per level inside each world, using datas
	/// and the world's levels definitions rather than the world entry's own scores. Example: with a
	/// threshold of 100, dino 150, naga 100 and the rest 0, the level adds 2.
	/// </summary>
	public int totalBronzeMedals() {
		int mTotalMedals = 0;
		int bronze;
		for(int i = 0;i < datasNormal.Length;i++) {
			bronze = levelPropertiesManager.levelsNormal[i].scoreBronze;
			if(datasNormal[i].scoreDino>=bronze)
				mTotalMedals++;
			if(datasNormal[i].scoreNaga>=bronze)
				mTotalMedals++;
			if(datasNormal[i].scoreFly>=bronze)
				mTotalMedals++;
			if(datasNormal[i].scoreBear>=bronze)
				mTotalMedals++;
			if(datasNormal[i].scoreHydra>=bronze)
				mTotalMedals++;
		}
		
		for(int i = 0;i < datasSurvival.Length;i++) {
			bronze = levelPropertiesManager.levelsSurvival[i].scoreBronze;
			if(datasSurvival[i].scoreDino>=bronze)
				mTotalMedals++;
			if(datasSurvival[i].scoreNaga>=bronze)
				mTotalMedals++;
			if(datasSurvival[i].scoreFly>=bronze)
				mTotalMedals++;
			if(datasSurvival[i].scoreBear>=bronze)
				mTotalMedals++;
			if(datasSurvival[i].scoreHydra>=bronze)
				mTotalMedals++;
		}
		
		LevelSaveData[] dSaveDataMode;
		LevelProperties[] cPropertiesMode;
		
		for(int i = 0;i < datasChallenge.Length;i++) {
			// The as cast yields null for an element that is not a WorldSaveData, and reading
			// datas from null would throw; resetData stores only WorldSaveData here.
			dSaveDataMode = (datasChallenge[i] as WorldSaveData).datas;
			cPropertiesMode = levelPropertiesManager.worldsChallenge[i].levels;
			for(int j = 0;j < dSaveDataMode.Length;j++) {
				bronze = cPropertiesMode[j].scoreBronze;
				if(dSaveDataMode[j].scoreDino >= bronze)
					mTotalMedals++;
				if(dSaveDataMode[j].scoreNaga >= bronze)
					mTotalMedals++;
				if(dSaveDataMode[j].scoreFly >= bronze)
					mTotalMedals++;
				if(dSaveDataMode[j].scoreBear >= bronze)
					mTotalMedals++;
				if(dSaveDataMode[j].scoreHydra >= bronze)
					mTotalMedals++;
			}
		}
		
		return mTotalMedals;
	}
	
	/// <summary>
	/// Same walk as totalBronzeMedals, using each level's silver threshold.
	/// </summary>
	public int totalSilverMedals() {
		int mTotalMedals = 0;
		int silver;
		for(int i = 0;i < datasNormal.Length;i++) {
			silver = levelPropertiesManager.levelsNormal[i].scoreSilver;
			if(datasNormal[i].scoreDino>=silver)
				mTotalMedals++;
			if(datasNormal[i].scoreNaga>=silver)
				mTotalMedals++;
			if(datasNormal[i].scoreFly>=silver)
				mTotalMedals++;
			if(datasNormal[i].scoreBear>=silver)
				mTotalMedals++;
			if(datasNormal[i].scoreHydra>=silver)
				mTotalMedals++;
		}
		
		for(int i = 0;i < datasSurvival.Length;i++) {
			silver = levelPropertiesManager.levelsSurvival[i].scoreSilver;
			if(datasSurvival[i].scoreDino>=silver)
				mTotalMedals++;
			if(datasSurvival[i].scoreNaga>=silver)
				mTotalMedals++;
			if(datasSurvival[i].scoreFly>=silver)
				mTotalMedals++;
			if(datasSurvival[i].scoreBear>=silver)
				mTotalMedals++;
			if(datasSurvival[i].scoreHydra>=silver)
				mTotalMedals++;
		}
		
		LevelSaveData[] dSaveDataMode;
		LevelProperties[] cPropertiesMode;
		
		for(int i = 0;i < datasChallenge.Length;i++) {
			dSaveDataMode = (datasChallenge[i] as WorldSaveData).datas;
			cPropertiesMode = levelPropertiesManager.worldsChallenge[i].levels;
			for(int j = 0;j < dSaveDataMode.Length;j++) {
				silver = cPropertiesMode[j].scoreSilver;
				if(dSaveDataMode[j].scoreDino >= silver)
					mTotalMedals++;
				if(dSaveDataMode[j].scoreNaga >= silver)
					mTotalMedals++;
				if(dSaveDataMode[j].scoreFly >= silver)
					mTotalMedals++;
				if(dSaveDataMode[j].scoreBear >= silver)
					mTotalMedals++;
				if(dSaveDataMode[j].scoreHydra >= silver)
					mTotalMedals++;
			}
		}
		
		return mTotalMedals;
	}
	
	/// <summary>
	/// Same walk as totalBronzeMedals, using each level's gold threshold.
	/// </summary>
	public int totalGoldMedals() {
		int mTotalMedals = 0;
		int gold;
		for(int i = 0;i < datasNormal.Length;i++) {
			gold = levelPropertiesManager.levelsNormal[i].scoreGold;
			if(datasNormal[i].scoreDino>=gold)
				mTotalMedals++;
			if(datasNormal[i].scoreNaga>=gold)
				mTotalMedals++;
			if(datasNormal[i].scoreFly>=gold)
				mTotalMedals++;
			if(datasNormal[i].scoreBear>=gold)
				mTotalMedals++;
			if(datasNormal[i].scoreHydra>=gold)
				mTotalMedals++;
		}
		
		for(int i = 0;i < datasSurvival.Length;i++) {
			gold = levelPropertiesManager.levelsSurvival[i].scoreGold;
			if(datasSurvival[i].scoreDino>=gold)
				mTotalMedals++;
			if(datasSurvival[i].scoreNaga>=gold)
				mTotalMedals++;
			if(datasSurvival[i].scoreFly>=gold)
				mTotalMedals++;
			if(datasSurvival[i].scoreBear>=gold)
				mTotalMedals++;
			if(datasSurvival[i].scoreHydra>=gold)
				mTotalMedals++;
		}
		
		LevelSaveData[] dSaveDataMode;
		LevelProperties[] cPropertiesMode;
		
		for(int i = 0;i < datasChallenge.Length;i++) {
			dSaveDataMode = (datasChallenge[i] as WorldSaveData).datas;
			cPropertiesMode = levelPropertiesManager.worldsChallenge[i].levels;
			for(int j = 0;j < dSaveDataMode.Length;j++) {
				gold = cPropertiesMode[j].scoreGold;
				if(dSaveDataMode[j].scoreDino >= gold)
					mTotalMedals++;
				if(dSaveDataMode[j].scoreNaga >= gold)
					mTotalMedals++;
				if(dSaveDataMode[j].scoreFly >= gold)
					mTotalMedals++;
				if(dSaveDataMode[j].scoreBear >= gold)
					mTotalMedals++;
				if(dSaveDataMode[j].scoreHydra >= gold)
					mTotalMedals++;
			}
		}
		return mTotalMedals;
	}
	
	/// <summary>
	/// Same walk as totalBronzeMedals, using each level's developer threshold.
	/// </summary>
	public int totalDeveloperMedals() {
		int mTotalMedals = 0;
		int developer;
		for(int i = 0;i < datasNormal.Length;i++) {
			developer = levelPropertiesManager.levelsNormal[i].scoreDeveloper;
			if(datasNormal[i].scoreDino>=developer)
				mTotalMedals++;
			if(datasNormal[i].scoreNaga>=developer)
				mTotalMedals++;
			if(datasNormal[i].scoreFly>=developer)
				mTotalMedals++;
			if(datasNormal[i].scoreBear>=developer)
				mTotalMedals++;
			if(datasNormal[i].scoreHydra>=developer)
				mTotalMedals++;
		}
		
		for(int i = 0;i < datasSurvival.Length;i++) {
			developer = levelPropertiesManager.levelsSurvival[i].scoreDeveloper;
			if(datasSurvival[i].scoreDino>=developer)
				mTotalMedals++;
			if(datasSurvival[i].scoreNaga>=developer)
				mTotalMedals++;
			if(datasSurvival[i].scoreFly>=developer)
				mTotalMedals++;
			if(datasSurvival[i].scoreBear>=developer)
				mTotalMedals++;
			if(datasSurvival[i].scoreHydra>=developer)
				mTotalMedals++;
		}
		
		LevelSaveData[] dSaveDataMode;
		LevelProperties[] cPropertiesMode;
		
		for(int i = 0;i < datasChallenge.Length;i++) {
			dSaveDataMode = (datasChallenge[i] as WorldSaveData).datas;
			cPropertiesMode = levelPropertiesManager.worldsChallenge[i].levels;
			for(int j = 0;j < dSaveDataMode.Length;j++) {
				developer = cPropertiesMode[j].scoreDeveloper;
				if(dSaveDataMode[j].scoreDino >= developer)
					mTotalMedals++;
				if(dSaveDataMode[j].scoreNaga >= developer)
					mTotalMedals++;
				if(dSaveDataMode[j].scoreFly >= developer)
					mTotalMedals++;
				if(dSaveDataMode[j].scoreBear >= developer)
					mTotalMedals++;
				if(dSaveDataMode[j].scoreHydra >= developer)
					mTotalMedals++;
			}
		}
		
		return mTotalMedals;
	}
	
	/// <summary>
	/// Adds the bronze, silver and gold counts, leaving out developer, so one score that clears all
	/// three thresholds counts three times; for example, 4 bronze + 2 silver + 1 gold gives 7.
	/// </summary>
	public int totalMedalsAsOneType() {
		return totalBronzeMedals() + totalSilverMedals() + totalGoldMedals();
	}
	
	/// <summary>
	/// After the usual mode and index checks, returns true when the combined count from
	/// totalMedalsAsOneType reaches the entry's getMedalRequirementAsOne value. The count covers
	/// every mode; only the requirement depends on mode and index.
	/// </summary>
	public bool metMedalRequirementAsOne(ECurrentMode mode, int index) {
		CommonSaveData[] saveDataMode;
		CommonProperties[] commonPropertiesMode;
		switch(mode) {
		case ECurrentMode.NORMAL:
			saveDataMode = datasNormal;
			commonPropertiesMode = levelPropertiesManager.levelsNormal;
			break;
		case ECurrentMode.SURVIVAL:
			saveDataMode = datasSurvival;
			commonPropertiesMode = levelPropertiesManager.levelsSurvival;
			break;
		case ECurrentMode.CHALLENGE:
			saveDataMode = datasChallenge;
			commonPropertiesMode = levelPropertiesManager.worldsChallenge;
			break;
		default:
			Debug.Log("Mode not found: " + mode + " " + this);
			return false;
		}
		
		if(index<0 || index>=saveDataMode.Length) {
			Debug.Log("Invalid index in medal: " + index + " " + this);
			return false;
		}
		
		return totalMedalsAsOneType() >= commonPropertiesMode[index].getMedalRequirementAsOne();
	}
	
	/// <summary>
	/// Runs the same mode and index checks and the same comparison against getMedalRequirementAsOne
	/// as metMedalRequirementAsOne.
	/// </summary>
	public bool metMedalRequirement(ECurrentMode mode, int index) {
		CommonSaveData[] saveDataMode;
		CommonProperties[] commonPropertiesMode;
		switch(mode) {
		case ECurrentMode.NORMAL:
			saveDataMode = datasNormal;
			commonPropertiesMode = levelPropertiesManager.levelsNormal;
			break;
		case ECurrentMode.SURVIVAL:
			saveDataMode = datasSurvival;
			commonPropertiesMode = levelPropertiesManager.levelsSurvival;
			break;
		case ECurrentMode.CHALLENGE:
			saveDataMode = datasChallenge;
			commonPropertiesMode = levelPropertiesManager.worldsChallenge;
			break;
		default:
			Debug.Log("Mode not found: " + mode + " " + this);
			return false;
		}
		
		if(index<0 || index>=saveDataMode.Length) {
			Debug.Log("Invalid index in medal: " + index + " " + this);
			return false;
		}
		
		return totalMedalsAsOneType() >= commonPropertiesMode[index].getMedalRequirementAsOne();
	}
	#endregion public
}
