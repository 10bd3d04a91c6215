using UnityEngine;

/// <summary>
/// Prefab component holding the upgrade costs for each character.
/// </summary>
public class UpgradePropertiesManager : MonoBehaviour {
	
	public UpgradeProperties dino;
	public UpgradeProperties naga;
	public UpgradeProperties fly;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
