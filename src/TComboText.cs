/*
 * Plays a pooled combo text through fixed stages. init shrinks it from scale 4 to 2 in 0.25
 * seconds, then the animation "anim" plays. It stays on screen about a second, flattens to zero
 * height over 1 second, and despawns itself to the SpawningPool. Update drives the middle stages;
 * iTween callbacks drive the rest.
 */
using UnityEngine;

public class TComboText : MonoBehaviour
{
	protected tk2dAnimatedSprite sprite;

	public enum ETextState {INIT, WAITING_ANIMATION, WAITING_ON_SCREEN, DO_NOTHING}
	
    protected const float INTRO_ANIMATION_TICK = 0.25f;
	protected const float WAITING_TICK = 1f;
	protected const float END_ANIMATION_TICK = 1f;
	
	protected ETextState state;
	protected float waitingTime;
	
	void Start ()
	{
		sprite = GetComponent<tk2dAnimatedSprite>();
		// Idle until init is called; INIT also waits, because the intro tween's callback moves the
		// state on.
		state = ETextState.DO_NOTHING;
	}
	
	void Update ()
	{
		
		switch(state)
		{
			case 	ETextState.INIT: break;
			case 	ETextState.WAITING_ANIMATION:
						if(!sprite.isPlaying())
						{
							state = ETextState.WAITING_ON_SCREEN;
							waitingTime = 0;
						}
			break;
			case	ETextState.WAITING_ON_SCREEN:
						waitingTime += Time.deltaTime;
						if(waitingTime > WAITING_TICK)
						{
							state = ETextState.DO_NOTHING;
							iTween.ScaleTo(gameObject, iTween.Hash("x", 4f, "y", 0f, "z", 4f, "time", END_ANIMATION_TICK, "oncompletetarget", gameObject, "oncomplete", "completedEndHandler"));
							
						}
			break;
		}
	}
	
	public void kill ()
	{
		state = ETextState.DO_NOTHING;
		PoolManager.Pools["SpawningPool"].Despawn(transform);
	}

	public void init ()
	{
		transform.localScale = Vector3.one * 4;
		state = ETextState.INIT;
		
		iTween.ScaleTo(gameObject, iTween.Hash("x", 2f, "y", 2f, "z", 2f, "time", INTRO_ANIMATION_TICK, "oncompletetarget", gameObject, "oncomplete", "completedIntroHandler"));
	}
	
	public void completedIntroHandler ()
	{
		sprite.Play("anim");
		state = ETextState.WAITING_ANIMATION;
	}
	
	public void completedEndHandler ()
	{
		kill();
	}
}
