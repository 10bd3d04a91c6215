/// <summary>
/// Saved progress for one level.
/// </summary>
public class LevelSaveData : CommonSaveData
{
	public bool perfect;
}
