using UnityEngine;

/// <summary>
/// Sits on the LevelDataManager prefab and holds the stages of every mode.
/// </summary>
public class LevelPropertiesManager : MonoBehaviour
{
	public LevelProperties[] levelsNormal;
	public LevelProperties[] levelsSurvival;
	public WorldProperties[] worldsChallenge;
}
