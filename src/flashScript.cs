using UnityEngine;
using System.Collections;

public class FlashScript : MonoBehaviour {
	
	/******************************************
	 * final fade flash
	 ******************************************/	
	protected tk2dSprite flashSprite;
	/// <summary>
	/// Working copy of the sprite colour; Color is a struct, so alpha edits only take effect once
	/// it is assigned back to the sprite.
	/// </summary>
	protected Color spriteColor;

	void Start () 
	{
		flashSprite = GetComponent<tk2dSprite>();
		// Captures the sprite's starting RGB so that later flashes change only the alpha.
		spriteColor = flashSprite.color;
	}

	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Runs a flash in three phases: fade in, hold, fade out. For example, (0.2, 0.5, 0.3) shows
	/// the sprite for about one second in total.
	/// </summary>
	public void flashScreen(float durationStart, float durationSolid, float durationEnd){
		flashSprite.renderer.enabled = true;
		spriteColor.a = 0;
		flashSprite.color = spriteColor;
		// Stops any fade-in, hold or fade-out still running on the sprite, so the old flash no
		// longer drives the alpha.
		iTween.Stop (flashSprite.gameObject);
		StopAllCoroutines();
		// iTween passes one completion parameter, so both remaining durations travel packed in a
		// Vector2.
		Vector2 args = new Vector2(durationSolid, durationEnd);
		iTween.ValueTo(flashSprite.gameObject, iTween.Hash(
			"from", 0.0f,
			"to", 1.0f,
			"time", durationStart,
			"onupdatetarget", gameObject,
			"onupdate", "updateFlashHandler",
			"oncompletetarget", gameObject,
			"oncomplete", "completedFlashStartHandler",
			"oncompleteparams", args
		));
	}
	
	public IEnumerator solidFlash(float durationSolid, float durationEnd){
		yield return new WaitForSeconds(durationSolid);
		iTween.ValueTo(flashSprite.gameObject, iTween.Hash(
			"from", 1.0f,
			"to", 0.0f,
			"time", durationEnd,
			"onupdatetarget", gameObject,
			"onupdate", "updateFlashHandler",
			"oncompletetarget", gameObject,
			"oncomplete", "completedFlashEndHandler"
		));
	}

	public void updateFlashHandler(float alpha) {
		spriteColor.a = alpha;
		flashSprite.color = spriteColor;
	}
	
	/// <summary>
	/// x is the hold time and y is the fade-out time, as packed in flashScreen.
	/// </summary>
	public void completedFlashStartHandler(Vector2 args){

		StartCoroutine (solidFlash (args.x, args.y));
	}
	
	public void completedFlashEndHandler() {
		// Hides the sprite and leaves the alpha at zero, ready for the next flash.
		flashSprite.renderer.enabled = false;
		spriteColor.a = 0;
		flashSprite.color = spriteColor;
	}
}
