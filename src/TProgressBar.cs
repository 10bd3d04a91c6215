using UnityEngine;

/// <summary>
/// The stage's progress bar: its sprite grows with the section the player stands on, full at the
/// last normal section.
/// </summary>
public class TProgressBar : MonoBehaviour
{
	protected tk2dSprite sprite;
	protected float maxSize;
	protected Vector3 scaleT;
	
	// Use this for initialization
	void Start ()
	{
		sprite = GetComponentInChildren<tk2dSprite>();
		maxSize = sprite.transform.localScale.x;
		scaleT = new Vector3(0, sprite.transform.localScale.y, sprite.transform.localScale.z);
		
		sprite.transform.localScale = scaleT;
	}
	
	public void updateBar (float sectionIndex, int lastNormalIndex)
	{
		// Loop sections past the last normal one keep the bar full.
		float progress = 1.0f;
		if(lastNormalIndex > 0 && sectionIndex < lastNormalIndex)
		{
			progress = sectionIndex / lastNormalIndex;
		}
		scaleT.x = progress * maxSize;
		sprite.transform.localScale = scaleT;
	}
}
