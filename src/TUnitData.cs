/*
 * Pairs a unit's enemy destructor settings with its physics settings, serializable for the
 * inspector.
 */
using UnityEngine;

[System.Serializable]
public class TUnitData
{
	public TEnemyDestructorData enemyDestructorData;
	public FlixelPhysicsData flixelPhysicsData;
}
