/*
 * Drives the menu and screen scripts through Engine's frame, time, input and level-request calls,
 * and checks which level each one asks for, what the SDK wrapper records and what reaches the save
 * file. Each test builds, by name, the objects a script looks up, adds the script last, then steps
 * frames or seconds. It reads results from Engine's request lists and its exception list. saved()
 * reads the file back through a second SaveDataManager, so a check proves a value was written and
 * not just held in memory.
 */
using UnityEngine;
using Xunit;

/// <summary>The menus, from the daily offer to the pause screen, each driven as a player would.</summary>
public class MenuTests : GameTest {
	static SaveDataManager save { get { return SaveDataManager.instance(); } }
	static SWavesUnity sdk { get { return SWavesUnity.Instance; } }

	public MenuTests() {
		// A fresh 6Waves wrapper, initialized as the boot scene does, and a fresh save.
		T6WavesAPIManager.initialized = false;
		T6WavesAPIManager.state = T6WavesAPIManager.ESWavesState.AVAILABLE;
		T6WavesAPIManager.bannerAdded = T6WavesAPIManager.xSellButtonAdded = false;
		T6WavesAPIManager.xOfferClosedCallback = null;
		T6WavesAPIManager.bannerClosedCallback = null;
		T6WavesAPIManager.initialize("YOUR_APP_ID", "YOUR_APP_SECRET");
		// Clearing SoundManager's instance keeps one test's music track from carrying into the
		// next.
		setStatic(typeof(SoundManager), "_instance", null);
		// Reads the save from this test's own folder, which GameTest's constructor set.
		save.loadData();
	}

	/// <summary>The save as a new run would read it from the file; the live save stays in use.</summary>
	static SaveDataManager saved() {
		SaveDataManager live = save;
		// With the live instance set aside, the next instance() call builds a second manager whose
		// loadData reads only what has reached disk. Putting the live one back keeps the rest of
		// the test on it.
		setStatic(typeof(SaveDataManager), "_instance", null);
		save.loadData();
		SaveDataManager file = save;
		setStatic(typeof(SaveDataManager), "_instance", live);
		return file;
	}

	/// <summary>An animation library whose clips play three frames once at 10 fps.</summary>
	static tk2dAnimatedSprite sprite(string name, GameObject parent, params string[] clipNames) {
		tk2dSpriteAnimation anim = Engine.prefab("Animation").AddComponent<tk2dSpriteAnimation>();
		anim.clips = new tk2dSpriteAnimationClip[clipNames.Length];
		for (int i = 0; i < clipNames.Length; i++) {
			anim.clips[i] = new tk2dSpriteAnimationClip();
			anim.clips[i].name = clipNames[i];
			anim.clips[i].fps = 10;
			anim.clips[i].wrapMode = tk2dSpriteAnimationClip.WrapMode.Once;
			// Three frames at 10 fps make each clip last 0.3 seconds.
			anim.clips[i].frames = new[] { new tk2dSpriteAnimationFrame(), new tk2dSpriteAnimationFrame(), new tk2dSpriteAnimationFrame() };
		}
		tk2dAnimatedSprite s = obj(name, parent).AddComponent<tk2dAnimatedSprite>();
		s.anim = anim;
		return s;
	}
	/// <summary>
	/// GameObject.Find sees only active objects, so these helpers need the named object to be
	/// active.
	/// </summary>
	static string clip(string name) { return GameObject.Find(name).GetComponent<tk2dAnimatedSprite>().CurrentClip.name; }
	static tk2dButton button(string name) { return GameObject.Find(name).GetComponent<tk2dButton>(); }

	static void intro() {
		obj("skipText");
		string[][] frames = {
			new[] { "frame1Background", "frame1City1", "frame1City2", "frame1Clouds", "frame1Museum" },
			new[] { "frame2Background", "frame2Board", "frame2LeftLight", "frame2RightLight", "frame2MidLight" },
			new[] { "frame3Background", "frame3Bear", "frame3Crystal", "frame3Dino", "frame3Fly" },
			new[] { "frame4Background" },
			new[] { "frame5Background", "frame5Crystals1", "frame5Crystals2", "frame5Monsters" } };
		for (int i = 0; i < frames.Length; i++) {
			GameObject frame = obj("Frame" + (i + 1));
			foreach (string name in frames[i]) obj(name, frame);
		}
		sprite("frame4Eyes", GameObject.Find("Frame4"), "open");
		sprite("frame4Glass", GameObject.Find("Frame4"), "break");
		// TIntro is added only after every frame object exists, so its lookups find them.
		obj("Intro").AddComponent<TIntro>();
	}

