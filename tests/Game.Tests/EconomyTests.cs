// Jobs 10-16: the stage carousel, stage status, character select, buying a monster, upgrades, the
// need-more-DNA dialog and the DNA shop, each driven through its menu as a player would.
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Before every test, the constructor initializes the 6Waves wrapper again, registers a small
/// upgrade price table as the prefab the game loads, and loads the save. The scene builders create
/// only the objects each menu looks up by name. Every tap goes through tk2dButton, so the menus'
/// own handlers run as they would for a player.
/// </summary>
public class EconomyTests : GameTest, IDisposable {
	/// <summary>
	/// The camera position every menu is given. Dialogs move the camera away, and the tests check
	/// that it returns here.
	/// </summary>
	static readonly Vector3 menuCamera = new Vector3(0, 0, -10);
	readonly SaveDataManager save;
	readonly GameObject upgrades;

	static EconomyTests() {
		// The static constructor runs once for the class. It gives every normal stage that lacks a
		// world image one shared image with a MeshRenderer, and the shared level table keeps it
		// for later tests.
		GameObject image = Engine.prefab("StageImage");
		image.AddComponent<MeshRenderer>();
		foreach (LevelProperties p in levels.levelsNormal) if (p.worldImage == null) p.worldImage = image;
	}

	public EconomyTests() {
		// Clearing the initialized flag and any pending callbacks before initialize means no work
		// left by an earlier test can fire during this one.
		T6WavesAPIManager.initialized = false;
		T6WavesAPIManager.cancelCallbacks();
		T6WavesAPIManager.initialize("YOUR_APP_ID", "YOUR_APP_SECRET");
		upgrades = Engine.prefab("UpgradePropertiesManager");
		UpgradePropertiesManager u = upgrades.AddComponent<UpgradePropertiesManager>();
		// Each array's length is that upgrade's number of levels. Dino has two duration levels
		// (100, 200), three speed levels (150, 250, 350) and one life level (300), which the
		// upgrade test walks through. Naga unlocks for 500 and fly for 800.
		u.dino = prices(0, new float[] { 100, 200 }, new float[] { 150, 250, 350 }, new float[] { 300 });
		u.naga = prices(500, new float[] { 120 }, new float[] { 120 }, new float[] { 120 });
		u.fly = prices(800, new float[] { 130 }, new float[] { 130 }, new float[] { 130 });
		Engine.register("Prefabs/Globals/UpgradePropertiesManager", upgrades);
		save = SaveDataManager.instance();
		save.loadData();
	}

	/// <summary>The stage carousel tells the 6Waves wrapper to ignore banner points; put that back.</summary>
	void IDisposable.Dispose() {
		T6WavesAPIManager.ignoreBannerCallbacks = false;
		// Because this class implements IDisposable again, xUnit's disposal lands on this explicit
		// method, so it has to call GameTest's Dispose itself.
		Dispose();
	}

	static UpgradeProperties prices(float unlock, float[] duration, float[] speed, float[] life) {
		// unlock is the monster's purchase price, and each array holds one price per upgrade
		// level.
		UpgradeProperties p = new UpgradeProperties();
		p.unlockRequirement = unlock;
		p.overdriveDurationRequirement = duration;
		p.overdriveSpeedRequirement = speed;
		p.lifeRequirement = life;
		return p;
	}

	// ---- the objects the menus look up ----

