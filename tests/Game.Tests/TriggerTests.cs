// Jobs 25-27 on the test stage: triggers, death and the finish line. The monster runs through a
// section (x 10 to 110) holding the parts; the test does the engine's part: OnTriggerEnter and
// OnControllerColliderHit through SendMessage when the monster reaches a part, the ground through
// the stage's floor, buttons through keys.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TriggerTests : GameTest {
	TestStage game;
	GameObject section;

	/// <summary>The test stage for the monster; its second section, x 10 to 110, is `section`.</summary>
	void build(ECharacter monster) {
		game = TestStage.build(monster);
		section = TestStage.section("Parts");
		section.transform.Find("ending").localPosition = new Vector3(95, 0, 0);
		game.manager.levelNormal = new List<GameObject> { TestStage.generator("N1", TestStage.section("A")), TestStage.generator("N2", section), TestStage.generator("N3", TestStage.section("B")) };
	}

	/// <summary>A part of the section at world x and y; scripts go on after its children.</summary>
	GameObject part(string name, float x, float y) {
		GameObject go = obj(name, section);
		go.transform.localPosition = new Vector3(x - 15, y, 0);
		return go;
	}

	static GameObject sound(string name) {
		GameObject go = Engine.prefab(name);
		go.AddComponent<AudioSource>();
		Engine.register("Prefabs/Sounds/" + name, go);
		return go;
	}

	/// <summary>An animated sprite whose clips, two frames at 10 fps, play once.</summary>
	static tk2dAnimatedSprite animated(GameObject go, params string[] clips) {
		tk2dAnimatedSprite sprite = go.AddComponent<tk2dAnimatedSprite>();
		sprite.anim = Engine.prefab("Clips").AddComponent<tk2dSpriteAnimation>();
		sprite.anim.clips = Array.ConvertAll(clips, c => {
			tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip();
			clip.name = c;
			clip.fps = 10;
			clip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Once;
			clip.frames = new[] { new tk2dSpriteAnimationFrame(), new tk2dSpriteAnimationFrame() };
			return clip;
		});
		return sprite;
	}

	/// <summary>Runs frames until done, at most 10 s of them.</summary>
	static void until(Func<bool> done) {
		for (int i = 0; !done(); i++) {
			Assert.True(i < 300, "timed out");
			Engine.frames(1);
		}
	}

	/// <summary>Runs until the countdown is over and the monster has reached x.</summary>
	void runTo(float x) {
		until(() => game.character != null && game.hud.active && game.character.transform.position.x >= x);
	}

	/// <summary>The spawned part of that name.</summary>
	GameObject live(string name) {
		return GameObject.Find(name);
	}

	AudioSource spawned(string sound) {
		return game.pool.transform.Find(sound + "(Clone)").audio;
	}

	/// <summary>A key held for one frame.</summary>
	static void press(KeyCode key) {
		Engine.key(key, true);
		Engine.frames(1);
		Engine.key(key, false);
		Engine.frames(1);
	}

	static ControllerColliderHit hit(TCharacter monster, Collider other, Vector3 direction) {
		ControllerColliderHit hit = new ControllerColliderHit();
		hit.controller = monster.controller;
		hit.collider = other;
		hit.moveDirection = direction;
		return hit;
	}

	/// <summary>A trigger collider of the section, on that layer.</summary>
	GameObject box(string name, float x, string layer) {
		GameObject go = part(name, x, 0);
		go.layer = LayerMask.NameToLayer(layer);
		go.AddComponent<BoxCollider>().isTrigger = true;
		return go;
	}

	/// <summary>Presses the key and waits for the monster to shoot.</summary>
	T shoot<T>(KeyCode key) where T : MonoBehaviour {
		Engine.key(key, true);
		T shot = null;
		until(() => (shot = game.pool.GetComponentInChildren<T>()) != null);
		Engine.key(key, false);
		return shot;
	}

	/// <summary>Runs until the shot reaches the part, which it then enters.</summary>
	static void reach(MonoBehaviour shot, string part) {
		GameObject target = GameObject.Find(part);
		until(() => shot.transform.position.x >= target.transform.position.x);
		touch(shot.gameObject, target.collider);
	}

	/// <summary>The shot halts, plays its end and goes back to the pool.</summary>
	static void stopped(MonoBehaviour shot, string clip) {
		Assert.Equal(0f, shot.GetComponent<FlixelPhysics>().velocityX);
		Assert.Equal(clip, shot.GetComponent<tk2dAnimatedSprite>().CurrentClip.name);
		until(() => !shot.gameObject.active);
	}

	/// <summary>A falling platform, its top at the ground, landed on through its child "Top".</summary>
	GameObject fallingPlatform(float x) {
		GameObject platform = part("Platform", x, -0.5f), top = obj("Top", platform);
		top.tag = "fallingPlatform";
		top.AddComponent<BoxCollider>();
		platform.AddComponent<MeshRenderer>();
		platform.AddComponent<Rigidbody>().isKinematic = true;
		platform.AddComponent<FlixelPhysics>();
		platform.AddComponent<TFallingPlatform>();
		return platform;
	}

	/// <summary>A unit of the group: its sprite with the kind's script, and a hitbox that hurts the monster.</summary>
	static GameObject unit(GameObject group, Type kind) {
		GameObject sprite = obj("Sprite", group), hitbox = obj("EnemyDestructor", group);
		animated(sprite, "fly");
		sprite.AddComponent<Rigidbody>();
		sprite.AddComponent<FlixelPhysics>();
		sprite.AddComponent(kind);
		hitbox.tag = "enemyDamagerHitbox";
		hitbox.AddComponent<BoxCollider>().isTrigger = true;
		hitbox.AddComponent<TEnemyDestructor>();
		return sprite;
	}

	static TUnitDataManager units() {
		return GameObject.Find("UnitDataManager").GetComponent<TUnitDataManager>();
	}

	/// <summary>The stage's properties with the world image the end screens show.</summary>
	static void withWorldImage() {
		GlobalData data = GlobalData.instance();
		data.levelProperties = stage(data.levelProperties.name, 0, data.levelProperties.scoreGold, 0);
		data.levelProperties.worldImage = Engine.prefab("World");
		data.levelProperties.worldImage.AddComponent<tk2dSprite>();
	}

	/// <summary>What the engine sends when the collider enters the part's trigger.</summary>
	static void touch(GameObject part, Collider other) {
		part.SendMessage("OnTriggerEnter", other);
	}

	[Fact]
	public void speedUpDNAAndTrampolineActOnTheMonsterRunningThrough() {
		build(ECharacter.CHARACTER_DINO);
		part("SpeedUp", 12, 0).AddComponent<TSpeedUpMult>();
		GameObject dna = part("DNA", 13, 1);
		animated(dna, "standby", "used");
		dna.AddComponent<TDNA>();
		GameObject trampoline = part("Trampoline", 15, 0);
		animated(obj("TrampolineSprite", trampoline), "used");
		obj("Trigger", trampoline).AddComponent<TTrampoline>();
		sound("DNASound");
		sound("TrampolineSound");

		// A trigger fires once, for the monster only: the boost does not stack on a second touch.
		runTo(12);
		TCharacter monster = game.character;
		touch(live("SpeedUp"), monster.transform.Find("hitboxPlayer").collider);
		Assert.Equal(15f, monster.flixelPhysics.velocityX);
		touch(live("SpeedUp"), monster.controller);
		touch(live("SpeedUp"), monster.controller);
		Assert.Equal(15f * 1.025f, monster.flixelPhysics.velocityX);

		runTo(13);
		touch(live("DNA"), monster.controller);
		touch(live("DNA"), monster.controller);
		Assert.Equal(10, game.player.dna);
		Assert.True(spawned("DNASound").isPlaying);
		Engine.run(0.3f);
		Assert.False(live("DNA").renderer.enabled);

		// The trampoline throws the monster up on every touch, playing its spring and sound.
		runTo(15);
		touch(live("Trigger"), monster.controller);
		Assert.Equal("used", live("TrampolineSprite").GetComponent<tk2dAnimatedSprite>().CurrentClip.name);
		Assert.True(spawned("TrampolineSound").isPlaying);
		Engine.run(0.5f);
		Assert.True(monster.transform.position.y > 20);
		touch(live("Trigger"), monster.controller);
		Assert.Equal(60f, monster.flixelPhysics.velocityY);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void guideStarsShowUntilTheirButtonAndTheCameraZoomsAndResets() {
		build(ECharacter.CHARACTER_DINO);
		part("JumpStar", 11, 0).AddComponent<TJumpGuideStar>();
		part("AttackStar", 12, 0).AddComponent<TAttackGuideStar>();
		// An offset's depth is kept within 3 either way.
		part("Zoom", 13, 0).AddComponent<TCameraZoomer>().offset = new Vector3(3, 1, 5);
		part("Reset", 35, 0).AddComponent<TCameraReset>();
		part("EarlyReset", 10, 0).AddComponent<TCameraReset>();

		// A reset while the camera moves to the monster for the countdown: it follows when there.
		until(() => game.character != null && !game.cameraManager.following);
		touch(live("EarlyReset"), game.character.controller);
		until(() => game.cameraManager.following);
		runTo(11);
		TCharacter monster = game.character;
		touch(live("JumpStar"), monster.controller);
		Engine.frames(4);
		GameObject star = live("JumpGuideStar(Clone)");
		Assert.Same(game.hud.transform, star.transform.parent);
		Assert.Equal(Vector3.one, star.transform.localScale);
		press(KeyCode.C);
		Assert.True(star == null);

		runTo(12);
		touch(live("AttackStar"), monster.controller);
		star = live("AttackGuideStar(Clone)");
		Assert.NotNull(star);
		press(KeyCode.X);
		Assert.True(star == null);

		runTo(13);
		touch(live("Zoom"), monster.controller);
		Engine.run(1.1f);
		Assert.Equal(new Vector3(3, 1, 3), game.cameraManager.offset);
		Assert.Equal(monster.transform.position.x + 3, game.camera.transform.position.x, 3);
		Assert.Equal(-7f, game.camera.transform.position.z, 3);

		runTo(35);
		touch(live("Reset"), monster.controller);
		Engine.run(1.1f);
		Assert.Equal(new Vector3(5, 2, 0), game.cameraManager.offset);
		Assert.Equal(-10f, game.camera.transform.position.z, 3);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void doodadsPassTheScreenAndAFallingPlatformDropsAndComesBackWithItsBrokenPiece() {
		build(ECharacter.CHARACTER_NAGA);
		GameObject ship = Engine.prefab("ShipDoodad"), robot = Engine.prefab("RobotDoodad");
		ship.transform.position = new Vector3(0, 0, 2);
		animated(ship, "fly");
		ship.AddComponent<Rigidbody>();
		ship.AddComponent<FlixelPhysics>();
		ship.AddComponent<TShipDoodad>();
		animated(robot, "walk");
		robot.AddComponent<TRobotDoodad>();
		Engine.register("Prefabs/Units/ShipDoodad", ship);
		sound("ShipDoodadSound");
		part("ShipSpawner", 11, 0).AddComponent<DoodadSpawnerTrigger>().objectForSpawn = ship;
		part("RobotSpawner", 11, 0).AddComponent<DoodadSpawnerTrigger>().objectForSpawn = robot;
		GameObject piece = obj("Piece", fallingPlatform(30));
		piece.transform.localPosition = new Vector3(0, 1, 0);
		piece.AddComponent<MeshRenderer>();
		piece.AddComponent<TPlatformDestructor>();
		GameObject units = Engine.prefab("UnitDataManager");
		units.AddComponent<TUnitDataManager>();
		Engine.register("Prefabs/Units/UnitDataManager", units);

		// A view tall enough for every height the ship may fly at.
		game.camera.camera.orthographicSize = 9;
		runTo(11);
		CharacterNaga monster = (CharacterNaga)game.character;
		touch(live("ShipSpawner"), monster.controller);
		touch(live("RobotSpawner"), monster.controller);
		TShipDoodad flying = game.pool.GetComponentInChildren<TShipDoodad>();
		TRobotDoodad walking = game.pool.GetComponentInChildren<TRobotDoodad>();
		Assert.Equal(game.camera.transform.position.x + 40, flying.transform.position.x);
		Assert.Equal(new Vector3(game.camera.transform.position.x + 20, 0, 2), walking.transform.position);
		Assert.True(walking.GetComponent<tk2dAnimatedSprite>().paused);

		// The robot walks once seen; the ship shakes the camera as it flies in.
		until(() => !walking.GetComponent<tk2dAnimatedSprite>().paused);
		until(() => spawned("ShipDoodadSound").isPlaying);
		Assert.NotNull(game.camera.transform.parent.GetComponent<iTween>());

		// A hit from the side leaves the platform; landing on it makes it shake, then fall.
		runTo(29);
		TFallingPlatform falling = live("Platform").GetComponent<TFallingPlatform>();
		Collider onTop = live("Top").collider;
		monster.SendMessage("OnControllerColliderHit", hit(monster, onTop, Vector3.right));
		Assert.False(falling.unlocked);
		runTo(30);
		monster.SendMessage("OnControllerColliderHit", hit(monster, onTop, Vector3.down));
		Assert.True(falling.unlocked);

		// The naga's super breaks the piece with its destructor hitbox.
		monster.speedBonusOnSuper = 0;
		game.player.addMana(monster.requiredMana);
		press(KeyCode.Z);
		GameObject broken = live("Piece");
		touch(broken, monster.hitboxDestructor.collider);
		Assert.False(broken.active);
		Assert.Equal(100, game.player.score);
		Assert.Equal(1, game.player.enemyCounter);

		// Out of sight for 2 s, the platform is back in place with its piece.
		until(() => falling.transform.position.y < -20);
		until(() => falling.transform.localPosition.y == -0.5f);
		Assert.True(broken.active);

		// Each doodad goes back to the pool after 5 s out of sight.
		until(() => !flying.gameObject.active && !walking.gameObject.active);
		// Spawned again, the robot waits out of sight once more.
		PoolManager.Pools["SpawningPool"].Spawn(robot.transform);
		Engine.frames(2);
		Assert.True(walking.gameObject.active);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void spitsPierceTwoEnemiesAndStopAtTheThirdADamagerOrAPlatform() {
		build(ECharacter.CHARACTER_FLY);
		for (int i = 1; i <= 3; i++) box("Enemy" + i, 20 + i, "enemyHitbox");
		box("Damager", 40, "enemyHitbox").tag = "enemyDamagerHitbox";
		box("Wall", 60, "platform");
		box("Drone", 86, "enemyHitbox");
		box("Rock", 88, "platform");

		runTo(12);
		TSpit spit = shoot<TSpit>(KeyCode.X);
		reach(spit, "Enemy1");
		reach(spit, "Enemy2");
		Assert.Equal(30f, spit.GetComponent<FlixelPhysics>().velocityX);
		reach(spit, "Enemy3");
		stopped(spit, "spitDeath");
		foreach (string stop in new[] { "Damager", "Wall" }) {
			runTo(live(stop).transform.position.x - 5);
			spit = shoot<TSpit>(KeyCode.X);
			reach(spit, stop);
			stopped(spit, "spitDeath");
		}

		// During the super, spits fly through enemies and stop only at platforms.
		runTo(80);
		game.player.addMana(game.character.requiredMana);
		TSuperSpit straight = Array.Find(shoot<TSuperSpit>(KeyCode.Z).transform.parent.GetComponentsInChildren<TSuperSpit>(), s => s.GetComponent<FlixelPhysics>().velocityY == 0);
		reach(straight, "Drone");
		Assert.Equal(30f, straight.GetComponent<FlixelPhysics>().velocityX);
		reach(straight, "Rock");
		stopped(straight, "superSpitDeath");
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void aSpawnedKamikazeJetPassesBehindThenAttacksAfterItsWarning() {
		build(ECharacter.CHARACTER_DINO);
		GameObject warning = Engine.prefab("KamikazeWarning");
		warning.AddComponent<TKamikazeWarning>();
		GameObject jet = Engine.prefab("KamikazeJet");
		unit(jet, typeof(TKamikazeJet)).GetComponent<TKamikazeJet>().warningPrefab = warning;
		units().kamikazeJetData.enemyDestructorData.explosionType = TEnemyDestructor.EExplosionType.EXPLOSION_TYPE_KAMIKAZE;
		sound("KamikazeJetBackSound");
		sound("KamikazeJetFrontSound");
		part("JetSpawner", 12, 0).AddComponent<TSpawner>().objectForSpawn = jet;

		// It starts behind the camera, small and tinted, and gains on the monster.
		runTo(12);
		TCharacter monster = game.character;
		touch(live("JetSpawner"), monster.controller);
		TKamikazeJet kamikaze = game.pool.GetComponentInChildren<TKamikazeJet>();
		Transform camera = game.camera.transform;
		Assert.Equal(camera.position.x - 20, kamikaze.transform.position.x);
		Assert.Equal(new Vector3(-0.75f, 0.75f, 0.75f), kamikaze.transform.localScale);
		Assert.Equal(25f, kamikaze.GetComponent<FlixelPhysics>().accelerationX);
		Engine.frames(1);
		until(() => spawned("KamikazeJetBackSound").isPlaying);
		until(() => !kamikaze.renderer.enabled);

		// A second later the warning shows on screen and the jet comes from the right at full size.
		TKamikazeWarning sign = null;
		until(() => (sign = game.camera.GetComponentInChildren<TKamikazeWarning>()) != null);
		Assert.True(kamikaze.renderer.enabled);
		Assert.Equal(Vector3.one, kamikaze.transform.localScale);
		Assert.InRange(kamikaze.transform.parent.position.x - camera.position.x, 19, 20);
		Assert.Equal(new Vector2(4.44f, 9.9f), new Vector2(sign.transform.localPosition.x, sign.transform.localPosition.z));
		until(() => !sign.gameObject.active);
		Assert.True(spawned("KamikazeJetFrontSound").isPlaying);

		// It hits the monster, which loses a life; the blast pays nothing.
		until(() => kamikaze.transform.position.x <= monster.transform.position.x + 1);
		int lives = monster.lives;
		touch(live("EnemyDestructor"), monster.transform.Find("hitboxPlayer").collider);
		Assert.Equal(lives - 1, monster.lives);
		Assert.Equal(0, game.player.score);
		Assert.False(kamikaze.gameObject.active);
		Assert.Empty(Engine.exceptions);
	}

	[Theory]
	[InlineData(SaveDataManager.ECurrentMode.NORMAL)]
	[InlineData(SaveDataManager.ECurrentMode.SURVIVAL)]
	public void aDeathCostsALifeAndRevivesAtTheCheckpointUntilTheLastBringsTheEndScreen(SaveDataManager.ECurrentMode mode) {
		build(ECharacter.CHARACTER_DINO);
		SaveDataManager save = SaveDataManager.instance();
		save.currentMode = mode;
		bool survival = mode == SaveDataManager.ECurrentMode.SURVIVAL;
		withWorldImage();
		GlobalData.instance().levelData = (survival ? save.datasSurvival : save.datasNormal)[0];
		if (survival) Engine.register("Prefabs/General/FinalScreen", EndScreenTests.screenPrefab<TFinishedScreen>());
		else Engine.register("Prefabs/General/FinalScreenLost", EndScreenTests.screenPrefab<TFinishedScreenLost>());
		section.GetComponent<TSection>().prefab = section;
		GameObject checkpoint = part("Checkpoint", 12, 0);
		obj("checkpoint", checkpoint).transform.localPosition = new Vector3(0.5f, 0, 0);
		checkpoint.AddComponent<TCheckpoint>();
		fallingPlatform(13);
		unit(part("Wall", 25, 0.5f), typeof(TElectrifiedWall));
		units().electrifiedWallData.enemyDestructorData.deathType = EDeathType.DEATH_TYPE_ELECTRIFIED;
		// No ground from 26 to 50.
		Gap gap = obj("Gap").AddComponent<Gap>();
		gap.stage = game;

		runTo(12);
		TCharacter monster = game.character;
		Assert.Equal(1, monster.lives);
		touch(live("Checkpoint"), monster.controller);
		runTo(13);
		monster.SendMessage("OnControllerColliderHit", hit(monster, live("Top").collider, Vector3.down));
		TFallingPlatform falling = live("Platform").GetComponent<TFallingPlatform>();

		// The wall shocks the monster: a life is gone and it comes back at the checkpoint with the platform in place.
		runTo(25);
		Assert.True(falling.transform.position.y < -1);
		touch(live("EnemyDestructor"), monster.transform.Find("hitboxPlayer").collider);
		Assert.Equal(0, monster.lives);
		Assert.Equal("x0", monster.lifeText.text);
		Assert.Equal(-0.5f, falling.transform.localPosition.y);
		Assert.False(falling.unlocked);
		Engine.frames(1);
		Assert.Equal("shock", monster.GetComponent<tk2dAnimatedSprite>().CurrentClip.name);
		until(() => !monster.renderer.enabled);
		until(() => monster.renderer.enabled);
		Assert.Equal(new Vector3(12.5f, 0, 0), monster.transform.position);
		Engine.frames(1);
		Assert.True(monster.transform.position.x > 12.5f);

		// Jumping the wall, it falls in the gap: the last life is gone and the end screen comes.
		runTo(22);
		Engine.key(KeyCode.C, true);
		Engine.frames(9);
		Engine.key(KeyCode.C, false);
		until(() => monster.transform.position.x >= 25);
		Assert.True(monster.transform.position.y > 1);
		until(() => !monster.isAlive());
		Assert.False(game.hud.active);
		MonoBehaviour screen = survival ? (MonoBehaviour)game.camera.GetComponentInChildren<TFinishedScreen>() : game.camera.GetComponentInChildren<TFinishedScreenLost>();
		Assert.Equal(new Vector3(0, 0, 1), screen.transform.localPosition);
		Engine.run(2f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void theFinishLineSinksTheBuildingWhileTheMonsterRunsOffThenShowsTheWinScreen() {
		build(ECharacter.CHARACTER_DINO);
		withWorldImage();
		Engine.register("Prefabs/General/FinalScreenWin", EndScreenTests.screenPrefab<TFinishedScreenWin>());
		foreach (string name in new[] { "ExplosionShort1Sound", "ExplosionShort2Sound", "ExplosionShort3Sound" }) sound(name);
		GameObject finish = part("Finish", 20, 0), building = obj("BuildingSprite", obj("BuildingContainer", finish));
		obj("Explosions", finish).active = false;
		building.transform.localPosition = new Vector3(0, 0, -0.5f);
		animated(building, "city").scale = new Vector3(4, 6, 1);
		finish.AddComponent<TFinishStage>();

		runTo(20);
		TCharacter monster = game.character;
		touch(live("Finish"), monster.controller);
		float start = Time.time;
		Assert.False(game.hud.active);
		GameObject blasts = live("Explosions");
		Transform sinking = live("BuildingSprite").transform;
		Assert.Equal(0.5f, sinking.localPosition.z);
		until(() => Array.Exists(game.pool.GetComponentsInChildren<AudioSource>(), a => a.name.StartsWith("ExplosionShort") && a.isPlaying));
		// The camera stops; the monster runs on out of sight, then stops.
		float cameraX = game.camera.transform.position.x;
		until(() => monster.flixelPhysics.velocityX == 0);
		Assert.False(monster.renderer.IsVisibleFrom(Camera.main));
		Assert.Equal(cameraX, game.camera.transform.position.x);

		// The building sinks by its height over 3 s; the last blasts over, the win screen comes.
		until(() => game.camera.GetComponentInChildren<TFinishedScreenWin>() != null);
		Assert.Equal(-6f, sinking.localPosition.y);
		Assert.False(blasts.active);
		Assert.True(Time.time - start >= 3);
		Assert.Equal(new Vector3(0, 0, 1), game.camera.GetComponentInChildren<TFinishedScreenWin>().transform.localPosition);
		Engine.run(2f);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>A gap in the ground from x 26 to 50: the floor holds the monster only outside it.</summary>
	class Gap : MonoBehaviour {
		public TestStage stage;
		void Update() {
			float x = stage.character == null ? 0 : stage.character.transform.position.x;
			stage.floor.enabled = x < 26 || x >= 50;
		}
	}
}
