/*
 * Tints a pooled tk2d sprite half-transparent. Once it is given a sprite to mimic, it copies that
 * sprite's position plus an offset, its scale, its collection and its frame every frame. Spawning
 * resets the scale, and despawning drops the mimicked sprite so a reused instance stops following
 * the old one.
 */
using UnityEngine;

public class TCageEffect : MonoBehaviour {

	protected tk2dSprite sprite;
	protected Color color;
	protected tk2dSprite spriteToMimic;
	protected Vector3 offset;

	// Use this for initialization
	void Awake () {
		sprite = GetComponent<tk2dSprite>();
		// Alpha stays at 0.5, because every setter below changes only r, g and b.
		color = new Color(1,1,1,0.5f);



		spriteToMimic = null;
	}

	void FixedUpdate () {
	}

	void OnSpawned(){
		if (sprite.transform.localScale != Vector3.one)
			sprite.transform.localScale = Vector3.one;
	}

	void OnDespawned(){
		spriteToMimic = null;
	}

	public void setRandomColor(){
		// Each channel is drawn from 0.25 to 1, so a random tint is never close to black.
		color.r = Random.Range(0.25f,1);
		color.g = Random.Range(0.25f,1);
		color.b = Random.Range(0.25f,1);

		sprite.color = color;
	}

	public void setBlackColor(){
		color.r = 0;
		color.g = 0;
		color.b = 0;

		sprite.color = color;
	}

	public void setColor(float r, float g, float b){
		color.r = r;
		color.g = g;
		color.b = b;
		
		sprite.color = color;
	}

	public void setSpriteToFollow(tk2dSprite spriteToFollow, Vector3 offset){
		spriteToMimic = spriteToFollow;
		this.offset = offset;
	}

	public void setFrame(tk2dSpriteCollectionData collection, int spriteId){
		sprite.collection = collection;
		sprite.spriteId = spriteId;
	}

	void Update(){
		if (spriteToMimic != null){
			// Each property is written only when it differs from the mimicked sprite. Position is
			// compared after removing the offset.
			if (transform.position - offset != spriteToMimic.transform.position)
				transform.position = spriteToMimic.transform.position + offset;
			if (transform.localScale != spriteToMimic.transform.localScale)
				transform.localScale = spriteToMimic.transform.localScale;
			if (sprite.collection != spriteToMimic.collection)
				sprite.collection = spriteToMimic.collection;
			if (sprite.spriteId != spriteToMimic.spriteId)
				sprite.spriteId = spriteToMimic.spriteId;
		}

	}
}
