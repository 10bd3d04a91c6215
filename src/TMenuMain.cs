/*
 * Runs the main menu. Start fetches the singletons, starts the menu music and sets up the
 * cross-sell button and top banner through T6WavesAPIManager. Navigation handlers hide the banner
 * before loading the next scene, and Escape quits. onBannerPoints is registered as the
 * banner-closed callback and turns earned points into save.dna.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TMenuMain : MonoBehaviour 
{
	private SaveDataManager save;

	protected GlobalData data;
	protected GameObject exitButton;
	
	tk2dTextMesh info;
	
	// Use this for initialization
	void Start () 
	{

		save = SaveDataManager.instance();
		data = GlobalData.instance();

		SoundManager.instance().setMusicTrack("Prefabs/Music/MenuTheme");

		exitButton = GameObject.Find("ExitButton");
		
		//init 6waves api
		try
		{

			// The added flags choose between show and add, so a return to this scene does not call
			// add a second time.
			if (T6WavesAPIManager.initialized)
			{
				if (T6WavesAPIManager.xSellButtonAdded)
					T6WavesAPIManager.showXSellButton();
				else
					T6WavesAPIManager.addXSellButton(SWXSellPosition.SWXSellPositionBottomLeft);
				if (T6WavesAPIManager.bannerAdded)
					T6WavesAPIManager.showAdBannerView();
				else
					T6WavesAPIManager.addAdBanner(SWAdPosition.SWAdPositionTop);
			}
			else
			{
				T6WavesAPIManager.initialize("YOUR_APP_KEY", "YOUR_APP_SECRET");
				T6WavesAPIManager.addXSellButton(SWXSellPosition.SWXSellPositionBottomLeft);
				T6WavesAPIManager.addAdBanner(SWAdPosition.SWAdPositionTop);
			}
			
			// Re-registered on every Start, and banner callbacks are switched back on.
			T6WavesAPIManager.bannerClosedCallback = onBannerPoints;
			T6WavesAPIManager.ignoreBannerCallbacks = false;
		}
		catch (Exception e)
		{
			// Any setup failure is only logged; the exit button below is still activated.
			Debug.Log("Error initializing 6waves api: " + e.Message);
		}
		
		exitButton.active = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (Input.GetKeyDown (KeyCode.Escape))
		{
			onExitHandler();
		}
	}
	
	private void onStartHandler()
	{
		try
		{
			T6WavesAPIManager.hideAdBannerView();
		}
		catch (Exception e)
		{
			Debug.Log("Error hidding banner: " + e.Message);
		}
		
		Application.LoadLevel ("selectModeMenu");
	}
	
	private void onBannerPoints(bool success, int points, string reason) 
	{	
		print("banner finished: " + success + " p: " + points + " reason: " + reason);
		// Only a success with points above zero changes state. For example, success with 0 points
		// does nothing, while 5 points adds 5 to dna, saves at once and records the event.
		if (success) 
		{
			if (points > 0) 
			{
				print("Banner finished: " +points);
				save.dna+=points;			
				save.saveData();
				Dictionary<string, string> param = new Dictionary<string, string>();
				param.Add ("points", ""+points);
				T6WavesAPIManager.recordEvent ("BTN_BANNER_DNA", param);
			}
		} 
		else 
		{
			print("Banner error: " + reason);
		}
	}
	
	private void onOptionsHandler()
	{	
		try
		{
			T6WavesAPIManager.hideAdBannerView();
		}
		catch (Exception e)
		{
			Debug.Log("Error hidding banner: " + e.Message);
		}
		
		Application.LoadLevel ("optionsMenu");
	}
	
	private void onExitHandler()
	{
		Debug.Log ("EXIT");
	    Application.Quit();
	}
	
	public void setText(string text)
	{
		// The text mesh is looked up and shown on the first call only; later calls reuse it.
		if (info == null)
		{
			info = GameObject.Find("InfoOption").GetComponent<tk2dTextMesh>();
			info.renderer.enabled = true;
		}
		
		info.text = text;
		info.Commit();
	}
}
