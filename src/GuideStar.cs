/*
 * Grows the object from zero scale back to its editor scale in 0.1 seconds with iTween, and gives
 * it a constant spin about the back axis.
 */
using UnityEngine;

public class GuideStar : MonoBehaviour {

	protected Vector3 savedSize;

	// Use this for initialization
	void Start ()
	{
		savedSize = transform.localScale;
		transform.localScale = Vector3.zero;

		rigidbody.angularVelocity = Vector3.back * 45f;
		renderer.enabled = true;

		iTween.ScaleTo(gameObject, iTween.Hash("x", savedSize.x, "y", savedSize.y, "z", savedSize.z, "time", 0.1f, "oncompletetarget", gameObject, "oncomplete", "completedIntroStarHandler"));
	}

	public void completedIntroStarHandler ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	void OnDestroy ()
	{
		iTween.Stop(gameObject);
	}
}
