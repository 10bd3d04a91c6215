using UnityEngine;

public class TCurrentDNA : MonoBehaviour
{
	protected tk2dTextMesh currentDna;
	protected SaveDataManager save;
	protected string s;
	
	// Use this for initialization
	void Start ()
	{
		currentDna = GetComponent<tk2dTextMesh>();
		save = SaveDataManager.instance();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Rebuilds the mesh only when the count changes, since Commit is the costly step.
		if(currentDna.text != "x" + save.dna)
		{
			currentDna.text = "x" + save.dna;
			currentDna.Commit();
		}
	}
}
