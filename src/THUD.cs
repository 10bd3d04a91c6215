/*
 * Routes the pause button and the Escape key into one handler that gives the pause screen this
 * HUD, shows that screen, hides the HUD and pauses the game.
 */
using UnityEngine;

public class THUD : MonoBehaviour { 

	protected TPauseScreen pauseScreen; 
	protected tk2dButton pauseButton;

	void Start() {
		// Passing true also searches inactive children, so a hidden pause screen is still found.
		pauseScreen = Camera.main.GetComponentsInChildren<TPauseScreen>(true)[0];
		pauseButton = transform.FindChild("PauseButton").GetComponent<tk2dButton>();
		pauseButton.targetObject = this.gameObject;
		pauseButton.messageName = "pauseButtonHandler";
	}
	
	public void pauseButtonHandler() { 
		if(pauseScreen!=null) { 
			pauseScreen.setHUD(this.gameObject); 
			pauseScreen.gameObject.SetActiveRecursively (true); 
			this.gameObject.SetActiveRecursively (false); 
			pauseScreen.pauseGame(); 
		} 
	} 
	void Update(){ 
		if(Input.GetKeyDown(KeyCode.Escape)) {
			pauseButtonHandler ();
		}
	}

}
