/*
 * Stage-detail screen for the level in GlobalData.currentLevel under the current save mode. Start
 * picks the parallel save and property arrays for that mode and names the level. It then spawns
 * every level's world image but shows only the current one, and runs destructionStatus, which
 * lights one of four status frames and chains into scaleStatusBar and updateStatusPoints. A shop
 * overlay is created on demand, and Escape goes back to stage selection unless that shop or its
 * message has focus.
 */
using UnityEngine;

public class TMenuStageStatus : MonoBehaviour {

	protected GlobalData data;
	protected LevelPropertiesManager levelData;
	protected GameObject StageButton;
	protected GameObject[] centerImage;
	protected GameObject[] statusFrame;
	protected tk2dTextMesh LevelName;
	protected tk2dTextMesh StatusPoints;
	protected GameObject statusBar;
	protected float scoreCheck;
	protected float scaleBarAt;
	protected int count;
	protected int i;
	
	public Vector3 positionFGStage;
	public Vector3 scaleFGStage;
	
	public Vector3 scaleStatusBarFull;
	
	public GameObject shopScreenPrefab;
	protected TShopScreen shopScreenScript;	
	protected Vector3 savedCameraPosition;	
	protected SaveDataManager save;
	

	public CommonSaveData[] saveDatas;	
	public CommonProperties[] dataProperties;

	// Use this for initialization
	void Start () {
		try {
			T6WavesAPIManager.showXSellButton();
			T6WavesAPIManager.hideAdBannerView();
		} catch (System.Exception e) {
			Debug.Log("Error showing 6waves apps");
		}
		
		StageButton = GameObject.Find("StageButton");
		
		
		data = GlobalData.instance();
		save = SaveDataManager.instance();
		// Reads the component straight from the loaded prefab asset, without instantiating it.
		levelData = ((GameObject)Resources.Load("Prefabs/Globals/LevelDataManager")).GetComponent<LevelPropertiesManager>();		
		// Captured before any overlay moves the camera, so the shop can be handed this position as
		// its return point.
		savedCameraPosition = Camera.main.transform.position;
		
		count = 0;
		
		// saveDatas and dataProperties are parallel arrays indexed by data.currentLevel, so both
		// must hold at least currentLevel + 1 entries. Any other mode value leaves the arrays as
		// set in the inspector.
		switch (save.currentMode) {
			case SaveDataManager.ECurrentMode.NORMAL :
				saveDatas = save.datasNormal;								
				dataProperties = levelData.levelsNormal;			
				break;
				
			case SaveDataManager.ECurrentMode.SURVIVAL :
				saveDatas = save.datasSurvival;
				dataProperties = levelData.levelsSurvival;				
				break;
				
			case SaveDataManager.ECurrentMode.CHALLENGE :
				saveDatas = save.datasChallenge;
				dataProperties = levelData.worldsChallenge;				
				break;
		}
		
		centerImage = new GameObject[dataProperties.Length];
		statusFrame = new GameObject[4];
		
		statusFrame[0] = GameObject.Find("StatusFrame0");
		statusFrame[1] = GameObject.Find("StatusFrame1");
		statusFrame[2] = GameObject.Find("StatusFrame2");
		statusFrame[3] = GameObject.Find("StatusFrame3");
		
		LevelName = GameObject.Find("LevelName").GetComponent<tk2dTextMesh>();
		StatusPoints = GameObject.Find("StatusPoints").GetComponent<tk2dTextMesh>();
		
		
		// An unnamed level gets a 1-based label: currentLevel 2 shows City 3.
		if(dataProperties[data.currentLevel].name == string.Empty) {
			LevelName.text = "City "+(data.currentLevel + 1);
			LevelName.Commit();		
		} else {
			LevelName.text = ""+dataProperties[data.currentLevel].name;
			LevelName.Commit();		
		}
		

		statusBar = GameObject.Find("StatusBar");
		// Frames 1 to 3 start hidden so destructionStatus can reveal the earned one; frame 0 is
		// left as the scene has it.
		for(i =  1; i < 4; i++) {
			statusFrame[i].renderer.enabled = false;
		}
		
		// Every level's image is instantiated, one per dataProperties entry; only the current one
		// is shown and placed with positionFGStage and scaleFGStage.
		for(i = 0; i < dataProperties.Length; i++) {
			if (data.currentLevel == i) {
				centerImage[i] =  (GameObject)Instantiate(dataProperties[i].worldImage);
				centerImage[i].renderer.enabled = true;
				centerImage[i].transform.position = positionFGStage;
				centerImage[i].transform.localScale = scaleFGStage;
			}
			else {
				centerImage[i] =  (GameObject)Instantiate(dataProperties[i].worldImage);
				centerImage[i].renderer.enabled = false;
			}
		} 		
		destructionStatus();
	}
	