	static GameObject sprite(string name, GameObject parent) {
		GameObject go = obj(name, parent);
		// The renderer lets drawn() tell a shown object from a hidden one.
		go.AddComponent<MeshRenderer>();
		return go;
	}
	static tk2dTextMesh text(string name, GameObject parent) { return obj(name, parent).AddComponent<tk2dTextMesh>(); }
	static tk2dButton button(string name, GameObject parent, GameObject target, string message) {
		tk2dButton b = sprite(name, parent).AddComponent<tk2dButton>();
		// targetObject and messageName are the object and handler a tap on this button reaches.
		b.targetObject = target;
		b.messageName = message;
		return b;
	}
	static tk2dAnimatedSprite medal(string name, GameObject parent) {
		tk2dAnimatedSprite s = obj(name, parent).AddComponent<tk2dAnimatedSprite>();
		// The animation holds a single one-frame clip named "gold".
		s.anim = s.gameObject.AddComponent<tk2dSpriteAnimation>();
		tk2dSpriteAnimationClip gold = new tk2dSpriteAnimationClip();
		gold.name = "gold";
		gold.frames = new tk2dSpriteAnimationFrame[] { new tk2dSpriteAnimationFrame() };
		s.anim.clips = new tk2dSpriteAnimationClip[] { gold };
		return s;
	}
	static GameObject messageScreen(GameObject m) {
		// These child names are the ones TMessageScreen looks up. The OK button sends
		// onBackHandler back to the screen itself.
		text("OverlayText", m);
		button("OKButton", m, m, "onBackHandler");
		m.AddComponent<TMessageScreen>();
		return m;
	}
	static GameObject needMoreDNAPrefab(string name) {
		GameObject p = Engine.prefab(name);
		// Placed at (100, 50, 0), so when the camera moves onto the dialog it reads (100, 50,
		// -10), keeping its own depth.
		p.transform.position = new Vector3(100, 50, 0);
		obj("ProcessingOverlay", p);
		text("OverlayMainText", p);
		messageScreen(obj("MessageScreenNMDNA", p));
		obj("OverlayScreen", p);
		button("BuyButton", p, p, "onShopHandler");
		button("BackButtonBuyScreen", p, p, "onBackHandler");
		button("TapjoyButton", p, p, "onTapjoyHandler");
		p.AddComponent<TNeedMoreDNAScreen>();
		return p;
	}
	static GameObject shopPrefab() {
		GameObject p = Engine.prefab("ShopScreen");
		// Placed at (200, 0, 0), so the shop test expects the camera at (200, 0, -10).
		p.transform.position = new Vector3(200, 0, 0);
		messageScreen(obj("MessageScreenShop", p));
		button("SmallButton", p, p, "onBuySmallHandler");
		button("MediumButton", p, p, "onBuyMediumHandler");
		button("BigButton", p, p, "onBuyBigHandler");
		button("BackButton", p, p, "onBackHandler");
		p.AddComponent<TShopScreen>();
		return p;
	}

	/// <summary>
	/// GameObject.Find only sees active objects, so tapping a hidden button throws a
	/// NullReferenceException instead of doing nothing.
	/// </summary>
	static void tap(string name) { GameObject.Find(name).GetComponent<tk2dButton>().tap(); }
	static void tap(GameObject root, string name) { TUtils.findChild(root, name).GetComponent<tk2dButton>().tap(); }
	static string shown(string name) { return GameObject.Find(name).GetComponent<tk2dTextMesh>().shownText; }
	static string shown(GameObject root, string name) { return TUtils.findChild(root, name).GetComponent<tk2dTextMesh>().shownText; }
	/// <summary>
	/// Reads renderer.enabled, so an active object that is hidden reads false, while a missing or
	/// inactive object makes Find return null and this line throw.
	/// </summary>
	static bool drawn(string name) { return GameObject.Find(name).renderer.enabled; }
	static Vector3 cameraAt { get { return Camera.main.transform.position; } }

	/// <summary>What the save file holds now, read by a fresh manager; the live one stays in place.</summary>
	static SaveDataManager saved() {
		SaveDataManager live = SaveDataManager.instance();
		// With _instance cleared, instance() builds a new manager, and loadSaveGame(0) fills it
		// from slot 0. The live manager is then put back so the menus keep using it.
		setStatic(typeof(SaveDataManager), "_instance", null);
		SaveDataManager s = SaveDataManager.instance();
		Assert.True(DataGame.loadSaveGame(0));
		setStatic(typeof(SaveDataManager), "_instance", live);
		return s;
	}

	// ---- the scenes ----

