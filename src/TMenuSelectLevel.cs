/*
 * Drives a level-select carousel for the current game mode. Start picks the mode's save records
 * and level properties as parallel arrays, instantiates one image per stage, and lays out the
 * saved current stage in the center with its wrapped neighbours at the sides. The previous and
 * next handlers lock the buttons, place a hidden stage beyond the far side and start iTween move
 * and scale tweens; the last tween calls back onCompleteHandlerLeft or onCompleteHandlerRight,
 * which shift count with wraparound, snap the overlays back to rest and redraw. A stage counts as
 * locked when its save record is locked and its medal requirement is not met. Starting a locked
 * stage opens one of several lazily created popups that can buy it with DNA, open the shop, or say
 * the previous stage comes first; starting a playable stage stores the choice in GlobalData, saves
 * and loads the stage status scene.
 */
using UnityEngine;
using System.Collections.Generic;

/**My custom MonoBehaviour that corresponds to the selectLevelMenu scene.**/
public class TMenuSelectLevel : MonoBehaviour {

	//buttons
	protected GameObject StageButton;
	protected GameObject LeftButton;
	protected GameObject LeftHiddenButton;
	protected GameObject RightHiddenButton;
	protected GameObject RightButton;
	protected GameObject BackButton;

	//frame Objects
	protected GameObject MaskCenter;
	protected GameObject MaskLeft;
	protected GameObject MaskRight;
	protected GameObject MaskHidden;
	protected GameObject LockCenter;
	protected GameObject LockLeft;
	protected GameObject LockRight;
	protected GameObject LockHidden;
	protected GameObject FrameCenter;
	protected GameObject FrameLeft;
	protected GameObject FrameRight;
	protected GameObject FrameHidden;
	protected tk2dTextMesh LevelName;
	/// <summary>
	/// One instantiated image per stage, indexed like dataProperties and saveDatas; they live for
	/// the whole scene and only their visibility, position and scale change.
	/// </summary>
	protected GameObject[] centerImage;

	//counter and data
	public const int TOTAL_MEDALS = 9; //one bronze, one silver, one gold per animal = 9
	protected GlobalData data;
	protected LevelPropertiesManager levelData;
	
	//current stage index and loop counter
	protected int count, i;
	protected int center, left, right;

	/**CONTEXT*/
	public Vector3 positionCameraBuyScreen;
	public Vector3 positionCameraSelectScreen;
	public Vector3 positionCurrentDNATextBuyScreen;
	public Vector3 positionCurrentDNASelectScreen;
	/// <summary>
	/// Rest positions for the five carousel slots (center, left, right, hidden left, hidden right)
	/// for each layer: stage image, frame, mask and lock. resetPositionsScales and scaleShowStages
	/// snap objects back to these after each animation.
	/// </summary>
	public Vector3 positionFrameFGCenter;
	public Vector3 positionFrameBGLeft;
	public Vector3 positionFrameBGRight;
	public Vector3 positionFrameHiddenLeft;
	public Vector3 positionFrameHiddenRight;
	public Vector3 positionLockFGCenter;
	public Vector3 positionLockBGLeft;
	public Vector3 positionLockBGRight;
	public Vector3 positionLockHiddenLeft;
	public Vector3 positionLockHiddenRight;
	public Vector3 positionMaskFGCenter;
	public Vector3 positionMaskBGLeft;
	public Vector3 positionMaskBGRight;
	public Vector3 positionMaskHiddenLeft;
	public Vector3 positionMaskHiddenRight;
	public Vector3 positionStageFGCenter;
	public Vector3 positionStageBGLeft;
	public Vector3 positionStageBGRight;
	public Vector3 positionStageHiddenLeft;
	public Vector3 positionStageHiddenRight;
	/// <summary>
	/// FG scales belong to the center slot and BG scales to every side or hidden slot; the ScaleTo
	/// calls in the move methods tween only x and y, so z stays as it was.
	/// </summary>
	public Vector3 scaleFGFrame;
	public Vector3 scaleBGFrame;
	public Vector3 scaleFGLock;
	public Vector3 scaleBGLock;
	public Vector3 scaleFGMask;
	public Vector3 scaleBGMask;
	public Vector3 scaleFGStage;
	public Vector3 scaleBGStage;
	/// <summary>
	/// Tween time in seconds for every carousel move; Start sets it to 0.2, replacing any inspector
	/// value.
	/// </summary>
	public float durationSpeed;

	//scene objects and prefabs
	public GameObject currentDna;
	public GameObject RequiredDNAIcon;
	public tk2dTextMesh RequiredDNAText;
	/// <summary>
	/// Start replaces these two arrays with the current mode's save records and level properties;
	/// both are indexed by stage and are read with the same index throughout.
	/// </summary>
	public CommonSaveData[] saveDatas;
	public CommonProperties[] dataProperties;
	public GameObject shopScreenPrefab;
	public GameObject messageScreenPrefab;
	public GameObject messageCancelOKScreenPrefab;
	public GameObject needMoreDNAScreenPrefab;
	public GameObject NeedMoreDNACancelOkScreenPrefab;
	/// <summary>
	/// Cached scripts of the popups; each create method builds its popup at most once per scene,
	/// and Update reads these to decide whether Escape may leave the scene.
	/// </summary>
	protected TShopScreen shopScreenScript;
	protected TNeedMoreDNAScreen needMoreDNAScreenScript;
	protected TNeedMoreDNAScreen needMoreDNAScreenCancelOkScript;
	protected TMessageScreen messageScreenScript;
	protected TMessageCancelOKScreen messageCancelOKScreenScript;

	//current mode to print proper GUI
	protected SaveDataManager save;
	protected tk2dTextMesh goldMedalCountText, silverMedalCountText, bronzeMedalCountText;
	protected tk2dAnimatedSprite medalRequirementSprite;
	protected tk2dTextMesh medalRequirementText, medalRequiredInfo, DNARequiredInfoText;
	protected tk2dTextMesh orText;
	protected tk2dTextMesh stageProgressInfoText, stageProgressPercentText;
	protected tk2dTextMesh medalsCollectedText;
	protected tk2dAnimatedSprite medalsCollectedSprite;
	protected tk2dButton unlockButton;