	protected void loadIcons(){
	}

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// With no shop open this goes back and returns before the back call below.
			if (shopScreenScript == null) {
				onBackHandler();
				print("Stage status back: nulls");
				return;
			}
			if (shopScreenScript != null && (shopScreenScript.focused || shopScreenScript.messageScreenFocused)) {
				return;
			}
			print("Stage status back");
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
	
	public void destructionStatus() {
		// Thresholds are quarters of scoreGold. With scoreGold 1000, scoreCheck is 250: a high
		// score under 250 lights frame 0, 250 to 499 lights frame 1, 500 to 999 lights frame 2,
		// and 1000 or more lights frame 3.
		scoreCheck = dataProperties[data.currentLevel].scoreGold*0.25f;

		if(saveDatas[data.currentLevel].highScore >= scoreCheck) {
			if(saveDatas[data.currentLevel].highScore >= scoreCheck*2) {
				if(saveDatas[data.currentLevel].highScore >= scoreCheck*3) {
					if(saveDatas[data.currentLevel].highScore >= scoreCheck*4) {
						statusFrame[3].renderer.enabled = true;
					} else {
						statusFrame[2].renderer.enabled = true;
					}
				} else {
					statusFrame[2].renderer.enabled = true;
				}
			} else {
				statusFrame[1].renderer.enabled = true;
			}
		} else {
			statusFrame[0].renderer.enabled = true;
		}
		scaleStatusBar();
	}
	
	public void clearFrames ()
	{
		for(i =  1; i < 4; i++) {
			statusFrame[i].renderer.enabled = false;
		}
	}
	
	public void scaleStatusBar () {
		// Percentage of scoreGold, clamped to 1 and otherwise turned into a fraction. A high score
		// of 300 out of 1200 gives 25, then 0.25, so the bar's x scale becomes a quarter of
		// scaleStatusBarFull.x.
		scaleBarAt = (saveDatas[data.currentLevel].highScore*100f)/dataProperties[data.currentLevel].scoreGold;
		if(scaleBarAt >= 100) {
			scaleBarAt = 1;
		} else {
			scaleBarAt = scaleBarAt/100;
		}
		scaleStatusBarFull.x = scaleStatusBarFull.x*scaleBarAt;
		statusBar.transform.localScale = scaleStatusBarFull;
		updateStatusPoints();
	}
	
	public void updateStatusPoints () {
		// Only the shown high score is capped at eight digits; the gold target is printed as is.
		if(saveDatas[data.currentLevel].highScore > 99999999) {
			StatusPoints.text ="99999999/" + dataProperties[data.currentLevel].scoreGold;
			StatusPoints.Commit();
		} else {
			StatusPoints.text =""+saveDatas[data.currentLevel].highScore +"/"+ dataProperties[data.currentLevel].scoreGold;
			StatusPoints.Commit();
		}
	}
	
	public void onShopHandler() {
		createShopScreen();
	}
	
	public void createShopScreen() {		
		// One shop instance is kept and refocused on later calls; the camera return position and
		// payment setup run only when it is first created.
		if(shopScreenScript == null) {
			GameObject shopScreen = (GameObject)Instantiate(shopScreenPrefab);
			shopScreenScript = shopScreen.GetComponent<TShopScreen>();
			shopScreenScript.setCameraPositionOnBack(savedCameraPosition.x, savedCameraPosition.y, savedCameraPosition.z);
			shopScreenScript.initPayment();
		}					
		shopScreenScript.focusShopScreen();		
	}	
	
	public void onBackHandler () {
		Application.LoadLevel("selectStageMenu");			
	}
	
	public void onStartHandler () {
		Application.LoadLevel("selectCharacterMenu");			
	}
}
