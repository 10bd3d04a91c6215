using UnityEngine;

/// <summary>
/// The HUD's mana bar: fills with mana, is hidden when full (the super button shows instead) and
/// marks super mode while a super drains it.
/// </summary>
public class TSuperMetter : MonoBehaviour
{
	public bool superMode;
	
	protected tk2dSprite sprite;
	protected float maxSize;
	protected Vector3 scaleT;
	
	// Use this for initialization
	void Start ()
	{
		sprite = GetComponent<tk2dSprite>();
		// The full scale in the scene is the bar's maximum width; the bar starts empty.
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
		scaleT.x = currentValue * maxSize / maxValue;
		sprite.transform.localScale = scaleT;
	}
	
	public void enableBar (bool enabled)
	{
		renderer.enabled = enabled;
	}
}