	void Start () {
		// The T6WavesAPIManager calls are wrapped so that a failure is only logged and the scene
		// setup below still runs.
		try{
			T6WavesAPIManager.showXSellButton();
			T6WavesAPIManager.hideAdBannerView();
			T6WavesAPIManager.ignoreBannerCallbacks = true;
		}catch(System.Exception){
			Debug.Log("Error showing 6waves apps");
		}
		save = SaveDataManager.instance();
		SoundManager.instance().setMusicTrack("Prefabs/Music/MenuTheme");

		//get Objects
		LevelName = GameObject.Find("LevelName").GetComponent<tk2dTextMesh>();
		FrameCenter = GameObject.Find("FrameFGCenter");
		FrameLeft = GameObject.Find("FrameBGLeft");
		FrameRight = GameObject.Find("FrameBGRight");
		FrameHidden = GameObject.Find("FrameHidden");
		LockCenter = GameObject.Find("LockFGCenter");
		LockLeft = GameObject.Find("LockBGLeft");
		LockRight = GameObject.Find("LockBGRight");
		LockHidden = GameObject.Find("LockHidden");
		StageButton = GameObject.Find("StageButton");
		LeftButton = GameObject.Find("LeftArrow");
		LeftHiddenButton = GameObject.Find("LeftButton");
		RightButton = GameObject.Find("RightArrow");
		RightHiddenButton = GameObject.Find("RightButton");
		BackButton = GameObject.Find("BackButton");
		MaskCenter = GameObject.Find("MaskFGCenter");
		MaskLeft = GameObject.Find("MaskBGLeft");
		MaskRight = GameObject.Find("MaskBGRight");
		MaskHidden = GameObject.Find("MaskHidden");
		bronzeMedalCountText = GameObject.Find("BronzeText").GetComponent<tk2dTextMesh>();
		silverMedalCountText = GameObject.Find("SilverText").GetComponent<tk2dTextMesh>();
		goldMedalCountText = GameObject.Find("GoldText").GetComponent<tk2dTextMesh>();
		medalRequirementText = GameObject.Find("MedalRequiredText").GetComponent<tk2dTextMesh>();
		medalRequirementSprite = GameObject.Find("MedalRequired").GetComponent<tk2dAnimatedSprite>();
		medalRequiredInfo = GameObject.Find("MedalRequiredInfo").GetComponent<tk2dTextMesh>();
		DNARequiredInfoText = GameObject.Find("DNARequiredInfoText").GetComponent<tk2dTextMesh>();
		orText = GameObject.Find("orText").GetComponent<tk2dTextMesh>();
		stageProgressInfoText = GameObject.Find("MedalsCollectedPercentInfoText").GetComponent<tk2dTextMesh>();
		stageProgressPercentText = GameObject.Find("MedalsCollectedPercentText").GetComponent<tk2dTextMesh>();
		medalsCollectedText = GameObject.Find("MedalsCollectedText").GetComponent<tk2dTextMesh>();
		medalsCollectedSprite = GameObject.Find("MedalsCollectedIcon").GetComponent<tk2dAnimatedSprite>();
		unlockButton = GameObject.Find("UnlockButton").GetComponent<tk2dButton>();

		//print info
		bronzeMedalCountText.text = ""+save.totalBronzeMedals();
		silverMedalCountText.text = ""+save.totalSilverMedals();
		goldMedalCountText.text = "x"+save.totalMedalsAsOneType();
		bronzeMedalCountText.Commit();
		silverMedalCountText.Commit();
		goldMedalCountText.Commit();

		//load Level Data
		data = GlobalData.instance();
		levelData = (Resources.Load("Prefabs/Globals/LevelDataManager") as GameObject).GetComponent<LevelPropertiesManager>();
		// Selects the mode's save records and level properties; every later index (count,
		// centerImage) refers into these two arrays.
		switch(save.currentMode){
		case SaveDataManager.ECurrentMode.NORMAL:
			saveDatas = save.datasNormal;
			dataProperties = levelData.levelsNormal;
			break;
		case SaveDataManager.ECurrentMode.SURVIVAL:
			saveDatas = save.datasSurvival;
			dataProperties = levelData.levelsSurvival;
			break;
		case SaveDataManager.ECurrentMode.CHALLENGE:
			saveDatas = save.datasChallenge;
			dataProperties = levelData.worldsChallenge;
			break;
		}

		//load images in array (for optimization porpouses)
		count  = 0;
		// One image is instantiated per stage up front, so the carousel only toggles and moves
		// them and never creates objects while navigating.
		centerImage = new GameObject[dataProperties.Length];
		for(i=0;i<dataProperties.Length;++i){
			centerImage[i] = Instantiate(dataProperties[i].worldImage) as GameObject;
			// LevelName is written for each playable stage here, but scaleShowStages at the end of
			// Start writes it again for the centered stage, so that text is the one that stays.
			if(!saveDatas[i].locked || save.metMedalRequirement(save.currentMode,i)){
				if(dataProperties[i].name == string.Empty){
					LevelName.text = "City "+(i+1);
					LevelName.Commit();
				}else{
					LevelName.text = ""+dataProperties[i].name;
					LevelName.Commit();
				}
			}
		}

		//check current mode level built
		switch(save.currentMode){
		// The mode's saved current stage becomes the centered one; onStartHandler stores it, so
		// the menu reopens on the stage last started.
		case SaveDataManager.ECurrentMode.NORMAL:
			count = save.currentLevelNormal;
			break;
		case SaveDataManager.ECurrentMode.SURVIVAL:
			count = save.currentLevelSurvival;
			break;
		case SaveDataManager.ECurrentMode.CHALLENGE:
			count = save.currentWorldChallenge;
			break;
		default:
			count  = 0;
			break;
		}

		//optimize scale and positions and speed
		durationSpeed = 0.2f;
		// RequiredDNAText must be assigned before scaleShowStages, because that ends in checkLock,
		// which writes this text when the center stage is locked.
		currentDna = GameObject.Find("CurrentDNA");
		RequiredDNAIcon = GameObject.Find("DNARequiredIcon");
		RequiredDNAText = GameObject.Find("DNARequiredText").GetComponent<tk2dTextMesh>();
		scaleShowStages();
	}

	void Update(){
		// Escape returns to the mode menu only when no popup exists, or when each existing popup
		// checked below is unfocused; a focused popup keeps the key.
		if(Input.GetKeyDown(KeyCode.Escape)){
			if(shopScreenScript == null && needMoreDNAScreenCancelOkScript == null &&
			   needMoreDNAScreenScript == null && messageScreenScript == null ){
				onBackHandler();
				print("Select level back: nulls");
				return;
			}
			if(shopScreenScript != null){
				if(shopScreenScript.focused || shopScreenScript.messageScreenFocused){
					return;
				}
			}
			if(needMoreDNAScreenCancelOkScript != null){
				if(needMoreDNAScreenCancelOkScript.focused || needMoreDNAScreenCancelOkScript.messageScreenFocused){
					return;
				}
			}
			if(needMoreDNAScreenScript != null){
				if(needMoreDNAScreenScript.focused || needMoreDNAScreenScript.messageScreenFocused){
					return;
				}
			}
			if(messageScreenScript != null){
				if(messageScreenScript.focused){
					return;
				}
			}
			print("Select level back");
			onBackHandler();
		}
	}

