using UnityEngine;

/// <summary>
/// Serializable so these settings can be edited in the inspector on the component that holds them.
/// </summary>
[System.Serializable]
public class TEnemyDestructorData {
	
    //the points this enemy releases after die
    public GameObject scorePrefab;

    //the crystal this enemy releases after die
    public GameObject crystalPrefab;
	
	//the addition of the points per every 10 enemies killed
	public int points = 100;
	
	//the addition every 10 enemies killed
	public int comboIncrement = 1;
	
	//the amount of enemies needed to increment combo
	public int comboPoints = 10;

	//the contanct non-spawneable smoke explosion! prefab that will 
    //be instantiate in this enemy position when it dies
    public GameObject explosionPrefab;

    //the prefab that will be instantiated 
    //in this enemy position when it dies (as ATOMIC explosion)
    public GameObject explosionAtomicPrefab;

    //the prefab to be instantiated when the bomb shoots or explodes
    public GameObject explosionBombPrefab;
    //the bomb sound prefab
    public AudioSource explosionBombSoundPrefab;
	
	/// <summary>
	/// Local offset applied where the atomic explosion spawns; by default 0.75 units up.
	/// </summary>
	public Vector3 explosionAtomicOffset = new Vector3(0.0f, 0.75f, 0.0f);

    //the prefab of the explosion particle
    public GameObject explosionParticlePrefab;

    //the angular velocity of the enemy 
    //when they fly apart from the destruction
    public float minAngularVelocity = 5.0f;
    /// <summary>
    /// Random spin is chosen between min and max; keep min at or below max.
    /// </summary>
    public float maxAngularVelocity = 10.0f;
    
    //the horizontal velocity of the enemy 
    //when they fly apart from the destruction
    public float minVelocityX = 20.0f;
    public float maxVelocityX = 40.0f;

    //the minumun and maximun velocity of the enemy 
    //when they fly apart from the destruction
    public float minVelocityY = 15.0f;
    public float maxVelocityY = 30.0f;
	
	//the kind of death the enemy will do
	public EDeathType deathType = EDeathType.DEATH_TYPE_NORMAL;
	
	//the type of death the enemy will perform (deprecated)
	public TEnemyDestructor.EExplosionType explosionType = TEnemyDestructor.EExplosionType.EXPLOSION_TYPE_FLYING;
	
	//The mana drop value
	public float manaDrop = 10.0f;
}
