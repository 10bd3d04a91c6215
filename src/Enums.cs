/// <summary>
/// Enumerations for characters, death causes (including alive), quality tiers from fastest to
/// fantastic, and upgrade kinds; values count up from zero in declaration order.
/// </summary>
public enum ECharacter
{
	CHARACTER_NONE,
	CHARACTER_DINO,
	CHARACTER_NAGA,
	CHARACTER_FLY,
	CHARACTER_HYDRA,
	CHARACTER_BEAR
}

public enum EDeathType
{
	DEATH_TYPE_ALIVE,
	DEATH_TYPE_NORMAL,
	DEATH_TYPE_ELECTRIFIED,
	DEATH_TYPE_HOLE
}

public enum EQualitySettings
{
    FASTEST,
    FAST,
    SIMPLE,
    GOOD,
    BEAUTIFUL,
    FANTASTIC
}

public enum EUpgradeType
{
	UPGRADE_OVERDRIVE_DURATION,
	UPGRADE_OVERDRIVE_FILL_RATE,
	UPGRADE_LIFE,
}
