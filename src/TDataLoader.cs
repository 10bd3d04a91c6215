/*
 * Startup scene script that creates a hidden quit/OK message screen and loads the save through
 * SaveDataManager. Depending on the status, it either starts the game or shows a dialog offering
 * to quit or to reset the save. startGame applies the saved sound and quality settings. It then
 * loads the daily offer scene when four hours have passed since the last offer and the splash
 * screen otherwise.
 */
using UnityEngine;
using System;



public class TDataLoader : MonoBehaviour {
	
	protected TMessageCancelOKScreen messageScreenScript;
	protected SaveDataManager save;
	
	
	protected void Start () {
		print("Loading data");
		
		GameObject messageScreenObj = Resources.Load("Prefabs/Interface/MessageScreenQuitOK") as GameObject;
		messageScreenScript = (Instantiate(messageScreenObj) as GameObject).GetComponent<TMessageCancelOKScreen>();
		messageScreenScript.transform.parent = transform;
		Vector3 pos = messageScreenScript.transform.localPosition;
		pos.x = 0.0f;
		pos.y = 0.0f;
		pos.z = pos.z;
		messageScreenScript.transform.localPosition = pos;
		
		messageScreenScript.setCameraPositionOnBack(transform.position.x,transform.position.y,Camera.main.transform.position.z);
		
		// Kept hidden until a load error needs it; both error cases reactivate it before setting
		// callbacks and text.
		messageScreenScript.gameObject.SetActiveRecursively(false);
		
		TUtils.printDeviceInfo();
		
		save = SaveDataManager.instance();
		
		switch(save.loadData()) {
		case SaveDataManager.ESaveStatus.SUCCESSFUL_LOADED:
			startGame();
			break;
		case SaveDataManager.ESaveStatus.NEW_SAVE:
			startGame();
			break;
		case SaveDataManager.ESaveStatus.DATA_LOADER_NOT_FOUND:
			messageScreenScript.gameObject.SetActiveRecursively(true);
			messageScreenScript.setCallBackCancel(gameObject, "messageScreenQuitHandler");
			messageScreenScript.setMessage("Cannot initialize save system");
			
			messageScreenScript.focusScreen();
			break;
		case SaveDataManager.ESaveStatus.CORRUPTED_FILE:
			messageScreenScript.gameObject.SetActiveRecursively(true);
			messageScreenScript.setCallBackCancel(gameObject, "messageScreenQuitHandler");
			messageScreenScript.setCallBackOK(gameObject, "messageScreenOKHandler");
			messageScreenScript.setMessage("Corrupted save file.\n Reset the save file?");
			
			messageScreenScript.focusScreen();
			break;
		}
		
		try {
			if(!T6WavesAPIManager.initialized)
				T6WavesAPIManager.initialize("YOUR_APP_ID","YOUR_APP_SECRET");
		} catch(System.Exception e) {
			Debug.Log("Error initializing 6waves api: " + e.Message);
		}
	}
	
	//message screen callbacks
	private void messageScreenQuitHandler() {
		//treat as cancel
		Application.Quit();
	}
	
	private void messageScreenOKHandler() {
		//reset data and continue game
		save.createNewSaveData();
		
		startGame();
	}
	
	
	private void startGame()
	{
		if(save.soundEnabled) {
			AudioListener.volume = 1.0f;
		} else {
			AudioListener.volume = 0.0f;
		}
		
		TUtils.analizeGraphicSettings();
		// A stored quality above the level that TUtils.lockedQuality maps to through
		// getQualityTranslator falls back to 0 before it is applied.
		if(save.quality>TUtils.getQualityTranslator()[TUtils.lockedQuality])
			save.quality = 0;
		QualitySettings.SetQualityLevel(save.quality);
		Debug.Log("Quality level: " + save.quality);
		
		
		// fourHoursElapsed runs first and, when true, moves timeForBanner to now and writes the
		// save. With a fresh save the time is two days back, so the check passes; but while
		// firstTimeBanner is true, the splash screen loads and the flag is cleared and written.
		if(fourHoursElapsed() && !save.firstTimeBanner) {
			Application.LoadLevel("SixWavesDailyOffer");
			return;
		} else {
			if(save.firstTimeBanner) {
				save.firstTimeBanner = false;
				DataGame.writeSaveGame(0);
			}
		}
		
		Application.LoadLevel("SplashScreen");
	}
	
	protected bool fourHoursElapsed() {
		//check if the banner can be called
		System.DateTime now = System.DateTime.Now;
		
		double daysFromStrated = now.Subtract(save.timeForBanner).TotalDays;
		//4 hours between each call
		double daysToCheck = (double)4/24;
		
		Debug.Log("TIME: " + daysToCheck);
		
		// Four hours is 4/24 ≈ 0.167 days; a negative difference, such as after the clock is set
		// back, also counts as elapsed and resets the timestamp.
		if(daysFromStrated > daysToCheck || daysFromStrated < 0) {
			save.timeForBanner = System.DateTime.Now;
			DataGame.writeSaveGame(0);
			return true;
		}
		
		return false;
	}
	
	// Update is called once per frame
	private void Update () {
		
	}
}
