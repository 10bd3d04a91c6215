/*
 * Animates a label through "Loading", "Loading.", "Loading.." and "Loading...", using the text
 * field as the base word. updateText advances one step each time the timer passes 0.5 seconds, so
 * a full cycle takes about two seconds.
 */
using UnityEngine;

public class TLoadingText : MonoBehaviour {
	protected const float TIMER_TICK = 0.5f;
	protected float timer;
	protected tk2dTextMesh loadingText;
	protected int state; // 0 = "Loading" //1 = "Loading." //2 = "Loading.." //3 = "Loading..."
	
	public string text = "Loading";
	
	// Use this for initialization
	void Start () {
		state = 0;
		timer = 0f;
		loadingText = GetComponent<tk2dTextMesh>();
	}

	// Update is called once per frame
	public void Update () {
		updateText();
	}
	
	protected bool checkTimer()
	{
		timer += Time.deltaTime;
		if(timer > TIMER_TICK)
		{
			// Resetting to zero rather than subtracting the tick drops any overshoot, so each step
			// lasts at least half a second.
			timer = 0f;
			return true;
		}
		return false;
	}
	
	protected void setText(string newText)
	{
		if(loadingText != null && loadingText.text != newText)
		{
			loadingText.text = newText;
			loadingText.Commit();
		}
	}
	
	public void updateText()
	{
		switch(state)
		{
			case 0:
				if(checkTimer())
				{
					setText(text+"");
					state = 1;
				}
			break;
			case 1:
				if(checkTimer())
				{
					setText(text+".");
					state = 2;
				}
			break;
			case 2:
				if(checkTimer())
				{
					setText(text+"..");
					state = 3;
				}
			break;
			case 3:
				if(checkTimer())
				{
					setText(text+"...");
					state = 0;
				}
			break;
		}
	}
}
