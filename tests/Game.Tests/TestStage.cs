// The host's part for a stage scene: the spawning pool, "Main" with the section manager and the
// stage starter, the player, the camera (with a parent) holding the HUD, the intro objects and the
// pause screen, the unit data, a floor, and the monster, sound and interface prefabs the stage's
// scripts load. Nothing runs until the test runs frames.
using System;
using System.Collections.Generic;
using UnityEngine;

public class TestStage {
	public GameObject pool, main, hud, camera;
	public TSectionManager manager;
	public TPlayer player;
	public CameraManager cameraManager;
	public TProgressBar progressBar;
	public Floor floor;
	/// <summary>
	/// Null until the player has spawned a character object; after that, the TCharacter on it.
	/// </summary>
	public TCharacter character { get { return player.character == null ? null : player.character.GetComponent<TCharacter>(); } }

	/// <summary>
	/// The stage: sections 10 wide from x 0, four cached; normal generators N1 (a compound of
	/// sections A1 and A2) and N2 (B), loop generators L1 (C) and L2 (D); the player at (2, 0).
	/// The save is reset and GlobalData set to the first normal stage and the monster.
	/// </summary>
	public static TestStage build(ECharacter monster) {
		TestStage stage = new TestStage();
		SaveDataManager save = SaveDataManager.instance();
		// The save and GlobalData are set before any object exists, because the stage's scripts
		// read them once frames run.
		save.resetData();
		GlobalData data = GlobalData.instance();
		data.currentLevel = 0;
		data.levelProperties = GameTest.levels.levelsNormal[0];
		data.levelData = save.datasNormal[0];
		data.currentCharacter = monster;
		// Prefabs are registered before the scene is built so that loads by path succeed when the
		// scripts start.
		registerPrefabs();

		stage.pool = obj("SpawningPool", null);
		stage.pool.AddComponent<SpawnPool>();
		obj("UnitDataManager", null).AddComponent<TUnitDataManager>();
		// Built hidden; StageTests expects it to be shown during loading and hidden again once the
		// monster is placed.
		obj("ScreenOff", null).AddComponent<MeshRenderer>().enabled = false;

		// The camera has a parent rig. The MainCamera tag is what Unity's Camera.main looks up.
		stage.camera = obj("Main Camera", obj("CameraRig", null));
		stage.camera.tag = "MainCamera";
		stage.camera.transform.position = new Vector3(0, 0, -10);
		stage.camera.AddComponent<Camera>();
		stage.cameraManager = stage.camera.AddComponent<CameraManager>();
		// StageTests expects the camera's x to be the character's x plus this offset's 5.
		stage.cameraManager.offset = new Vector3(5, 2, 0);

		// The HUD and the intro objects are children of the camera, so they move with it.
		stage.hud = obj("HUD", stage.camera);
		foreach (string name in new[] { "PauseButton", "AttackButton", "JumpButton", "SuperButton" }) obj(name, stage.hud).AddComponent<tk2dButton>();
		foreach (string name in new[] { "ComboText", "ScoreText", "LifeText" }) obj(name, stage.hud).AddComponent<tk2dTextMesh>();
		foreach (string name in new[] { "ComboMetterFrame", "ComboMetterBack", "SuperButtonGraphic" }) obj(name, stage.hud).AddComponent<MeshRenderer>();
		GameObject combo = obj("ComboMetter", stage.hud);
		combo.AddComponent<tk2dSprite>();
		combo.AddComponent<TComboMetter>();
		GameObject mana = obj("SuperMetter", stage.hud);
		mana.AddComponent<tk2dSprite>();
		mana.AddComponent<TSuperMetter>();
		GameObject bar = obj("ProgressBarObjects", stage.hud);
		GameObject fill = obj("Bar", bar);
		// The fill starts at x scale 4; StageTests reads this scale as the bar's progress.
		fill.transform.localScale = new Vector3(4, 1, 1);
		fill.AddComponent<tk2dSprite>();
		stage.progressBar = bar.AddComponent<TProgressBar>();
		stage.hud.AddComponent<THUD>();

		GameObject intro = obj("IntroObjects", stage.camera);
		foreach (string name in new[] { "IntroStar", "IntroText", "Intro3", "Intro2", "Intro1", "IntroStart" }) {
			GameObject go = obj(name, intro);
			// Every intro piece starts at local x −24 with its renderer off; StageTests later
			// finds IntroStar shown and Intro3 at 24.
			go.transform.localPosition = new Vector3(-24, 0, 10);
			go.AddComponent<MeshRenderer>().enabled = false;
		}
		intro.transform.Find("IntroStar").gameObject.AddComponent<Rigidbody>();
		GameObject flash = obj("FlashIntro", intro);
		flash.AddComponent<tk2dSprite>();
		flash.AddComponent<FlashScript>();
		GameObject pause = obj("PauseScreen", stage.camera);
		// The pause screen starts inactive, using the legacy active flag.
		pause.active = false;
		pause.AddComponent<TPauseScreen>();

		GameObject playerObject = obj("Player", null);
		// The spawn point: the monster appears here and takes it as its checkpoint.
		playerObject.transform.position = new Vector3(2, 0, 0);
		stage.player = playerObject.AddComponent<TPlayer>();
		stage.player.comboLimit = 50;
		stage.player.comboDecayMaxTick = 3;
		stage.player.comboDecayMinTick = 1;
		stage.floor = obj("Floor", null).AddComponent<Floor>();
		// The floor needs the player to find the spawned character.
		stage.floor.player = stage.player;

		stage.main = obj("Main", null);
		stage.manager = stage.main.AddComponent<TSectionManager>();
		stage.manager.player = playerObject;
		stage.manager.start = obj("Start", stage.main);
		// Only this manager spawns the player's monster; extra layers added by tests leave
		// spawnPlayer at its default.
		stage.manager.spawnPlayer = true;
		stage.manager.sectionsCached = 4;
		// In order these give A1 and A2 (one compound), then B, then loop sections C and D
		// alternating, the sequence StageTests expects.
		stage.manager.levelNormal = new List<GameObject> { generator("N1", compound("AB", section("A1"), section("A2"))), generator("N2", section("B")) };
		stage.manager.levelLoop = new[] { generator("L1", section("C")), generator("L2", section("D")) };
		stage.main.AddComponent<TStageStarter>();
		return stage;
	}

