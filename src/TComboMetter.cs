/*
 * Scales a bar horizontally to show a value's share of a maximum, starting from zero width.
 */
using UnityEngine;

public class TComboMetter : MonoBehaviour
{
	protected tk2dSprite sprite;
	protected float maxSize;
	protected Vector3 scaleT;
	
	// Use this for initialization
	void Start ()
	{
		sprite = GetComponent<tk2dSprite>();
		maxSize = transform.localScale.x;
		scaleT = new Vector3(0, sprite.transform.localScale.y, sprite.transform.localScale.z);
		
		sprite.transform.localScale = scaleT;
	}
	
	public void updateBar (float currentValue, float maxValue)
	{
		if(currentValue > maxValue)
		{
			currentValue = maxValue;
		}
		// Width is proportional to the value: with an editor width of 2, value 3 of max 6 gives x
		// = 1. Values above the max are clamped to full width.
		scaleT.x = currentValue * maxSize / maxValue;
		sprite.transform.localScale = scaleT;
	}
}
