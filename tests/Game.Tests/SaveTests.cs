/*
 * Saves a game to the slot 0 file and reads it back through a new SaveDataManager. The tests cover
 * a full round trip, saves of an older version being reset, stage lists padded to the current
 * stage count, and files that fail to decrypt. reload() drops the cached manager and requires
 * loadSaveGame(0) to succeed, so every later instance() reflects the file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest {
	void reload() {
		setStatic(typeof(SaveDataManager), "_instance", null);
		Assert.True(DataGame.loadSaveGame(0));
	}

	[Fact]
	public void everyFieldRoundTrips() {
		SaveDataManager sm = SaveDataManager.instance();
		sm.createNewSaveData();
		DateTime banner = new DateTime(2026, 3, 4, 5, 6, 7);
		sm.timeForBanner = banner;
		sm.firstTimeBanner = false;
		sm.dna = 1234;
		sm.currentCharacter = ECharacter.CHARACTER_FLY;
		sm.currentMode = SaveDataManager.ECurrentMode.SURVIVAL;
		sm.currentLevelNormal = 2;
		sm.currentLevelSurvival = 1;
		sm.currentWorldChallenge = 3;
		sm.soundEnabled = false;
		sm.quality = 4;
		sm.introViewed = true;
		sm.naga.unlocked = true;
		sm.naga.overdriveDurationLevel = 2;
		sm.naga.overdriveSpeedLevel = 3;
		sm.naga.lifeLevel = 1;
		sm.hydra.lifeLevel = 2;
		sm.datasNormal[1].scoreNaga = 900;
		sm.datasNormal[1].locked = false;
		sm.datasNormal[1].completed = true;
		((LevelSaveData)sm.datasNormal[1]).perfect = true;
		sm.datasSurvival[0].scoreBear = 4321;
		sm.datasSurvival[0].viewed = true;
		WorldSaveData world = (WorldSaveData)sm.datasChallenge[0];
		world.scoreHydra = 55;
		world.locked = false;
		world.datas[1].scoreDino = 66;
		world.datas[1].perfect = true;
		sm.saveData();

		reload();
		sm = SaveDataManager.instance();
		Assert.Equal(banner, sm.timeForBanner);
		Assert.False(sm.firstTimeBanner);
		Assert.Equal(1234, sm.dna);
		Assert.Equal(ECharacter.CHARACTER_FLY, sm.currentCharacter);
		Assert.Equal(SaveDataManager.ECurrentMode.SURVIVAL, sm.currentMode);
		Assert.Equal(new[] { 2, 1, 3, 4 }, new[] { sm.currentLevelNormal, sm.currentLevelSurvival, sm.currentWorldChallenge, sm.quality });
		Assert.False(sm.soundEnabled);
		Assert.True(sm.introViewed);
		// Dino was never set here yet loads unlocked, as createNewSaveData leaves it, while fly
		// stays locked.
		Assert.True(sm.dino.unlocked);
		Assert.True(sm.naga.unlocked);
		Assert.Equal(new[] { 2, 3, 1 }, new[] { sm.naga.overdriveDurationLevel, sm.naga.overdriveSpeedLevel, sm.naga.lifeLevel });
		Assert.False(sm.fly.unlocked);
		Assert.Equal(2, sm.hydra.lifeLevel);
		Assert.Equal(900, sm.datasNormal[1].scoreNaga);
		// highScore is 900 because Naga holds the only nonzero score on that stage.
		Assert.Equal(900, sm.datasNormal[1].highScore);
		Assert.False(sm.datasNormal[1].locked);
		Assert.True(sm.datasNormal[1].completed);
		Assert.True(((LevelSaveData)sm.datasNormal[1]).perfect);
		// Stage 2 was never unlocked and stays locked.
		Assert.True(sm.datasNormal[2].locked);
		Assert.Equal(4321, sm.datasSurvival[0].scoreBear);
		Assert.True(sm.datasSurvival[0].viewed);
		world = (WorldSaveData)sm.datasChallenge[0];
		Assert.Equal(55, world.scoreHydra);
		Assert.False(world.locked);
		Assert.Equal(66, world.datas[1].scoreDino);
		Assert.True(world.datas[1].perfect);
	}

	[Fact]
	public void savesOfTheNormalSurvivalVersionOrWithoutAVersionAreResetAndLoad() {
		// resetData rewrites the slot, and the load then reads that file.
		SaveDataManager sm = SaveDataManager.instance();
		sm.createNewSaveData();
		sm.dna = 77;
		// Marking the save with VERSION_NORMAL_SURVIVAL makes the load reset it, so the 77 DNA
		// comes back as 0.
		sm.CURRENT_VERSION = SaveDataManager.EVersion.VERSION_NORMAL_SURVIVAL;
		sm.saveData();
		reload();
		Assert.Equal(0, SaveDataManager.instance().dna);

		string path = DataGame.getSaveGameSlotFilePath(0);
		XmlDocument doc = DataGame.getXmlDocFromFile(path);
		XmlNode general = doc.SelectSingleNode("saveGame/general");
		// A save without currentVersion is treated the same way, and its DNA of 77 is reset to 0
		// as well.
		general.Attributes.RemoveNamedItem("currentVersion");
		general.Attributes["dna"].Value = "77";
		// Re-encrypting with DataGame's own key lets the edited XML load instead of failing as
		// corrupted.
		string key = (string)typeof(DataGame).GetField("key", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		File.WriteAllText(path, TEncryptor.encryptAndEncodeToBase64(DataGame.xmlToString(doc), key));
		reload();
		Assert.Equal(0, SaveDataManager.instance().dna);
	}

	[Fact]
	public void missingLevelEntriesAreFilledAndTheFileRewritten() {
		SaveDataManager sm = SaveDataManager.instance();
		sm.createNewSaveData();
		sm.datasNormal[0].scoreDino = 10;
		// The save now lists only one of the three normal stages the level table defines.
		sm.datasNormal = new CommonSaveData[] { sm.datasNormal[0] };
		sm.saveData();

		reload();
		sm = SaveDataManager.instance();
		// Loading pads the list to three, keeps stage 0's score and adds the new stages locked. It
		// then rewrites the file, so a level2 node appears.
		Assert.Equal(3, sm.datasNormal.Length);
		Assert.Equal(10, sm.datasNormal[0].scoreDino);
		Assert.True(sm.datasNormal[2].locked);
		XmlDocument doc = DataGame.getXmlDocFromFile(DataGame.getSaveGameSlotFilePath(0));
		Assert.NotNull(doc.SelectSingleNode("saveGame/levels/normal/level2"));
	}

	[Fact]
	public void aFileThatDoesNotDecryptIsMarkedCorrupted() {
		SaveDataManager.instance().createNewSaveData();
		string path = DataGame.getSaveGameSlotFilePath(0);
		string text = File.ReadAllText(path);
		// 48 zero bytes in base64 do not decrypt to a save.
		File.WriteAllText(path, Convert.ToBase64String(new byte[48]));
		Assert.False(DataGame.loadSaveGame(0));
		Assert.True(DataGame.isCorrupted(0));
		// loadData reports the same corruption.
		Assert.Equal(SaveDataManager.ESaveStatus.CORRUPTED_FILE, SaveDataManager.instance().loadData());

		// Writing the original text back makes the slot load again and clears the corrupted mark.
		File.WriteAllText(path, text);
		Assert.Equal(SaveDataManager.ESaveStatus.SUCCESSFUL_LOADED, SaveDataManager.instance().loadData());
		Assert.False(DataGame.isCorrupted(0));
	}
}