	void FixedUpdate(){
		try{
			// Runs on every fixed step, so the banner view is kept hidden for as long as this
			// scene runs; a failure is only logged.
			T6WavesAPIManager.hideAdBannerView();
		}catch(System.Exception){
			Debug.Log("Error hidding 6waves apps");
		}
	}

	//to unlock and lock buttons
	protected void lockButtons(){
		// These stay disabled for the length of a carousel animation, so no second move or start
		// can begin while count still names the old center; the completion handlers re-enable
		// them.
		StageButton.GetComponent<tk2dButton>().enabled = false;
		RightButton.GetComponent<tk2dButton>().enabled = false;
		LeftButton.GetComponent<tk2dButton>().enabled = false;
		BackButton.GetComponent<tk2dButton>().enabled = false;
	}
	protected void unlockButtons(){
		StageButton.GetComponent<tk2dButton>().enabled = true;
		RightButton.GetComponent<tk2dButton>().enabled = true;
		LeftButton.GetComponent<tk2dButton>().enabled = true;
		BackButton.GetComponent<tk2dButton>().enabled = true;
	}

	//to reset the positions of the stages
	protected void resetPositionsScales(){
		//hidden ones
		MaskHidden.transform.position = positionMaskHiddenLeft;
		// Snaps the mask, frame and lock layers back to their rest positions and scales after the
		// tweens moved them. The stage images are not touched here, because scaleShowStages places
		// them. The shared hidden set returns to its left position, and
		// renderScaleRightHiddenStage moves it right when needed.
		MaskHidden.transform.localScale = scaleBGMask;
		FrameHidden.transform.position = positionFrameHiddenLeft;
		FrameHidden.transform.localScale = scaleBGFrame;
		LockHidden.transform.position = positionLockHiddenLeft;
		LockHidden.transform.localScale = scaleBGLock;
		//left ones
		MaskLeft.transform.position = positionMaskBGLeft;
		MaskLeft.transform.localScale = scaleBGMask;
		FrameLeft.transform.position = positionFrameBGLeft;
		FrameLeft.transform.localScale = scaleBGFrame;
		LockLeft.transform.position = positionLockBGLeft;
		LockLeft.transform.localScale = scaleBGLock;
		//center ones
		MaskCenter.transform.position = positionMaskFGCenter;
		MaskCenter.transform.localScale = scaleFGMask;
		FrameCenter.transform.position = positionFrameFGCenter;
		FrameCenter.transform.localScale = scaleFGFrame;
		LockCenter.transform.position = positionLockFGCenter;
		LockCenter.transform.localScale = scaleFGLock;
		//right ones
		LockRight.transform.position = positionLockBGRight;
		LockRight.transform.localScale = scaleBGLock;
		MaskRight.transform.position = positionMaskBGRight;
		MaskRight.transform.localScale = scaleBGMask;
		FrameRight.transform.position = positionFrameBGRight;
		FrameRight.transform.localScale = scaleBGFrame;
		LockRight.transform.position = positionLockBGRight;
		LockRight.transform.localScale = scaleBGLock;
	}

	//to move to left
	public void moveLeft(){
		//scale and move wanted one to big scale
		//hidden ones
		if((count-1) < 0){
			// Slides toward the next stage. The left neighbour (the last stage when count is 0)
			// only moves back in z to the hidden depth, the center shrinks into the left slot, and
			// the right neighbour grows into the center.
			iTween.MoveTo(centerImage[dataProperties.Length-1], iTween.Hash("z",positionStageHiddenLeft.z, 
			                                                                "time",durationSpeed, "easetype",iTween.EaseType.easeOutCirc));
		}else{
			iTween.MoveTo(centerImage[(count-1)], iTween.Hash("z",positionStageHiddenLeft.z, 
			                                                                "time",durationSpeed, "easetype",iTween.EaseType.easeOutCirc));
		}

		// The left mask, lock and frame follow the left stage to the hidden depth.
		iTween.MoveTo(MaskLeft, iTween.Hash("z",positionMaskHiddenLeft.z, 
		                                                               "time",durationSpeed, "easetype",iTween.EaseType.linear));

		iTween.MoveTo(LockLeft, iTween.Hash("z",positionLockHiddenLeft.z,
		                                     "time",durationSpeed, "easetype",iTween.EaseType.linear));

		iTween.MoveTo(FrameLeft, iTween.Hash("z",positionFrameHiddenLeft.z,
		                                                                "time",durationSpeed, "easetype",iTween.EaseType.easeOutCirc));

		//the old left one
		iTween.MoveTo(centerImage[count], iTween.Hash("x",positionStageBGLeft.x, "y",positionStageBGLeft.y, "z",positionStageBGLeft.z,	                                                              
		                                              "time",durationSpeed, "easetype",iTween.EaseType.easeOutCirc));
		// Each move is paired with a ScaleTo over x and y of the same duration, so the center
		// items reach the BG size just as they arrive in the left slot.
		iTween.ScaleTo(centerImage[count], iTween.Hash("x",scaleBGStage.x, "y",scaleBGStage.y, 
		                                               "time",durationSpeed, "easetype",iTween.EaseType.linear));

		iTween.MoveTo(MaskCenter, iTween.Hash("x",positionMaskBGLeft.x, "y",positionMaskBGLeft.y, "z",positionMaskBGLeft.z,
        	                                                "time",durationSpeed, "easetype",iTween.EaseType.easeOutCirc));
		iTween.ScaleTo(MaskCenter, iTween.Hash("x",scaleBGMask.x, "y",scaleBGMask.y, 
		                                       "time",durationSpeed, "easetype",iTween.EaseType.linear));

		iTween.MoveTo(LockCenter, iTween.Hash("x",positionLockBGLeft.x, "y",positionLockBGLeft.y, "z",positionLockBGLeft.z,
		                                        "time",durationSpeed, "easetype",iTween.EaseType.easeOutCirc));
		iTween.ScaleTo(LockCenter, iTween.Hash("x",scaleBGLock.x, "y",scaleBGLock.y, 
		                                     "time",durationSpeed, "easetype",iTween.EaseType.linear));

		iTween.MoveTo(FrameCenter, iTween.Hash("x",positionFrameBGLeft.x, "y",positionFrameBGLeft.y, "z",positionFrameBGLeft.z,
		                                                                "time",durationSpeed, "easetype",iTween.EaseType.easeOutCirc));
		iTween.ScaleTo(FrameCenter, iTween.Hash("x",scaleBGFrame.x, "y",scaleBGFrame.y, 
		                                               "time",durationSpeed, "easetype",iTween.EaseType.linear));

		//the old right one
		if(count == (dataProperties.Length-1)){
			// The right neighbour is count+1, or stage 0 when count is the last index; for
			// example, with 5 stages and count 4 it is centerImage[0].
			iTween.MoveTo(centerImage[0], iTween.Hash("x",positionStageFGCenter.x, "y",positionStageFGCenter.y, "z",positionStageFGCenter.z,	                                                              
			                                          "time",durationSpeed, "easetype",iTween.EaseType.easeInCirc));
			iTween.ScaleTo(centerImage[0],iTween.Hash("x",scaleFGStage.x, "y",scaleFGStage.y, 
			                                               "time",durationSpeed, "easetype",iTween.EaseType.linear));
		}else{
			iTween.MoveTo(centerImage[(count+1)], iTween.Hash("x",positionStageFGCenter.x, "y",positionStageFGCenter.y, "z",positionStageFGCenter.z,	                                                              
			                                          "time",durationSpeed, "easetype",iTween.EaseType.easeInCirc));
			iTween.ScaleTo(centerImage[(count+1)],iTween.Hash("x",scaleFGStage.x, "y",scaleFGStage.y, 
			                                               "time",durationSpeed, "easetype",iTween.EaseType.linear));
		}

		iTween.MoveTo(MaskRight,iTween.Hash("x",positionMaskFGCenter.x, "y",positionMaskFGCenter.y, "z",positionMaskFGCenter.z,
		                                    "time",durationSpeed, "easetype",iTween.EaseType.easeInCirc));
		iTween.ScaleTo(MaskRight, iTween.Hash("x",scaleFGMask.x, "y",scaleFGMask.y, 
		                                               "time",durationSpeed, "easetype",iTween.EaseType.linear));

		iTween.MoveTo(LockRight, iTween.Hash("x",positionLockFGCenter.x, "y",positionLockFGCenter.y, "z",positionLockFGCenter.z,
		                                    "time",durationSpeed, "easetype",iTween.EaseType.easeInCirc));
		iTween.ScaleTo(LockRight, iTween.Hash("x",scaleFGLock.x, "y",scaleFGLock.y,
		                                     "time",durationSpeed, "easetype",iTween.EaseType.linear));

		iTween.MoveTo(FrameRight, iTween.Hash("x",positionFrameFGCenter.x, "y",positionFrameFGCenter.y, "z",positionFrameFGCenter.z,
		                                                     "time",durationSpeed, "easetype",iTween.EaseType.easeInCirc));
		// Only this last tween carries an oncomplete callback, sent by name to
		// onCompleteHandlerLeft on this object. All tweens share durationSpeed, so they finish
		// together; renaming that method would leave count unchanged and the buttons locked.
		iTween.ScaleTo(FrameRight, iTween.Hash("x",scaleFGFrame.x, "y",scaleFGFrame.y, 
		                                                "time",durationSpeed, "easetype",iTween.EaseType.linear,
		                                               "oncomplete", "onCompleteHandlerLeft", "oncompletetarget", gameObject));
	}
	