	GameObject selectLevelScene() {
		mainCamera();
		GameObject menu = obj("SelectLevel");
		// Everything is a root object, because the menu finds it with GameObject.Find. StageButton
		// and UnlockButton both send onStartHandler, so either one runs the same lock check.
		foreach (string n in "FrameFGCenter FrameBGLeft FrameBGRight FrameHidden LockFGCenter LockBGLeft LockBGRight LockHidden MaskFGCenter MaskBGLeft MaskBGRight MaskHidden CurrentDNA DNARequiredIcon".Split(' ')) sprite(n, null);
		foreach (string n in "LevelName BronzeText SilverText GoldText MedalRequiredText MedalRequiredInfo DNARequiredInfoText orText MedalsCollectedPercentInfoText MedalsCollectedPercentText MedalsCollectedText DNARequiredText".Split(' ')) text(n, null);
		medal("MedalRequired", null);
		medal("MedalsCollectedIcon", null);
		button("StageButton", null, menu, "onStartHandler");
		button("LeftArrow", null, menu, "onPreviousHandler");
		button("RightArrow", null, menu, "onNextHandler");
		button("BackButton", null, menu, "onBackHandler");
		button("UnlockButton", null, menu, "onStartHandler");
		button("ShopButton", null, menu, "onShopHandler");
		TMenuSelectLevel m = menu.AddComponent<TMenuSelectLevel>();
		m.positionCameraSelectScreen = menuCamera;
		m.needMoreDNAScreenPrefab = needMoreDNAPrefab("NeedMoreDNAScreen");
		m.NeedMoreDNACancelOkScreenPrefab = needMoreDNAPrefab("NeedMoreDNACancelOkScreen");
		m.messageScreenPrefab = messageScreen(Engine.prefab("MessageScreen"));
		m.shopScreenPrefab = shopPrefab();
		Engine.frames(1);
		return menu;
	}

	GameObject stageStatusScene() {
		mainCamera();
		GameObject menu = obj("StageStatus");
		for (int i = 0; i < 4; i++) sprite("StatusFrame" + i, null);
		text("LevelName", null);
		text("StatusPoints", null);
		sprite("StatusBar", null);
		button("StageButton", null, menu, "onStartHandler");
		button("BackButton", null, menu, "onBackHandler");
		button("ShopButton", null, menu, "onShopHandler");
		TMenuStageStatus m = menu.AddComponent<TMenuStageStatus>();
		// An x of 2 is the bar's length at gold. With 1600 of 2000 points the bar becomes 1600 /
		// 2000 × 2 = 1.6.
		m.scaleStatusBarFull = new Vector3(2, 1, 1);
		m.shopScreenPrefab = shopPrefab();
		Engine.frames(1);
		return menu;
	}

	GameObject monsterMenuScene<T>(string name) where T : MonoBehaviour {
		mainCamera();
		GameObject menu = obj(name);
		foreach (string n in "DinoStance FlyStance NagaStance FlyTip NagaTip".Split(' ')) sprite(n, null);
		foreach (string n in "CurrentDNA MonsterName MonsterPriceText OverlayText".Split(' ')) text(n, null);
		button("ShopButton", null, menu, "onShopHandler");
		T m = menu.AddComponent<T>();
		// T is only known to be a MonoBehaviour, so the fields are set by reflection. Both menu
		// types must declare public fields with these names, or GetField returns null and SetValue
		// throws. No frame runs here, so callers can add their buttons before Start.
		typeof(T).GetField("positionCameraUpgradeScreen").SetValue(m, menuCamera);
		typeof(T).GetField("shopScreenPrefab").SetValue(m, shopPrefab());
		typeof(T).GetField("needMoreDNAScreenPrefab").SetValue(m, needMoreDNAPrefab("NeedMoreDNAScreen"));
		return menu;
	}
	GameObject buyMonsterScene() {
		GameObject menu = monsterMenuScene<TMenuBuyMonster>("BuyMonster");
		button("BuyButton", null, menu, "onBuyMonsterHandler");
		Engine.frames(1);
		return menu;
	}
	GameObject upgradeScene() {
		GameObject menu = monsterMenuScene<TMenuUpgrade>("Upgrade");
		string[] handlers = { "onUpgradeOverdriveDurationHandler", "onUpgradeOverdriveFillRateHandler", "onUpgradeLifeHandler" };
		EUpgradeType[] types = { EUpgradeType.UPGRADE_OVERDRIVE_DURATION, EUpgradeType.UPGRADE_OVERDRIVE_FILL_RATE, EUpgradeType.UPGRADE_LIFE };
		for (int i = 0; i < 3; i++) {
			GameObject bar = obj("Bar" + i);
			sprite("Red", bar);
			sprite("Yellow", bar);
			text("upgradeRequirement", bar);
			// Each bar is a root named Bar0 to Bar2 whose button sends the handler to the bar
			// itself. The manager field ties the bar back to the menu.
			button("Upgrade" + i, bar, bar, handlers[i]);
			UpgradeBarScript s = bar.AddComponent<UpgradeBarScript>();
			s.upgradeType = types[i];
			s.manager = menu;
		}
		Engine.frames(1);
		return menu;
	}

