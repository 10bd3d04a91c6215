/*
 * Hands out its section prefabs in array order, one per getSection call, then returns null.
 * Spawning resets count to zero.
 */
using UnityEngine;

public class TCompoundSection : MonoBehaviour {

	public GameObject[] sections;
	public int count;

	public GameObject getSection(){
		if (isEmpty()){
			return null;
		}
		GameObject returnSection = sections[count];
		count++;
		return returnSection;
	}

	void OnSpawned(){
		count = 0;
	}

	void OnDespawned(){
	}

	public bool isEmpty(){
		return count >=  sections.Length;
	}

	// Use this for initialization
	void Awake () {
	
	}
}
