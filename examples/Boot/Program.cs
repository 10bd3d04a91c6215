// The start: does the host's part for the game's first scene on the stand-in engine.
// It registers the two prefabs the scene loads, builds the scene (a main camera and the loader
// with TDataLoader), runs frames and prints what the game reached.
//   dotnet run --project examples/Boot [ok|cancel]
// The save folder is GAME_DATA_PATH (default: a folder under the system temp dir).
using System;
using UnityEngine;

public static class Program {
	public static int Main(string[] args) {
		string press = args.Length > 0 ? args[0].ToLower() : "";

		GameObject levels = Engine.prefab("LevelDataManager");
		LevelPropertiesManager manager = levels.AddComponent<LevelPropertiesManager>();
		manager.levelsNormal = new LevelProperties[] { stage("Downtown", 0, 1000), stage("Harbour", 50, 2000), stage("Airport", 120, 3000) };
		manager.levelsSurvival = new LevelProperties[] { stage("Endless city", 0, 5000) };
		manager.worldsChallenge = new WorldProperties[0];
		Engine.register("Prefabs/Globals/LevelDataManager", levels);

		GameObject screen = Engine.prefab("MessageScreenQuitOK");
		GameObject text = new GameObject("OverlayText");
		text.transform.parent = screen.transform;
		text.AddComponent<tk2dTextMesh>();
		screen.AddComponent<TMessageCancelOKScreen>();
		Engine.register("Prefabs/Interface/MessageScreenQuitOK", screen);

		GameObject camera = new GameObject("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 0, -10);
		GameObject loader = new GameObject("DataLoader");
		loader.AddComponent<TDataLoader>();

		bool existed = DataGame.saveGameExist(0);
		Engine.frames(2);
		Console.WriteLine("save file: " + DataGame.getSaveGameSlotFilePath(0));
		Console.WriteLine("save status: " + (DataGame.isCorrupted(0) ? "corrupted" : existed ? "loaded" : "created"));

		TMessageCancelOKScreen message = loader.GetComponentInChildren<TMessageCancelOKScreen>();
		if (message != null) {
			Console.WriteLine("message: " + message.GetComponentInChildren<tk2dTextMesh>().text.Replace("\n", ""));
			if (press == "ok" || press == "cancel") {
				// What the dialog's button does when tapped.
				message.SendMessage(press == "ok" ? "onOKHandler" : "onCancelHandler");
				Engine.frames(1);
				Console.WriteLine("pressed: " + press);
			}
		}
		Console.WriteLine("next scene: " + (Engine.levelRequested ?? "(none)"));
		Console.WriteLine("quit asked: " + (Engine.quitRequested ? "yes" : "no"));
		return 0;
	}

	static LevelProperties stage(string name, int dnaRequired, int gold) {
		LevelProperties p = new LevelProperties();
		p.name = name;
		p.dnaRequired = dnaRequired;
		p.scoreBronze = gold / 4;
		p.scoreSilver = gold / 2;
		p.scoreGold = gold;
		p.scoreDeveloper = gold * 2;
		p.nextScene = name.Replace(" ", "");
		return p;
	}
}
