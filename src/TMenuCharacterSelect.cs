/*
 * Drives the monster selection screen. Start looks up each monster's highlight sprite, locked
 * silhouette and lock icon by scene object name, hides them, then re-applies the saved choice.
 * Every selection goes through genericHandler. For a monster whose save entry is still locked, it
 * jumps to the buy screen unless told to skip the shop. Otherwise it redraws via clearSelected
 * then checkUnlocked, shows one highlight and stores the choice in both SaveDataManager and
 * GlobalData. Start and FixedUpdate keep the ad banner hidden while this screen is open.
 */
using UnityEngine;
using System;

public class TMenuCharacterSelect : MonoBehaviour
{
	protected const bool UNLOCK_IN_ORDER = false;
	
	/// <summary>
	/// Highlight sprites, one per monster; at most one is enabled at a time, for the current
	/// choice.
	/// </summary>
	protected GameObject fly;
	protected GameObject dino;
	protected GameObject naga;
	protected GameObject hydra;
	protected GameObject bear;
	
	/// <summary>
	/// Darkened silhouettes; checkUnlocked keeps the naga and fly ones hidden and the bear and
	/// hydra ones shown.
	/// </summary>
	protected GameObject nagaLocked;
	protected GameObject flyLocked;
	protected GameObject hydraLocked;
	protected GameObject bearLocked;
	
	/// <summary>
	/// Lock icons; clearSelected hides all four and checkUnlocked re-enables each one whose save
	/// entry is not unlocked.
	/// </summary>
	protected GameObject nagaLock;
	protected GameObject flyLock;
	protected GameObject hydraLock;
	protected GameObject bearLock;
	
	protected GameObject play;
	protected AudioSource dinoSelectSound;
	protected AudioSource flySelectSound;
	protected AudioSource nagaSelectSound;
	
	protected GlobalData data;
	protected SaveDataManager save;
	
	protected ECharacter characterOnSale;
	
