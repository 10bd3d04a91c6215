/*
 * Holds one inspector-editable TUnitData per unit kind, plus the points and combo points given for
 * destroyable platforms (100 and 10 by default).
 */
using UnityEngine;

public class TUnitDataManager : MonoBehaviour
{
	public TUnitData bigBuildingData;
	public TUnitData busData;
	public TUnitData electrifiedWallData;
	public TUnitData mecaData;
	public TUnitData airMineData;
	public TUnitData helicopterData;
	public TUnitData kamikazeJetData;
	public TUnitData mediumBuildingData;
	public TUnitData smallBuildingData;
	public TUnitData statueData;
	public TUnitData tankData;
	public TUnitData flyingCityData;
	
	public int destroyablePlatformsPoints = 100;
	public int destroyablePlatformsComboPoints = 10;
}
