/*
 * Loads the intro scene, set to continue to the main menu, until save data marks it viewed;
 * otherwise loads the main menu.
 */
using UnityEngine;

public class AnimationEventFunctions : MonoBehaviour {

	public void showIntro()
	{
		SaveDataManager save = SaveDataManager.instance();
		if(!save.introViewed)
        {
			GlobalData data = GlobalData.instance();
			data.nextIntroState = "mainMenu";
			Application.LoadLevel("intro");
		}
		else {
			T6WavesAPIManager.recordEvent("ON_MENU");
			Application.LoadLevel("mainMenu");
		}
	}
}