	static GameObject options() {
		sprite("SoundButtonGraphic", null, "soundon", "soundoff");
		// Quality level names serve as clip names, so the button's current clip names the current
		// level, such as Simple or Good.
		sprite("GraphicsButtonGraphic", null, QualitySettings.names);
		GameObject menu = obj("OptionsMenu");
		menu.AddComponent<TMenuOptions>();
		Engine.frames(1);
		return menu;
	}

	static GameObject mainMenu() {
		obj("ExitButton");
		GameObject menu = obj("MainMenu");
		menu.AddComponent<TMenuMain>();
		Engine.frames(1);
		return menu;
	}

	static GameObject music(string path) {
		// The prefab takes the last path part as its name: Prefabs/Music/MenuTheme yields
		// MenuTheme, whose copies appear as MenuTheme(Clone).
		GameObject track = Engine.prefab(path.Substring(path.LastIndexOf('/') + 1));
		track.AddComponent<AudioSource>().loop = true;
		track.AddComponent<PersistentObject>();
		// Registered under the full path, which is the one setMusicTrack is given.
		Engine.register(path, track);
		return track;
	}

	[Fact]
	public void dailyOfferShowsTheCrossSellOverlayThenGoesToTheSplash() {
		obj("DailyOffer").AddComponent<T6WavesDailyOffer>();
		// After one frame the overlay is open and waiting to close, and no level has been asked
		// for yet.
		Engine.frames(1);
		Assert.Equal(T6WavesAPIManager.ESWavesState.WAITING_XSELL_CLOSED, T6WavesAPIManager.state);
		Assert.Null(Engine.levelRequested);
		// Within three more frames it has closed: the state is AVAILABLE again and SplashScreen
		// was requested once.
		Engine.frames(3);
		Assert.Equal(new[] { "SplashScreen" }, Engine.levelsRequested);
		Assert.Equal(T6WavesAPIManager.ESWavesState.AVAILABLE, T6WavesAPIManager.state);

		// While another flow holds the API the overlay is refused and the game goes on at once.
		T6WavesAPIManager.state = T6WavesAPIManager.ESWavesState.GETTING_POINTS;
		obj("DailyOffer").AddComponent<T6WavesDailyOffer>();
		Engine.frames(1);
		// levelsRequested keeps every request in order, so the refused overlay adds a second
		// SplashScreen.
		Assert.Equal(new[] { "SplashScreen", "SplashScreen" }, Engine.levelsRequested);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void splashGoesToTheIntroOnFirstRunElseToTheMainMenu() {
		// The splash animation's last frame calls showIntro.
		GameObject splash = obj("SplashScreen");
		splash.AddComponent<AnimationEventFunctions>();
		// A new save has introViewed false, so showIntro goes to the intro, sets mainMenu as the
		// level to return to, and records no ON_MENU.
		splash.SendMessage("showIntro");
		Assert.Equal("intro", Engine.levelRequested);
		Assert.Equal("mainMenu", GlobalData.instance().nextIntroState);
		Assert.DoesNotContain("RecordEvent:ON_MENU", sdk.events);

		save.introViewed = true;
		// Once the intro counts as viewed, the splash goes straight to mainMenu and records
		// ON_MENU.
		splash.SendMessage("showIntro");
		Assert.Equal("mainMenu", Engine.levelRequested);
		Assert.Contains("RecordEvent:ON_MENU", sdk.events);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void introPlaysItsScenesSavesThatItWasSeenAndTwoTapsSkipItFromTheOptions() {
		obj("SplashScreen").AddComponent<AnimationEventFunctions>().SendMessage("showIntro");
		Engine.frames(1);
		intro();
		Engine.frames(1);
		Transform museum = GameObject.Find("frame1Museum").transform, board = GameObject.Find("frame2Board").transform;
		// At 4.5 seconds the first scene has pushed the museum to y 1000 and the second has
		// brought the board to 0. After 4.3 more seconds the second scene has ended too.
		Engine.run(4.5f);
		// Each scene's tween ends by pushing its frame out of view and starting the next one.
		Assert.Equal(1000f, museum.position.y, 2);
		Assert.Equal(0f, board.position.y, 2);
		Engine.run(4.3f);
		Assert.Equal(1000f, board.position.y, 2);
		// 7.5 more seconds still leave the intro running. Within 2 seconds after that, 18.3
		// seconds in all, it moves on to mainMenu, its nextIntroState.
		Engine.run(7.5f);
		Assert.Equal("intro", Engine.levelRequested);
		Engine.run(2f);
		Assert.Equal("mainMenu", Engine.levelRequested);
		// Checked in the saved file, not only in the live save.
		Assert.True(saved().introViewed);

		// Replayed from the options: the first tap only bounces the skip text, the second leaves.
		options().SendMessage("onIntroHandler");
		Engine.frames(1);
		intro();
		Engine.mouse(true);
		Engine.frames(1);
		Engine.mouse(false);
		Engine.frames(1);
		Assert.Equal("intro", Engine.levelRequested);
		// The Escape key acts as the second tap and leaves for optionsMenu.
		Engine.key(KeyCode.Escape, true);
		Engine.frames(1);
		Assert.Equal("optionsMenu", Engine.levelRequested);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void mainMenuShowsTheCrossSellAndBannerCreditsBannerPointsAndLeadsOn() {
		GameObject menu = mainMenu();
		// Both SDK features show once the menu has run one frame.
		Assert.True(sdk.crossSellButtonShown);
		Assert.True(sdk.bannerShown);
		sdk.closeBanner();
		// Four frames after the banner closes with no points, the file still holds 0 DNA.
		Engine.frames(4);
		Assert.Equal(0, saved().dna);
		menu.SendMessage("onStartHandler");
		Assert.Equal("selectModeMenu", Engine.levelRequested);
		Assert.False(sdk.bannerShown);
		Engine.frames(1);

		// A later visit shows the banner again; points earned through it become DNA, saved.
		menu = mainMenu();
		Assert.True(sdk.bannerShown);
		// Points waiting in the SDK when the banner closes become saved DNA, and the SDK's count
		// is cleared to 0.
		sdk.points = 5;
		sdk.closeBanner();
		Engine.frames(4);
		Assert.Equal(5, saved().dna);
		Assert.Equal(0, sdk.points);
		Assert.Contains("RecordEvent:BTN_BANNER_DNA", sdk.events);
		menu.SendMessage("onOptionsHandler");
		Assert.Equal("optionsMenu", Engine.levelRequested);
		Assert.False(Engine.quitRequested);
		// Escape on the main menu asks the application to quit.
		Engine.key(KeyCode.Escape, true);
		Engine.frames(1);
		Assert.True(Engine.quitRequested);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void optionsToggleSoundCycleQualityUpToTheAllowedLevelAndSaveOnBack() {
		// Locking quality at GOOD caps the cycle: from Simple the button goes to Good at 30 fps,
		// then wraps to Fastest at 24 fps.
		TUtils.lockedQuality = EQualitySettings.GOOD;
		QualitySettings.SetQualityLevel(2);
		GameObject menu = options();
		Assert.Equal("soundon", clip("SoundButtonGraphic"));
		Assert.Equal("Simple", clip("GraphicsButtonGraphic"));

		menu.SendMessage("onSoundHandler");
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal("soundoff", clip("SoundButtonGraphic"));
		// The sound choice is saved at once, before the menu is left.
		Assert.False(saved().soundEnabled);

		menu.SendMessage("onGraphicsHandler");
		Assert.Equal("Good", clip("GraphicsButtonGraphic"));
		Assert.Equal(30, Application.targetFrameRate);
		menu.SendMessage("onGraphicsHandler");
		Assert.Equal("Fastest", clip("GraphicsButtonGraphic"));
		Assert.Equal(24, Application.targetFrameRate);

		menu.SendMessage("onIntroHandler");
		Assert.Equal("intro", Engine.levelRequested);
		Assert.Equal("optionsMenu", GlobalData.instance().nextIntroState);
		Engine.key(KeyCode.Escape, true);
		Engine.frames(1);
		Assert.Equal("mainMenu", Engine.levelRequested);
		// Back saves quality index 0, Fastest, the level the cycle ended on.
		Assert.Equal(0, saved().quality);
		Assert.Empty(Engine.exceptions);
		// Recomputes the graphics setting and clears the frame-rate cap (-1 is Unity's default),
		// since both are process-wide.
		TUtils.analizeGraphicSettings();
		Application.targetFrameRate = -1;
	}

	[Fact]
	public void modeSelectSetsCampaignOrSurvivalThenGoesToTheStageMenu() {
		GameObject menu = obj("SelectModeMenu");
		menu.AddComponent<TMenuSelectMode>();
		Engine.frames(1);
		menu.SendMessage("onSurvivalHandler");
		Assert.Equal(SaveDataManager.ECurrentMode.SURVIVAL, save.currentMode);
		menu.SendMessage("onCampaingHandler");
		Assert.Equal(SaveDataManager.ECurrentMode.NORMAL, save.currentMode);
		// Both modes lead to the same stage menu, with one request each.
		Assert.Equal(new[] { "selectStageMenu", "selectStageMenu" }, Engine.levelsRequested);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void loadingShowsTheMonsterTipAndDotsThenLoadsTheStage() {
		GameObject screen = Engine.prefab("LoadingScreen");
		sprite("ImageTip", screen, "dino", "naga", "fly");
		obj("InfoText", screen).AddComponent<tk2dTextMesh>();
		GameObject dots = obj("LoadingText", screen);
		dots.AddComponent<tk2dTextMesh>().text = "Loading";
		dots.AddComponent<TLoadingText>();
		screen.AddComponent<TLoadingScreen>();
		// Registered under its prefab path so the loading flow can create it.
		Engine.register("Prefabs/Interface/LoadingScreen", screen);
		GlobalData.instance().levelProperties = levels.levelsNormal[1];
		// The tip follows the current character: Naga picks the naga clip and its hint text.
		GlobalData.instance().currentCharacter = save.currentCharacter = ECharacter.CHARACTER_NAGA;

		obj("LoadingLevel").AddComponent<TLoadingLevel>();
		Engine.frames(2);
		Assert.Equal("naga", clip("ImageTip"));
		Assert.Equal("Jump higher while\nattacking.", GameObject.Find("InfoText").GetComponent<tk2dTextMesh>().shownText);
		// The start event is named from the mode and the stage's name.
		Assert.Contains("RecordEvent:ON_STAGE_START_NORMAL_Harbour", sdk.events);
		// At 1.1 seconds the dots have grown by one and no level is requested. By 1.6 seconds the
		// stage's nextScene, Harbour, is loaded.
		Engine.run(1.1f);
		Assert.Equal("Loading.", GameObject.Find("LoadingText").GetComponent<tk2dTextMesh>().shownText);
		Assert.Null(Engine.levelRequested);
		Engine.run(0.5f);
		Assert.Equal("Harbour", Engine.levelRequested);

		// A stage with no scene named falls back to the survival stage.
		LevelProperties unnamed = stage("Unnamed", 0, 100, 0);
		unnamed.nextScene = "";
		GlobalData.instance().levelProperties = unnamed;
		obj("LoadingLevel").AddComponent<TLoadingLevel>();
		Engine.run(1.6f);
		Assert.Equal("Level 3 survival", Engine.levelRequested);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void pauseStopsTimeAndLeadsBackToTheStageOrToTheMenus() {
		// The pause screen hangs under a camera tagged MainCamera and starts inactive, and the HUD
		// holds the pause button.
		GameObject pause = obj("PauseScreen", mainCamera());
		sprite("SoundButtonGraphic", pause, "soundon", "soundoff");
		foreach (string name in new[] { "SoundButton", "ResumeButton", "MainMenuButton", "ChangeCharacterButton" })
			obj(name, pause).AddComponent<tk2dButton>();
		pause.AddComponent<TPauseScreen>();
		pause.SetActiveRecursively(false);
		GameObject hud = obj("HUD");
		obj("PauseButton", hud).AddComponent<tk2dButton>();
		hud.AddComponent<THUD>();
		Engine.frames(1);

		// The first pause of the stage, during Dinolol's super, resumes at its slow motion.
		Time.timeScale = 0.5f;
		// Resume brings back the 0.5 scale that was in use before the pause, not 1.
		button("PauseButton").tap();
		Engine.frames(1);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(pause.active);
		Assert.False(hud.active);
		// The sound toggle here also writes straight to the save file.
		button("SoundButton").tap();
		Assert.Equal("soundoff", clip("SoundButtonGraphic"));
		Assert.False(saved().soundEnabled);
		button("ResumeButton").tap();
		Assert.Equal(0.5f, Time.timeScale);
		Assert.True(hud.active);
		Assert.False(pause.active);

		// The back key pauses, and on a later frame resumes, each press on its own frame.
		for (int i = 0; i < 4; i++) {
			Engine.key(KeyCode.Escape, true);
			Engine.frames(1);
			Engine.key(KeyCode.Escape, false);
			Engine.frames(1);
			Assert.Equal(i % 2 == 0, pause.active);
			Assert.Equal(i % 2 == 0 ? 0f : 0.5f, Time.timeScale);
		}

		button("PauseButton").tap();
		button("MainMenuButton").tap();
		// Going to the main menu or to character select sets time back to 1, not to the earlier
		// 0.5.
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("mainMenu", Engine.levelRequested);
		button("ResumeButton").tap();
		button("PauseButton").tap();
		button("ChangeCharacterButton").tap();
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("selectCharacterMenu", Engine.levelRequested);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void smallPartsMusicFpsDnaLabelKeptObjectsAndResolutionMatch() {
		music("Prefabs/Music/MenuTheme");
		music("Prefabs/Music/StageTheme");
		// The menu theme is set and started, and the level load that follows leaves it playing.
		SoundManager.instance().setMusicTrack("Prefabs/Music/MenuTheme");
		SoundManager.instance().playMusic();
		Application.LoadLevel("mainMenu");
		Engine.frames(1);
		GameObject track = GameObject.Find("MenuTheme(Clone)");
		Assert.True(track.audio.isPlaying);
		// The same track again is not restarted, a missing one keeps the music, a new one replaces it.
		SoundManager.instance().setMusicTrack("Prefabs/Music/MenuTheme");
		SoundManager.instance().setMusicTrack("Prefabs/Music/Missing");
		Engine.frames(1);
		// Still the same object: neither the repeated path nor the missing one replaced it.
		Assert.Same(track, GameObject.Find("MenuTheme(Clone)"));
		SoundManager.instance().setMusicTrack("Prefabs/Music/StageTheme");
		Engine.frames(1);
		Assert.Null(GameObject.Find("MenuTheme(Clone)"));
		Assert.NotNull(GameObject.Find("StageTheme(Clone)"));
		// A track destroyed by a call or with its scene is made again when its path is asked for.
		SoundManager.instance().destroyOldTrack();
		SoundManager.instance().setMusicTrack("Prefabs/Music/StageTheme");
		Engine.frames(1);
		Assert.NotNull(GameObject.Find("StageTheme(Clone)"));
		// Jingle, registered without PersistentObject, is destroyed by the level load, and the
		// second request for it makes a new copy.
		Engine.register("Prefabs/Music/Jingle", Engine.prefab("Jingle"));
		SoundManager.instance().setMusicTrack("Prefabs/Music/Jingle");
		Application.LoadLevel("mainMenu");
		Engine.frames(1);
		SoundManager.instance().setMusicTrack("Prefabs/Music/Jingle");
		Assert.NotNull(GameObject.Find("Jingle(Clone)"));

		GameObject fps = obj("FPS");
		tk2dTextMesh fpsText = fps.AddComponent<tk2dTextMesh>();
		fps.AddComponent<TFPS>();
		// Each batch covers half a second. 16 frames of 1/32 s give 32.00 and green, 8 of 1/16 s
		// give 16.00 and yellow, and 2 of 1/4 s give 4.00 and red.
		Engine.frames(16, 1f / 32);
		Assert.Equal("FPS 32.00", fpsText.shownText);
		Assert.Equal(Color.green, fpsText.color);
		Engine.frames(8, 1f / 16);
		Assert.Equal("FPS 16.00", fpsText.shownText);
		Assert.Equal(Color.yellow, fpsText.color);
		Engine.frames(2, 1f / 4);
		Assert.Equal("FPS 4.00", fpsText.shownText);
		Assert.Equal(Color.red, fpsText.color);

		GameObject dna = obj("CurrentDNA");
		tk2dTextMesh dnaText = dna.AddComponent<tk2dTextMesh>();
		dna.AddComponent<TCurrentDNA>();
		save.dna = 42;
		// One frame after the DNA changes, the label shows it after an x.
		Engine.frames(1);
		Assert.Equal("x42", dnaText.shownText);

		tk2dCameraResolutionOverride ipad = new tk2dCameraResolutionOverride();
		ipad.width = 1024;
		ipad.height = 768;
		Assert.True(ipad.Match(1024, 768));
		// Match compares width and height in order, so the rotated 768 by 1024 does not match.
		Assert.False(ipad.Match(768, 1024));
		Assert.Empty(Engine.exceptions);
	}
}