	//to move to right
	public void moveRigth(){
		//the old left one
		if(count == (dataProperties.Length-1)){
			// Mirror of moveLeft toward the previous stage. The right neighbour (stage 0 when
			// count is last) sinks to the hidden right depth, the center shrinks into the right
			// slot, and the left neighbour grows into the center.
			iTween.MoveTo(centerImage[0], iTween.Hash("z",positionStageHiddenRight.z, 
			                                                                "time",durationSpeed, "easetype",iTween.EaseType.easeOutCirc));
		}else{
			iTween.MoveTo(centerImage[(count+1)], iTween.Hash("z",positionStageHiddenRight.z, 
			                                                                "time",durationSpeed, "easetype",iTween.EaseType.easeOutCirc));
		}

		iTween.MoveTo(MaskRight, iTween.Hash("z",positionMaskHiddenRight.z, 
		                                              "time",durationSpeed, "easetype",iTween.EaseType.easeOutCirc));

		iTween.MoveTo(LockRight, iTween.Hash("z",positionLockHiddenRight.z,
		                                     "time",durationSpeed, "easetype",iTween.EaseType.easeOutCirc));

		iTween.MoveTo(FrameRight, iTween.Hash("z",positionFrameHiddenRight.z,
		                                                                "time",durationSpeed, "easetype",iTween.EaseType.easeOutCirc));
		//the old center one
		iTween.MoveTo(centerImage[count], iTween.Hash("x",positionStageBGRight.x, "y",positionStageBGRight.y, "z",positionStageBGRight.z,	                                                              
		                                              "time",durationSpeed, "easetype",iTween.EaseType.easeOutCirc));
		iTween.ScaleTo(centerImage[count], iTween.Hash("x",scaleBGStage.x, "y",scaleBGStage.y, 
		                                               "time",durationSpeed, "easetype",iTween.EaseType.linear));

		iTween.MoveTo(MaskCenter, iTween.Hash("x",positionMaskBGRight.x, "y",positionMaskBGRight.y, "z",positionMaskBGRight.z,
		                                        "time",durationSpeed, "easetype",iTween.EaseType.easeOutCirc));
		iTween.ScaleTo(MaskCenter, iTween.Hash("x",scaleBGMask.x, "y",scaleBGMask.y, 
		                                               "time",durationSpeed, "easetype",iTween.EaseType.linear));
		iTween.MoveTo(LockCenter, iTween.Hash("x",positionLockBGRight.x, "y",positionLockBGRight.y, "z",positionLockBGRight.z,
		                                        "time",durationSpeed, "easetype",iTween.EaseType.easeOutCirc));
		iTween.ScaleTo(LockCenter, iTween.Hash("x",scaleBGLock.x, "y",scaleBGLock.y, 
		                                     "time",durationSpeed, "easetype",iTween.EaseType.linear));
		iTween.MoveTo(FrameCenter, iTween.Hash("x",positionFrameBGRight.x, "y",positionFrameBGRight.y, "z",positionFrameBGRight.z,
		                                                                "time",durationSpeed, "easetype",iTween.EaseType.easeOutCirc));
		iTween.ScaleTo(FrameCenter, iTween.Hash("x",scaleBGFrame.x, "y",scaleBGFrame.y, 
		                                               "time",durationSpeed, "easetype",iTween.EaseType.linear));

		//the old right one
		if((count-1) < 0){
			// The left neighbour wraps: with count 0 it is the last stage, for example index 4 of
			// 5.
			iTween.MoveTo(centerImage[(dataProperties.Length-1)], iTween.Hash("x",positionStageFGCenter.x, "y",positionStageFGCenter.y, "z",positionStageFGCenter.z,	                                                              
			                                                              "time",durationSpeed, "easetype",iTween.EaseType.easeInCirc));
			iTween.ScaleTo(centerImage[(dataProperties.Length-1)],iTween.Hash("x",scaleFGStage.x, "y",scaleFGStage.y, 
			                                                                  "time",durationSpeed, "easetype",iTween.EaseType.linear));
		}else{
			iTween.MoveTo(centerImage[(count-1)], iTween.Hash("x",positionStageFGCenter.x, "y",positionStageFGCenter.y, "z",positionStageFGCenter.z,	                                                              
			                                                              "time",durationSpeed, "easetype",iTween.EaseType.easeInCirc));
			iTween.ScaleTo(centerImage[(count-1)],iTween.Hash("x",scaleFGStage.x, "y",scaleFGStage.y, 
			                                                  "time",durationSpeed, "easetype",iTween.EaseType.linear));
		}

		iTween.MoveTo(MaskLeft,iTween.Hash("x",positionMaskFGCenter.x, "y",positionMaskFGCenter.y, "z",positionMaskFGCenter.z,
		                                    "time",durationSpeed, "easetype",iTween.EaseType.easeInCirc));
		iTween.ScaleTo(MaskLeft, iTween.Hash("x",scaleFGMask.x, "y",scaleFGMask.y, 
		                                               "time",durationSpeed, "easetype",iTween.EaseType.linear));

		iTween.MoveTo(LockLeft, iTween.Hash("x",positionLockFGCenter.x, "y",positionLockFGCenter.y, "z",positionLockFGCenter.z,
		                                    "time",durationSpeed, "easetype",iTween.EaseType.easeInCirc));
		iTween.ScaleTo(LockLeft, iTween.Hash("x",scaleFGLock.x, "y",scaleFGLock.y,
		                                     "time",durationSpeed, "easetype",iTween.EaseType.linear));

		iTween.MoveTo(FrameLeft, iTween.Hash("x",positionFrameFGCenter.x, "y",positionFrameFGCenter.y, "z",positionFrameFGCenter.z,
		                                                     "time",durationSpeed, "easetype",iTween.EaseType.easeInCirc));
		// Completion is reported by name to onCompleteHandlerRight, which decrements count.
		iTween.ScaleTo(FrameLeft, iTween.Hash("x",scaleFGFrame.x, "y",scaleFGFrame.y, 
		                                                "time",durationSpeed, "easetype",iTween.EaseType.linear,
		                                               "oncomplete", "onCompleteHandlerRight", "oncompletetarget", gameObject));

	}

