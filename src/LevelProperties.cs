/// <summary>
/// A stage: the scene it loads and the DNA multiplier of its rewards.
/// </summary>
[System.Serializable]
public class LevelProperties : CommonProperties
{
	public string nextScene = string.Empty;
	public float dnaMultiplicator = 1.0f;
}
