/*
 * Represents one pooled level section. On spawn it recycles its TRecyclableObject children, clears
 * its links to a generator and compound, looks up its "starting" and "ending" child markers and
 * marks itself ready. Despawning clears the ready flag. TSectionGenerator sets the parent links
 * after spawning, and sectionIndex combines them into a fractional position.
 */
using UnityEngine;

public class TSection : MonoBehaviour {

	public GameObject prefab;

	protected Transform _start;
	protected Transform _end;

	protected bool sectionReady;
	protected TSectionGenerator _parentGenerator;
	protected TCompoundSection _parentCompound;
	/// <summary>
	/// This is the section's place within its compound. The generator sets it to the compound's
	/// count minus one.
	/// </summary>
	protected int _compoundIndex;

	// Use this for initialization
	void Awake () {
		sectionReady = false;
	}

	void Start(){
	}

	void OnSpawned(){
		restartComponents();

		_parentCompound = null;
		_parentGenerator = null;
		_compoundIndex = 0;

		setStartingAndEndingTransform();

		sectionReady = true;
	}

	void OnDespawned(){
		sectionReady = false;
	}

	//DON'T USE UNITY'S SendMessage NON GENERIC METHOD!!!!! TOO SLOWWW!!!
	public void restartComponents(){
		// When no prefab is assigned, the children are not recycled.
		if (prefab==null)
			return;

		TRecyclableObject[] recyclableObjectsScript = GetComponentsInChildren<TRecyclableObject>();
		for (int i=0; i<recyclableObjectsScript.Length; i++){
			recyclableObjectsScript[i].recycle();
		}
	}

	public void resetObjectsOnPlayerDeath(){
		// Passing true includes inactive children, so platforms that were deactivated are reset
		// too.
		TFallingPlatform[] fallingPlatformScript  = GetComponentsInChildren<TFallingPlatform>(true);
		for (int i=0; i<fallingPlatformScript.Length; i++){
			fallingPlatformScript[i].resetPlatform();
		}

		TPlatformDestructor[] platformDestructorScript  = GetComponentsInChildren<TPlatformDestructor>(true);
		for (int i=0; i<platformDestructorScript.Length; i++){
			platformDestructorScript[i].resetPlatform();
		}
	}




	protected void setStartingAndEndingTransform(){
		// Either marker is null if no direct child has that name, and the getters then return
		// null.
		_start = transform.FindChild("starting");
		_end = transform.FindChild("ending");
	}

	protected void setPivotAtStartingPoint(){
		Vector3 startingPoint = new Vector3();
		// Each direct child is shifted by the start marker's local position in world space. For
		// example, a start at local (2, 0, 0) moves every child 2 units along -x.
		startingPoint = new Vector3(_start.localPosition.x, _start.localPosition.y, _start.localPosition.z);

		for (int i=0; i<transform.childCount; i++){
			Transform child = transform.GetChild(i);
			child.position = new Vector3(child.position.x - startingPoint.x, child.position.y - startingPoint.y, child.position.z - startingPoint.z);
		}

	}

	public Transform getStart(){
		return _start;
	}

	public Transform getEnd(){
		return _end;
	}

	public bool isSectionReady(){
		return sectionReady;
	}

	// Update is called once per frame
	void Update () {
	
	}



	//GETTERS AND SETTERS
	public TCompoundSection parentCompound{
		get{
			return _parentCompound;
		}
		set
		{
			_parentCompound = value;
		}
	}

	public int compoundIndex{
		get{
			return _compoundIndex;
		}
		set
		{
			_compoundIndex = value;
		}
	}

	public TSectionGenerator parentGenerator{
		get{
			return _parentGenerator;
		}
		set
		{
			_parentGenerator = value;
		}
	}

	public float sectionIndex{
		get{
			if (_parentGenerator != null && _parentCompound != null){
				// A compound's sections spread evenly above the generator index. For example,
				// generator 3 with 4 sections and compoundIndex 1 gives 3.25.
				return parentGenerator.generatorIndex + ((float)_compoundIndex)/_parentCompound.sections.Length;
			}
			else if (_parentGenerator != null){
				return _parentGenerator.generatorIndex;
			}
			return 0;
		}
	}
}
