/*
 * Drives a stage built by TestStage frame by frame and checks it through what the scene shows. The
 * first test checks the startup order: every section manager initializes before the monster
 * spawns. It then checks the monster's stats taken from the save upgrades and the intro countdown
 * that ends with the HUD on and the monster running. The second test checks that sections stream
 * in ahead of the character and are dropped behind it. It also checks that the progress bar grows
 * as the character advances. The helpers advance frames under a bound, then read the spawned
 * sections and the bar's scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StageTests : GameTest {
	/// <summary>
	/// Runs once for each monster, since every one has its own prefab and upgrade record.
	/// </summary>
	[Theory]
	[InlineData(ECharacter.CHARACTER_DINO)]
	[InlineData(ECharacter.CHARACTER_NAGA)]
	[InlineData(ECharacter.CHARACTER_FLY)]
	public void managersStartTogetherAndTheMonsterCountsDownToReady(ECharacter monster) {
		TestStage stage = TestStage.build(monster);
		SaveDataManager save = SaveDataManager.instance();
		// Any monster other than DINO or NAGA uses the fly record.
		MonsterSaveData upgrades = monster == ECharacter.CHARACTER_DINO ? save.dino : monster == ECharacter.CHARACTER_NAGA ? save.naga : save.fly;
		// The 6 lives, "x6" and 35000 required mana asserted below come from these levels, read
		// against the empty UpgradeProperties that TestStage registers.
		upgrades.lifeLevel = 3;
		upgrades.overdriveSpeedLevel = 2;
		// A background layer, loop generators only, that takes longer to fill its window.
		GameObject layer = TestStage.obj("Background", null);
		TSectionManager background = layer.AddComponent<TSectionManager>();
		background.player = stage.manager.player;
		background.start = TestStage.obj("BackgroundStart", layer);
		// This layer caches 6 sections against the main layer's 4 and has no normal generators, so
		// it initializes later. That lets the test check that the monster waits for every layer.
		background.sectionsCached = 6;
		background.levelNormal = new List<GameObject>();
		background.levelLoop = new[] { TestStage.generator("Sky", TestStage.section("Cloud")) };

		Engine.frames(1);
		// After one frame the screen cover is shown; TestStage builds it hidden.
		Assert.True(GameObject.Find("ScreenOff").renderer.enabled);
		until(() => stage.manager.initialized);
		// Until the background layer is ready the player must still have no character, even though
		// the main layer is already initialized.
		until(() => {
			Assert.Null(stage.player.character);
			return background.initialized;
		});
		until(() => stage.character != null);
		// The monster appears at the player's start position (2, 0, 0), takes that point as its
		// checkpoint, and the cover is hidden again.
		Assert.Equal(new Vector3(2, 0, 0), stage.character.transform.position);
		Assert.Equal(new Vector3(2, 0, 0), stage.character.checkpoint);
		Assert.False(GameObject.Find("ScreenOff").renderer.enabled);

		Engine.frames(1);
		TCharacter character = stage.character;
		Assert.Equal(6, character.lives);
		Assert.Equal("x6", character.lifeText.text);
		Assert.Equal(35000f, character.requiredMana);
		Assert.False(stage.hud.active);

		// Mid countdown: the monster waits, the camera has moved onto it, the star and the 3 have played.
		Engine.run(2f);
		Assert.Equal(0f, character.flixelPhysics.velocityX);
		Assert.True(stage.cameraManager.following);
		Assert.Equal(character.transform.position.x + 5, stage.camera.transform.position.x, 3);
		Assert.True(GameObject.Find("IntroStar").renderer.enabled);
		Assert.Equal(24f, GameObject.Find("Intro3").transform.localPosition.x);
		Assert.False(stage.hud.active);

		// By 4 s the countdown is over: the HUD is active, the intro objects are destroyed and the
		// monster runs at 15.
		Engine.run(2f);
		Assert.True(stage.hud.active);
		Assert.Null(GameObject.Find("IntroObjects"));
		Assert.Equal(15f, character.flixelPhysics.velocityX);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void sectionsAreAddedAheadOfThePlayerAndDroppedBehind() {
		TestStage stage = TestStage.build(ECharacter.CHARACTER_DINO);
		// A layer whose quality rule matches the quality in use (Good) is dropped.
		TSectionManager detail = TestStage.obj("Detail", null).AddComponent<TSectionManager>();
		// The quality in use is GOOD, so HIGHER_OR_SAME against GOOD matches, and the layer
		// destroys itself on start. Unity's overloaded == makes the destroyed component compare
		// equal to null.
		detail.logicQualityForDestroy = TSectionManager.ELogicQuality.HIGHER_OR_SAME;
		detail.qualityForDestroy = EQualitySettings.GOOD;

		Engine.run(3f);
		Assert.True(detail == null);
		// The window holds four sections, each 10 wide: A1 and A2 from the compound N1, B from N2,
		// then C from the first loop generator.
		Assert.Equal("A1@0 A2@10 B@20 C@30", sections(stage));

		runTo(stage, 10);
		Assert.Equal("A1@0 A2@10 B@20 C@30", sections(stage));
		Assert.Equal(2f, bar(stage));
		runTo(stage, 20);
		// At x 20 the oldest section, A1, is dropped and D is added at 40. After that the loop
		// generators alternate, C, D, C, so the window keeps four sections 10 apart.
		Assert.Equal("A2@10 B@20 C@30 D@40", sections(stage));
		Assert.Equal(4f, bar(stage));
		runTo(stage, 30);
		Assert.Equal("B@20 C@30 D@40 C@50", sections(stage));
		runTo(stage, 40);
		Assert.Equal("C@30 D@40 C@50 D@60", sections(stage));
		Assert.Equal(4f, bar(stage));
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>Runs frames until done, at most 10 s of them.</summary>
	static void until(Func<bool> done) {
		// The condition is checked before each frame, so nothing runs if it already holds. After
		// 300 frames the test fails instead of hanging.
		for (int i = 0; !done(); i++) {
			Assert.True(i < 300, "timed out");
			Engine.frames(1);
		}
	}

	static void runTo(TestStage stage, float x) {
		until(() => stage.character.transform.position.x >= x);
		// One more frame lets the managers react to the new position before the caller asserts.
		Engine.frames(1);
	}

	/// <summary>The spawned sections from left to right, each as name@start, each starting where the one before ends.</summary>
	static string sections(TestStage stage) {
		TSection[] spawned = stage.pool.GetComponentsInChildren<TSection>().OrderBy(s => s.transform.position.x).ToArray();
		// Checks that the sections are contiguous: each section's end marker lies exactly on the
		// next one's start.
		for (int i = 1; i < spawned.Length; i++) Assert.Equal(spawned[i - 1].getEnd().position, spawned[i].getStart().position);
		// Unity appends "(Clone)" to instantiated names, so it is stripped to match the prefab
		// names. Example: "C(Clone)" starting at 50 gives "C@50".
		return string.Join(" ", spawned.Select(s => s.name.Replace("(Clone)", "") + "@" + s.getStart().position.x));
	}

	static float bar(TestStage stage) {
		// The fill's x scale stands for progress; TestStage builds it at 4.
		return stage.progressBar.transform.Find("Bar").localScale.x;
	}
}
