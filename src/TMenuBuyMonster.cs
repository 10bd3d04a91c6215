/*
 * Shows the unlock screen for the monster named by data.characterForBuy and lets the player spend
 * DNA on it. Start finds the scene objects and calls updateCharacterGUI, which shows that
 * monster's model, name and price and the player's DNA. onBuyMonsterHandler either deducts the
 * price, unlocks the monster, saves and returns to selectCharacterMenu, or opens a need-more-DNA
 * popup that can open the shop. Both popups are instantiated on first use and then reused. Escape
 * leaves only while neither popup is focused.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class TMenuBuyMonster : MonoBehaviour {
	protected GameObject dino;
	protected GameObject fly;
	protected GameObject naga;
	
	protected GameObject flyTip;
	protected GameObject nagaTip;

	protected tk2dTextMesh monsterName;
	protected tk2dTextMesh monsterPriceText;
	protected tk2dTextMesh currentDna;
	
	protected SaveDataManager save;
	public Vector3 positionCameraUpgradeScreen;
	public GameObject shopScreenPrefab;
	protected TShopScreen shopScreenScript;
	
	protected GlobalData data;
	protected UpgradePropertiesManager upgradeManager;
	protected UpgradeProperties monsterProperties;
	
	protected tk2dTextMesh OverlayText;
	
	public Vector3 positionCameraBuyScreen;
	
	protected TNeedMoreDNAScreen needMoreDNAScreenScript;
	public GameObject needMoreDNAScreenPrefab;

	// Use this for initialization
	void Start () {
		// Failures from the T6WavesAPIManager calls are caught and logged, so the rest of Start
		// still runs.
		try {	
			T6WavesAPIManager.showXSellButton();
			T6WavesAPIManager.hideAdBannerView();
		}
		catch (Exception) {
			Debug.Log("Error showing 6waves apps");
		}
		monsterProperties = null;
		// The component is read from the loaded prefab asset itself; no instance is created.
		upgradeManager = (Resources.Load("Prefabs/Globals/UpgradePropertiesManager") as GameObject).GetComponent<UpgradePropertiesManager> ();
		data = GlobalData.instance ();
		save = SaveDataManager.instance ();

		dino = GameObject.Find ("DinoStance");
		fly = GameObject.Find ("FlyStance");
		naga = GameObject.Find ("NagaStance");
		
		flyTip = GameObject.Find ("FlyTip");
		nagaTip = GameObject.Find ("NagaTip");

		currentDna = GameObject.Find ("CurrentDNA").GetComponent<tk2dTextMesh>();
		monsterName = GameObject.Find ("MonsterName").GetComponent<tk2dTextMesh>();
		monsterPriceText = GameObject.Find ("MonsterPriceText").GetComponent<tk2dTextMesh> ();
		OverlayText = GameObject.Find ("OverlayText").GetComponent<tk2dTextMesh> ();
		updateCharacterGUI ();
	}

	public void updateCharacterGUI(){
		// Everything is hidden first, so only the selected monster and its tip end up active. An
		// unrecognised character falls back to the dino's model and properties.
		disableMonsters ();
		disableTips ();
		
		switch (data.characterForBuy) {
		case ECharacter.CHARACTER_DINO:
			monsterProperties = upgradeManager.dino;
			dino.active = true;
			monsterName.text = "WALTER";
			monsterName.Commit();
			break;
		case ECharacter.CHARACTER_NAGA:
			monsterProperties = upgradeManager.naga;
			naga.active = true;
			nagaTip.active = true;
			monsterName.text = "ARIEL";
			monsterName.Commit();
			break;
		case ECharacter.CHARACTER_FLY:
			monsterProperties = upgradeManager.fly;
			flyTip.active = true;
			fly.active = true;
			monsterName.text = "TOMMY";
			monsterName.Commit();
			break;
		default:
			monsterProperties = upgradeManager.dino;
			dino.active = true;
			monsterName.text = "MONSTER";
			monsterName.Commit();
			break;
		}
		if(monsterProperties != null){
			// Labels read "x" plus the number; for example, a requirement of 150 shows "x150". The
			// text is compared first, so Commit runs only when it changes.
			if(monsterPriceText.text != "x" + monsterProperties.unlockRequirement){
				monsterPriceText.text = "x" + monsterProperties.unlockRequirement;
				monsterPriceText.Commit();
			}
		}
		
		if(currentDna.text != "x" + save.dna){
			currentDna.text = "x" + save.dna;
			currentDna.Commit();
		}
	}
	public void disableMonsters(){
		dino.active = false;
		fly.active = false;
		naga.active = false;
	}

	public void disableTips(){
		flyTip.active = false;
		nagaTip.active = false;
	}

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			// With no popup ever made this calls onBackHandler and returns, so it runs once.
			if(shopScreenScript == null && needMoreDNAScreenScript == null){
				onBackHandler();
				print ("Buy Monster back: nulls");
				return;
			}
			// Otherwise Escape leaves only when each popup is either not created or showing
			// neither its main nor its message screen.
			if(shopScreenScript == null || (!shopScreenScript.focused && !shopScreenScript.messageScreenFocused)){
				if(needMoreDNAScreenScript == null || (!needMoreDNAScreenScript.focused && !needMoreDNAScreenScript.messageScreenFocused)) {
					print ("Buy Monster back");
					onBackHandler();
				}
			}
		}
	}

	void FixedUpdate() { 
		try {
			// This runs on every fixed step, so the ad banner stays hidden while this screen is
			// open.
			T6WavesAPIManager.hideAdBannerView();
		}
		catch (Exception) {
			Debug.Log("Error hidding 6waves apps");
		}
	}

	public void onShopHandler(){
		createShopScreen ();
	}

	public void createShopScreen(){
		// The shop is instantiated, given its return camera position and initialised for payment
		// only once; later calls just refocus it.
		if (shopScreenScript == null) {
			GameObject shopScreen = (GameObject) Instantiate (shopScreenPrefab);
			shopScreenScript = shopScreen.GetComponent<TShopScreen> ();
			shopScreenScript.setCameraPositionOnBack (positionCameraUpgradeScreen.x, positionCameraUpgradeScreen.y, positionCameraUpgradeScreen.z);
			shopScreenScript.initPayment ();
		}
		shopScreenScript.focusShopScreen ();
	}

	public void onBackHandler(){ 
		Application.LoadLevel ("selectCharacterMenu");
	}

	public void onBuyMonsterHandler(){
		if(monsterProperties == null) return;
		// Example: with 200 DNA and a requirement of 150, 50 DNA remains and the monster unlocks.
		// With 120 DNA, the popup reports 30 missing.
		if (save.dna >= monsterProperties.unlockRequirement) {
			save.dna -= (int) monsterProperties.unlockRequirement;
			switch (data.characterForBuy) {
			case ECharacter.CHARACTER_DINO:
				save.dino.unlocked = true;
				break;
			case ECharacter.CHARACTER_NAGA:
				save.naga.unlocked = true;
				break;
			case ECharacter.CHARACTER_FLY:
				save.fly.unlocked = true;
				break;
			default:
				print ("Invalid Monster.");
				return;
			}
			save.saveData ();
			Dictionary<string, string> attributes = new Dictionary<string, string>();
			// The enum becomes its name, e.g. CHARACTER_FLY, as the event attribute.
			attributes.Add("monster", "" + data.characterForBuy);
			T6WavesAPIManager.recordEvent("BTN_BOUGHT_MONSTER", attributes);
			Application.LoadLevel ("selectCharacterMenu");
		} else {
			int dnaMissing = (int)monsterProperties.unlockRequirement - save.dna;
			createNeedMoreDNAScreen("It seems you need " + dnaMissing + " more\nDNA vials to unlock this level.\n\nWould you like to buy some more DNA vials?");
		}
	}

	/// <summary>
	/// The popup is built once and wired to call backNeedMoreDNA and createShopScreen on this
	/// object by name, so those methods must keep their names. A null text keeps the popup's
	/// current message.
	/// </summary>
	public void createNeedMoreDNAScreen(string text = null){
		if (needMoreDNAScreenScript == null) {
			GameObject needMoreDNAScreen = (GameObject) Instantiate (needMoreDNAScreenPrefab);
			needMoreDNAScreenScript = needMoreDNAScreen.GetComponent<TNeedMoreDNAScreen>();
			needMoreDNAScreenScript.setCameraPositionOnBack (positionCameraUpgradeScreen.x, positionCameraUpgradeScreen.y, positionCameraUpgradeScreen.z);			
			needMoreDNAScreenScript.setCallBack (this.gameObject, "backNeedMoreDNA");
			needMoreDNAScreenScript.setShopCallBack (this.gameObject, "createShopScreen");
			needMoreDNAScreenScript.init ();
		}
		if (text != null) {
			needMoreDNAScreenScript.setMessage(text);
		}
		needMoreDNAScreenScript.focusScreen ();
	}
	public void onApplyHandler(){
		print ("apply");
	}

	/// <summary>
	/// Called by the popup through its callback; it clears the shared shoppingScreen flag.
	/// </summary>
	public void backNeedMoreDNA(){
		GlobalData.instance().shoppingScreen = false;
	}
}
