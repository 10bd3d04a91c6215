using UnityEngine;

/// <summary>
/// The HUD's mana bar: a combo-style bar that is hidden when full (the super button shows
/// instead) and marks super mode while a super drains it.
/// </summary>
public class TSuperMetter : TComboMetter
{
	public bool superMode;
	
	public void enableBar (bool visible)
	{
		renderer.enabled = visible;
	}
}
