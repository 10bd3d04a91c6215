// The host's part shared by the tests: a fresh scene, save folder and singletons for each test,
// the stage data every scene loads, and small builders for the objects scripts look up.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test class derives from this, so xUnit's construction and Dispose around each test give it
/// its own data folder and a reset Engine. The tests run one at a time because the Engine, the
/// singletons and the environment variable are shared by the whole process.
/// </summary>
public abstract class GameTest : IDisposable {
	public static readonly LevelPropertiesManager levels;
	protected readonly string dataPath;

	static GameTest() {
		GameObject go = Engine.prefab("LevelDataManager");
		levels = go.AddComponent<LevelPropertiesManager>();
		// Thresholds come from stage(). Downtown's gold of 1000 gives bronze 250, silver 500, gold
		// 1000 and developer 2000, and Airport needs 3 medals.
		levels.levelsNormal = new LevelProperties[] { stage("Downtown", 0, 1000, 0), stage("Harbour", 100, 2000, 0), stage("Airport", 300, 3000, 3) };
		levels.levelsSurvival = new LevelProperties[] { stage("Endless", 0, 5000, 0) };
		WorldProperties world = new WorldProperties();
		world.levels = new LevelProperties[] { stage("Trial A", 0, 500, 0), stage("Trial B", 0, 700, 0) };
		levels.worldsChallenge = new WorldProperties[] { world };
		// Registered under this path so that code loading the level data finds this object.
		Engine.register("Prefabs/Globals/LevelDataManager", go);
	}

	protected GameTest() {
		dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		// Points the game's save location at a folder unique to this test, which Dispose deletes
		// afterwards.
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		Engine.reset();
		QualitySettings.SetQualityLevel(3);
		// Clearing the cached instances makes the next instance() call build a fresh one for this
		// test.
		setStatic(typeof(SaveDataManager), "_instance", null);
		setStatic(typeof(GlobalData), "_instance", null);
	}

	public void Dispose() {
		Engine.reset();
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
	}

	public static LevelProperties stage(string name, int dnaRequired, int gold, int medalsRequired) {
		LevelProperties p = new LevelProperties();
		p.name = name;
		p.dnaRequired = dnaRequired;
		p.scoreBronze = gold / 4;
		p.scoreSilver = gold / 2;
		p.scoreGold = gold;
		p.scoreDeveloper = gold * 2;
		p.medalsGoldRequired = medalsRequired;
		p.nextScene = name;
		return p;
	}

	protected static void setStatic(Type type, string field, object value) {
		// GetField returns null for a wrong name, so a misspelt field fails here with a
		// NullReferenceException.
		type.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
	}

	/// <summary>A new object under the parent (if any); scripts added afterwards wake inside it.</summary>
	protected static GameObject obj(string name, GameObject parent) {
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}
	protected static GameObject obj(string name) { return obj(name, null); }

	protected static GameObject mainCamera() {
		GameObject camera = new GameObject("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 0, -10);
		return camera;
	}
}
