using UnityEngine;

public class RandomFrame : MonoBehaviour {
	protected	tk2dAnimatedSprite	sprite;
	// Use this for initialization
	void Start () {
		sprite = GetComponent<tk2dAnimatedSprite> ();
		// The integer Random.Range excludes its maximum, so frameIndex indexes a frame of the current clip.
		int frameIndex = Random.Range(0,sprite.anim.clips[sprite.clipId].frames.Length);
		sprite.SwitchCollectionAndSprite(sprite.anim.clips[sprite.clipId].frames[frameIndex].spriteCollection,sprite.anim.clips[sprite.clipId].frames[frameIndex].spriteId);
		}
	
	// Update is called once per frame
	void Update () {
	
	}
}