	//navigational buttons handlers
	public void onPreviousHandler(){
		// Hides both info panels and locks the buttons first, then places the stage two to the
		// left at the hidden left slot before the tweens start.
		requirementsGUI(false);
		stageStatusGUI(false);
		lockButtons();
		renderScaleLeftHiddenStage();
		moveRigth();
	}
	public void onNextHandler(){
		// Same sequence as onPreviousHandler toward the next stage; here the stage two to the
		// right is placed at the hidden right slot.
		requirementsGUI(false);
		stageStatusGUI(false);
		lockButtons();
		renderScaleRightHiddenStage();
		moveLeft();
	}

	//clean nivel data, all centerImages: inactive
	private void cleanFrames(){
		// Hides every stage image, so only the three that scaleShowStages then enables stay
		// visible.
		for(i=0;i<dataProperties.Length;++i){
			centerImage[i].renderer.enabled = false;
		}
	}

	//enable avaiable requirements to unlock this level
	private void requirementsGUI(bool show){
		// unlockButton is both hidden and disabled, so it cannot be pressed while invisible.
		medalRequirementSprite.renderer.enabled = show;
		medalRequirementText.renderer.enabled = show;
		medalRequiredInfo.renderer.enabled = show;
		unlockButton.renderer.enabled = show;
		unlockButton.enabled = show;
	}

	//enable all GUI related to the status of the level
	private void stageStatusGUI(bool show){
		// checkLock shows this panel for playable center stages and requirementsGUI for locked
		// ones, never both.
		stageProgressInfoText.renderer.enabled = show;
		stageProgressPercentText.renderer.enabled = show;
		medalsCollectedText.renderer.enabled = show;
		medalsCollectedSprite.renderer.enabled = show;
	}
	//updates the GUI
	private void updateStatusGUI(){
		// The percent uses integer division before rounding: 5 medals gives 500/9 = 55, shown as
		// 5/9 and 55%, and 9 medals gives 100%.
		int medalsCollected = getStageMedalsAsOne(saveDatas[count],dataProperties[count]);
		int percent = Mathf.RoundToInt((medalsCollected * 100) / TOTAL_MEDALS);
		// Each text is reassigned and committed only when it differs, so the text mesh is not
		// rebuilt on every call.
		if(medalsCollectedText.text != (""+medalsCollected+"/"+TOTAL_MEDALS)){
			medalsCollectedText.text = ""+medalsCollected+"/"+TOTAL_MEDALS;
			medalsCollectedText.Commit();
		}
		if(stageProgressPercentText.text != (percent+"%")){
			stageProgressPercentText.text = percent+"%";
			stageProgressPercentText.Commit();
		}
	}
	/// <summary>
	/// Counts how many of the bronze, silver and gold thresholds each of scoreDino, scoreNaga and
	/// scoreFly meets, giving 0 to 9. For example, one score meeting bronze and silver plus another
	/// meeting only bronze gives 3.
	/// </summary>
	protected int getStageMedalsAsOne(CommonSaveData saveData,CommonProperties properties){
		int medalsCollected = 0;
		int score = properties.scoreBronze;
		//bronze = 1
		if(saveData.scoreDino >= score){
			medalsCollected += 1;
		}
		if(saveData.scoreNaga >= score){
			medalsCollected += 1;
		}
		if(saveData.scoreFly >= score){
			medalsCollected += 1;
		}
		//silver = 2
		score = properties.scoreSilver;
		if(saveData.scoreDino >= score){
			medalsCollected += 1;
		}
		if(saveData.scoreNaga >= score){
			medalsCollected += 1;
		}
		if(saveData.scoreFly >= score){
			medalsCollected += 1;
		}
		//gold = 3
		score = properties.scoreGold;
		if(saveData.scoreDino >= score){
			medalsCollected += 1;
		}
		if(saveData.scoreNaga >= score){
			medalsCollected += 1;
		}
		if(saveData.scoreFly >= score){
			medalsCollected += 1;
		}
		return medalsCollected;
	}

