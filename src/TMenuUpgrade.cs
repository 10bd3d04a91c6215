/*
 * Upgrade screen for the character in GlobalData.currentCharacter. Start shows that character's
 * stance object and name plus the saved DNA count. The screen can open a shop overlay and a
 * need-more-DNA overlay, each created once and reused; the DNA overlay calls back into this object
 * by method name to close or to open the shop. Escape leaves for character selection only when
 * neither overlay holds focus.
 */
using UnityEngine;

public class TMenuUpgrade : MonoBehaviour {

	protected GameObject dino;
	protected GameObject fly;
	protected GameObject naga;
	protected tk2dTextMesh monsterName;
	protected tk2dTextMesh currentDna;
	protected SaveDataManager save;
	
	public Vector3 positionCameraUpgradeScreen;
	public GameObject shopScreenPrefab;
	protected TShopScreen shopScreenScript;		

	protected GlobalData data;
	
	protected TNeedMoreDNAScreen needMoreDNAScreenScript;	
	public GameObject needMoreDNAScreenPrefab;	
	
	// Use this for initialization
	void Start () {
		

		try {
			T6WavesAPIManager.showXSellButton();
			T6WavesAPIManager.hideAdBannerView();
		} catch (System.Exception e) {
			Debug.Log("Error showing 6waves apps");
		}		
		
		
		SoundManager.instance().setMusicTrack("Prefabs/Music/MenuTheme");

		data = GlobalData.instance();
		save = SaveDataManager.instance();
		
		dino = GameObject.Find("DinoStance");
		fly = GameObject.Find("FlyStance");
		naga = GameObject.Find("NagaStance");
		
		currentDna = GameObject.Find("CurrentDNA").GetComponent<tk2dTextMesh>();
		monsterName = GameObject.Find("MonsterName").GetComponent<tk2dTextMesh>();
		
		// All three stances are hidden first so exactly one is active after the switch; unknown
		// characters fall back to the dino stance with a generic name.
		disableMonsters();
		
		switch (data.currentCharacter) {
			case ECharacter.CHARACTER_DINO:
				dino.active = true;
				monsterName.text = "WALTER";
				monsterName.Commit();
				break;
				
			case ECharacter.CHARACTER_NAGA:
				naga.active = true;
				monsterName.text = "ARIEL";
				monsterName.Commit();
				break;
				
			case ECharacter.CHARACTER_FLY:
				fly.active = true;
				monsterName.text = "TOMMY";
				monsterName.Commit();
				break;
				
			default:
				dino.active = true;
				monsterName.text = "MONSTER";
				monsterName.Commit();
				break;
		}

		// The text is rebuilt and committed only when it differs; with save.dna at 40 the label
		// reads x40.
		if (currentDna.text != "x" + save.dna) {
			currentDna.text = "x" + save.dna;
			currentDna.Commit();
		}
	
	}

	public void disableMonsters() {
		dino.active = false;
		fly.active = false;
		naga.active = false;
	}

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// With no overlay created, Escape goes straight back; otherwise a focused shop or DNA
			// overlay, or its message, handles Escape itself.
			if (shopScreenScript == null && needMoreDNAScreenScript == null) {
				onBackHandler();
				print("Upgrade Monster back: nulls");
				return;
			}
			if (shopScreenScript != null && (shopScreenScript.focused || shopScreenScript.messageScreenFocused)) {
				return;
			}
			if (needMoreDNAScreenScript != null && (needMoreDNAScreenScript.focused || needMoreDNAScreenScript.messageScreenFocused)) {
				return;
			}
			print("Upgrade Monster back");
			onBackHandler();
		}
	}

	void FixedUpdate () {
		try {
			T6WavesAPIManager.hideAdBannerView();
		} catch (System.Exception e) {
			Debug.Log("Error hidding 6waves apps");
		}		
	}

	public void onShopHandler() {
		createShopScreen();
	}
	
	public void createShopScreen() {		
		if(shopScreenScript == null) {
			GameObject shopScreen = (GameObject)Instantiate(shopScreenPrefab);
			shopScreenScript = shopScreen.GetComponent<TShopScreen>();
			shopScreenScript.setCameraPositionOnBack(positionCameraUpgradeScreen.x, positionCameraUpgradeScreen.y, positionCameraUpgradeScreen.z);
			shopScreenScript.initPayment();
		}					
		shopScreenScript.focusShopScreen();		
	}	
	
	public void createNeedMoreDNAScreen(string text = null) {
		if(needMoreDNAScreenScript == null) {
			GameObject messageScreen = (GameObject)Instantiate(needMoreDNAScreenPrefab);
			needMoreDNAScreenScript = messageScreen.GetComponent<TNeedMoreDNAScreen>();
			// Both overlays get positionCameraUpgradeScreen as their camera position on back.
			needMoreDNAScreenScript.setCameraPositionOnBack(positionCameraUpgradeScreen.x, positionCameraUpgradeScreen.y, positionCameraUpgradeScreen.z);
			// The overlay reaches backNeedMoreDNA and createShopScreen through SendMessage, so
			// renaming either method breaks the link.
			needMoreDNAScreenScript.setCallBack(gameObject,"backNeedMoreDNA");
			needMoreDNAScreenScript.setShopCallBack(gameObject,"createShopScreen");			
			needMoreDNAScreenScript.init();
		}
		// A null text keeps whatever message the overlay already shows; focusScreen runs on every
		// call.
		if (text != null) {
			needMoreDNAScreenScript.setMessage(text);
		}
		needMoreDNAScreenScript.focusScreen();		
	}	
	

	public void onBackHandler () {
		Application.LoadLevel("selectCharacterMenu");			
	}
	
	public void onStartHandler () {
		Application.LoadLevel("LoadingLevel");
	}
	
	public void onApplyHandler () {
		print("apply");
	}
	
	public void backNeedMoreDNA() {
		
		// Clears the shared shoppingScreen flag in GlobalData when the DNA overlay is dismissed.
		GlobalData.instance().shoppingScreen = false;
	}
}
