/*
 * Warning marker placed on the main camera at a fixed local x and z; every physics step moves it
 * to the player's character height, and the TPlayer is found by name once and cached.
 */
using UnityEngine;

public class TKamikazeWarning : MonoBehaviour {
	
	protected TPlayer player;
	
	protected bool alive;
	
	private void OnSpawned() {
		alive = true;
	}
	
	public void setWithCamera() {
		transform.parent = Camera.main.transform;
		Vector3 pos = transform.localPosition;
		pos.x = 4.44f;
		pos.y = getPlayer().character.transform.position.y;
		pos.z = 9.9f;
		transform.localPosition = pos;
	}
	
	private void OnDespawned() {
		
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void FixedUpdate () {
		Vector3 pos = transform.position;
		pos.y = getPlayer().character.transform.position.y;
		transform.position = pos;
	}
	
	private TPlayer getPlayer() {
		if(player==null) {
			player = GameObject.Find("Player").GetComponent<TPlayer>();
		}
		return player;
	}
}
