/// <summary>
/// Lazily created singleton carrying the chosen stage and monster from one scene to the next.
/// </summary>
public class GlobalData
{
	public int currentLevel;
	public CommonProperties levelProperties;
	public CommonSaveData levelData;
	public ECharacter currentCharacter;
	public ECharacter characterForBuy;
	public string nextIntroState = string.Empty;
	public bool shoppingScreen;
	
	protected static GlobalData _instance = null;
	
	private GlobalData() {}
	
	public static GlobalData instance() {
		if (_instance==null) {
			_instance = new GlobalData();
		}
		return _instance;
	}
}