	// show the current stage (count) in the center and its neighbours at the sides
	private void scaleShowStages(){
		// Rebuilds the three visible slots from count alone, so it can follow any change of count.
		// Neighbours wrap: with 5 stages and count 0, the left slot shows stage 4 and the right
		// slot stage 1.
		cleanFrames();
		//show center scale and position
		centerImage[count].renderer.enabled = true;
		centerImage[count].transform.localScale = scaleFGStage;
		centerImage[count].transform.position = positionStageFGCenter;
		//show the name in the center
		if(dataProperties[count].name == string.Empty){
			LevelName.text = "City "+(count+1);
			LevelName.Commit();
		}else{
			LevelName.text = ""+dataProperties[count].name;
			LevelName.Commit();
		}
		//set left, hide offscreen
		if((count-1) < 0){
			centerImage[(dataProperties.Length-1)].renderer.enabled = true;
			centerImage[(dataProperties.Length-1)].transform.localScale = scaleBGStage;
			centerImage[(dataProperties.Length-1)].transform.position = positionStageBGLeft;
		}else{
			centerImage[(count-1)].renderer.enabled = true;
			centerImage[(count-1)].transform.localScale = scaleBGStage;
			centerImage[(count-1)].transform.position = positionStageBGLeft;
		}
		//set right, hide offscreen
		if(count == (dataProperties.Length-1)){
			centerImage[0].renderer.enabled = true;
			centerImage[0].transform.localScale = scaleBGStage;
			centerImage[0].transform.position = positionStageBGRight;
		}else{
			centerImage[(count+1)].renderer.enabled = true;
			centerImage[(count+1)].transform.localScale = scaleBGStage;
			centerImage[(count+1)].transform.position = positionStageBGRight;
		}
		// checkLock runs last, since it sets the masks, locks and info panels for the stages just
		// placed.
		checkLock();
	}

	//to mask hidden stages
	private void renderScaleLeftHiddenStage(){
		// Places the stage two before count, wrapping, at the hidden left slot ahead of moveRigth.
		// With 5 stages, count 1 gives index 4, count 0 gives index 3 and count 3 gives index 1.
		// The hidden mask and lock show only when that stage is locked.
		if(count == (dataProperties.Length-1)){
			centerImage[(count-2)].renderer.enabled = true;
			centerImage[(count-2)].transform.localScale = scaleBGStage;
			centerImage[(count-2)].transform.position = positionStageHiddenLeft;
			if(saveDatas[(count-2)].locked && !save.metMedalRequirement(save.currentMode,(count-2))){
				MaskHidden.renderer.enabled = true;
				LockHidden.renderer.enabled = true;
			}else{
				MaskHidden.renderer.enabled = false;
				LockHidden.renderer.enabled = false;
			}
		}else if((count-2) < 0){
			centerImage[(dataProperties.Length+count-2)].renderer.enabled = true;
			centerImage[(dataProperties.Length+count-2)].transform.localScale = scaleBGStage;
			centerImage[(dataProperties.Length+count-2)].transform.position = positionStageHiddenLeft;
			if(saveDatas[(dataProperties.Length+count-2)].locked && !save.metMedalRequirement(save.currentMode,(dataProperties.Length+count-2))){
				MaskHidden.renderer.enabled = true;
				LockHidden.renderer.enabled = true;
			}else{
				MaskHidden.renderer.enabled = false;
				LockHidden.renderer.enabled = false;
			}
		}else{
			centerImage[(count-2)].renderer.enabled = true;
			centerImage[(count-2)].transform.localScale = scaleBGStage;
			centerImage[(count-2)].transform.position = positionStageHiddenLeft;
			if(saveDatas[(count-2)].locked && !save.metMedalRequirement(save.currentMode,(count-2))){
				MaskHidden.renderer.enabled = true;
				LockHidden.renderer.enabled = true;
			}else{
				MaskHidden.renderer.enabled = false;
				LockHidden.renderer.enabled = false;
			}
		}
		// One hidden mask, frame and lock set is shared by both directions, so it is moved to the
		// left side here.
		MaskHidden.transform.position = positionMaskHiddenLeft;
		FrameHidden.transform.position = positionFrameHiddenLeft;
		LockHidden.transform.position = positionLockHiddenLeft;
	}
	private void renderScaleRightHiddenStage(){
		// Picks the stage two after count, wrapping: with 5 stages, count 4 gives index 1, count 3
		// gives index 0 and count 2 gives index 4. The hidden overlays use the same lock test as
		// the left version.
		if(count == (dataProperties.Length-1)){
			centerImage[1].renderer.enabled = true;
			centerImage[1].transform.localScale = scaleBGStage;
			centerImage[1].transform.position = positionStageHiddenRight;
			if(saveDatas[1].locked && !save.metMedalRequirement(save.currentMode,1)){
				MaskHidden.renderer.enabled = true;
				LockHidden.renderer.enabled = true;
			}else{
				MaskHidden.renderer.enabled = false;
				LockHidden.renderer.enabled = false;
			}
		}else if((count+2) > (dataProperties.Length-1)){
			centerImage[0].renderer.enabled = true;
			centerImage[0].transform.localScale = scaleBGStage;
			centerImage[0].transform.position = positionStageHiddenRight;
			if(saveDatas[0].locked && !save.metMedalRequirement(save.currentMode,0)){
				MaskHidden.renderer.enabled = true;
				LockHidden.renderer.enabled = true;
			}else{
				MaskHidden.renderer.enabled = false;
				LockHidden.renderer.enabled = false;
			}
		}else{
			centerImage[(count+2)].renderer.enabled = true;
			centerImage[(count+2)].transform.localScale = scaleBGStage;
			centerImage[(count+2)].transform.position = positionStageHiddenRight;
			if(saveDatas[(count+2)].locked && !save.metMedalRequirement(save.currentMode,(count+2))){
				MaskHidden.renderer.enabled = true;
				LockHidden.renderer.enabled = true;
			}else{
				MaskHidden.renderer.enabled = false;
				LockHidden.renderer.enabled = false;
			}
		}
		MaskHidden.transform.position = positionMaskHiddenRight;
		FrameHidden.transform.position = positionFrameHiddenRight;
		LockHidden.transform.position = positionLockHiddenRight;
	}

