/*
 * Save data for a world, holding an array of LevelSaveData exposed through datas.
 */
using UnityEngine;

public class WorldSaveData : CommonSaveData
{
	protected LevelSaveData[] _datas;
	
	public LevelSaveData[] datas
	{
		get{ return _datas; }
		set{ _datas = value; }
	}
}
