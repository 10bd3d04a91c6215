using UnityEngine;

/// <summary>
/// Runs in the editor too, so the fixed alpha shows while editing the scene.
/// </summary>
[ExecuteInEditMode]
public class HaxForceAlpha : MonoBehaviour
{
	public float alpha;
	protected Color color;
	
	protected tk2dSprite sprite;
	
	// Use this for initialization
	void Start ()
	{
		sprite = GetComponent<tk2dSprite>();
		color = sprite.color;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Writes only when the alpha differs, keeping the sprite's RGB and overriding alpha every
		// frame.
		if(sprite.color.a != alpha)
		{
			color = sprite.color;
			color.a = alpha;
			sprite.color = color;
		}
	}
}
