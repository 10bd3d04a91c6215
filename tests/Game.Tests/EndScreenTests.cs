// Job 28: the end screens (survival, lost, win) spawned from the pool under the camera as TPlayer
// spawns them, after a run whose totals the test sets on the Player: the DNA parts counted up,
// the best score and DNA saved, then the score tab, back and retry.
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EndScreenTests : GameTest {
	const SaveDataManager.ECurrentMode NORMAL = SaveDataManager.ECurrentMode.NORMAL, SURVIVAL = SaveDataManager.ECurrentMode.SURVIVAL;
	SaveDataManager save;
	CommonSaveData level;
	GameObject screen;

	public EndScreenTests() {
		save = SaveDataManager.instance();
		save.createNewSaveData();
		save.dna = 10;
		mainCamera();
		obj("SpawningPool").AddComponent<SpawnPool>();
	}

	static GameObject part(string name, GameObject parent, params Type[] scripts) {
		GameObject go = obj(name, parent);
		foreach (Type t in scripts) go.AddComponent(t);
		return go;
	}
	static void animated(string name, GameObject parent, params string[] clips) {
		tk2dAnimatedSprite sprite = obj(name, parent).AddComponent<tk2dAnimatedSprite>();
		sprite.anim = Engine.prefab(name + "Clips").AddComponent<tk2dSpriteAnimation>();
		sprite.anim.clips = Array.ConvertAll(clips, c => { tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip(); clip.name = c; clip.frames = new[] { new tk2dSpriteAnimationFrame() }; return clip; });
	}
	static void set(object o, string field, object value) {
		o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
	}

	/// <summary>The end screen T on a stage with bronze 50000, silver 100000 and gold 200000, after a run of
	/// that monster whose best was `best`, shown as TPlayer shows it and run for `seconds`; unless `chosen`, no stage was chosen.</summary>
	void finish<T>(SaveDataManager.ECurrentMode mode, ECharacter monster, int best, int score, int enemies, int dna, float comboTime, float seconds, bool chosen = true) where T : MonoBehaviour {
		GameObject prefab = screenPrefab<T>();

		GlobalData data = GlobalData.instance();
		save.currentMode = mode;
		data.currentCharacter = monster;
		data.levelProperties = stage("Endless", 0, 200000, 0);
		data.levelProperties.worldImage = Engine.prefab("World");
		data.levelProperties.worldImage.AddComponent<tk2dSprite>();
		data.levelData = level = (mode == SURVIVAL ? save.datasSurvival : save.datasNormal)[0];
		if (monster == ECharacter.CHARACTER_DINO) level.scoreDino = best; else if (monster == ECharacter.CHARACTER_NAGA) level.scoreNaga = best; else level.scoreBear = best;
		if (!chosen) { data.levelProperties = null; data.levelData = null; }

		// Only the run's totals are read from the Player; its Start would build a stage's HUD.
		TPlayer player = obj("Player").AddComponent<TPlayer>();
		player.enabled = false;
		set(player, "_score", score);
		set(player, "_enemyCounter", enemies);
		set(player, "_recordHoldedComboTime", comboTime);
		player.dna = dna;

		screen = PoolManager.Pools["SpawningPool"].Spawn(prefab.transform).gameObject;
		screen.transform.parent = Camera.mainCamera.transform;
		screen.transform.localPosition = new Vector3(0f, 0f, 1f);
		Engine.run(seconds);
	}

	/// <summary>An end screen with script T and the children the three screens look up, each kind's own included.</summary>
	internal static GameObject screenPrefab<T>() where T : MonoBehaviour {
		GameObject prefab = Engine.prefab("FinalScreen");
		GameObject dnaScreen = obj("DNAScreen", prefab), scoreScreen = obj("ScoreScreen", prefab), city = obj("CityGroup", scoreScreen);
		Type text = typeof(tk2dTextMesh), sprite = typeof(tk2dSprite), button = typeof(tk2dButton);
		foreach (string n in new[] { "FinalScoreNumber", "FinalScore", "DestructionComplete", "Game", "Over", "Title" }) part(n, prefab, text);
		foreach (string n in new[] { "FinalDNA", "FinalDNAEnemy", "FinalDNAEnemyNumber", "FinalDNAScore", "FinalDNAScoreNumber", "FinalDNANumber", "FinalDNACollectedNumber",
			"FinalDNAComboMult", "FinalDNAComboMultNumber", "FinalDNABonusFinish", "FinalDNABonusFinishNumber", "FinalDNAMedalBonus", "FinalDNAMedalBonusNumber", "FinalDNATotalNumber" }) part(n, dnaScreen, text);
		part("ScoreScreenButton", dnaScreen, sprite, button);
		foreach (string n in new[] { "BackButton", "RetryButton", "DNAScreenButton" }) part(n, scoreScreen, sprite, button);
		foreach (string n in new[] { "CityBar", "CityDestroyed", "MedalBronze", "MedalSilver", "MedalGold" }) part(n, scoreScreen, sprite);
		part("CityImage", city, sprite);
		animated("CityFrame", city, "frame1", "frame2", "frame3");
		animated("Portrait", prefab, "dino", "naga", "fly");
		T script = prefab.AddComponent<T>();
		foreach (FieldInfo f in typeof(T).GetFields())
			if (f.Name.EndsWith("SoundPrefab")) { GameObject sound = Engine.prefab(f.Name); sound.AddComponent<AudioSource>(); f.SetValue(script, sound); }
		return prefab;
	}

	string shown(string name) {
		foreach (tk2dTextMesh t in screen.GetComponentsInChildren<tk2dTextMesh>()) if (t.name == name) return t.shownText;
		return null;
	}
	/// <summary>The DNA rows as counted up: enemies, score, collected, combo, finish bonus, medal bonus, total.</summary>
	string rows() {
		return string.Join(" ", Array.ConvertAll(new[] { "Enemy", "Score", "Collected", "ComboMult", "BonusFinish", "MedalBonus", "Total" }, r => shown("FinalDNA" + r + "Number")));
	}
	tk2dButton button(string name) {
		foreach (tk2dButton b in screen.GetComponentsInChildren<tk2dButton>()) if (b.name == name) return b;
		return null;
	}
	/// <summary>The score tab counts the score down into the city bar, then back and retry work.</summary>
	void backAndRetry() {
		Assert.False(button("BackButton").enabled);
		button("ScoreScreenButton").tap();
		Engine.run(4f);
		button("RetryButton").tap();
		Assert.Equal("upgradeMonsterMenu", Engine.levelRequested);
		button("BackButton").tap();
		Assert.Equal("selectStageMenu", Engine.levelRequested);
		Assert.Empty(Engine.exceptions);
	}
	void assertSaved(int dna, int best, bool completed) {
		setStatic(typeof(SaveDataManager), "_instance", null);
		SaveDataManager.instance().loadData();
		CommonSaveData saved = (save.currentMode == SURVIVAL ? SaveDataManager.instance().datasSurvival : SaveDataManager.instance().datasNormal)[0];
		Assert.Equal(dna, SaveDataManager.instance().dna);
		Assert.Equal(best, saved.scoreDino + saved.scoreNaga + saved.scoreBear + saved.scoreHydra);
		Assert.Equal(completed, saved.completed);
	}

	// A score of 135000 passes the score steps 100000, 110000 and 130000 (not 160000): 3 steps;
	// 250 enemies are 2 hundreds; 25 s of held combo is 1 + 2 tens. Each part is worth 3 DNA a unit.
	const int SCORE = 135000, ENEMIES = 250, COLLECTED = 4;
	const float COMBO = 25f;

	[Theory, InlineData(ECharacter.CHARACTER_DINO), InlineData(ECharacter.CHARACTER_HYDRA)]
	public void survivalScreenCountsTheDNAAndSavesTheBestScore(ECharacter monster) {
		finish<TFinishedScreen>(SURVIVAL, monster, 0, SCORE, ENEMIES, COLLECTED, COMBO, 6f);
		int enemies = 2 * 3, score = 3 * 3, collected = COLLECTED * 3, medals = 25 + 50, total = (enemies + score + collected) * 3 + medals;
		Assert.Equal($"{enemies} {score} {collected} x3  {medals} {total}", rows());
		Assert.Equal(SCORE.ToString(), shown("FinalScoreNumber"));
		Assert.Same(Camera.mainCamera.transform, screen.transform.parent);
		backAndRetry();
		assertSaved(10 + total, SCORE, true);
	}

	[Fact]
	public void aMedalAlreadyHeldPaysNothingAndNoPartCountsBelowItsStep() {
		// Exactly 100000 is not above the first step; 99 enemies and 9.9 s of combo are below theirs.
		finish<TFinishedScreen>(SURVIVAL, ECharacter.CHARACTER_DINO, 200000, 100000, 99, 1, 9.9f, 4f);
		Assert.Equal("0 0 3 x1  0 3", rows());
		Assert.False(screen.transform.Find("DNAScreen").Find("FinalDNAMedalBonusNumber").renderer.enabled);
		Assert.True(button("ScoreScreenButton").enabled);
		assertSaved(10 + 3, 200000, true);
		Assert.Empty(Engine.exceptions);
	}

	[Theory, InlineData(false), InlineData(true)]
	public void withNoStageChosenTheScreenStillStartsAndItsButtonsWork(bool win) {
		if (win) finish<TFinishedScreenWin>(NORMAL, ECharacter.CHARACTER_DINO, 0, SCORE, ENEMIES, COLLECTED, COMBO, 10f, false);
		else finish<TFinishedScreen>(SURVIVAL, ECharacter.CHARACTER_DINO, 0, SCORE, ENEMIES, COLLECTED, COMBO, 6f, false);
		backAndRetry();
	}

	[Fact]
	public void lostScreenPaysAQuarterAndKeepsTheBestScore() {
		finish<TFinishedScreenLost>(NORMAL, ECharacter.CHARACTER_DINO, 0, SCORE, ENEMIES, COLLECTED, COMBO, 6f);
		// A quarter of each part, rounded: 9/4 -> 2, 6/4 -> 2 (to even), 12/4 -> 3.
		int enemies = 2, score = 2, collected = 3, total = (enemies + score + collected) * 3;
		Assert.Equal($"{enemies} {score} {collected} x3   {total}", rows());
		backAndRetry();
		assertSaved(10 + total, 0, false);
	}

	[Theory, InlineData(ECharacter.CHARACTER_NAGA), InlineData(ECharacter.CHARACTER_BEAR)]
	public void winScreenAddsTheFinishBonusAndOnlyTheMedalNewlyReached(ECharacter monster) {
		// The best was already bronze, so only silver pays.
		finish<TFinishedScreenWin>(NORMAL, monster, 50000, SCORE, ENEMIES, COLLECTED, COMBO, 10f);
		int parts = 2 * 3 + 3 * 3 + COLLECTED * 3, finishBonus = (int)Math.Round(parts * 0.75) + 10;
		int total = (int)Math.Round((parts * 0.25 + finishBonus) * 3) + 50;
		// Each part is shown as its quarter: 6/4 -> 2, 9/4 -> 2, 12/4 -> 3.
		Assert.Equal($"2 2 3 x3 {finishBonus} 50 {total}", rows());
		backAndRetry();
		assertSaved(10 + total, SCORE, true);
	}
}
