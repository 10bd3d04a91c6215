/*
 * Drives one upgrade row of the upgrade menu for the current character; upgradeType picks
 * overdrive duration, overdrive fill rate or life. Start reads the character's cost table from the
 * UpgradePropertiesManager prefab and its save record, then sizes the red and yellow bars and
 * writes the next cost. Each upgrade handler either spends DNA, raises the saved level, refreshes
 * the row and saves, or opens the need-more-DNA screen through TMenuUpgrade when DNA is short.
 */
using UnityEngine;

public class UpgradeBarScript : MonoBehaviour {
	
	protected int _currentUpgrade;
	protected GlobalData data;
	
	public EUpgradeType upgradeType;
	
	protected UpgradePropertiesManager upgradeManager;
	
	protected GameObject redBar;
	protected GameObject yellowBar;
	protected tk2dTextMesh upgradeRequirement;
	
	protected UpgradeProperties upgrade;
	
	protected Vector3 yellowScale;
	protected Vector3 redScale;
	
	private SaveDataManager saveDataManager;
	private MonsterSaveData monsterSaveData;
	
	public GameObject manager;
	
	protected TMenuUpgrade menuUpgradeScript;
	
	public Vector3 positionCameraUpgradeScreen;
	public Vector3 positionCameraBuyScreen;

	// Use this for initialization
	void Start () {
		
		data = GlobalData.instance ();
		
		saveDataManager = SaveDataManager.instance ();
		
		// The component is read straight from the loaded prefab, so costs come from the prefab's
		// inspector values without creating an instance.
		upgradeManager = (Resources.Load("Prefabs/Globals/UpgradePropertiesManager") as GameObject).GetComponent<UpgradePropertiesManager>();

		redBar = TUtils.findChild(gameObject, "Red");
		yellowBar = TUtils.findChild(gameObject, "Yellow");
		upgradeRequirement = TUtils.findChild(gameObject, "upgradeRequirement").GetComponent<tk2dTextMesh>();
		
		yellowScale = Vector3.one;
		redScale = Vector3.one;
		
		// Only the three listed characters get a cost table and save record here.
		switch(data.currentCharacter)
		{
		case ECharacter.CHARACTER_DINO:
			upgrade = upgradeManager.dino;
			monsterSaveData = saveDataManager.dino;
			break;
		case ECharacter.CHARACTER_NAGA:
			upgrade = upgradeManager.naga;
			monsterSaveData = saveDataManager.naga;
			break;
		case ECharacter.CHARACTER_FLY:
			upgrade = upgradeManager.fly;
			monsterSaveData = saveDataManager.fly;
			break;
		}
		
		// manager must be assigned in the inspector and carry a TMenuUpgrade, which the handlers
		// use for the need-more-DNA screen.
		menuUpgradeScript = manager.GetComponent<TMenuUpgrade>(); 
		
		updateYellowBarValues();
		updateRedBarValues();
		updateRequirement();
	}
	
	public void updateRequirement()
	{
		switch (upgradeType)
		{
			case EUpgradeType.UPGRADE_OVERDRIVE_DURATION:
				// The saved level indexes the cost array. A level below the array length shows
				// that level's cost, rounded; at the length the upgrade is maxed, so the yellow
				// bar is hidden and "Maxed Out" is shown.
				if (monsterSaveData.overdriveDurationLevel < upgrade.overdriveDurationRequirement.Length)
				{
					upgradeRequirement.text = "x" + Mathf.RoundToInt (upgrade.overdriveDurationRequirement[monsterSaveData.overdriveDurationLevel]);
				}
				else
				{
					yellowBar.renderer.enabled = false;
					upgradeRequirement.text = "Maxed Out";
				}
				break;
			case EUpgradeType.UPGRADE_OVERDRIVE_FILL_RATE:
				if (monsterSaveData.overdriveSpeedLevel < upgrade.overdriveSpeedRequirement.Length)
				{
					upgradeRequirement.text = "x" + Mathf.RoundToInt (upgrade.overdriveSpeedRequirement[monsterSaveData.overdriveSpeedLevel]);
				}
				else
				{
					yellowBar.renderer.enabled = false;
					upgradeRequirement.text = "Maxed Out";
				}
				break;
			case EUpgradeType.UPGRADE_LIFE:
				if (monsterSaveData.lifeLevel < upgrade.lifeRequirement.Length)
				{
					upgradeRequirement.text = "x" + Mathf.RoundToInt (upgrade.lifeRequirement[monsterSaveData.lifeLevel]);
				}
				else
				{
					yellowBar.renderer.enabled = false;
					upgradeRequirement.text = "Maxed Out";
				}
				break;
			default:
				// An unknown upgrade type shows a placeholder cost of x999.
				upgradeRequirement.text = "x" + 999;
				print ("Error: Upgrade type not found" + upgradeType);
				break;
		}
		upgradeRequirement.Commit();
	}
	
