/*
 * Per-character upgrade costs, indexed by the current level; each array's length sets how many
 * levels that upgrade has.
 */
using UnityEngine;

[System.Serializable]
public class UpgradeProperties {
	public float unlockRequirement;
	public float[] overdriveDurationRequirement = new float[5];
	public float[] overdriveSpeedRequirement = new float[5];
	public float[] lifeRequirement = new float[3];
}