	//unlock stages
	private void checkLock(){
		//check lock
		if(saveDatas[count].locked && !save.metMedalRequirement(save.currentMode,count)){
			// Locked center: the mask and lock cover the image, and the DNA price and medal
			// requirement replace the progress panel.
			MaskCenter.renderer.enabled = true;
			LockCenter.renderer.enabled = true;
			requirementsGUI(true);
			stageStatusGUI(false);
			if(RequiredDNAText.text != ("x"+dataProperties[count].dnaRequired)){
				RequiredDNAText.text = "x"+dataProperties[count].dnaRequired;
				RequiredDNAText.Commit();
			}
			updateMedalRequirementText();
		}else{
			// Playable center, whether bought or earned through medals: the overlays go and the
			// progress panel shows medals and percent.
			MaskCenter.renderer.enabled = false;
			LockCenter.renderer.enabled = false;
			stageStatusGUI(true);
			requirementsGUI(false);
			updateStatusGUI();
		}
		//left
		if((count-1) < 0){
			// The side slots apply the same lock test to the wrapped neighbours, toggling only
			// their mask and lock.
			if(saveDatas[(dataProperties.Length-1)].locked && !save.metMedalRequirement(save.currentMode,(dataProperties.Length-1))){
				MaskLeft.renderer.enabled = true;
				LockLeft.renderer.enabled = true;
			}else{
				MaskLeft.renderer.enabled = false;
				LockLeft.renderer.enabled = false;
			}
		}else{
			if(saveDatas[(count-1)].locked && !save.metMedalRequirement(save.currentMode,(count-1))){
				MaskLeft.renderer.enabled = true;
				LockLeft.renderer.enabled = true;
			}else{
				MaskLeft.renderer.enabled = false;
				LockLeft.renderer.enabled = false;
			}
		}
		//right
		if(count == (dataProperties.Length-1)){
			if(saveDatas[0].locked && !save.metMedalRequirement(save.currentMode,0)){
				MaskRight.renderer.enabled = true;
				LockRight.renderer.enabled = true;
			}else{
				MaskRight.renderer.enabled = false;
				LockRight.renderer.enabled = false;
			}
		}else{
			if(saveDatas[(count+1)].locked && !save.metMedalRequirement(save.currentMode,(count+1))){
				MaskRight.renderer.enabled = true;
				LockRight.renderer.enabled = true;
			}else{
				MaskRight.renderer.enabled = false;
				LockRight.renderer.enabled = false;
			}
		}
	}
	public void buyStage(){
		// Buys the center stage only when enough DNA is held, StageButton is disabled
		// (onStartHandler disables it before opening the purchase dialogs) and the previous stage
		// is playable; otherwise nothing happens.
		if(save.dna >= dataProperties[count].dnaRequired && StageButton.GetComponent<tk2dButton>().enabled == false &&
		   checkPreviousUnlocked()){
			// The DNA is deducted and the record unlocked before saveData, so both changes are
			// persisted in the same save.
			save.dna -= dataProperties[count].dnaRequired;
			saveDatas[count].locked = false;
			save.saveData();
			//logging
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("price",""+dataProperties[count].dnaRequired);
			// The event name joins the mode and the stage name, and the price goes in as a
			// parameter.
			T6WavesAPIManager.recordEvent("BTN_BOUGHT_LEVEL_"+save.currentMode+"_"+dataProperties[count].name,parameters);

			print("Level Unlocked");
			// The button is re-enabled, checkLock swaps the locked panel for the progress panel,
			// and the camera returns to the select view.
			StageButton.GetComponent<tk2dButton>().enabled = true;
			checkLock();
			Camera.main.transform.position = positionCameraSelectScreen;
		}
	}

	protected void updateMedalRequirementText(){
		// A getMedalRequirementAsOne of 0 shows x0 and leaves the sprite's clip alone. A nonzero
		// value is shown and switches the sprite to the gold clip, which is played only if another
		// clip is current, so it is not restarted.
		string medalsRequired = "0";
		if(dataProperties[count].getMedalRequirementAsOne() != 0){
			medalsRequired = ""+dataProperties[count].getMedalRequirementAsOne();
			if(medalRequirementSprite.anim.GetClipIdByName("gold") != medalRequirementSprite.clipId){
				medalRequirementSprite.Play("gold");
			}
		}
		if(medalRequirementText.text != ("x"+medalsRequired)){
			medalRequirementText.text = "x"+medalsRequired;
			medalRequirementText.Commit();
		}
	}
	public void onShopHandler(){
		createShopScreen();
	}

	//create shop-ins
	public void createNeedMoreDNAScreen(string text=null){
		// The screen is instantiated and wired once, then reused. Its callbacks are method names
		// on this object, so enableStageButton, needMoreDNATextUpdate and createShopScreen must
		// keep those names.
		if(needMoreDNAScreenScript == null){
			GameObject needMoreDNAScreen = Instantiate(needMoreDNAScreenPrefab) as GameObject;
			needMoreDNAScreenScript = needMoreDNAScreen.GetComponent<TNeedMoreDNAScreen>();
			needMoreDNAScreenScript.setCameraPositionOnBack(positionCameraSelectScreen.x,positionCameraSelectScreen.y,positionCameraSelectScreen.z);
			needMoreDNAScreenScript.setCallBack(gameObject,"enableStageButton");
			needMoreDNAScreenScript.setRequestUpdateCallBack(gameObject,"needMoreDNATextUpdate");
			needMoreDNAScreenScript.setShopCallBack(gameObject,"createShopScreen");
			needMoreDNAScreenScript.init();
		}
		// A null text keeps the screen's current message; focusScreen runs on every call, also for
		// an existing screen.
		if(text != null){
			needMoreDNAScreenScript.setMessage(text);
		}
		needMoreDNAScreenScript.focusScreen();
	}
	public void createMessageScreen(string text){
		// Created lazily in the same way; this screen reports back only through enableStageButton.
		if(messageScreenScript == null){
			GameObject messageScreen = Instantiate(messageScreenPrefab) as GameObject;
			messageScreenScript = messageScreen.GetComponent<TMessageScreen>();
			messageScreenScript.setCameraPositionOnBack(positionCameraSelectScreen.x,positionCameraSelectScreen.y,positionCameraSelectScreen.z);
			messageScreenScript.setCallBack(gameObject,"enableStageButton");
		}
		if(text != null){
			messageScreenScript.setMessage(text);
		}
		messageScreenScript.focusScreen();
	}
	public void createMessageCancelOKScreen(string text){
		// Uses the TNeedMoreDNAScreen script from a different prefab, and its shop callback is
		// okHandlerButton, so confirming buys the stage instead of opening the shop.
		if(needMoreDNAScreenCancelOkScript == null){
			GameObject needMoreDNACancelOkScreen = Instantiate(NeedMoreDNACancelOkScreenPrefab) as GameObject;
			needMoreDNAScreenCancelOkScript = needMoreDNACancelOkScreen.GetComponent<TNeedMoreDNAScreen>();
			needMoreDNAScreenCancelOkScript.setCameraPositionOnBack(positionCameraSelectScreen.x,positionCameraSelectScreen.y,positionCameraSelectScreen.z);
			needMoreDNAScreenCancelOkScript.setCallBack(gameObject,"enableStageButton");
			needMoreDNAScreenCancelOkScript.setRequestUpdateCallBack(gameObject,"needMoreDNATextUpdate");
			needMoreDNAScreenCancelOkScript.setShopCallBack(gameObject,"okHandlerButton");
			needMoreDNAScreenCancelOkScript.init();
		}
		if(text != null){
			needMoreDNAScreenCancelOkScript.setMessage(text);
		}
		needMoreDNAScreenCancelOkScript.focusScreen();
	}

