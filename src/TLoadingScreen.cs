/*
 * Sets up the loading screen's tip. Start finds the "ImageTip" sprite and "InfoText" children and,
 * based on the current character, plays a matching animation and shows a hint; an unknown
 * character falls back to the naga animation with a "Character not found." message.
 */
using UnityEngine;

public class TLoadingScreen : MonoBehaviour {
	protected tk2dAnimatedSprite sprite;
	protected tk2dTextMesh infoText;
	protected GlobalData data;
	
	// Use this for initialization
	void Start () {
	
		data = GlobalData.instance();
		sprite = transform.Find("ImageTip").GetComponent<tk2dAnimatedSprite>();
		infoText = transform.Find("InfoText").GetComponent<tk2dTextMesh>();
		
		switch(data.currentCharacter)
		{
			case ECharacter.CHARACTER_DINO:
				setAnimation ("dino");
				setText ("Walter's overdrive can\ngo through everything.");
			break;
			case ECharacter.CHARACTER_NAGA:
				setAnimation ("naga");
				setText( "Jump higher while\nattacking.");
			break;
			case ECharacter.CHARACTER_FLY:
				setAnimation ("fly");
				setText ("You can jump up to\n3 times with Tommy.");
			break;
			default:
				setAnimation ("naga");
				setText ("Character not found.");
				print ("Error: Character not found");
			break;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	protected void setAnimation(string animationName)
	{
		// Play is skipped when the clip is already current, so a running animation is not
		// restarted; a missing sprite is ignored.
		if(sprite != null && sprite.anim.GetClipIdByName(animationName) != sprite.clipId)
		{
			sprite.Play(animationName);	
		}
	}
	
	protected void setText(string text)
	{
		if(infoText != null && infoText.text != text)
		{
			infoText.text = text;
			infoText.Commit();
		}
	}
}
