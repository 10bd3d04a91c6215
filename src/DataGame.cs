/*
 * Saves and loads a game slot as an XML document that is encrypted and Base64-encoded through
 * TEncryptor and stored under Unity's persistent data path. writeSaveGame copies the fields of the
 * SaveDataManager singleton into a saveGame tree with general, monsters and levels sections.
 * loadSaveGame reads that tree back into the same singleton. Level and world elements are named by
 * their array index, so the loader finds entry i by the name level i or world i, not by position.
 * Entries missing from the file are filled in through the manager, which is then asked to save,
 * and per-slot corruption flags shared in static state record whether the last load of each slot
 * could be decoded.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;

public class DataGame : MonoBehaviour {

    /// <summary>
    /// Loaded once, when the class is first used, from a prefab in Resources. loadSaveGame uses it
    /// to size level and world arrays the manager has not yet allocated, and to size every
    /// challenge world's level array.
    /// </summary>
    protected static LevelPropertiesManager levelProperties = (Resources.Load("Prefabs/Globals/LevelDataManager") as GameObject).GetComponent<LevelPropertiesManager>();
    /// <summary>
    /// Maps slot index to file name, and index 0 is the only slot. Slot numbers passed to the path,
    /// save and load methods index this array directly.
    /// </summary>
    public static string[] fileList = new string[] { "slot0.peko" };
    /// <summary>
    /// Must stay declared after fileList, because static fields initialize in textual order and
    /// createCorruptArray reads fileList.Length. Holds one flag per slot; loadSaveGame sets a flag
    /// when the file cannot be decoded and clears it after a full load.
    /// </summary>
    protected static bool[] corruptFile = createCorruptArray();
    /// <summary>
    /// The same value is passed to TEncryptor when writing and when reading a slot file.
    /// </summary>
    private const string key = "KEY_PLACEHOLDER_";

    /// <summary>
    /// Builds the flag array with one false per slot in fileList. The loop only restates the
    /// default value of a new bool array.
    /// </summary>
    protected static bool[] createCorruptArray()
    {
        bool[] corrupt = new bool[fileList.Length];
        for (int i = 0; i < corrupt.Length; ++i)
        {
            corrupt[i] = false;
        }
        return corrupt;
    }

    /// <summary>
    /// A slot at or beyond fileList.Length reports false instead of indexing past the array, so it
    /// reads as not corrupted.
    /// </summary>
    public static bool isCorrupted(int slot)
    {
        if (slot < fileList.Length)
        {
            return corruptFile[slot];
        }
        else
        {
            return false;
        }
    }
    public static string getDirectoryPath()
    {
        // The result ends with a separator so a name from fileList can be appended directly, e.g.
        // persistentDataPath plus "/Data/" plus "slot0.peko".
        return Application.persistentDataPath + "/Data/";
    }

    /// <summary>
    /// index must be a valid position in fileList, or the array access throws.
    /// </summary>
    public static string getSaveGameSlotFilePath(int index)
    {
        return getDirectoryPath() + fileList[index];
    }

    public static bool saveGameExist(int index)
    {
        // Under the web player this always reports false, so no file system call is made there.
        if (Application.isWebPlayer)
        {
            return false;
        }
        return File.Exists(getSaveGameSlotFilePath(index));
    }

    public static void createDirectoryIfNotExist() {
        // Directory.CreateDirectory also creates any missing parent folders of the path.
        if (!Directory.Exists(getDirectoryPath())) {
            Directory.CreateDirectory(getDirectoryPath());
        }
    }

    /// <summary>
    /// Builds the full save tree from the manager's current state and overwrites the slot file.
    /// Nothing is returned, and I/O errors from WriteAllText reach the caller.
    /// </summary>
    public static void writeSaveGame(int slot) {

        // Under the web player the save is skipped entirely.
        if (Application.isWebPlayer) {
            return;
        }
        Debug.Log("Write save data");
        // Every saved value comes from this singleton; the method takes only the slot number.
        SaveDataManager sm = SaveDataManager.instance();

        // The Data folder must exist before File.WriteAllText runs, because WriteAllText does not
        // create directories.
        createDirectoryIfNotExist();

        string path = DataGame.getSaveGameSlotFilePath(slot);

        XmlDocument xmlDoc = new XmlDocument();
        // The root is appended first. The three section nodes below are built detached and
        // attached at the end, so the order of the AppendChild calls on root sets their order in
        // the file.
        XmlNode root=xmlDoc.AppendChild(xmlDoc.CreateElement("saveGame"));

        XmlNode general = xmlDoc.CreateElement("general");
        XmlNode monstersNode = xmlDoc.CreateElement("monsters");
        XmlNode levels = xmlDoc.CreateElement("levels");
        XmlNode levelsNormal = xmlDoc.CreateElement("normal");
        XmlNode levelsSurvival = xmlDoc.CreateElement("survival");
        XmlNode levelsChallenge = xmlDoc.CreateElement("challenge");
        // normal, survival and challenge sit under levels; the loader finds each of them by tag
        // name anywhere in the document.
        levels.AppendChild(levelsNormal);
        levels.AppendChild(levelsSurvival);
        levels.AppendChild(levelsChallenge);

        XmlNode dino = xmlDoc.CreateElement("dino");
        XmlNode naga = xmlDoc.CreateElement("naga");
        XmlNode fly = xmlDoc.CreateElement("fly");
        XmlNode bear = xmlDoc.CreateElement("bear");
        XmlNode hydra = xmlDoc.CreateElement("hydra");

        // Values are written with ToString and read back with the matching Parse: bools as True or
        // False, enums by member name, and timeForBanner through DateTime.ToString and
        // DateTime.Parse, which both follow the current culture.
        general.Attributes.Append(xmlDoc.CreateAttribute("currentVersion")).Value = sm.CURRENT_VERSION.ToString();
        general.Attributes.Append(xmlDoc.CreateAttribute("timeForBanner")).Value = sm.timeForBanner.ToString();
        general.Attributes.Append(xmlDoc.CreateAttribute("firstTimeBanner")).Value = sm.firstTimeBanner.ToString();
        general.Attributes.Append(xmlDoc.CreateAttribute("dna")).Value = sm.dna.ToString();
        general.Attributes.Append(xmlDoc.CreateAttribute("currentCharacter")).Value = sm.currentCharacter.ToString();
        general.Attributes.Append(xmlDoc.CreateAttribute("currentMode")).Value = sm.currentMode.ToString();
        general.Attributes.Append(xmlDoc.CreateAttribute("currentLevelNormal")).Value = sm.currentLevelNormal.ToString();
        general.Attributes.Append(xmlDoc.CreateAttribute("currentLevelSurvival")).Value = sm.currentLevelSurvival.ToString();
        general.Attributes.Append(xmlDoc.CreateAttribute("currentWorldChallenge")).Value = sm.currentWorldChallenge.ToString();
        general.Attributes.Append(xmlDoc.CreateAttribute("soundEnabled")).Value = sm.soundEnabled.ToString();
        general.Attributes.Append(xmlDoc.CreateAttribute("quality")).Value = sm.quality.ToString();
        general.Attributes.Append(xmlDoc.CreateAttribute("introViewed")).Value = sm.introViewed.ToString();


        // Every monster element gets the same four attributes, and loadSaveGame requires all four
        // on each one.
        dino.Attributes.Append(xmlDoc.CreateAttribute("unlocked")).Value = sm.dino.unlocked.ToString();
        dino.Attributes.Append(xmlDoc.CreateAttribute("overdriveDurationLevel")).Value = sm.dino.overdriveDurationLevel.ToString();
        dino.Attributes.Append(xmlDoc.CreateAttribute("overdriveSpeedLevel")).Value = sm.dino.overdriveSpeedLevel.ToString();
        dino.Attributes.Append(xmlDoc.CreateAttribute("lifeLevel")).Value = sm.dino.lifeLevel.ToString();

        naga.Attributes.Append(xmlDoc.CreateAttribute("unlocked")).Value = sm.naga.unlocked.ToString();
        naga.Attributes.Append(xmlDoc.CreateAttribute("overdriveDurationLevel")).Value = sm.naga.overdriveDurationLevel.ToString();
        naga.Attributes.Append(xmlDoc.CreateAttribute("overdriveSpeedLevel")).Value = sm.naga.overdriveSpeedLevel.ToString();
        naga.Attributes.Append(xmlDoc.CreateAttribute("lifeLevel")).Value = sm.naga.lifeLevel.ToString();

        fly.Attributes.Append(xmlDoc.CreateAttribute("unlocked")).Value = sm.fly.unlocked.ToString();
        fly.Attributes.Append(xmlDoc.CreateAttribute("overdriveDurationLevel")).Value = sm.fly.overdriveDurationLevel.ToString();
        fly.Attributes.Append(xmlDoc.CreateAttribute("overdriveSpeedLevel")).Value = sm.fly.overdriveSpeedLevel.ToString();
        fly.Attributes.Append(xmlDoc.CreateAttribute("lifeLevel")).Value = sm.fly.lifeLevel.ToString();

        bear.Attributes.Append(xmlDoc.CreateAttribute("unlocked")).Value = sm.bear.unlocked.ToString();
        bear.Attributes.Append(xmlDoc.CreateAttribute("overdriveDurationLevel")).Value = sm.bear.overdriveDurationLevel.ToString();
        bear.Attributes.Append(xmlDoc.CreateAttribute("overdriveSpeedLevel")).Value = sm.bear.overdriveSpeedLevel.ToString();
        bear.Attributes.Append(xmlDoc.CreateAttribute("lifeLevel")).Value = sm.bear.lifeLevel.ToString();

        hydra.Attributes.Append(xmlDoc.CreateAttribute("unlocked")).Value = sm.hydra.unlocked.ToString();
        hydra.Attributes.Append(xmlDoc.CreateAttribute("overdriveDurationLevel")).Value = sm.hydra.overdriveDurationLevel.ToString();
        hydra.Attributes.Append(xmlDoc.CreateAttribute("overdriveSpeedLevel")).Value = sm.hydra.overdriveSpeedLevel.ToString();
        hydra.Attributes.Append(xmlDoc.CreateAttribute("lifeLevel")).Value = sm.hydra.lifeLevel.ToString();

        // Entry i becomes an element named level plus i, e.g. level0, level1. The loader looks up
        // each entry by this name, so the index and the name must match.
        for (int i = 0; i < sm.datasNormal.Length; i++)
        {
            XmlNode level = xmlDoc.CreateElement("level" + i);
            LevelSaveData lsd = sm.datasNormal[i] as LevelSaveData;

            level.Attributes.Append(xmlDoc.CreateAttribute("scoreDino")).Value = lsd.scoreDino.ToString();
            level.Attributes.Append(xmlDoc.CreateAttribute("scoreNaga")).Value = lsd.scoreNaga.ToString();
            level.Attributes.Append(xmlDoc.CreateAttribute("scoreFly")).Value = lsd.scoreFly.ToString();
            level.Attributes.Append(xmlDoc.CreateAttribute("scoreBear")).Value = lsd.scoreBear.ToString();
            level.Attributes.Append(xmlDoc.CreateAttribute("scoreHydra")).Value = lsd.scoreHydra.ToString();
            level.Attributes.Append(xmlDoc.CreateAttribute("completed")).Value = lsd.completed.ToString();
            level.Attributes.Append(xmlDoc.CreateAttribute("locked")).Value = lsd.locked.ToString();
            level.Attributes.Append(xmlDoc.CreateAttribute("perfect")).Value = lsd.perfect.ToString();
            level.Attributes.Append(xmlDoc.CreateAttribute("viewed")).Value = lsd.viewed.ToString();

            levelsNormal.AppendChild(level);
        }

        // Survival levels use the same nine attributes as normal levels and go under the survival
        // node.
        for (int i = 0; i < sm.datasSurvival.Length; i++)
        {
            XmlNode level = xmlDoc.CreateElement("level" + i);
            LevelSaveData lsd = sm.datasSurvival[i] as LevelSaveData;

            level.Attributes.Append(xmlDoc.CreateAttribute("scoreDino")).Value = lsd.scoreDino.ToString();
            level.Attributes.Append(xmlDoc.CreateAttribute("scoreNaga")).Value = lsd.scoreNaga.ToString();
            level.Attributes.Append(xmlDoc.CreateAttribute("scoreFly")).Value = lsd.scoreFly.ToString();
            level.Attributes.Append(xmlDoc.CreateAttribute("scoreBear")).Value = lsd.scoreBear.ToString();
            level.Attributes.Append(xmlDoc.CreateAttribute("scoreHydra")).Value = lsd.scoreHydra.ToString();
            level.Attributes.Append(xmlDoc.CreateAttribute("completed")).Value = lsd.completed.ToString();
            level.Attributes.Append(xmlDoc.CreateAttribute("locked")).Value = lsd.locked.ToString();
            level.Attributes.Append(xmlDoc.CreateAttribute("perfect")).Value = lsd.perfect.ToString();
            level.Attributes.Append(xmlDoc.CreateAttribute("viewed")).Value = lsd.viewed.ToString();

            levelsSurvival.AppendChild(level);
        }

        // Challenge data has two levels. Each worldN element carries the world's own scores and
        // flags, with no perfect attribute, and holds its own levelN children.
        for (int i = 0; i < sm.datasChallenge.Length; i++)
        {
            XmlNode world = xmlDoc.CreateElement("world"+i);
            WorldSaveData wsd = sm.datasChallenge[i] as WorldSaveData;
            world.Attributes.Append(xmlDoc.CreateAttribute("scoreDino")).Value = wsd.scoreDino.ToString();
            world.Attributes.Append(xmlDoc.CreateAttribute("scoreNaga")).Value = wsd.scoreNaga.ToString();
            world.Attributes.Append(xmlDoc.CreateAttribute("scoreFly")).Value = wsd.scoreFly.ToString();
            world.Attributes.Append(xmlDoc.CreateAttribute("scoreBear")).Value = wsd.scoreBear.ToString();
            world.Attributes.Append(xmlDoc.CreateAttribute("scoreHydra")).Value = wsd.scoreHydra.ToString();
            world.Attributes.Append(xmlDoc.CreateAttribute("completed")).Value = wsd.completed.ToString();
            world.Attributes.Append(xmlDoc.CreateAttribute("locked")).Value = wsd.locked.ToString();
            world.Attributes.Append(xmlDoc.CreateAttribute("viewed")).Value = wsd.viewed.ToString();

            // Level names restart at level0 inside each world. The loader searches only a world's
            // direct children, so these names do not clash with normal or survival entries.
            for (int j = 0; j < wsd.datas.Length; j++)
            {
                XmlNode level = xmlDoc.CreateElement("level"+j);
                LevelSaveData lsd = wsd.datas[j];
                level.Attributes.Append(xmlDoc.CreateAttribute("scoreDino")).Value = lsd.scoreDino.ToString();
                level.Attributes.Append(xmlDoc.CreateAttribute("scoreNaga")).Value = lsd.scoreNaga.ToString();
                level.Attributes.Append(xmlDoc.CreateAttribute("scoreFly")).Value = lsd.scoreFly.ToString();
                level.Attributes.Append(xmlDoc.CreateAttribute("scoreBear")).Value = lsd.scoreBear.ToString();
                level.Attributes.Append(xmlDoc.CreateAttribute("scoreHydra")).Value = lsd.scoreHydra.ToString();
                level.Attributes.Append(xmlDoc.CreateAttribute("completed")).Value = lsd.completed.ToString();
                level.Attributes.Append(xmlDoc.CreateAttribute("locked")).Value = lsd.locked.ToString();
                level.Attributes.Append(xmlDoc.CreateAttribute("perfect")).Value = lsd.perfect.ToString();
                level.Attributes.Append(xmlDoc.CreateAttribute("viewed")).Value = lsd.viewed.ToString();
                world.AppendChild(level);
            }
            levelsChallenge.AppendChild(world);
        }
        
        root.AppendChild(general);
        root.AppendChild(monstersNode);
        root.AppendChild(levels);

        // Monster elements are attached after monstersNode is already in the tree. The order here
        // only sets their order in the file, because loading finds them by tag name.
        monstersNode.AppendChild(dino);
        monstersNode.AppendChild(naga);
        monstersNode.AppendChild(fly);
        monstersNode.AppendChild(bear);
        monstersNode.AppendChild(hydra);
        // The whole XML text is encrypted and Base64-encoded as one string and then replaces any
        // previous file for the slot.
        string txt = xmlToString(xmlDoc);
        txt = TEncryptor.encryptAndEncodeToBase64(txt, key);
        
        File.WriteAllText(path, txt);
    }

    /// <summary>
    /// Serializes the document without indentation, the writer's default, into an in-memory string.
    /// </summary>
    public static string xmlToString(XmlDocument xml)
    {
        StringWriter sw = new StringWriter();
        XmlTextWriter xw = new XmlTextWriter(sw);
        xml.WriteTo(xw);
        return sw.ToString();
    }

    /// <summary>
    /// Returns the decoded document, or null when reading, decoding, decrypting or parsing throws.
    /// The exception is discarded, so callers see only null.
    /// </summary>
    public static XmlDocument getXmlDocFromFile(string path) {
        Debug.Log("Reading xml from file: " + path);
        XmlDocument doc = new XmlDocument();
        // With no resolver, LoadXml does not fetch any external DTD or entity that the text refers
        // to.
        doc.XmlResolver = null;
        try {
            StreamReader sr = new StreamReader(path);
            string str = sr.ReadToEnd();
            sr.Close();
            // The file holds Base64 text, which is decoded and decrypted before it is parsed as
            // XML.
            doc.LoadXml(TEncryptor.decryptAndDecodeFromBase64(str, key));
        } catch (Exception e) {

            return null;
        }
        
        return doc;
    }

    /// <summary>
    /// Returns true only after the whole file has been read into the SaveDataManager singleton. It
    /// returns false without changing the manager under the web player or when the file is missing.
    /// It returns false after marking the slot corrupt when the file cannot be decoded. A decoded
    /// file with a missing required attribute or an unparsable value throws instead.
    /// </summary>
    public static bool loadSaveGame(int slot) {

        if (Application.isWebPlayer) {
            return false;
        }
        if (!saveGameExist(slot)) {
            return false;
        }
        // Set whenever an entry absent from the file is filled in by the manager. It is checked
        // once at the end to decide whether to save.
        bool resetedPointerInLevels = false;
        SaveDataManager sm= SaveDataManager.instance();
        string path = DataGame.getSaveGameSlotFilePath(slot);
        XmlDocument xmlDoc = DataGame.getXmlDocFromFile(path);
        if (xmlDoc == null) {
            corruptFile[slot] = true;
            return false;
        }
        
        XmlNodeList general = xmlDoc.GetElementsByTagName("general");

        // Only the first general element is used, and its currentVersion attribute decides how the
        // load starts.
        XmlNode version = general.Item(0).Attributes.GetNamedItem("currentVersion");

        // A file with no version attribute is handled the same way as VERSION_NORMAL_SURVIVAL
        // below.
        if (version == null)
        {
            Debug.Log("null version node");
            // resetData runs on the manager first. The file is then parsed again into a new
            // document, and every value read below is written over what the reset left. This
            // second parse runs outside getXmlDocFromFile's try, so a failure here throws out of
            // the method.
            sm.resetData();
            xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(TEncryptor.decryptAndDecodeFromBase64(File.ReadAllText(path), key));
            general = xmlDoc.GetElementsByTagName("general");
        }
        else {
            // The version text must name an EVersion member, or Enum.Parse throws.
            // VERSION_ALMOST_RELEASE and any member without a case keep the document already
            // loaded.
            SaveDataManager.EVersion savedVersion = (SaveDataManager.EVersion)System.Enum.Parse(typeof(SaveDataManager.EVersion), version.InnerXml);
            switch (savedVersion) {
                case SaveDataManager.EVersion.VERSION_ALMOST_RELEASE:
                    break;
                case SaveDataManager.EVersion.VERSION_NORMAL_SURVIVAL:
                    sm.resetData();
                    xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(TEncryptor.decryptAndDecodeFromBase64(File.ReadAllText(path), key));
                    general = xmlDoc.GetElementsByTagName("general");
                    break;
            }
        }

        // GetElementsByTagName searches the whole document, and only the first item of each list
        // is read.
        XmlNodeList dino = xmlDoc.GetElementsByTagName("dino");
        XmlNodeList naga = xmlDoc.GetElementsByTagName("naga");
        XmlNodeList fly = xmlDoc.GetElementsByTagName("fly");
        XmlNodeList bear = xmlDoc.GetElementsByTagName("bear");
        XmlNodeList hydra = xmlDoc.GetElementsByTagName("hydra");

        XmlNodeList levels = xmlDoc.GetElementsByTagName("levels");


        // dna, currentCharacter, currentMode, the three current level and world indexes,
        // soundEnabled and quality are required. If one is missing, GetNamedItem returns null and
        // the InnerXml access throws.
        sm.dna = int.Parse(general.Item(0).Attributes.GetNamedItem("dna").InnerXml);
        sm.currentCharacter = (ECharacter)System.Enum.Parse(typeof(ECharacter), general.Item(0).Attributes.GetNamedItem("currentCharacter").InnerXml);

        // timeForBanner is optional. Without it the value becomes two days before now; for
        // example, loading at noon gives noon two days earlier.
        if (general.Item(0).Attributes.GetNamedItem("timeForBanner") != null)
        {
            sm.timeForBanner = DateTime.Parse(general.Item(0).Attributes.GetNamedItem("timeForBanner").InnerXml);
        }
        else
        {
            sm.timeForBanner = DateTime.Now.AddDays(-2);
        }
        // firstTimeBanner defaults to true when the attribute is absent.
        if (general.Item(0).Attributes.GetNamedItem("firstTimeBanner") != null)
        {
            sm.firstTimeBanner = bool.Parse(general.Item(0).Attributes.GetNamedItem("firstTimeBanner").InnerXml);
        }
        else
        {
            sm.firstTimeBanner = true;
        }
        sm.currentMode = (SaveDataManager.ECurrentMode)System.Enum.Parse(typeof(SaveDataManager.ECurrentMode), general.Item(0).Attributes.GetNamedItem("currentMode").InnerXml);
        sm.currentLevelNormal = int.Parse(general.Item(0).Attributes.GetNamedItem("currentLevelNormal").InnerXml);
        sm.currentLevelSurvival = int.Parse(general.Item(0).Attributes.GetNamedItem("currentLevelSurvival").InnerXml);
        sm.currentWorldChallenge = int.Parse(general.Item(0).Attributes.GetNamedItem("currentWorldChallenge").InnerXml);
        sm.soundEnabled = bool.Parse(general.Item(0).Attributes.GetNamedItem("soundEnabled").InnerXml);
        sm.quality = int.Parse(general.Item(0).Attributes.GetNamedItem("quality").InnerXml);

        // introViewed defaults to false when the attribute is absent.
        if (general.Item(0).Attributes.GetNamedItem("introViewed") != null) {
            sm.introViewed = bool.Parse(general.Item(0).Attributes.GetNamedItem("introViewed").InnerXml);
        }
        else
        {
            sm.introViewed = false;
        }

        // A monster record is created only when the manager has none. An existing record is
        // reused, and its four fields are overwritten from the file.
        if (sm.dino == null)
        {
            sm.dino = new MonsterSaveData();
        }
        sm.dino.unlocked = bool.Parse(dino.Item(0).Attributes.GetNamedItem("unlocked").InnerXml);
        sm.dino.overdriveDurationLevel = int.Parse(dino.Item(0).Attributes.GetNamedItem("overdriveDurationLevel").InnerXml);
        sm.dino.overdriveSpeedLevel = int.Parse(dino.Item(0).Attributes.GetNamedItem("overdriveSpeedLevel").InnerXml);
        sm.dino.lifeLevel = int.Parse(dino.Item(0).Attributes.GetNamedItem("lifeLevel").InnerXml);

        if (sm.naga == null)
        {
            sm.naga = new MonsterSaveData();
        }
        sm.naga.unlocked = bool.Parse(naga.Item(0).Attributes.GetNamedItem("unlocked").InnerXml);
        sm.naga.overdriveDurationLevel = int.Parse(naga.Item(0).Attributes.GetNamedItem("overdriveDurationLevel").InnerXml);
        sm.naga.overdriveSpeedLevel = int.Parse(naga.Item(0).Attributes.GetNamedItem("overdriveSpeedLevel").InnerXml);
        sm.naga.lifeLevel = int.Parse(naga.Item(0).Attributes.GetNamedItem("lifeLevel").InnerXml);

        if (sm.fly == null)
        {
            sm.fly = new MonsterSaveData();
        }
        sm.fly.unlocked = bool.Parse(fly.Item(0).Attributes.GetNamedItem("unlocked").InnerXml);
        sm.fly.overdriveDurationLevel = int.Parse(fly.Item(0).Attributes.GetNamedItem("overdriveDurationLevel").InnerXml);
        sm.fly.overdriveSpeedLevel = int.Parse(fly.Item(0).Attributes.GetNamedItem("overdriveSpeedLevel").InnerXml);
        sm.fly.lifeLevel = int.Parse(fly.Item(0).Attributes.GetNamedItem("lifeLevel").InnerXml);

        if (sm.bear == null)
        {
            sm.bear = new MonsterSaveData();
        }
        sm.bear.unlocked = bool.Parse(bear.Item(0).Attributes.GetNamedItem("unlocked").InnerXml);
        sm.bear.overdriveDurationLevel = int.Parse(bear.Item(0).Attributes.GetNamedItem("overdriveDurationLevel").InnerXml);
        sm.bear.overdriveSpeedLevel = int.Parse(bear.Item(0).Attributes.GetNamedItem("overdriveSpeedLevel").InnerXml);
        sm.bear.lifeLevel = int.Parse(bear.Item(0).Attributes.GetNamedItem("lifeLevel").InnerXml);

        if (sm.hydra == null)
        {
            sm.hydra = new MonsterSaveData();
        }
        sm.hydra.unlocked = bool.Parse(hydra.Item(0).Attributes.GetNamedItem("unlocked").InnerXml);
        sm.hydra.overdriveDurationLevel = int.Parse(hydra.Item(0).Attributes.GetNamedItem("overdriveDurationLevel").InnerXml);
        sm.hydra.overdriveSpeedLevel = int.Parse(hydra.Item(0).Attributes.GetNamedItem("overdriveSpeedLevel").InnerXml);
        sm.hydra.lifeLevel = int.Parse(hydra.Item(0).Attributes.GetNamedItem("lifeLevel").InnerXml);

        // normal.Item(0) is the first normal element in the document, and its levelN children hold
        // the entries.
        XmlNodeList normal = xmlDoc.GetElementsByTagName("normal");
        // The array is sized from level properties only when the manager has none. An existing
        // array keeps its length, and that length, not the number of elements in the file, sets
        // how many entries are read.
        if (sm.datasNormal == null)
        {
            sm.datasNormal = new LevelSaveData[levelProperties.levelsNormal.Length];
        }
        for (int i = 0; i < sm.datasNormal.Length; i++)
        {
            // SelectSingleNode with a bare name matches only direct children. Example: with an
            // array of 7 and a file holding level0 to level4, the manager creates level5 and
            // level6, the flag is set, and any level past index 6 in the file is ignored.
            XmlNode level = normal.Item(0).SelectSingleNode("level" + i);
            if (level == null)
            {
                print("Level data normal null: " + i);
                // createLevelSaveData fills position i of the given array. The third argument is
                // true here and false for survival and challenge levels.
                sm.createLevelSaveData(sm.datasNormal,i,true);
                resetedPointerInLevels = true;
            }
            else
            {
                // A fresh record replaces whatever was at index i, and all nine attributes are
                // required.
                LevelSaveData lsd = new LevelSaveData();
                lsd.scoreDino = int.Parse(level.Attributes.GetNamedItem("scoreDino").InnerXml);
                lsd.scoreNaga = int.Parse(level.Attributes.GetNamedItem("scoreNaga").InnerXml);
                lsd.scoreFly = int.Parse(level.Attributes.GetNamedItem("scoreFly").InnerXml);
                lsd.scoreBear = int.Parse(level.Attributes.GetNamedItem("scoreBear").InnerXml);
                lsd.scoreHydra = int.Parse(level.Attributes.GetNamedItem("scoreHydra").InnerXml);
                lsd.completed = bool.Parse(level.Attributes.GetNamedItem("completed").InnerXml);
                lsd.locked = bool.Parse(level.Attributes.GetNamedItem("locked").InnerXml);
                lsd.perfect = bool.Parse(level.Attributes.GetNamedItem("perfect").InnerXml);
                lsd.viewed = bool.Parse(level.Attributes.GetNamedItem("viewed").InnerXml);
                sm.datasNormal[i] = lsd;
            }
        }

        XmlNodeList survival = xmlDoc.GetElementsByTagName("survival");


        // When the manager has no survival array, it is sized from levelsSurvival, and the loop
        // then works like the normal section.
        if (sm.datasSurvival == null){
            sm.datasSurvival = new LevelSaveData[levelProperties.levelsSurvival.Length];
        }
        for (int i = 0; i < sm.datasSurvival.Length; i++)
        {
            XmlNode level = survival.Item(0).SelectSingleNode("level" + i);
            if (level == null)
            {
                print("Level data survival null: " + i);
                sm.createLevelSaveData(sm.datasSurvival, i, false);
                resetedPointerInLevels = true;
            }
            else
            {
                LevelSaveData lsd = new LevelSaveData();
                lsd.scoreDino = int.Parse(level.Attributes.GetNamedItem("scoreDino").InnerXml);
                lsd.scoreNaga = int.Parse(level.Attributes.GetNamedItem("scoreNaga").InnerXml);
                lsd.scoreFly = int.Parse(level.Attributes.GetNamedItem("scoreFly").InnerXml);
                lsd.scoreBear = int.Parse(level.Attributes.GetNamedItem("scoreBear").InnerXml);
                lsd.scoreHydra = int.Parse(level.Attributes.GetNamedItem("scoreHydra").InnerXml);
                lsd.completed = bool.Parse(level.Attributes.GetNamedItem("completed").InnerXml);
                lsd.locked = bool.Parse(level.Attributes.GetNamedItem("locked").InnerXml);
                lsd.perfect = bool.Parse(level.Attributes.GetNamedItem("perfect").InnerXml);
                lsd.viewed = bool.Parse(level.Attributes.GetNamedItem("viewed").InnerXml);
                sm.datasSurvival[i] = lsd;
            }
        }

        XmlNodeList challenge = xmlDoc.GetElementsByTagName("challenge");

        // When the manager has no array, it is sized from worldsChallenge. That table needs at
        // least as many entries as this array, because each world's level count is read from it by
        // index.
        if (sm.datasChallenge == null) {
            sm.datasChallenge = new WorldSaveData[levelProperties.worldsChallenge.Length];
        }

        for (int i = 0; i < sm.datasChallenge.Length; i++) {
            // worldN is looked up only among the challenge element's direct children.
            XmlNode world = challenge.Item(0).SelectSingleNode("world" + i); 
            if (world == null)
            {
                print("Level data challenge world null: " + i);
                // A missing world is created whole, with as many levels as the level properties
                // list for that world.
                sm.createWorldSaveData(sm.datasChallenge, i, levelProperties.worldsChallenge[i].levels.Length);
                resetedPointerInLevels = true;
            }
            else
            {
                // The world's eight attributes are required. Unlike its levels, a world has no
                // perfect attribute.
                WorldSaveData wsd = new WorldSaveData();
                
                wsd.scoreDino = int.Parse(world.Attributes.GetNamedItem("scoreDino").InnerXml);
                wsd.scoreNaga= int.Parse(world.Attributes.GetNamedItem("scoreNaga").InnerXml);
                wsd.scoreFly = int.Parse(world.Attributes.GetNamedItem("scoreFly").InnerXml);
                wsd.scoreBear = int.Parse(world.Attributes.GetNamedItem("scoreBear").InnerXml);
                wsd.scoreHydra = int.Parse(world.Attributes.GetNamedItem("scoreHydra").InnerXml);
                wsd.completed = bool.Parse(world.Attributes.GetNamedItem("completed").InnerXml);
                wsd.locked = bool.Parse(world.Attributes.GetNamedItem("locked").InnerXml);
                wsd.viewed = bool.Parse(world.Attributes.GetNamedItem("viewed").InnerXml);
                // The level array is always sized from level properties, not from the file, so
                // missing levels are filled in and extra ones are skipped. Example: properties
                // list 5 levels and the world holds level0 to level2, so level3 and level4 are
                // created and the flag is set.
                wsd.datas = new LevelSaveData[levelProperties.worldsChallenge[i].levels.Length];
                for (int j = 0; j < wsd.datas.Length; j++)
                {
                    XmlNode level = world.SelectSingleNode("level" + j);
                    if (level == null)
                    {
                        print("Level data challenge level null: "+i+","+j);
                        sm.createLevelSaveData(wsd.datas, j, false);
                        resetedPointerInLevels = true;
                    }
                    else
                    {
                        LevelSaveData lsd = new LevelSaveData();
                        lsd.scoreDino = int.Parse(level.Attributes.GetNamedItem("scoreDino").InnerXml);
                        lsd.scoreNaga = int.Parse(level.Attributes.GetNamedItem("scoreNaga").InnerXml);
                        lsd.scoreFly = int.Parse(level.Attributes.GetNamedItem("scoreFly").InnerXml);
                        lsd.scoreBear = int.Parse(level.Attributes.GetNamedItem("scoreBear").InnerXml);
                        lsd.scoreHydra = int.Parse(level.Attributes.GetNamedItem("scoreHydra").InnerXml);
                        lsd.completed = bool.Parse(level.Attributes.GetNamedItem("completed").InnerXml);
                        lsd.locked = bool.Parse(level.Attributes.GetNamedItem("locked").InnerXml);
                        lsd.perfect = bool.Parse(level.Attributes.GetNamedItem("perfect").InnerXml);
                        lsd.viewed = bool.Parse(level.Attributes.GetNamedItem("viewed").InnerXml);
                        wsd.datas[j] = lsd;
                    }
                }
                // The new world record replaces the manager's entry only after all of its levels
                // have been read.
                sm.datasChallenge[i] = wsd;
            }
        }

        // saveData runs at most once, after all three sections, and only when some entry was
        // filled in.
        if (resetedPointerInLevels) {
            sm.saveData();
        }
        // This line is reached only after a full load, so a slot marked corrupt by an earlier
        // attempt is cleared here.
        corruptFile[slot] = false;

		return true;
    }
}
