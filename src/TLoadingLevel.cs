/*
 * Shows the loading screen and switches to the next scene asynchronously. Start hides the
 * cross-sell button and ad banner and spawns the loading screen prefab. When the global level
 * properties name a non-empty next scene, it records a stage-start event and loads that scene;
 * otherwise it loads "Level 3 survival". The coroutine waits 1.5 seconds before starting the load
 * and falls back to the same default scene when the name is rejected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TLoadingLevel : MonoBehaviour {
	protected GlobalData data;
	protected GameObject loadingScreenPrefab;
	protected LevelProperties properties;
	protected SaveDataManager save;
	
	AsyncOperation loadingLevelOperation;
	
	// Use this for initialization
	void Start () {
		print ("LOADING LEVEL");
		data = GlobalData.instance();
		save = SaveDataManager.instance ();
		
		// Failures from the ad calls are only logged, so the level load still goes ahead.
		try
		{
			T6WavesAPIManager.hideXSellButton();
			T6WavesAPIManager.hideAdBannerView();
		}
		catch (System.Exception)
		{
		  Debug.Log("Error hidding cylefen apps" );
		}
		
		loadingScreenPrefab = Resources.Load("Prefabs/Interface/LoadingScreen") as GameObject;
		
		Instantiate(loadingScreenPrefab);
		
		if (data != null && data.levelProperties != null && data.levelProperties is LevelProperties && (data.levelProperties as LevelProperties).nextScene != string.Empty)
		{
			properties = data.levelProperties as LevelProperties;
			
			Dictionary<string, string> eventProperties = new Dictionary<string, string>();
			eventProperties.Add("monster", "" + save.currentCharacter);
			// Event name example: mode SURVIVAL and level "Tutorial" give
			// "ON_STAGE_START_SURVIVAL_Tutorial". The current character is sent as the "monster"
			// property.
			T6WavesAPIManager.recordEvent ("ON_STAGE_START_" + save.currentMode + "_" + properties.name, eventProperties);
			
			if(data.levelProperties.name == "Tutorial")
			{
				T6WavesAPIManager.TrackTutorialStart ();	
			}
			
			StartCoroutine (loadLevelAsync (properties.nextScene));
		}
		else		
			StartCoroutine (loadLevelAsync ("Level 3 survival"));
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	IEnumerator loadLevelAsync(string level)
    {		
        yield return new WaitForSeconds(1.5f);
		
		try
		{
			loadingLevelOperation = Application.LoadLevelAsync (level);
		}
		catch(UnityException e)
		{
			print ("Error: Invalid Scene, loading default: " + e);
			loadingLevelOperation = Application.LoadLevelAsync ("Level 3 survival");
		}
		
        // Wait until the level finish loading
        while (!loadingLevelOperation.isDone)
            yield return 0;
    }
}
