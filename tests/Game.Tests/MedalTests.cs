/*
 * Checks medal thresholds per stage and monster, and the medal totals across campaign, survival
 * and challenge saves, against the stage table GameTest builds.
 */
using UnityEngine;
using Xunit;

public class MedalTests : GameTest {
	const SaveDataManager.ECurrentMode NORMAL = SaveDataManager.ECurrentMode.NORMAL;

	[Fact]
	public void aScoreEqualToTheThresholdEarnsTheMedalForThatMonsterOnly() {
		SaveDataManager sm = SaveDataManager.instance();
		sm.createNewSaveData();
		// Downtown's bronze is 250 and silver 500, so a Naga score of 500 reaches silver exactly
		// but not gold, while the other monsters stay at 0.
		sm.datasNormal[0].scoreNaga = 500;
		Assert.True(sm.isBronzeScore(NORMAL, 0, ECharacter.CHARACTER_NAGA));
		Assert.True(sm.isSilverScore(NORMAL, 0, ECharacter.CHARACTER_NAGA));
		Assert.False(sm.isGoldScore(NORMAL, 0, ECharacter.CHARACTER_NAGA));
		Assert.False(sm.isBronzeScore(NORMAL, 0, ECharacter.CHARACTER_DINO));
		Assert.False(sm.isBronzeScore(NORMAL, 0, ECharacter.CHARACTER_NONE));
		sm.datasNormal[0].scoreNaga = 2000;
		Assert.True(sm.isDeveloperScore(NORMAL, 0, ECharacter.CHARACTER_NAGA));
		// Only three normal stages exist, so indices 3 and -1 earn nothing.
		Assert.False(sm.isBronzeScore(NORMAL, 3, ECharacter.CHARACTER_NAGA));
		Assert.False(sm.isBronzeScore(NORMAL, -1, ECharacter.CHARACTER_NAGA));
	}

	[Fact]
	public void totalsCountEveryModeAndTheRequirementUsesBronzeSilverAndGold() {
		SaveDataManager sm = SaveDataManager.instance();
		sm.createNewSaveData();
		sm.datasNormal[0].scoreDino = 1000;
		sm.datasSurvival[0].scoreFly = 1250;
		((WorldSaveData)sm.datasChallenge[0]).datas[1].scoreBear = 700;
		// Dino's 1000 earns three medals, Fly's 1250 only Endless's bronze, and Bear's 700 all
		// three of Trial B, giving 3 + 2 + 2 = 7 as one type.
		Assert.Equal(3, sm.totalBronzeMedals());
		Assert.Equal(2, sm.totalSilverMedals());
		Assert.Equal(2, sm.totalGoldMedals());
		Assert.Equal(0, sm.totalDeveloperMedals());
		Assert.Equal(7, sm.totalMedalsAsOneType());

		Assert.Equal(3, levels.levelsNormal[2].getMedalRequirementAsOne());
		Assert.True(sm.metMedalRequirement(NORMAL, 2));
		sm.datasNormal[0].scoreDino = 0;
		sm.datasSurvival[0].scoreFly = 0;
		Assert.Equal(3, sm.totalMedalsAsOneType());
		Assert.True(sm.metMedalRequirementAsOne(NORMAL, 2));
		((WorldSaveData)sm.datasChallenge[0]).datas[1].scoreBear = 350;
		// With Bear at 350, only bronze and silver remain: 2 medals against Airport's requirement
		// of 3.
		Assert.False(sm.metMedalRequirement(NORMAL, 2));
		Assert.False(sm.metMedalRequirement(NORMAL, 5));
	}
}
