/*
 * Mode-selection menu. Each button handler records the chosen mode in SaveDataManager.currentMode
 * and then loads the stage list, and Escape returns to the main menu.
 */
using UnityEngine;

public class TMenuSelectMode : MonoBehaviour {

	protected GlobalData data;
	protected SaveDataManager save;
	
	// Use this for initialization
	void Start () {
		try {
			T6WavesAPIManager.showXSellButton();
			T6WavesAPIManager.hideAdBannerView();
		} catch (System.Exception e) {
			Debug.Log("Error showing 6waves apps");
		}		
		
		data = GlobalData.instance();
		save = SaveDataManager.instance();
	}
	
	// Update is called once per frame
	void Update () {
		
		if (Input.GetKeyDown(KeyCode.Escape)) {
			onBackHandler();
		}
	}
	
	/// <summary>
	/// Hides the ad banner on every physics step, not just once in Start.
	/// </summary>
	void FixedUpdate () {
		try {
			T6WavesAPIManager.hideAdBannerView();
		} catch (System.Exception e) {
			Debug.Log("Error hidding 6waves apps");
		}		
	}
	
	public void onCampaingHandler () {
		// Campaign and survival load the same selectStageMenu scene; only currentMode, set before
		// the load, tells them apart.
		save.currentMode = SaveDataManager.ECurrentMode.NORMAL;
		Application.LoadLevel("selectStageMenu");
	}
	
	public void onSurvivalHandler () {
		save.currentMode = SaveDataManager.ECurrentMode.SURVIVAL;
		Application.LoadLevel("selectStageMenu");
	}
	
	public void onChallengeHandler () {
	}
	
	public void onBackHandler () {
		Application.LoadLevel("mainMenu");
	}
}