	public void updateYellowBarValues()
	{
		switch(upgradeType)
		{
			case EUpgradeType.UPGRADE_OVERDRIVE_DURATION:
				// Bar width is the level divided by the level count: level 2 of 5 gives 0.4, and a
				// maxed upgrade gives 1.
				yellowScale.x = monsterSaveData.overdriveDurationLevel *1.0f/ upgrade.overdriveDurationRequirement.Length;
				break;
			case EUpgradeType.UPGRADE_OVERDRIVE_FILL_RATE:
				yellowScale.x = monsterSaveData.overdriveSpeedLevel *1.0f/ upgrade.overdriveSpeedRequirement.Length;
				break;
			case EUpgradeType.UPGRADE_LIFE:
				yellowScale.x = monsterSaveData.lifeLevel *1.0f/ upgrade.lifeRequirement.Length;
				break;
			default:
				yellowScale.x = 0.0f;
				print ("Error: Upgrade type not found" + upgradeType);
				break;
		}
		yellowBar.transform.localScale = yellowScale;
	}
	
	/// <summary>
	/// Uses the same level-over-count width as updateYellowBarValues.
	/// </summary>
	public void updateRedBarValues()
	{
		switch(upgradeType)
		{
			case EUpgradeType.UPGRADE_OVERDRIVE_DURATION:
				redScale.x = monsterSaveData.overdriveDurationLevel *1.0f/ upgrade.overdriveDurationRequirement.Length;
				break;
			case EUpgradeType.UPGRADE_OVERDRIVE_FILL_RATE:
				redScale.x = monsterSaveData.overdriveSpeedLevel *1.0f/ upgrade.overdriveSpeedRequirement.Length;
				break;
			case EUpgradeType.UPGRADE_LIFE:
				redScale.x = monsterSaveData.lifeLevel *1.0f/ upgrade.lifeRequirement.Length;
				break;
			default:
				redScale.x = 0.0f;
				print ("Error: Upgrade type not found" + upgradeType);
				break;
		}
		redBar.transform.localScale = redScale;
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Persists the current save data, then redraws the yellow bar from it.
	/// </summary>
	public void onApplyHandler()
	{
		saveDataManager.saveData ();
		updateYellowBarValues();
	}
	
	public void onUpgradeOverdriveDurationHandler()
	{
		// Checks run in order: the level must be below the maximum, then DNA must cover that
		// level's cost. The cost is cast to int before it is taken from DNA.
		if (monsterSaveData.overdriveDurationLevel < upgrade.overdriveDurationRequirement.Length)
		{
			if (saveDataManager.dna >= upgrade.overdriveDurationRequirement[monsterSaveData.overdriveDurationLevel])
			{
				if (monsterSaveData.overdriveDurationLevel + 1 <= upgrade.overdriveDurationRequirement.Length)
				{
					saveDataManager.dna -= (int)upgrade.overdriveDurationRequirement[monsterSaveData.overdriveDurationLevel];
					// The level is raised before the refresh calls so they read the new level and
					// next cost; saving last persists both the spent DNA and the new level.
					monsterSaveData.overdriveDurationLevel++;
					
					updateRequirement();
					updateRedBarValues();
					updateYellowBarValues();
					saveDataManager.saveData ();
				}
			}
			else
			{
				// Shortfall example: a cost of 300 with 120 DNA shows 180 missing; shoppingScreen
				// is then set in GlobalData.
				int amountMissing = (int)upgrade.overdriveDurationRequirement[monsterSaveData.overdriveDurationLevel] - saveDataManager.dna;
				print (monsterSaveData.overdriveDurationLevel);
				print ("Overlay screen shazaam!");
				
				menuUpgradeScript.createNeedMoreDNAScreen( "It seems you need " + amountMissing + " more DNA vials\nfor that upgrade.\n\nWould you like to buy some DNA vials?");
				GlobalData.instance().shoppingScreen = true;
			}
		}
	}
	
	public void onUpgradeOverdriveFillRateHandler()
	{
		// Same flow as the overdrive duration handler, using overdriveSpeedLevel and
		// overdriveSpeedRequirement.
		if (monsterSaveData.overdriveSpeedLevel < upgrade.overdriveSpeedRequirement.Length)
		{
			if (saveDataManager.dna >= upgrade.overdriveSpeedRequirement[monsterSaveData.overdriveSpeedLevel])
			{
				if (monsterSaveData.overdriveSpeedLevel + 1 <= upgrade.overdriveSpeedRequirement.Length)
				{
					saveDataManager.dna -= (int)upgrade.overdriveSpeedRequirement[monsterSaveData.overdriveSpeedLevel];
					monsterSaveData.overdriveSpeedLevel++;
					
					updateRequirement();
					updateRedBarValues();
					updateYellowBarValues();
					saveDataManager.saveData ();
				}
			}
			else
			{
				int amountMissing = (int)upgrade.overdriveSpeedRequirement[monsterSaveData.overdriveSpeedLevel] - saveDataManager.dna;
				print (monsterSaveData.overdriveSpeedLevel);
				print ("Overlay screen shazaam!");
				
				menuUpgradeScript.createNeedMoreDNAScreen( "It seems you need " + amountMissing + " more DNA vials\nfor that upgrade.\n\nWould you like to buy some DNA vials?");
				GlobalData.instance().shoppingScreen = true;
			}
		}
	}
	
	public void onUpgradeLifeHandler()
	{
		// Same flow again, for lifeLevel and lifeRequirement.
		if (monsterSaveData.lifeLevel < upgrade.lifeRequirement.Length)
		{
			if (saveDataManager.dna >= upgrade.lifeRequirement[monsterSaveData.lifeLevel])
			{
				if (monsterSaveData.lifeLevel + 1 <= upgrade.lifeRequirement.Length)
				{
					saveDataManager.dna -= (int)upgrade.lifeRequirement[monsterSaveData.lifeLevel];
					monsterSaveData.lifeLevel++;
					
					updateRequirement();
					updateRedBarValues();
					updateYellowBarValues();
					saveDataManager.saveData ();
				}
			}
			else
			{
				int amountMissing = (int)upgrade.lifeRequirement[monsterSaveData.lifeLevel] - saveDataManager.dna;
				print (monsterSaveData.lifeLevel);
				print ("Overlay screen shazaam!");
				
				menuUpgradeScript.createNeedMoreDNAScreen( "It seems you need " + amountMissing + " more DNA vials\nfor that upgrade.\n\nWould you like to buy some DNA vials?");
				GlobalData.instance().shoppingScreen = true;
			}
		}
	}
	
	public int currentUpgrade
	{
		get { return _currentUpgrade; }
		set
		{
			// Values at or above the overdrive duration level count are ignored, whatever
			// upgradeType is.
			if(value < upgrade.overdriveDurationRequirement.Length)
			{
				_currentUpgrade = value;
			}
		}
	}
}
