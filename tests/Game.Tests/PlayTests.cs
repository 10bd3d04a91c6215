using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest {
	[Theory]
	[InlineData(ECharacter.CHARACTER_DINO)]
	[InlineData(ECharacter.CHARACTER_NAGA)]
	[InlineData(ECharacter.CHARACTER_FLY)]
	public void eachMonsterRunsJumpsHigherWhileHeldAttacksAndCastsItsSuper(ECharacter monster) {
		TestStage stage = ready(TestStage.build(monster));
		TCharacter c = stage.character;
		float x = c.transform.position.x;
		Engine.frames(3);
		Assert.Equal(x + 3 * c.baseSpeed / 30f, c.transform.position.x, 3);

		float tap = jump(c, 1), held = jump(c, 15);
		Assert.True(tap > 0.5f && held > 2 * tap, tap + " " + held);

		press("AttackButton");
		Assert.True(c.hitting);
		if (monster == ECharacter.CHARACTER_NAGA) {
			Assert.Equal(c.baseSpeed + 5, c.flixelPhysics.velocityX);
			Assert.True(GameObject.Find("WaterShield").renderer.enabled);
		}
		Engine.frames(10);
		Assert.False(c.hitting);
		Assert.Equal(c.baseSpeed, c.flixelPhysics.velocityX);
		if (monster == ECharacter.CHARACTER_DINO) Assert.True(spawned("HitSound").audio.isPlaying);
		if (monster == ECharacter.CHARACTER_FLY) Assert.Equal(2 * c.baseSpeed, spawned("Spit").GetComponent<FlixelPhysics>().velocityX);

		stage.player.addMana(c.requiredMana);
		Engine.key(KeyCode.Z, true);
		Engine.frames(1);
		Engine.key(KeyCode.Z, false);
		Assert.True(c.superInvulnerability);
		if (monster == ECharacter.CHARACTER_DINO) {
			Assert.Equal(0.5f, Time.timeScale);
			Engine.frames(20);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(1.2f * c.baseSpeed, spawned("Fireball").GetComponent<FlixelPhysics>().velocityX);
		} else if (monster == ECharacter.CHARACTER_NAGA) {
			Assert.Equal(c.baseSpeed + 100, c.flixelPhysics.velocityX);
			Assert.True(GameObject.Find("hitboxSuper").active);
		} else {
			until(() => spawned("SuperSpit") != null, 30);
			Assert.Equal(Color.red, c.GetComponent<tk2dAnimatedSprite>().color);
			Assert.Equal(4, stage.pool.GetComponentsInChildren<TSuperSpit>().Length);
		}
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void hitUnitsExplodeForScoreComboManaAndComeBackWithTheirSection() {
		TestStage stage = TestStage.build(ECharacter.CHARACTER_DINO);
		TUnitDataManager units = GameObject.Find("UnitDataManager").GetComponent<TUnitDataManager>();
		units.smallBuildingData = data(TEnemyDestructor.EExplosionType.EXPLOSION_TYPE_NORMAL, 200, 40);
		units.helicopterData = data(TEnemyDestructor.EExplosionType.EXPLOSION_TYPE_FLYING, 300, 60);
		TEnemyDestructorData flight = units.helicopterData.enemyDestructorData;
		flight.minAngularVelocity = flight.maxAngularVelocity = 90;
		flight.minVelocityX = flight.maxVelocityX = 20;
		flight.minVelocityY = flight.maxVelocityY = 15;
		// Loop section C (first at 30 to 40) holds a building at 33 and a helicopter at 37.
		GameObject section = stage.manager.levelLoop[0].GetComponent<TSectionGenerator>().prefabs[0];
		section.GetComponent<TSection>().prefab = section;
		unit(section, "Building", typeof(TSmallBuilding), "enemyHitbox", -2);
		unit(section, "Helicopter", typeof(THelicopter), "enemyDamagerHitbox", 2);
		ready(stage);
		TCharacter c = stage.character;
		TPlayer player = stage.player;

		until(() => c.transform.position.x >= 33, 150);
		GameObject building = GameObject.Find("Building");
		touch(building, c, "hitboxPlayer");
		Assert.Equal(200, player.score);
		Assert.Equal("200", spawned("Score").GetComponentInChildren<tk2dTextMesh>().text);
		Assert.Equal(building.transform.position, spawned("Explosion").transform.position);
		Assert.Equal(1, player.combo);
		Assert.Equal(1, player.enemyCounter);
		Assert.Equal(0f, c.mana);

		until(() => c.transform.position.x >= 36, 30);
		press("AttackButton");
		GameObject helicopter = GameObject.Find("Helicopter");
		touch(helicopter, c, "hitboxAction");
		Assert.Equal(200 + 300 + 10 * 1, player.score);
		Assert.Equal(2, player.combo);
		Assert.Equal(2, player.enemyCounter);
		Assert.Equal(60f * 1, c.mana);
		Assert.NotNull(spawned("Crystal"));
		// The building vanished at once; the helicopter flies off screen first.
		Assert.False(building.transform.Find("Sprite").renderer.enabled);
		Engine.frames(3);
		Assert.True(helicopter.active);
		Assert.True(helicopter.transform.Find("Sprite").position.y > 1.5f);
		// It tumbles at 90 degrees a second: two steps of physics so far.
		Assert.Equal(360 - 2 * 90 / 30f, helicopter.transform.Find("Sprite").eulerAngles.z, 2);
		// Still in sight when its section leaves the cache, it goes with the section.
		until(() => !helicopter.active, 120);
		Assert.False(building.active);
		Assert.Null(spawned("Crystal"));

		// The section comes round again: its units are back in place, whole and worth their points.
		until(() => building.active, 300);
		Assert.True(helicopter.active);
		Assert.Equal(Vector3.zero, helicopter.transform.Find("Sprite").localPosition);
		Assert.True(helicopter.transform.Find("Sprite").renderer.enabled);
		until(() => c.transform.position.x >= building.transform.position.x, 150);
		int score = player.score, combo = player.combo;
		touch(building, c, "hitboxPlayer");
		Assert.Equal(score + 200 + 10 * combo, player.score);
		Assert.Equal(3, player.enemyCounter);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>Who wins when a hitbox of the monster (or of its projectile) meets a unit's, by the unit's tag and the monster's state.</summary>
	[Fact]
	public void theTagsDecideWhetherTheUnitOrTheMonsterDies() {
		TestStage stage = TestStage.build(ECharacter.CHARACTER_NAGA);
		SaveDataManager.instance().naga.lifeLevel = 3;
		TUnitDataManager units = GameObject.Find("UnitDataManager").GetComponent<TUnitDataManager>();
		units.smallBuildingData = data(TEnemyDestructor.EExplosionType.EXPLOSION_TYPE_NORMAL, 100, 10);
		units.busData = data(TEnemyDestructor.EExplosionType.EXPLOSION_TYPE_BOMB, 100, 10);
		string plain = "enemyHitbox", damager = "enemyDamagerHitbox", superDamager = "enemySuperDamagerHitbox";
		Transform crowd = section(("plain", plain), ("damager", damager), ("spat", damager), ("superDamager", superDamager), ("invulnerable", damager),
			("slashed", damager), ("brushed", damager), ("slashing", superDamager), ("touched", damager), ("burnt", damager));
		unit(crowd.gameObject, "bomb", typeof(TBus), damager, 10);
		ready(stage);
		TCharacter c = stage.character;
		PoolManager.Pools["SpawningPool"].Spawn(crowd);
		GameObject projectile = TestStage.obj("Fireball", null);
		GameObject flame = TestStage.obj("hitbox", projectile);
		flame.tag = "actionHitbox";
		Vector3 attack = c.transform.Find("hitboxAction").GetComponent<BoxCollider>().size;

		// Running: the body breaks a plain unit, an untagged hitbox nothing, a projectile's flame a damager.
		hit(stage, "plain", "hitboxPlayer", true, false);
		hit(stage, "damager", "hitboxTop", false, false);
		hit(stage, "spat", flame.AddComponent<BoxCollider>(), true, false);
		stage.player.addMana(c.requiredMana);
		Engine.key(KeyCode.Z, true);
		Engine.frames(1);
		Engine.key(KeyCode.Z, false);
		// In the super the monster breaks everything it touches.
		hit(stage, "superDamager", "hitboxPlayer", true, false);
		hit(stage, "invulnerable", "hitboxPlayer", true, false);
		until(() => !c.superInvulnerability, 150);
		Engine.frames(10);
		press("AttackButton");
		Assert.True(c.hitting);
		// Dashing: the attack breaks a damager, the body no longer dies to it; a super damager kills.
		hit(stage, "slashed", "hitboxAction", true, false);
		hit(stage, "burnt", flame.collider, true, false);
		hit(stage, "brushed", "hitboxPlayer", false, false);
		hit(stage, "slashing", "hitboxAction", false, true);
		until(() => stage.cameraManager.following, 150);
		// Running again: a damager's touch kills.
		hit(stage, "touched", "hitboxPlayer", false, true);
		until(() => stage.cameraManager.following, 150);
		// A bomb that kills the monster blows up, worth nothing.
		int score = stage.player.score;
		hit(stage, "bomb", "hitboxPlayer", true, true);
		Assert.Equal(score, stage.player.score);
		Engine.frames(10);
		Assert.Null(GameObject.Find("bomb"));
		Assert.Equal(5, stage.pool.GetComponentsInChildren<Transform>().Count(t => t.name == "Blast(Clone)"));
		// Back after the death, a dash on the ground has the attack's hitbox again.
		until(() => stage.cameraManager.following, 150);
		Engine.frames(10);
		press("AttackButton");
		Assert.Equal(attack, c.transform.Find("hitboxAction").GetComponent<BoxCollider>().size);
		Assert.Empty(Engine.exceptions);
	}

	static void hit(TestStage stage, string unit, string hitbox, bool destroyed, bool killed) {
		hit(stage, unit, stage.character.transform.Find(hitbox).GetComponent<Collider>(), destroyed, killed);
	}
	static void hit(TestStage stage, string unit, Collider other, bool destroyed, bool killed) {
		int enemies = stage.player.enemyCounter, lives = stage.character.lives;
		touch(GameObject.Find(unit), other);
		Assert.True(enemies + (destroyed ? 1 : 0) == stage.player.enemyCounter, unit + (destroyed ? " stays" : " is destroyed"));
		Assert.True(lives - (killed ? 1 : 0) == stage.character.lives, unit + (killed ? " spares the monster" : " kills the monster"));
	}

	[Fact]
	public void hitsClimbTheComboTiersWithBannersThenTheComboDecaysAndTheHeldTimeIsKept() {
		TestStage stage = TestStage.build(ECharacter.CHARACTER_DINO);
		TPlayer player = stage.player;
		player.comboLimit = 10;
		GameObject.Find("UnitDataManager").GetComponent<TUnitDataManager>().smallBuildingData = data(TEnemyDestructor.EExplosionType.EXPLOSION_TYPE_NORMAL, 100, 0);
		Transform crowd = section(Enumerable.Range(0, 94).Select(i => ("unit" + i, "enemyHitbox")).ToArray());
		ready(stage);
		TCharacter c = stage.character;
		PoolManager.Pools["SpawningPool"].Spawn(crowd);
		tk2dTextMesh text = GameObject.Find("ComboText").GetComponent<tk2dTextMesh>();
		Transform meter = GameObject.Find("ComboMetter").transform;
		string[] banners = { "ComboAwesome", "ComboMonster", "ComboInsane", "ComboUnstoppable", "ComboItsOnFire" };

		// Tiers of two steps: a step takes 1 hit in the first tier, then 2, 4, 8 and 16; at the top, 32 hits more set it on fire.
		string shown = "";
		int limitReached = -1;
		for (int i = 0; i < 94; i++) {
			int combo = player.combo;
			touch(GameObject.Find("unit" + i), c, "hitboxPlayer");
			for (int b = 0; b < banners.Length; b++) {
				if (!shown.Contains(banners[b]) && spawned(banners[b]) != null) {
					shown += " " + banners[b] + "@" + combo;
					Assert.True(sound("Combo" + (b + 1) + "Sound").isPlaying);
				}
			}
			if (i == 2) {
				Assert.Equal(2, player.combo);
				Assert.Equal(0.5f, meter.localScale.x);
			}
			if (player.combo == 10 && limitReached < 0) limitReached = Time.frameCount;
			Engine.frames(1);
		}
		Assert.Equal(" ComboAwesome@2 ComboMonster@4 ComboInsane@6 ComboUnstoppable@8 ComboItsOnFire@10", shown);
		Assert.Equal(10, player.combo);
		Assert.Equal("10", text.text);
		Assert.True(stage.hud.transform.Find("ComboItsOnFire(Clone)") != null);

		// Left alone, the text shrinks and at the top the combo drops after 1 s, the time held on record.
		float scale = text.scale.x;
		Engine.frames(15);
		Assert.True(text.scale.x < scale);
		until(() => player.combo == 0, 30);
		Assert.Equal((Time.frameCount - limitReached) / 30f, player.recordHoldedComboTime, 1);
		Assert.Equal("", text.text);
		Assert.False(meter.renderer.enabled);
		until(() => spawned("ComboItsOnFire") == null, 150);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void manaFillsTheMeterThenTheSuperDrainsItOverItsDurationAndEnds() {
		TestStage stage = TestStage.build(ECharacter.CHARACTER_FLY);
		GameObject.Find("UnitDataManager").GetComponent<TUnitDataManager>().smallBuildingData = data(TEnemyDestructor.EExplosionType.EXPLOSION_TYPE_NORMAL, 100, 12500);
		Transform crowd = section(("unit0", "enemyHitbox"), ("unit1", "enemyHitbox"), ("unit2", "enemyHitbox"));
		ready(stage);
		TCharacter c = stage.character;
		PoolManager.Pools["SpawningPool"].Spawn(crowd);
		Transform bar = GameObject.Find("SuperMetter").transform;
		TSuperMetter meter = bar.GetComponent<TSuperMetter>();
		Renderer button = GameObject.Find("SuperButtonGraphic").renderer;

		// Each kill gives its mana times the combo it lands on: 0, then half the 25000 needed, then more than the rest.
		touch(GameObject.Find("unit0"), c, "hitboxPlayer");
		touch(GameObject.Find("unit1"), c, "hitboxPlayer");
		Assert.Equal(0.5f, bar.localScale.x);
		Assert.True(bar.renderer.enabled);
		Assert.False(button.enabled);
		touch(GameObject.Find("unit2"), c, "hitboxPlayer");
		Assert.Equal(c.requiredMana, c.mana);
		Assert.False(bar.renderer.enabled);
		Assert.True(button.enabled);
		Assert.True(spawned("SuperReadySound").audio.isPlaying);

		tk2dButton super = GameObject.Find("SuperButton").GetComponent<tk2dButton>();
		super.pressed = super.justDown = true;
		Engine.frames(1);
		super.pressed = super.justDown = false;
		float cast = Time.time;
		Assert.True(meter.superMode);
		Assert.True(c.superInvulnerability);
		Engine.run(2f);
		Assert.True(bar.renderer.enabled);
		Assert.False(button.enabled);
		Assert.Equal(1 - (Time.time - cast) / 4, bar.localScale.x, 3);
		Assert.Equal(3, stage.player.combo);

		// No duration upgrade: 4 s, then the meter is empty and shown, and the combo decays again.
		until(() => !meter.superMode, 90);
		Assert.Equal(4f, Time.time - cast, 1);
		Assert.Equal(0f, c.mana);
		Assert.Equal(0f, bar.localScale.x);
		Assert.False(c.superInvulnerability);
		until(() => stage.player.combo == 0, 100);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>Runs the stage until the countdown is over and the monster is under control.</summary>
	static TestStage ready(TestStage stage) {
		until(() => stage.character != null && GameObject.Find("IntroObjects") == null, 300);
		return stage;
	}

	static void until(Func<bool> done, int frames) {
		for (int i = 0; !done(); i++) {
			Assert.True(i < frames, "timed out");
			Engine.frames(1);
		}
	}

	/// <summary>Holds the jump key for the frames given, then lets go; the highest point above the ground once landed.</summary>
	static float jump(TCharacter c, int frames) {
		float top = 0;
		Engine.key(KeyCode.C, true);
		for (int i = 0; i < 90 && (i < 2 || !c.controller.isGrounded); i++) {
			if (i == frames) Engine.key(KeyCode.C, false);
			Engine.frames(1);
			top = Math.Max(top, c.transform.position.y);
		}
		Assert.True(c.controller.isGrounded);
		return top;
	}

	/// <summary>A touch on a gameplay button for one frame.</summary>
	static void press(string name) {
		tk2dButton button = GameObject.Find(name).GetComponent<tk2dButton>();
		button.pressed = button.justDown = true;
		Engine.frames(1);
		button.pressed = button.justDown = false;
		button.justUp = true;
		Engine.frames(1);
		button.justUp = false;
	}

	/// <summary>
	/// A unit as a section holds it: a group with the unit's sprite (its kind, a controller and
	/// physics) and its "EnemyDestructor" hitbox, tagged with its damage rule.
	/// </summary>
	static GameObject unit(GameObject section, string name, Type kind, string tag, float x) {
		GameObject group = TestStage.obj(name, section);
		group.transform.localPosition = new Vector3(x, 1, 0);
		GameObject sprite = TestStage.obj("Sprite", group), hitbox = TestStage.obj("EnemyDestructor", group);
		sprite.AddComponent<MeshRenderer>();
		sprite.AddComponent<CharacterController>();
		sprite.AddComponent<FlixelPhysics>();
		sprite.AddComponent(kind);
		hitbox.tag = tag;
		hitbox.AddComponent<BoxCollider>().isTrigger = true;
		hitbox.AddComponent<TEnemyDestructor>();
		return group;
	}

	/// <summary>A section prefab of small buildings by name and tag, 1 apart, that recycles them when spawned.</summary>
	static Transform section(params (string name, string tag)[] units) {
		GameObject section = TestStage.section("Crowd");
		section.GetComponent<TSection>().prefab = section;
		for (int i = 0; i < units.Length; i++) unit(section, units[i].name, typeof(TSmallBuilding), units[i].tag, i % 10);
		return section.transform;
	}

	/// <summary>A unit kind's tuning: its explosion, score popup and crystal, points, 10 combo points, one combo step and mana.</summary>
	static TUnitData data(TEnemyDestructor.EExplosionType explosion, int points, float mana) {
		TUnitData data = new TUnitData();
		data.flixelPhysicsData = new FlixelPhysicsData();
		TEnemyDestructorData d = data.enemyDestructorData = new TEnemyDestructorData();
		d.explosionType = explosion;
		d.points = points;
		d.manaDrop = mana;
		d.explosionPrefab = Engine.prefab("Explosion");
		d.explosionBombPrefab = Engine.prefab("Blast");
		d.crystalPrefab = Engine.prefab("Crystal");
		d.scorePrefab = Engine.prefab("Score");
		TestStage.obj("Text", d.scorePrefab).AddComponent<tk2dTextMesh>();
		return data;
	}

	/// <summary>The engine's part when one of the monster's hitboxes enters the unit's hitbox.</summary>
	static void touch(GameObject unit, TCharacter c, string hitbox) {
		touch(unit, c.transform.Find(hitbox).GetComponent<Collider>());
	}
	static void touch(GameObject unit, Collider other) {
		unit.transform.Find("EnemyDestructor").gameObject.SendMessage("OnTriggerEnter", other);
	}

	static AudioSource sound(string name) {
		return ((GameObject)Resources.Load("Prefabs/Sounds/" + name)).audio;
	}

	/// <summary>The active pooled instance of the prefab named.</summary>
	static GameObject spawned(string name) {
		return GameObject.Find(name + "(Clone)");
	}
}