	/// <summary>A section prefab 10 wide: its "starting" and "ending" markers 5 either side of its root.</summary>
	public static GameObject section(string name) {
		GameObject go = Engine.prefab(name);
		// The markers sit 5 either side of the root, so every section is 10 wide and its start
		// lies at its root x − 5.
		obj("starting", go).transform.localPosition = new Vector3(-5, 0, 0);
		obj("ending", go).transform.localPosition = new Vector3(5, 0, 0);
		go.AddComponent<TSection>();
		return go;
	}

	public static GameObject compound(string name, params GameObject[] sections) {
		GameObject go = Engine.prefab(name);
		go.AddComponent<TCompoundSection>().sections = sections;
		return go;
	}

	public static GameObject generator(string name, params GameObject[] prefabs) {
		GameObject go = Engine.prefab(name);
		go.AddComponent<TSectionGenerator>().prefabs = prefabs;
		return go;
	}

	public static GameObject obj(string name, GameObject parent) {
		GameObject go = new GameObject(name);
		// With a null parent the object stays at the scene root.
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	static void registerPrefabs() {
		// One animation library is shared by every monster and effect, so each clip a script may
		// play is named here.
		tk2dSpriteAnimation clips = Engine.prefab("Animations").AddComponent<tk2dSpriteAnimation>();
		clips.clips = new[] {
			clip("run", true), clip("stance", true), clip("jumpUp", true), clip("jumpDown", true), clip("super", true), clip("shock", true),
			clip("hit", false, "shoot", "hit"), clip("hitUp", false, "hitUp"), clip("superCast", false, "superCastStart", "superCastEnd"),
			clip("death", false), clip("anim", false), clip("soundon", false), clip("soundoff", false),
			clip("spitStart", false), clip("spitLoop", true), clip("spitDeath", false), clip("spitHax", false),
			clip("superSpitStart", false), clip("superSpitLoop", true), clip("superSpitDeath", false), clip("superSpitHax", false)
		};
		foreach (string name in new[] { "Combo1Sound", "Combo2Sound", "Combo3Sound", "Combo4Sound", "Combo5Sound", "Count1Sound", "StartSound", "SuperReadySound" })
			Engine.register("Prefabs/Sounds/" + name, sound(name).gameObject);
		// Combo texts and guide stars are effects with their own scripts, registered under the
		// Interface path.
		foreach (string name in new[] { "ComboAwesome", "ComboMonster", "ComboInsane", "ComboUnstoppable", "ComboItsOnFire" })
			Engine.register("Prefabs/Interface/" + name, effect(name, clips, typeof(TComboText)));
		Engine.register("Prefabs/Interface/AttackGuideStar", effect("AttackGuideStar", clips, typeof(GuideStar)));
		Engine.register("Prefabs/Interface/JumpGuideStar", effect("JumpGuideStar", clips, typeof(GuideStar)));
		GameObject upgrades = Engine.prefab("UpgradePropertiesManager");
		UpgradePropertiesManager manager = upgrades.AddComponent<UpgradePropertiesManager>();
		// Each monster gets an empty UpgradeProperties, whatever its defaults are.
		manager.dino = new UpgradeProperties();
		manager.naga = new UpgradeProperties();
		manager.fly = new UpgradeProperties();
		Engine.register("Prefabs/Globals/UpgradePropertiesManager", upgrades);
		GameObject spawner = Engine.prefab("FlyingUnitsSpawner");
		// The spawner gets an empty prefab list, so it has nothing to spawn.
		spawner.AddComponent<TFlyingUnitSpawner>().flyingUnitsPrefabs = new GameObject[0];
		Engine.register("Prefabs/General/FlyingUnitsSpawner", spawner);
		Engine.register("Prefabs/Characters/Dinolol", monster("Dinolol", typeof(CharacterDinolol), clips));
		Engine.register("Prefabs/Characters/Naga", monster("Naga", typeof(CharacterNaga), clips));
		Engine.register("Prefabs/Characters/Fly", monster("Fly", typeof(CharacterFly), clips));
	}

	/// <summary>
	/// A monster tagged "character": animated sprite, character controller, physics with a fall speed cap, the tagged hitbox
	/// children and every prefab its script spawns.
	/// </summary>
	static GameObject monster(string name, Type script, tk2dSpriteAnimation clips) {
		GameObject go = Engine.prefab(name);
		// Every monster has these three trigger hitboxes; the tags set next mark their roles.
		GameObject top = hitbox("hitboxTop", go), action = hitbox("hitboxAction", go), body = hitbox("hitboxPlayer", go);
		go.tag = "character";
		action.tag = "actionHitbox";
		body.tag = "playerHitbox";
		top.AddComponent<Rigidbody>();
		top.AddComponent<THitboxTop>();
		go.AddComponent<CharacterController>();
		FlixelPhysics physics = go.AddComponent<FlixelPhysics>();
		// With gravity −30, minVelocityY −20 caps the fall speed.
		physics.gravity = -30;
		physics.minVelocityY = -20;
		go.AddComponent<tk2dAnimatedSprite>().anim = clips;
		// AddComponent(Type) returns a Component, so the script must derive from TCharacter or
		// this cast throws.
		TCharacter c = (TCharacter)go.AddComponent(script);
		c.deathSoundPrefab = sound("DeathSound");
		c.deathHoleSoundPrefab = sound("DeathHoleSound");
		c.castSuperSoundPrefab = sound("CastSuperSound");
		// This field takes a GameObject, unlike the other sound fields, which take the
		// AudioSource.
		c.electricShockSoundPrefab = sound("ElectricShockSound").gameObject;
		c.DeathHoleParticlePrefab = effect("StarParticle", clips, typeof(TimerKiller));
		c.SpecialEffectPrefab = effect("SpecialEffect", clips, typeof(TimerKiller));
		c.cageEffectPrefab = effect("CageEffect", clips, typeof(TCageEffect));
		// The cage effect also gets a TimerKiller besides its TCageEffect.
		c.cageEffectPrefab.AddComponent<TimerKiller>();
		// Any script that is neither Dinolol nor Naga is cast to CharacterFly, so another type
		// would throw there.
		if (c is CharacterDinolol) {
			CharacterDinolol dino = (CharacterDinolol)c;
			dino.hitboxTop = top;
			dino.hitboxAction = action;
			dino.hitboxPlayer = body;
			dino.fireballPrefab = effect("Fireball", clips, typeof(TSuperFireball));
			dino.hitSoundPrefab = sound("HitSound");
		} else if (c is CharacterNaga) {
			CharacterNaga naga = (CharacterNaga)c;
			naga.hitboxTop = top;
			naga.hitboxAction = action;
			naga.hitboxPlayer = body;
			// Naga alone has the super and platform-destroyer hitboxes and a WaterShield renderer.
			naga.hitboxSuper = hitbox("hitboxSuper", go);
			naga.hitboxSuper.tag = "superHitbox";
			naga.hitboxDestructor = hitbox("hitboxDestructor", go);
			naga.hitboxDestructor.tag = "platformDestroyerHitbox";
			obj("WaterShield", go).AddComponent<MeshRenderer>();
			naga.shadowEffectPrefab = effect("ShadowEffect", clips, typeof(TCageEffect));
			naga.superHitGroundSoundPrefab = sound("SuperHitGroundSound");
			naga.superJetSoundSoundPrefab = sound("SuperJetSound");
		} else {
			CharacterFly fly = (CharacterFly)c;
			fly.hitboxTop = top;
			fly.hitboxAction = action;
			fly.hitboxPlayer = body;
			fly.spitPrefab = effect("Spit", clips, typeof(TSpit));
			fly.superSpitPrefab = effect("SuperSpit", clips, typeof(TSuperSpit));
			fly.superSpitSoundPrefab = sound("SuperSpitSound");
		}
		return go;
	}

	static GameObject hitbox(string name, GameObject parent) {
		GameObject go = obj(name, parent);
		// Trigger colliders report overlaps without blocking movement.
		go.AddComponent<BoxCollider>().isTrigger = true;
		return go;
	}

	static AudioSource sound(string name) {
		// Returns the AudioSource; callers take .gameObject where a GameObject is needed.
		return Engine.prefab(name).AddComponent<AudioSource>();
	}

	/// <summary>A spawned thing: animated sprite, sound, physics, a rigidbody and its script.</summary>
	static GameObject effect(string name, tk2dSpriteAnimation clips, Type script) {
		GameObject go = Engine.prefab(name);
		go.AddComponent<tk2dAnimatedSprite>().anim = clips;
		go.AddComponent<AudioSource>();
		go.AddComponent<FlixelPhysics>();
		go.AddComponent<Rigidbody>();
		// The script goes on last, after the sprite, sound, physics and rigidbody it sits beside.
		go.AddComponent(script);
		return go;
	}

	/// <summary>Two frames at 10 fps, then a frame for each event named.</summary>
	static tk2dSpriteAnimationClip clip(string name, bool loop, params string[] events) {
		tk2dSpriteAnimationClip c = new tk2dSpriteAnimationClip();
		c.name = name;
		c.fps = 10;
		c.wrapMode = loop ? tk2dSpriteAnimationClip.WrapMode.Loop : tk2dSpriteAnimationClip.WrapMode.Once;
		// Example: clip("hit", false, "shoot", "hit") has 4 frames with sprite ids 0 to 3. Frame 2
		// triggers "shoot" and frame 3 triggers "hit". A clip with no events has just frames 0 and
		// 1.
		c.frames = new tk2dSpriteAnimationFrame[2 + events.Length];
		for (int i = 0; i < c.frames.Length; i++) {
			c.frames[i] = new tk2dSpriteAnimationFrame();
			c.frames[i].spriteId = i;
			if (i >= 2) {
				c.frames[i].triggerEvent = true;
				c.frames[i].eventInfo = events[i - 2];
			}
		}
		return c;
	}

	/// <summary>
	/// The stage's ground at y 0, standing in for its colliders: the character does not sink below
	/// it and is grounded while on it. Disabled, the monster falls.
	/// </summary>
	public class Floor : MonoBehaviour {
		public TPlayer player;

		/// <summary>
		/// LateUpdate runs after every Update, so the correction applies after the character has
		/// moved in that frame.
		/// </summary>
		void LateUpdate() {
			// Does nothing before the monster has spawned.
			if (player.character == null) return;
			Transform t = player.character.transform;
			// Example: at y −0.4 the character is marked grounded and lifted to y 0, keeping its x
			// and z; at y 0.5 it is not grounded.
			t.GetComponent<CharacterController>().isGrounded = t.position.y <= 0;
			if (t.position.y < 0) t.position = new Vector3(t.position.x, 0, t.position.z);
		}
	}
}