	// ---- the jobs ----

	[Fact]
	public void stageCarouselWrapsRefusesALockedStageBuysItWithDNAAndStartsIt() {
		save.dna = 150;
		selectLevelScene();
		// From Downtown, a left tap reaches Airport and a right tap wraps back to Downtown.
		// Engine.run lets the slide finish before the name is read.
		Assert.Equal("Downtown", shown("LevelName"));
		tap("LeftArrow");
		tap("LeftArrow");
		Engine.run(0.3f);
		Assert.Equal("Airport", shown("LevelName"));
		tap("RightArrow");
		Engine.run(0.3f);
		Assert.Equal("Downtown", shown("LevelName"));
		tap("LeftArrow");
		Engine.run(0.3f);
		Assert.True(drawn("LockFGCenter"));
		Assert.Equal("x300", shown("DNARequiredText"));

		// Airport costs 300: refused, the need-more-DNA dialog opens; back returns to the carousel.
		tap("StageButton");
		Assert.Null(Engine.levelRequested);
		GameObject needMore = GameObject.Find("NeedMoreDNAScreen(Clone)");
		Assert.Equal("You need 300 DNA vials \nto unlock this level.\n\nWould you like to buy some more DNA vials?", shown(needMore, "OverlayMainText"));
		// The camera has moved onto the dialog at (100, 50, 0) and kept its depth of -10.
		Assert.Equal(new Vector3(100, 50, -10), cameraAt);
		tap(needMore, "BackButtonBuyScreen");
		Assert.Equal(menuCamera, cameraAt);

		// With the DNA at hand (Harbour, the one before, is open) the confirm dialog's OK buys it.
		save.dna = 350;
		tap("StageButton");
		GameObject confirm = GameObject.Find("NeedMoreDNACancelOkScreen(Clone)");
		Assert.Equal("Would you like to unlock this level for\n300 DNA vials?", shown(confirm, "OverlayMainText"));
		tap(confirm, "BuyButton");
		// 350 - 300 leaves 50. saved() then shows that both the new balance and the unlocked stage
		// reached the file.
		Assert.Equal(50, save.dna);
		Assert.False(drawn("LockFGCenter"));
		Assert.Equal(menuCamera, cameraAt);
		Assert.Equal(50, saved().dna);
		Assert.False(saved().datasNormal[2].locked);

		tap("StageButton");
		Assert.Equal("stageStatusMenu", Engine.levelRequested);
		GlobalData data = GlobalData.instance();
		// 2 is Airport's index in levelsNormal. GlobalData carries the stage, its properties and
		// its save data on to the stage status scene.
		Assert.Equal(2, data.currentLevel);
		Assert.Same(levels.levelsNormal[2], data.levelProperties);
		Assert.Same(save.datasNormal[2], data.levelData);
		Assert.Equal(2, saved().currentLevelNormal);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void enoughMedalsPlayALockedStageWithoutSpendingDNA() {
		// A Downtown score of 1000 counts as enough medals. With currentLevelNormal at 2 the
		// carousel opens on Airport and plays it, while the save still marks it locked and no DNA
		// is spent.
		save.datasNormal[0].scoreDino = 1000;
		save.currentLevelNormal = 2;
		selectLevelScene();
		Assert.Equal("Airport", shown("LevelName"));
		Assert.False(drawn("LockFGCenter"));
		tap("StageButton");
		Assert.Equal("stageStatusMenu", Engine.levelRequested);
		Assert.Equal(0, saved().dna);
		Assert.True(saved().datasNormal[2].locked);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void stageStatusShowsTheBestScoreAgainstGoldAndMovesOn() {
		GlobalData.instance().currentLevel = 1;
		// Harbour's gold mark is 2000, so 1600 fills the bar to 1.6, and StatusFrame2 is the only
		// frame drawn among 1 to 3.
		save.datasNormal[1].scoreNaga = 1600;
		stageStatusScene();
		Assert.Equal("Harbour", shown("LevelName"));
		Assert.Equal("1600/2000", shown("StatusPoints"));
		Assert.Equal(1.6f, GameObject.Find("StatusBar").transform.localScale.x, 3);
		Assert.True(drawn("StatusFrame2"));
		Assert.False(drawn("StatusFrame1") || drawn("StatusFrame3"));
		tap("BackButton");
		tap("StageButton");
		// Back and Start each request a level, and levelsRequested keeps both requests in order.
		Assert.Equal(new[] { "selectStageMenu", "selectCharacterMenu" }, Engine.levelsRequested);

		// Past gold: the last crack and a full bar.
		Engine.reset();
		// The best of the three scores is used, and 5000 past gold caps the bar at the full 2
		// instead of 5000 / 2000 × 2 = 5.
		save.datasNormal[1].scoreFly = 5000;
		stageStatusScene();
		Assert.True(drawn("StatusFrame3"));
		Assert.Equal(2f, GameObject.Find("StatusBar").transform.localScale.x, 3);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void characterSelectPicksUnlockedMonstersSendsLockedOnesToBuyAndShowsMedals() {
		GlobalData data = GlobalData.instance();
		data.currentLevel = 0;
		save.datasNormal[0].scoreDino = 600;
		save.datasNormal[0].scoreNaga = 1000;
		mainCamera();
		GameObject menu = obj("CharacterSelect");
		foreach (string n in "Fly Dino Naga Hydra Bear NagaLocked FlyLocked HydraLocked BearLocked NagaLock FlyLock HydraLock BearLock StartButton".Split(' ')) sprite(n, null);
		foreach (string n in "DinoSelectSound FlySelectSound NagaSelectSound".Split(' ')) obj(n).AddComponent<AudioSource>();
		ECharacter[] monsters = { ECharacter.CHARACTER_DINO, ECharacter.CHARACTER_NAGA, ECharacter.CHARACTER_FLY };
		foreach (ECharacter c in monsters) {
			GameObject stats = obj("Stats" + c);
			obj("Icon", stats).AddComponent<tk2dSprite>();
			for (int i = 1; i <= 3; i++) medal("Medal" + i, stats);
			stats.AddComponent<TCharacterStats>().character = c;
		}
		button("DinoButton", null, menu, "onDinoHandler");
		button("NagaButton", null, menu, "onNagaHandler");
		button("BackButton", null, menu, "onBackHandler");
		menu.AddComponent<TMenuCharacterSelect>();
		Engine.frames(1);
		// StartButton stays inactive, so Find cannot see it until a monster is picked.
		Assert.Null(GameObject.Find("StartButton"));

		// The sprites come in child order: Icon first, then Medal1 to Medal3. Dino's 600 lights
		// two medals. Naga's 1000 lights all three, though its icon stays black because Naga is
		// locked. Fly has neither.
		Func<string, Color[]> colors = name => Array.ConvertAll(GameObject.Find(name).GetComponentsInChildren<tk2dSprite>(), s => s.color);
		Assert.Equal(new[] { Color.white, Color.white, Color.white, Color.black }, colors("StatsCHARACTER_DINO"));
		Assert.Equal(new[] { Color.black, Color.white, Color.white, Color.white }, colors("StatsCHARACTER_NAGA"));
		Assert.Equal(new[] { Color.black, Color.black, Color.black, Color.black }, colors("StatsCHARACTER_FLY"));

		tap("DinoButton");
		Assert.True(drawn("Dino") && drawn("NagaLock"));
		Assert.NotNull(GameObject.Find("StartButton"));
		Assert.Equal(ECharacter.CHARACTER_DINO, data.currentCharacter);
		tap("NagaButton");
		// Naga is locked, so picking it opens the buy menu, and the chosen character stays Dino.
		Assert.Equal(ECharacter.CHARACTER_NAGA, data.characterForBuy);
		Assert.Equal("buyMonsterMenu", Engine.levelRequested);
		Assert.Equal(ECharacter.CHARACTER_DINO, save.currentCharacter);
		tap("BackButton");
		Assert.Equal(ECharacter.CHARACTER_DINO, saved().currentCharacter);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void buyingAMonsterTakesItsPriceOrAsksForMoreDNA() {
		GlobalData.instance().characterForBuy = ECharacter.CHARACTER_NAGA;
		// Naga costs 500, so 300 DNA is 200 short and opens the dialog. With 600, the purchase
		// leaves 100.
		save.dna = 300;
		buyMonsterScene();
		Assert.Equal("ARIEL", shown("MonsterName"));
		Assert.Equal("x500", shown("MonsterPriceText"));
		Assert.Equal("x300", shown("CurrentDNA"));
		Assert.NotNull(GameObject.Find("NagaStance"));
		Assert.Null(GameObject.Find("DinoStance"));

		tap("BuyButton");
		GameObject needMore = GameObject.Find("NeedMoreDNAScreen(Clone)");
		Assert.Equal("It seems you need 200 more\nDNA vials to unlock this level.\n\nWould you like to buy some more DNA vials?", shown(needMore, "OverlayMainText"));
		Assert.False(save.naga.unlocked);
		Assert.Null(Engine.levelRequested);
		tap(needMore, "BackButtonBuyScreen");
		Assert.Equal(menuCamera, cameraAt);

		save.dna = 600;
		tap("BuyButton");
		Assert.Equal(100, save.dna);
		Assert.Equal("selectCharacterMenu", Engine.levelRequested);
		SaveDataManager file = saved();
		Assert.True(file.naga.unlocked);
		Assert.Equal(100, file.dna);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void eachUpgradeBarBuysLevelsUntilMaxedOutOrAsksForMoreDNA() {
		GlobalData.instance().currentCharacter = ECharacter.CHARACTER_DINO;
		// With 560 DNA: life 300 leaves 260, duration 100 leaves 160, speed 150 leaves 10. The
		// next prices are then 200 and 250, and life, having one level, is maxed out. Each red bar
		// is the level over the level count: 1/2, 1/3 and 1/1.
		save.dna = 560;
		upgradeScene();
		Assert.Equal("WALTER", shown("MonsterName"));
		Assert.Equal(new[] { "x100", "x150", "x300" }, new[] { shown("Bar0/upgradeRequirement"), shown("Bar1/upgradeRequirement"), shown("Bar2/upgradeRequirement") });
		tap("Bar2/Upgrade2");
		tap("Bar0/Upgrade0");
		tap("Bar1/Upgrade1");
		Assert.Equal(10, save.dna);
		Assert.Equal(new[] { "x200", "x250", "Maxed Out" }, new[] { shown("Bar0/upgradeRequirement"), shown("Bar1/upgradeRequirement"), shown("Bar2/upgradeRequirement") });
		Assert.Equal(new[] { 0.5f, 1 / 3f, 1f }, new[] { GameObject.Find("Bar0/Red").transform.localScale.x, GameObject.Find("Bar1/Red").transform.localScale.x, GameObject.Find("Bar2/Red").transform.localScale.x });
		Assert.False(drawn("Bar2/Yellow"));
		SaveDataManager file = saved();
		Assert.Equal(10, file.dna);
		Assert.Equal(new[] { 1, 1, 1 }, new[] { file.dino.overdriveDurationLevel, file.dino.overdriveSpeedLevel, file.dino.lifeLevel });

		// A maxed bar's tap opens no dialog. Speed's next 250 against the 10 in hand is 240 short.
		tap("Bar2/Upgrade2");
		Assert.Null(GameObject.Find("NeedMoreDNAScreen(Clone)"));
		tap("Bar1/Upgrade1");
		Assert.Equal("It seems you need 240 more DNA vials\nfor that upgrade.\n\nWould you like to buy some DNA vials?", shown(GameObject.Find("NeedMoreDNAScreen(Clone)"), "OverlayMainText"));
		Assert.True(GlobalData.instance().shoppingScreen);
		Assert.Equal(1, save.dino.overdriveSpeedLevel);
		Assert.Equal(10, save.dna);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void freeDNACreditsTheOfferWallBalanceAndBackReturnsToTheMenu() {
		GlobalData.instance().currentCharacter = ECharacter.CHARACTER_DINO;
		// The fresh save holds no DNA, so the 100 duration upgrade opens the need-more-DNA dialog.
		upgradeScene();
		tap("Bar0/Upgrade0");
		GameObject needMore = GameObject.Find("NeedMoreDNAScreen(Clone)");
		TNeedMoreDNAScreen dialog = needMore.GetComponent<TNeedMoreDNAScreen>();

		// No balance: nothing credited, the dialog only takes input again (no message, as written).
		tap(needMore, "TapjoyButton");
		Assert.False(dialog.hudEnabled);
		Assert.NotNull(GameObject.Find("NeedMoreDNAScreen(Clone)/ProcessingOverlay"));
		Engine.frames(5);
		Assert.Equal(0, save.dna);
		Assert.True(dialog.hudEnabled);
		Assert.Null(GameObject.Find("NeedMoreDNAScreen(Clone)/ProcessingOverlay"));
		Assert.Null(GameObject.Find("NeedMoreDNAScreen(Clone)/MessageScreenNMDNA"));

		// A balance of 250 is credited once, saved, cleared on the wall and recorded as an event.
		SWavesUnity.Instance.points = 250;
		tap(needMore, "TapjoyButton");
		Engine.frames(5);
		Assert.Equal(250, save.dna);
		Assert.Equal(250, saved().dna);
		Assert.Equal(0, SWavesUnity.Instance.points);
		Assert.Equal("Received 250 DNA", shown(needMore, "OverlayText"));
		Assert.Contains("RecordEvent:BTN_FREE_DNA_OBTAINED", SWavesUnity.Instance.events);
		tap(needMore, "OKButton");
		Assert.Null(GameObject.Find("NeedMoreDNAScreen(Clone)/MessageScreenNMDNA"));

		tap(needMore, "BackButtonBuyScreen");
		Assert.Equal(menuCamera, cameraAt);
		Assert.False(GlobalData.instance().shoppingScreen);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void theShopOpensOverEachMenuAndCreditsOnlyPaidPurchases() {
		GlobalData.instance().characterForBuy = ECharacter.CHARACTER_NAGA;
		GlobalData.instance().currentCharacter = ECharacter.CHARACTER_DINO;
		// Engine.reset gives each menu a fresh scene. After the loop the upgrade scene is the one
		// left, and its shop is used below.
		Func<GameObject>[] menus = { selectLevelScene, stageStatusScene, buyMonsterScene, upgradeScene };
		foreach (Func<GameObject> scene in menus) {
			Engine.reset();
			scene();
			tap("ShopButton");
			Assert.Equal(new Vector3(200, 0, -10), cameraAt);
			tap("ShopScreen(Clone)/BackButton");
			Assert.Equal(menuCamera, cameraAt);
			Assert.Empty(Engine.exceptions);
		}

		tap("ShopButton");
		GameObject shop = GameObject.Find("ShopScreen(Clone)");
		tap(shop, "SmallButton");
		Assert.Equal(0, save.dna);
		Assert.Equal("No DNA added:\nPayment not completed", shown(shop, "OverlayText"));
		tap(shop, "OKButton");
		try {
			// The flag is static, so it is cleared in finally to keep later purchases unpaid even
			// if the tap throws.
			StoreBilling.paidAnswer = true;
			tap(shop, "MediumButton");
		} finally {
			StoreBilling.paidAnswer = false;
		}
		Assert.Equal(1500, save.dna);
		Assert.Equal(1500, saved().dna);
		Assert.Equal("Received 1500 DNA", shown(shop, "OverlayText"));
		tap(shop, "OKButton");
		tap(shop, "BackButton");
		Assert.Equal(menuCamera, cameraAt);
		Assert.Empty(Engine.exceptions);
	}
}
