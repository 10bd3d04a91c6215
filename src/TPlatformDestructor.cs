/*
 * A destructible platform piece. When a platformDestroyerHitbox touches it, it spawns a pooled
 * explosion, scores points and combo points taken from the UnitDataManager prefab, counts as one
 * enemy and deactivates itself, and resetPlatform brings it back.
 */
using UnityEngine;

public class TPlatformDestructor : MonoBehaviour {

	protected GameObject explosionPrefab;
	protected TPlayer playerScript;
	protected bool alive;
	protected int comboPoints = 100;
	protected int points = 10;

	void Start () {
		// The data manager is read from the Resources prefab, not from a scene object.
		TUnitDataManager dataManager = ((GameObject)Resources.Load("Prefabs/Units/UnitDataManager")).GetComponent<TUnitDataManager>();
        explosionPrefab = ((GameObject)Resources.Load("Prefabs/General/Explosion"));
		playerScript = GameObject.Find("Player").GetComponent<TPlayer>();

		points = dataManager.destroyablePlatformsPoints;
		comboPoints = dataManager.destroyablePlatformsComboPoints;
		alive = true;
	}
	
	void Update () {
	
	}


	public void resetPlatform() {
		if (!alive) {
			alive = true;
			gameObject.SetActiveRecursively(true);
		}
	}
	public void OnTriggerEnter(Collider other)
	{
		// alive stops a second contact from scoring again before a reset.
		if (alive && other.CompareTag("platformDestroyerHitbox")) {
			destroyObject();
		}
	}
	public void destroyObject()
	{
		// The small negative z offset draws the explosion slightly in front.
		createExplosion (0, 0, -0.01f);
		playerScript.addScore(points, comboPoints);
		gameObject.SetActiveRecursively(false);
		playerScript.addOneEnemy();
		alive= false;
	}
	public void createExplosion(float offsetX, float offsetY, float offsetZ) {
		if (explosionPrefab != null)
		{
			Transform explosion = PoolManager.Pools["SpawningPool"].Spawn(explosionPrefab.transform);
			explosion.position = new Vector3(transform.position.x + offsetX, transform.position.y + offsetY, transform.position.z + offsetZ);
			explosion.localScale = new Vector3(3, 3, 1);
		}
	}
}
