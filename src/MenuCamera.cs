using UnityEngine;

/// <summary>
/// Empty placeholder; it has no behaviour.
/// </summary>
public class MenuCamera : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
