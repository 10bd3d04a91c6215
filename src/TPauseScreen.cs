/*
 * Pause menu. pauseGame stores the current time scale and freezes time, and resumeGame hides this
 * menu, shows the HUD given through setHUD and restores the stored scale. Start routes four scene
 * buttons to this object's handlers by message name. Leaving for another scene resets time to
 * normal speed first.
 */
using UnityEngine;

public class TPauseScreen : MonoBehaviour
{
		
	protected GlobalData data;
	protected SaveDataManager save;
	
	protected tk2dButton resumeButton;
	protected tk2dButton mainButton;
	protected tk2dButton characterButton;
	protected tk2dButton soundButton;
	protected tk2dAnimatedSprite soundButtonGraphic;
	
	protected GameObject HUD;
	
	/// <summary>
	/// Starts at 1, so resuming without a prior pauseGame runs at normal speed.
	/// </summary>
	protected float savedTimeScale = 1.0f;

	// Use this for initialization
	void Start()
	{
		data = GlobalData.instance();
		save = SaveDataManager.instance();

		soundButtonGraphic = GameObject.Find("SoundButtonGraphic").GetComponent<tk2dAnimatedSprite>();
		
		soundButton = GameObject.Find("SoundButton").GetComponent<tk2dButton>();
		soundButton.targetObject = gameObject;
		soundButton.messageName = "onSoundHandler";
		
		resumeButton = GameObject.Find("ResumeButton").GetComponent<tk2dButton>();
		resumeButton.targetObject = gameObject;
		resumeButton.messageName = "resumeButtonHandler";
		
		mainButton = GameObject.Find("MainMenuButton").GetComponent<tk2dButton>();
		mainButton.targetObject = gameObject;
		mainButton.messageName = "mainButtonHandler";

		characterButton = GameObject.Find("ChangeCharacterButton").GetComponent<tk2dButton>();
		characterButton.targetObject = gameObject;
		characterButton.messageName = "characterButtonHandler";
		
		updateSoundButtonGraphic();
	}

	public void updateSoundButtonGraphic () {
		if(soundButtonGraphic != null) {
			// The icon follows AudioListener.volume, so it also reflects volume changes made
			// elsewhere.
			if(AudioListener.volume == 0.0f) {
				soundButtonGraphic.Play("soundoff");
			} else {
				soundButtonGraphic.Play("soundon");
			}			
		}
	}
	
	public void onSoundHandler() {
		print("sound on / off");
		// Volume toggles between 0 and 1, so soundEnabled is saved as true exactly when sound is
		// on.
		if (AudioListener.volume == 0.0f) {
			AudioListener.volume = 1.0f;
		} else {
			AudioListener.volume = 0.0f;
		}
		
		updateSoundButtonGraphic();
		save.soundEnabled = AudioListener.volume == 1.0f;
		save.saveData();
	}
					
	public void pauseGame () {
		savedTimeScale = Time.timeScale;
		updateSoundButtonGraphic();
		Time.timeScale = 0.0f;		
	}
	
	public void resumeGame () {
		gameObject.SetActiveRecursively(false);
		// setHUD must have been called before this runs.
		HUD.SetActiveRecursively(true);
		Time.timeScale = savedTimeScale;		
	}

	public void setHUD(GameObject HUD){
		this.HUD = HUD;
	}

	// Update is called once per frame
	void Update()
	{
		Debug.Log("pause screen: "+enabled);	
		if (Input.GetKeyDown(KeyCode.Escape)) {
			resumeButtonHandler();
		}
		
	}
	
	public void resumeButtonHandler () {
		resumeGame();
	}
		
	public void mainButtonHandler () {
		print("MAIN");
		// Time.timeScale is global and carries into the next scene, so it is reset before loading.
		Time.timeScale = 1.0f;
		Application.LoadLevel("mainMenu");
	}
	
	public void characterButtonHandler () {
		print("CHARACTER");
		Time.timeScale = 1.0f;
		Application.LoadLevel("selectCharacterMenu");
	}

}
