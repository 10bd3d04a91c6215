/// <summary>
/// Saved state of one monster: bought or not, and its three upgrade levels.
/// </summary>
public class MonsterSaveData
{
	public bool unlocked;
	public int overdriveDurationLevel;
	public int overdriveSpeedLevel;
	public int lifeLevel;
}
