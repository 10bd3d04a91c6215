using UnityEngine;

/// <summary>
/// Saved progress shared by levels and worlds: the best score of each monster and the level's flags.
/// </summary>
public class CommonSaveData
{
	public int scoreDino;
	public int scoreNaga;
	public int scoreFly;
	public int scoreBear;
	public int scoreHydra;
	public bool completed;
	public bool locked;
	public bool viewed;
	
	/// <summary>
	/// The best of the five monster scores.
	/// </summary>
	public int highScore
	{
		get{ return Mathf.Max(Mathf.Max(Mathf.Max(scoreDino, scoreNaga), Mathf.Max(scoreFly, scoreBear)), scoreHydra); }
	}
}
