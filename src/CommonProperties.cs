using UnityEngine;

/// <summary>
/// Design data shared by levels and worlds: name, image, unlock price and medal scores.
/// </summary>
[System.Serializable]
public class CommonProperties
{
	public string name = string.Empty;
	public GameObject worldImage;
	public int dnaRequired;
	public int scoreBronze;
	public int scoreSilver;
	public int scoreGold;
	public int scoreDeveloper;
	public int medalsBronzeRequired;
	public int medalsSilverRequired;
	public int medalsGoldRequired;
	
	/// <summary>
	/// The medals needed to open this entry, counted as one type like SaveDataManager.totalMedalsAsOneType.
	/// </summary>
	public int getMedalRequirementAsOne()
	{
		return medalsBronzeRequired + medalsSilverRequired + medalsGoldRequired;
	}
}
