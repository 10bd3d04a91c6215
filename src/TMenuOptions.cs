/*
 * Runs the options screen. Sound is toggled by flipping AudioListener.volume between 0 and 1, and
 * quality is cycled via TUtils. Each change is mirrored into SaveDataManager and saved at once.
 * Button sprites are replayed from the live audio and quality state, so they follow whatever was
 * applied.
 */
using System;
using UnityEngine;

public class TMenuOptions : MonoBehaviour
{
	protected GlobalData data;
	protected SaveDataManager save;
	
	protected tk2dAnimatedSprite soundButtonGraphic;
	protected tk2dAnimatedSprite graphicsButtonGraphic;
	
	// Use this for initialization
	void Start ()
	{
		try
		{
			T6WavesAPIManager.showXSellButton();
			T6WavesAPIManager.hideAdBannerView();
		}
		catch (Exception)
		{
			Debug.Log("Error hidding 6waves apps");
		}

		data = GlobalData.instance();
		save = SaveDataManager.instance();
		
		soundButtonGraphic = GameObject.Find("SoundButtonGraphic").GetComponent<tk2dAnimatedSprite>();
		graphicsButtonGraphic = GameObject.Find("GraphicsButtonGraphic").GetComponent<tk2dAnimatedSprite>();
		
		updateSoundButtonGraphic();
		updateGraphicsButtonGraphic();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Escape))
		{
			onBackHandler();
		}
	}
	
	void FixedUpdate()
	{
		try
		{
			T6WavesAPIManager.hideAdBannerView();
		}
		catch (Exception)
		{
			Debug.Log("Error hidding 6waves apps");
		}
	}
	
	public void updateSoundButtonGraphic()
	{
		if (soundButtonGraphic != null)
		{
			// Only exactly 0 counts as off; any other volume, such as 0.5, shows "soundon".
			if (AudioListener.volume == 0)
				soundButtonGraphic.Play("soundoff");
			else
				soundButtonGraphic.Play("soundon");
		}
	}
	
	public void updateGraphicsButtonGraphic()
	{
		if (graphicsButtonGraphic != null)
		{
			// The clip is named after the current quality level's name, so each level name needs a
			// matching animation clip.
			graphicsButtonGraphic.Play(QualitySettings.names[QualitySettings.GetQualityLevel()]);
		}
	}
	
	public void onCreditsHandler()
	{
		print("credits");
	}
	
	public void onSoundHandler()
	{
		print("sound on / off");
		
		// Any nonzero volume goes to 0, so starting from 0.5 the first toggle turns sound off.
		if (AudioListener.volume == 0)
			AudioListener.volume = 1;
		else
			AudioListener.volume = 0;
		
		// True only when the volume is exactly 1, which the toggle above always produces when
		// turning sound on.
		save.soundEnabled = AudioListener.volume == 1;
		updateSoundButtonGraphic();
		save.saveData();
	}

	public void onGraphicsHandler()
	{
		TUtils.rotateQualitySettings();
		updateGraphicsButtonGraphic();
		
		save.quality = QualitySettings.GetQualityLevel();
		save.saveData();
	}
	
	public void onBackHandler()
	{
		save.saveData();
		Application.LoadLevel("mainMenu");
	}
	
	public void onIntroHandler()
	{
	    data.nextIntroState = "optionsMenu";
		Application.LoadLevel("intro");
	}
}
