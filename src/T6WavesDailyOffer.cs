using UnityEngine;

/// <summary>
/// Shows the cross-sell overlay and moves on to the splash screen once it closes, whatever the
/// outcome.
/// </summary>
public class T6WavesDailyOffer : MonoBehaviour {
	
	//decide x sell here -> we should be able to handle all
	//6waves ads here
	
	protected SaveDataManager save;
	
	// Use this for initialization
	protected void Start () {
		save = SaveDataManager.instance();
		
		// Init failures are only logged, so the overlay call below still runs.
		try {
			if(!T6WavesAPIManager.initialized)
				T6WavesAPIManager.initialize("YOUR_APP_ID","YOUR_APP_SECRET");
		} catch(System.Exception e) {
			Debug.Log("Error initializing 6waves api: " + e.Message);
		}
		
		print("Daily Offer");
		
		T6WavesAPIManager.xSellOverlay(xOfferFinished);
	}
	
	public void xOfferFinished(bool success, string reason) {
		// Clears the callback first so a second close event cannot load the scene again.
		T6WavesAPIManager.xOfferClosedCallback = null;
		print("x Offer Finished: " + success + " reason: " + reason);
		startGame();
	}
	
	// Update is called once per frame
	private void Update () {
	}
	
	private void startGame()
	{
		Application.LoadLevel("SplashScreen");
	}
}
