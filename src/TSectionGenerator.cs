/*
 * Produces successive level sections from the spawning pool at start points given by the caller.
 * On spawn it picks one prefab at random. A TSection prefab is spawned whole on every
 * instanceNextSection call, while a TCompoundSection prefab is spawned once and then drawn from
 * section by section. Each spawned section is linked back to this generator, and to the compound
 * when there is one, so it can compute sectionIndex. The compound is despawned along with the
 * generator.
 */
using UnityEngine;

public class TSectionGenerator : MonoBehaviour {
	
	public GameObject[] prefabs;

	protected GameObject currentPrefab;
	protected GameObject currentSectionPrefab;

	protected GameObject currentSection;
	protected GameObject currentCompound;

	protected TSection currentSectionScript;
	protected TCompoundSection currentCompoundScript;

	protected int _generatorIndex;
	protected bool compound;



	void OnSpawned () {
		currentSectionScript = null;
		currentCompoundScript = null;
		currentSection = null;
		if (prefabs.Length > 0){
			// Integer Random.Range excludes its maximum, so any index from 0 to Length-1 can be
			// picked.
			currentPrefab = prefabs[Random.Range(0, prefabs.Length)];

			if (currentPrefab.GetComponent<TSection>() != null){
				compound = false;
			}
			else if (currentPrefab.GetComponent<TCompoundSection>() != null){
				currentCompound = PoolManager.Pools["SpawningPool"].Spawn(currentPrefab.transform).gameObject;
				currentCompoundScript = currentCompound.GetComponent<TCompoundSection>();
				compound = true;
			}
		}
		// The index starts at 0 and is set afterwards through the generatorIndex property.
		_generatorIndex = 0;
	}

	void OnDespawned(){
		if (currentCompoundScript != null)
			PoolManager.Pools["SpawningPool"].Despawn(currentCompoundScript.transform);
	}
	
	void Awake () {
	
	}

	/// <summary>
	/// Moves the wanted start point back by the prefab's "starting" marker, so the marker lands on
	/// it rather than the pivot. With unit scale, wanting (20, 0, 0) with a marker at (3, 1, 0)
	/// spawns at (17, -1, 0).
	/// </summary>
	public Vector3 getStartOffset(GameObject sectionPrefab, Vector3 positionForStart){
		Transform startTransform = sectionPrefab.transform.FindChild("starting");
		if (startTransform != null){
			Vector3 startOffset = startTransform.localPosition;
			positionForStart.x -= startOffset.x;
			positionForStart.y -= startOffset.y;
			positionForStart.z -= startOffset.z;
			return positionForStart;
		}
		return positionForStart;
	}

	public GameObject instanceNextSection(Vector3 positionForStart){
		if (compound){
			// This returns null once the compound is exhausted, and the method then returns a null
			// section.
			currentSectionPrefab = currentCompoundScript.getSection();
			if (currentSectionPrefab!=null){
				positionForStart = getStartOffset(currentSectionPrefab, positionForStart);

				currentSection = PoolManager.Pools["SpawningPool"].Spawn(currentSectionPrefab.transform, positionForStart, Quaternion.identity).gameObject;
				currentSectionScript = currentSection.GetComponent<TSection>();

				if (currentSectionScript!=null){
					currentSectionScript.parentGenerator = this;
					currentSectionScript.parentCompound = currentCompoundScript;
					// getSection has already advanced count, so the section just taken sits at
					// count minus one.
					currentSectionScript.compoundIndex = currentCompoundScript.count-1;
				}
			}
			else {
				currentSection = null;
			}
		} else {
			// In single mode the same prefab is spawned on every call, and isEmpty always reports
			// true.
			positionForStart = getStartOffset(currentPrefab, positionForStart);

			currentSection = 	PoolManager.Pools["SpawningPool"].Spawn(currentPrefab.transform, positionForStart, Quaternion.identity).gameObject;
			currentSectionScript = 	currentSection.GetComponent<TSection>();
			//set the currentSection's sectionIndex
			currentSectionScript.parentGenerator = this;
		}

		return currentSection;
	}
	
	
	// Update is called once per frame
	void Update () {
	
	}

	protected void setOffset(Transform transform, Vector3 offset){

	}


	//GETTERS AND SETTERS
	public GameObject getCurrentSection(){
		return currentSection;
	}

	public bool isSectionReady(){
		// Returns false until a section script has been obtained.
		return currentSectionScript!=null ? currentSectionScript.isSectionReady() : false;
	}

	public bool isCompound(){
		return compound;
	}

	public bool isEmpty(){
		if (compound){
			return currentCompoundScript.isEmpty();
		}
		return true;
	}

	public void OnDestroy(){
	}

	public int generatorIndex{
		get
		{
			return _generatorIndex;
		}
		set
		{
			_generatorIndex = value;
		}
	}
}
