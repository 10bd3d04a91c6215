/*
 * Shows, for one character, whether it is unlocked and which medal its score earned on the current
 * level and mode. Start looks up optional Icon and Medal1 to Medal3 children, then tints them
 * white where unlocked or earned and black otherwise. A missing child stays null and is skipped
 * when colors are applied.
 */
using UnityEngine;

public class TCharacterStats : MonoBehaviour
{
	protected tk2dSprite icon;
	protected tk2dAnimatedSprite medal1, medal2, medal3;
	public ECharacter character;
	protected SaveDataManager save;
	protected GlobalData data;
	
	// Use this for initialization
	void Start ()
	{
		save = SaveDataManager.instance();
		data = GlobalData.instance();
		Transform iconT = transform.Find("Icon");
		if(iconT != null)
		{
			icon = iconT.GetComponent<tk2dSprite>();
		}
		else
		{
			icon = null;	
		}
		
		Transform medal1T = transform.Find("Medal1");
		if(medal1T != null)
		{
			medal1 = medal1T.GetComponent<tk2dAnimatedSprite>();
		}
		else
		{
			medal1 = null;	
		}
		
		Transform medal2T = transform.Find("Medal2");
		if(medal2T != null)
		{
			medal2 = medal2T.GetComponent<tk2dAnimatedSprite>();
		}
		else
		{
			medal2 = null;	
		}
		
		Transform medal3T = transform.Find("Medal3");
		if(medal3T != null)
		{
			medal3 = medal3T.GetComponent<tk2dAnimatedSprite>();
		}
		else
		{
			medal3 = null;
		}
		
		setCharacterState(character);
		setMedalState(character);
	}
	
	/// <summary>
	/// Maps the character to its save record; an unknown value prints an error and gets the same
	/// black icon as a locked character.
	/// </summary>
	protected void setCharacterState(ECharacter character)
	{
		MonsterSaveData monsterSave;
		switch(character)
        {
			case ECharacter.CHARACTER_DINO: monsterSave = save.dino; break;
			case ECharacter.CHARACTER_NAGA: monsterSave = save.naga; break;
			case ECharacter.CHARACTER_FLY: monsterSave = save.fly; break;
			default:
				print("Error: Character not found");
				monsterSave = null;
			break;
		}
		
		if(monsterSave != null)
		{
			if(monsterSave.unlocked)
			{
				changeSpriteColor(icon, Color.white);
			}
			else
			{
				changeSpriteColor(icon, Color.black);
			}
		}
		else
		{
			changeSpriteColor(icon, Color.black);
		}
	}
	
	/// <summary>
	/// Tiers are checked from best to worst, so the highest medal wins: gold turns all three medals
	/// white, silver two, bronze one, and no medal leaves all black. A developer score matches
	/// first and changes no color, leaving the sprites as they were.
	/// </summary>
	protected void setMedalState(ECharacter character)
	{
		if(save.isDeveloperScore(save.currentMode, data.currentLevel, character))
		{
		}
		else if(save.isGoldScore(save.currentMode, data.currentLevel, character))
		{
			changeSpriteColor(medal1, Color.white);
			changeSpriteColor(medal2, Color.white);
			changeSpriteColor(medal3, Color.white);
		}
		else if(save.isSilverScore(save.currentMode, data.currentLevel, character))
		{
			changeSpriteColor(medal1, Color.white);
			changeSpriteColor(medal2, Color.white);
			changeSpriteColor(medal3, Color.black);
		}
		else if(save.isBronzeScore(save.currentMode, data.currentLevel, character))
		{
			changeSpriteColor(medal1, Color.white);
			changeSpriteColor(medal2, Color.black);
			changeSpriteColor(medal3, Color.black);
		}
		else
		{
			changeSpriteColor(medal1, Color.black);
			changeSpriteColor(medal2, Color.black);
			changeSpriteColor(medal3, Color.black);
		}
	}
	
	/// <summary>
	/// The medal sprites are passed here as tk2dSprite too; a null sprite is ignored.
	/// </summary>
	protected void changeSpriteColor(tk2dSprite sprite, Color c)
	{
		if(sprite != null)
		{
			sprite.color = c;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
