/*
 * Common properties of a world, plus the LevelProperties of each of its levels.
 */
using UnityEngine;

[System.Serializable]
public class WorldProperties : CommonProperties
{
	public LevelProperties[] levels;	
}
