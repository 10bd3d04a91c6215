/*
 * Boots the game through its data loader on a fresh engine and checks three startup outcomes. A
 * first run writes the save and a later run reads it back. A corrupted save asks the player before
 * it is reset. Level data that cannot start the save system is reported on screen. boot builds the
 * quit/OK message prefab, the main camera and the loader, then runs two frames. restart clears the
 * engine and the SaveDataManager singleton, so the next boot has to read the save from disk.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests : GameTest {
	GameObject boot() {
		GameObject screen = Engine.prefab("MessageScreenQuitOK");
		obj("OverlayText", screen).AddComponent<tk2dTextMesh>();
		screen.AddComponent<TMessageCancelOKScreen>();
		Engine.register("Prefabs/Interface/MessageScreenQuitOK", screen);
		mainCamera();
		GameObject loader = obj("DataLoader");
		loader.AddComponent<TDataLoader>();
		Engine.frames(2);
		return loader;
	}

	void restart() {
		Engine.reset();
		// If _instance were kept, the next boot would reuse the manager still in memory and never
		// read the file back.
		setStatic(typeof(SaveDataManager), "_instance", null);
	}

	[Fact]
	public void firstRunCreatesTheSaveThenLaterRunsLoadItAndShowTheDailyOffer() {
		boot();
		Assert.True(File.Exists(Path.Combine(dataPath, "Data", "slot0.peko")));
		Assert.Equal("SplashScreen", Engine.levelRequested);
		Assert.False(SaveDataManager.instance().firstTimeBanner);

		// The first run also started the four-hour offer timer.
		restart();
		boot();
		Assert.Equal("SplashScreen", Engine.levelRequested);

		SaveDataManager.instance().dna = 77;
		// Five hours back is past the four-hour timer, so this boot requests the daily offer
		// instead of the splash screen.
		SaveDataManager.instance().timeForBanner = System.DateTime.Now.AddHours(-5);
		SaveDataManager.instance().saveData();
		restart();
		boot();
		Assert.Equal(77, SaveDataManager.instance().dna);
		Assert.Equal("SixWavesDailyOffer", Engine.levelRequested);
		Assert.True(T6WavesAPIManager.initialized);
	}

	[Fact]
	public void corruptedSaveAsksBeforeResetting() {
		Directory.CreateDirectory(Path.Combine(dataPath, "Data"));
		string slot = Path.Combine(dataPath, "Data", "slot0.peko");
		File.WriteAllText(slot, "not a save");
		GameObject loader = boot();
		tk2dTextMesh text = loader.GetComponentInChildren<tk2dTextMesh>();
		Assert.Equal("Corrupted save file.\n Reset the save file?", text.text);
		Assert.Null(Engine.levelRequested);
		// Until the player answers, the loader leaves the unreadable file exactly as it found it.
		Assert.Equal("not a save", File.ReadAllText(slot));

		loader.GetComponentInChildren<TMessageCancelOKScreen>().SendMessage("onCancelHandler");
		Assert.True(Engine.quitRequested);

		// OK replaces the bad slot with a fresh save. After one frame the game goes on to the
		// splash screen, and slot 0 then loads without being flagged as corrupted.
		loader.GetComponentInChildren<TMessageCancelOKScreen>().SendMessage("onOKHandler");
		Engine.frames(1);
		Assert.Equal("SplashScreen", Engine.levelRequested);
		Assert.True(DataGame.loadSaveGame(0));
		Assert.False(DataGame.isCorrupted(0));
	}

	[Fact]
	public void missingLevelDataCannotStartTheSaveSystem() {
		Engine.register("Prefabs/Globals/LevelDataManager", Engine.prefab("Empty"));
		try {
			GameObject loader = boot();
			Assert.Equal("Cannot initialize save system", loader.GetComponentInChildren<tk2dTextMesh>().text);
			Assert.Null(Engine.levelRequested);
		} finally {
			// Restores the shared level data even when an assert fails, so later tests in the same
			// process still find it.
			Engine.register("Prefabs/Globals/LevelDataManager", levels.gameObject);
		}
	}
}