	//create shopscreen
	public void createShopScreen(){
		// initPayment runs only on first creation; later calls just refocus the existing shop.
		if(shopScreenScript == null){
			GameObject shopScreen = Instantiate(shopScreenPrefab) as GameObject;
			shopScreenScript = shopScreen.GetComponent<TShopScreen>();
			shopScreenScript.setCameraPositionOnBack(positionCameraSelectScreen.x,positionCameraSelectScreen.y,positionCameraSelectScreen.z);
			shopScreenScript.setCallBack(gameObject,"enableStageButton");
			shopScreenScript.initPayment();
		}
		shopScreenScript.focusShopScreen();
	}

	//back to modemenu
	public void onBackHandler(){
		// Leaves by loading the mode menu; nothing is saved on this path.
		Application.LoadLevel("selectModeMenu");
	}

	//reset camera & enable start button
	public void enableStageButton(){
		// Callback target of every popup: it moves the camera back to the select view and
		// re-enables StageButton, which ends the state that buyStage requires.
		Camera.main.transform.position = positionCameraSelectScreen;
		StageButton.GetComponent<tk2dButton>().enabled = true;
	}
	public void okHandlerButton(){
		// enableStageButton runs even when buyStage declined, so the button is not left disabled
		// after the dialog.
		buyStage();
		enableStageButton();
	}
	
	//load the next level
	public void onStartHandler(){
		// For a locked stage, StageButton is disabled, which marks the purchase flow for buyStage,
		// and the matching dialog opens instead of a scene load.
		if(saveDatas[count].locked && !save.metMedalRequirement(save.currentMode,count)){
			StageButton.GetComponent<tk2dButton>().enabled = false;
			createMessageScreens();
			return;
		}
		// GlobalData carries the chosen index, properties and save record into the next scene.
		data.currentLevel = count;
		data.levelProperties = dataProperties[count];
		data.levelData = saveDatas[count];
		//update current level
		switch(save.currentMode){
		// The index is also stored as the mode's current stage, so Start reopens the carousel on
		// it.
		case SaveDataManager.ECurrentMode.NORMAL:
			save.currentLevelNormal = count;
			break;
		case SaveDataManager.ECurrentMode.SURVIVAL:
			save.currentLevelSurvival = count;
			break;
		case SaveDataManager.ECurrentMode.CHALLENGE:
			save.currentWorldChallenge = count;
			break;
		default:
			break;
		}
		save.saveData();
		Application.LoadLevel("stageStatusMenu");
	}

	public void onCompleteHandlerLeft(){
		// Called by iTween when moveLeft ends. It rests the overlays, advances count with
		// wraparound (the last index plus one becomes 0), redraws every slot and only then unlocks
		// the buttons.
		resetPositionsScales();
		count = count+1;
		if(count > (dataProperties.Length-1)){
			count = 0;
			scaleShowStages();
		}else{
			scaleShowStages();
		}
		unlockButtons();
	}

	public void onCompleteHandlerRight(){
		// Called when moveRigth ends; a count below 0 wraps to the last index, so 0 becomes 4 with
		// 5 stages.
		resetPositionsScales();
		count = count-1;
		if(count < 0){
			count = dataProperties.Length-1;
			scaleShowStages();
		}else{
			scaleShowStages();
		}
		unlockButtons();
	}

	public bool checkPreviousUnlocked(){
		// Stage 0 has no prerequisite; any other stage needs the one before it to be playable,
		// whether bought or earned through medals.
		if(count == 0)
			return true;

		if((count-1) < 0){
			return (!saveDatas[dataProperties.Length-1].locked || save.metMedalRequirement(save.currentMode,dataProperties.Length-1));
		}
		return (!saveDatas[count-1].locked || save.metMedalRequirement(save.currentMode,count-1));
	}

	public void needMoreDNATextUpdate(){
		// Popup request callback. It recomputes which of the four cases applies, the same way
		// createMessageScreens does, and rewrites the message on the matching screen. If that
		// screen does not exist yet, it builds one through createMessageScreens. Nothing happens
		// once the center stage is playable.
		Debug.Log("update requested: "+count+" save "+saveDatas[count]+" needokc: "+needMoreDNAScreenCancelOkScript+" need: "+needMoreDNAScreenScript+" msg: "+messageScreenScript);
		if(saveDatas[count].locked && !save.metMedalRequirement(save.currentMode,count)){
			if(save.dna >= dataProperties[count].dnaRequired && checkPreviousUnlocked()){
				if(needMoreDNAScreenCancelOkScript == null){
					createMessageScreens();
					return;
				}
				needMoreDNAScreenCancelOkScript.setMessage("Would you like to unlock this level for\n"+dataProperties[count].dnaRequired+" DNA vials?");
			}else if(checkPreviousUnlocked()){
				if(needMoreDNAScreenScript == null){
					createMessageScreens();
					return;
				}
				needMoreDNAScreenScript.setMessage("You need "+dataProperties[count].dnaRequired+" DNA vials \nto unlock this level.\n\nWould you like to buy some more DNA vials?");
			}else if(save.dna < dataProperties[count-1].dnaRequired && !checkPreviousUnlocked()){
				if(needMoreDNAScreenScript == null){
					createMessageScreens();
					return;
				}
				needMoreDNAScreenScript.setMessage("To unlock this level\nfirst you need to unlock the previous one.\n\nYou need " +
				                                   "only "+dataProperties[count-1].dnaRequired+" DNA vials\nto unlock it!");
			}else{
				if(messageScreenScript == null){
					createMessageScreens();
					return;
				}
				messageScreenScript.setMessage("To unlock this level\nfirst you need to unlock the previous one.");
			}
		}
	}

	public void createMessageScreens(){

		Debug.Log("create message screen requested");
		// Picks the dialog. Enough DNA and a playable previous stage gives the buy confirmation; a
		// playable previous stage without enough DNA gives the shop offer. A locked previous stage
		// with less DNA than its price points at that price; otherwise a plain message says the
		// previous stage comes first.
		if(save.dna >= dataProperties[count].dnaRequired && checkPreviousUnlocked()){
			createMessageCancelOKScreen("Would you like to unlock this level for\n"+dataProperties[count].dnaRequired+" DNA vials?");
			Debug.Log("create createMessageCancelOKScreen");
		}else if(checkPreviousUnlocked()){
			createNeedMoreDNAScreen("You need "+dataProperties[count].dnaRequired+" DNA vials \nto unlock this level.\n\nWould you like to buy some more DNA vials?");
			Debug.Log("create createNeedMoreDNAScreen no dna");
		}else if(save.dna < dataProperties[count-1].dnaRequired && !checkPreviousUnlocked()){
			createNeedMoreDNAScreen("To unlock this level\nfirst you need to unlock the previous one.\n\nYou need " +
			                        "only "+dataProperties[count-1].dnaRequired+" DNA vials\nto unlock it!");
			Debug.Log("create createNeedMoreDNAScreen unlock previous");
		}else{
			createMessageScreen("To unlock this level\nfirst you need to unlock the previous one.");
			Debug.Log("create createMessageScreen");
		}
	}
}