	// Use this for initialization
	void Start () {
		// Fetched first because checkUnlocked and setSelectedSavedCharacter read both singletons.
		data = GlobalData.instance();
		save = SaveDataManager.instance();
		
		try
		{
			T6WavesAPIManager.showXSellButton();
			T6WavesAPIManager.hideAdBannerView();
		}
		catch (Exception)
		{
			Debug.Log("Error showing 6waves apps");
		}
		
		SoundManager.instance().setMusicTrack("Prefabs/Music/MenuTheme");
		
		fly = GameObject.Find("Fly");
		dino = GameObject.Find("Dino");
		naga = GameObject.Find("Naga");
		hydra = GameObject.Find("Hydra");
		bear = GameObject.Find("Bear");
		
		nagaLocked = GameObject.Find("NagaLocked");
		flyLocked = GameObject.Find("FlyLocked");
		hydraLocked = GameObject.Find("HydraLocked");
		bearLocked = GameObject.Find("BearLocked");
		
		nagaLock = GameObject.Find("NagaLock");
		flyLock = GameObject.Find("FlyLock");
		hydraLock = GameObject.Find("HydraLock");
		bearLock = GameObject.Find("BearLock");
		
		play = GameObject.Find("StartButton");
		
		dinoSelectSound = GameObject.Find("DinoSelectSound").audio;
		flySelectSound = GameObject.Find("FlySelectSound").audio;
		nagaSelectSound = GameObject.Find("NagaSelectSound").audio;
		
		// These are overwritten two calls later, when checkUnlocked turns bearLocked and
		// hydraLocked back on.
		bearLocked.renderer.enabled = false;
		hydraLocked.renderer.enabled = false;
		hydra.renderer.enabled = false;
		bear.renderer.enabled = false;

		// Order matters: clearSelected hides lock icons and the Play button, checkUnlocked
		// restores icons for locked monsters, and only then is the saved choice highlighted.
		clearSelected();
		checkUnlocked();
		setSelectedSavedCharacter();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Escape))
		{
			onBackHandler();
		}
	}
	
	void FixedUpdate()
	{
		try
		{
			T6WavesAPIManager.hideAdBannerView();
		}
		catch (Exception)
		{
			Debug.Log("Error hidding 6waves apps");
		}
	}
	
	/// <summary>
	/// Only turns lock icons on for monsters still locked; it relies on clearSelected having reset
	/// them first. Dino has no lock icon.
	/// </summary>
	protected void checkUnlocked()
	{
		dino.renderer.enabled = false;
		
		naga.renderer.enabled = false;
		nagaLocked.renderer.enabled = false;
		
		fly.renderer.enabled = false;
		flyLocked.renderer.enabled = false;
		
		bear.renderer.enabled = false;
		bearLocked.renderer.enabled = true;
		
		hydra.renderer.enabled = false;
		hydraLocked.renderer.enabled = true;
		
		if (!save.naga.unlocked)
			nagaLock.renderer.enabled = true;
		
		if (!save.fly.unlocked)
			flyLock.renderer.enabled = true;
		
		if (!save.bear.unlocked)
			bearLock.renderer.enabled = true;
		
		if (!save.hydra.unlocked)
			hydraLock.renderer.enabled = true;
	}
	
	protected void clearSelected()
	{
		fly.renderer.enabled = false;
		dino.renderer.enabled = false;
		naga.renderer.enabled = false;
		hydra.renderer.enabled = false;
		bear.renderer.enabled = false;
		
		flyLock.renderer.enabled = false;
		nagaLock.renderer.enabled = false;
		hydraLock.renderer.enabled = false;
		bearLock.renderer.enabled = false;
		
		play.active = false;
	}
	
	protected void setSelectedSavedCharacter()
	{
		// Reset so the inequality guard in genericHandler passes. If GlobalData still held the
		// same character from an earlier visit, nothing would be highlighted and Play would stay
		// hidden.
		data.currentCharacter = ECharacter.CHARACTER_NONE;
		
		switch (save.currentCharacter) 
		{
			case ECharacter.CHARACTER_DINO:
				// skipShop is true, so the saved monster is shown even when its unlocked flag is
				// false, without leaving for the buy screen.
				genericHandler(ECharacter.CHARACTER_DINO, true);
			break;
			case ECharacter.CHARACTER_NAGA:
				genericHandler(ECharacter.CHARACTER_NAGA, true);
			break;
			case ECharacter.CHARACTER_FLY:
				genericHandler(ECharacter.CHARACTER_FLY, true);
			break;
			case ECharacter.CHARACTER_BEAR:
				genericHandler(ECharacter.CHARACTER_BEAR, true);
			break;
			case ECharacter.CHARACTER_HYDRA:
				genericHandler(ECharacter.CHARACTER_HYDRA, true);
			break;
			// For CHARACTER_NONE or any other value nothing is highlighted, and Play stays
			// inactive from clearSelected.
			default:
				data.currentCharacter = ECharacter.CHARACTER_NONE;
			break;
		}
	}
	
	public void onStartHandler()
	{
		Application.LoadLevel("upgradeMonsterMenu");
	}
	
	public void onBackHandler()
	{	
		Application.LoadLevel ("stageStatusMenu");
		save.saveData();
	}
	
	public void onUpgradeHandler()
	{
		Application.LoadLevel("upgradeMonsterMenu");
	}

	public void onFlyHandler ()
	{
		genericHandler(ECharacter.CHARACTER_FLY);
	}

	public void onDinoHandler ()
	{
		genericHandler(ECharacter.CHARACTER_DINO);
	}

	public void onNagaHandler ()
	{	
		genericHandler(ECharacter.CHARACTER_NAGA);
	}
	
	/// <summary>
	/// Entry point for the button handlers, so the shop check always applies to taps.
	/// </summary>
	protected void genericHandler (ECharacter charType)
	{
		genericHandler(charType, false);
	}
	
	protected void genericHandler (ECharacter charType, bool skipShop)
	{
		// charType = character to select
		if (!skipShop) {
			// A locked target hands itself to openCharacterShop and returns before any sprite,
			// sound or saved choice changes.
			switch (charType)
			{
				case ECharacter.CHARACTER_DINO: 
					if (!(save.dino.unlocked)) {
						openCharacterShop(charType);
						return;
					}
				break;

				case ECharacter.CHARACTER_NAGA:
					if (!(save.naga.unlocked)) {
						openCharacterShop(charType);
						return;
					}
				break;

				case ECharacter.CHARACTER_FLY:
					if (!(save.fly.unlocked)) {
						openCharacterShop(charType);
						return;
					}
				break;

				case ECharacter.CHARACTER_BEAR:
					if (!(save.bear.unlocked)) {
						openCharacterShop(charType);
						return;
					}
				break;

				case ECharacter.CHARACTER_HYDRA:
					if (!(save.hydra.unlocked)) {
						openCharacterShop(charType);
						return;
					}
				break;
			}
		}
		
		// Tapping the already selected monster does nothing, so its sound is not replayed. For
		// example, with dino current, a second dino tap changes nothing.
		if (data.currentCharacter != charType)
		{
			clearSelected();
			checkUnlocked();
			
			switch (charType)
			{
				case ECharacter.CHARACTER_DINO:
					dino.renderer.enabled = true;
					dinoSelectSound.Play();
				break;
				
				case ECharacter.CHARACTER_NAGA:
					naga.renderer.enabled = true;
					nagaSelectSound.Play();
				break;

				case ECharacter.CHARACTER_FLY:
					fly.renderer.enabled = true;
					flySelectSound.Play();
				break;
				
				// Bear and hydra only show their highlight; neither has a select sound.
				case ECharacter.CHARACTER_BEAR:
					bear.renderer.enabled = true;
				break;
				
				case ECharacter.CHARACTER_HYDRA:
					hydra.renderer.enabled = true;
				break;
			}
						
			// Play becomes visible only once some monster is selected.
			play.active = true;
			
			// Both stores are updated together; the saved one is what setSelectedSavedCharacter
			// restores next time.
			save.currentCharacter = charType;
			data.currentCharacter = charType;
		}
	}

	public void openCharacterShop(ECharacter characterForBuy)
	{
		// Sets GlobalData.characterForBuy to the requested monster before the scene switch.
		data.characterForBuy = characterForBuy;
		Application.LoadLevel("buyMonsterMenu");
	}
	
	public void onBearHandler ()
	{	
		// The bear button only prints. A bear selection can only arrive through the saved choice
		// in setSelectedSavedCharacter, and the same holds for hydra.
		print("BEAR COOMING SOON");
	}
	
	public void onHydraHandler ()
	{	
		print("HYDRA COOMING SOON");
	}
}
