using UnityEngine;

public class THitboxTop : MonoBehaviour {

	protected TCharacter characterScript;

	// Use this for initialization
	void Start () {
		// Needs TCharacter on the parent at Start; otherwise the field is null.
		characterScript = transform.parent.GetComponent<TCharacter>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	public void OnTriggerEnter(Collider other){
	}
}
