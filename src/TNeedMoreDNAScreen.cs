/*
 * Overlay offering more DNA by purchase, by shop or through free offers. Awake finds its child
 * buttons and an embedded TMessageScreen, wires that message screen to call messageFinished, and
 * starts unfocused with the message hidden. hudEnabled gates every button and Escape. It is
 * switched off while an offer request or a result message is in progress, and is restored by the
 * offer callback or by messageFinished. Back and shop leave through callbacks that the owner
 * registers by method name.
 */
using System;

using UnityEngine;
using System.Collections.Generic;

public class TNeedMoreDNAScreen : MonoBehaviour
{
	protected Vector3 cameraPositionOnBack; 
	protected GameObject targetObject;
	protected GameObject targetObjectShop;
	protected SaveDataManager save;
	
	protected GameObject OverlayScreen;
	protected GameObject BackButtonBuyScreen;
	protected GameObject BuyButton;	
	protected GameObject TapjoyButton;
	
	protected TMessageScreen messageScreenScript;

	protected tk2dButton BackButtonBuyScreenScript;
	protected tk2dButton BuyButtonScript;	
	protected tk2dButton TapjoyButtonScript;
	
	protected string methodName = string.Empty;	
	protected string methodNameShop = string.Empty;

	protected tk2dTextMesh OverlayText;

	public bool hudEnabled;
	
	protected GameObject processingOverlay;
	
	protected GameObject requestTextUpdate;
	
	protected string requestTextUpdateMethodName = string.Empty;
	
	protected bool forcedMute;

	public bool focused;
	
	// Use this for initialization
	void Awake() {
		
		save = SaveDataManager.instance();
					
		
		processingOverlay = TUtils.findChild(gameObject,"ProcessingOverlay");	
		OverlayText = TUtils.findChild(gameObject,"OverlayMainText").GetComponent<tk2dTextMesh>();
		
		messageScreenScript = TUtils.findChild(gameObject,"MessageScreenNMDNA").GetComponent<TMessageScreen>();
		
		OverlayScreen = TUtils.findChild(gameObject,"OverlayScreen");
		BuyButton = TUtils.findChild(gameObject,"BuyButton");
		BackButtonBuyScreen = TUtils.findChild(gameObject,"BackButtonBuyScreen");
		TapjoyButton = TUtils.findChild(gameObject,"TapjoyButton");
		
		BuyButtonScript = BuyButton.GetComponent<tk2dButton>();
		BackButtonBuyScreenScript = BackButtonBuyScreen.GetComponent<tk2dButton>();
		TapjoyButtonScript = TapjoyButton.GetComponent<tk2dButton>();
		 

		cameraPositionOnBack = Camera.main.transform.position;
		
		processingOverlay.SetActiveRecursively(false);
		// The message screen returns the camera to this overlay's x and y, keeping the camera's z,
		// so closing a result message brings this overlay back into view.
		messageScreenScript.setCameraPositionOnBack(transform.position.x,transform.position.y, Camera.main.transform.position.z);	
		messageScreenScript.setCallBack(gameObject,"messageFinished");
		messageScreenScript.init();				
		
		messageScreenScript.setMessage(string.Empty);
		
		// enableHud(true) also calls T6WavesAPIManager.showXSellButton; focused stays false until
		// focusScreen.
		enableHud(true);
		hideMessageScreen();
		focused = false;
	}
	
	public void focusScreen() {
		
		Vector3 newCameraPosition = Camera.main.transform.position;
		newCameraPosition.x = transform.position.x;
		newCameraPosition.y = transform.position.y;
		Camera.main.transform.position = newCameraPosition;						
		
		focused = true;
		enableHud(true);
	}		

	protected void showMessageScreen(string text) {
		messageScreenScript.setCallBack(gameObject,"messageFinished");
		messageScreenScript.setMessage(text);
		messageScreenScript.gameObject.SetActiveRecursively(true);
		messageScreenScript.focusScreen();				
		// While a message is up, this overlay is unfocused and its HUD is off, so its buttons and
		// Escape are ignored until messageFinished.
		focused = false;
		enableHud(false);
	}

	protected void hideMessageScreen() {
		messageScreenScript.gameObject.SetActiveRecursively(false);
	}
	
	public void setRequestUpdateCallBack(GameObject targetObject,string methodName) {
		requestTextUpdate = targetObject;
		requestTextUpdateMethodName = methodName;
	}

	protected void enableHud(bool enable) {
		
		if (enable) {
			// Enabled buttons get targetScale 1.1 and disabled ones 1.0; the xsell button is shown
			// or hidden to match.
			BuyButtonScript.targetScale = 1.1f;
			BackButtonBuyScreenScript.targetScale = 1.1f;
			TapjoyButtonScript.targetScale = 1.1f;
			try {
				T6WavesAPIManager.showXSellButton();
			} catch (System.Exception e) {
				Debug.Log("Error showing 6waves apps");
			}			
		} else {
			try {
				T6WavesAPIManager.hideXSellButton();
			} catch (System.Exception e) {
				Debug.Log("Error showing 6waves apps");
			}			
			
			BuyButtonScript.targetScale = 1.0f;
			BackButtonBuyScreenScript.targetScale = 1.0f;
			TapjoyButtonScript.targetScale = 1.0f;
		}
		hudEnabled = enable;
	}
	
	
	public void setCallBack(GameObject targetObject,string methodName) {
		this.targetObject = targetObject;
		this.methodName = methodName;		
	}
	
	public void setShopCallBack(GameObject targetObject,string methodName) {
		targetObjectShop = targetObject;
		methodNameShop = methodName;		
	}	
		
	public void init()
	{
		print("init");
	}
	
	public void setCameraPositionOnBack(float x, float y, float z) {
		cameraPositionOnBack.x = x;
		cameraPositionOnBack.y = y;		
		cameraPositionOnBack.z = z;		
	}
	
	public void setMessage(string text) {
		if(OverlayText.text != text)
		{
			OverlayText.text = text;
			OverlayText.Commit();	
		}	
	}		
	
	void OnDestroy() {
		print("destroyad");
		T6WavesAPIManager.cancelCallbacks();
	}	

	void onBackHandler() {
		// Back needs both an enabled HUD and focus, so it is ignored while an offer or a message
		// is pending.
		if (!hudEnabled || !focused) {
			return;
		}

		Camera.main.transform.position = cameraPositionOnBack;
		if(targetObject != null && methodName != string.Empty)
		{
			targetObject.SendMessage(methodName);
		}
		focused = false;
		print("BACK NEED MORE DNA: "+cameraPositionOnBack+" target: "+targetObject);		
	}
	
	void onTapjoyHandler() {
		if (!hudEnabled) {
			return;
		}

		// The HUD stays off and the processing overlay stays up until onTapjoyFinished runs.
		enableHud(false);
		
		processingOverlay.SetActiveRecursively(true);
		T6WavesAPIManager.showOffers( onTapjoyFinished );
	}
	
	public void onTapjoyFinished(bool success,int points,string reason) {
		Debug.Log("!!!!!!!!!!!! tapjoy finished: "+success+" p: "+points+" reason: "+reason);
		// Volume is reset to 1 only when forcedMute is set, and the flag is cleared at the same
		// time.
		if (forcedMute) {
			forcedMute = false;
			AudioListener.volume = 1.0f;
		}
		if (success) {
			// A successful result with points adds them to the saved DNA and saves at once: 5
			// points on 40 DNA leaves 45 and shows Received 5 DNA. Success with no points just
			// re-enables the HUD.
			if (points > 0) {
				save.dna += points;
				save.saveData();
				print("received "+points+" dna");
						
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				parameters.Add("points", ""+points);				
				T6WavesAPIManager.recordEvent("BTN_FREE_DNA_OBTAINED", parameters);				
				
				showMessageScreen("Received "+points+" DNA");
			} else {
				enableHud(true);
			}
		} else if (reason == "Api isn't ready") {
			showMessageScreen("Please, connect to internet and\nrestart the application for\naccess to free points");
		} else {
			print("tapjoy failed: "+reason);
			enableHud(true);
		}
		
		// The processing overlay is hidden on every outcome.
		processingOverlay.SetActiveRecursively(false);
	}
	
	void messageFinished() {
		Debug.Log("!!!!!!!!!!! message finished");
		// The registered update method is sent before the message hides and this overlay takes
		// back its HUD and focus.
		if (requestTextUpdate != null && requestTextUpdateMethodName != string.Empty) {
			requestTextUpdate.SendMessage(requestTextUpdateMethodName);
		}
		hideMessageScreen();
		enableHud(true);
		focused = true;
	}
	
	/// <summary>
	/// Owners check this together with focused to decide whether Escape belongs to this overlay.
	/// </summary>
	public bool messageScreenFocused {
		get {
			return messageScreenScript != null && messageScreenScript.focused;
		}
	}
	
	void onShopHandler() {
		
		if (!hudEnabled) {
			return;
		}

		// Both flags drop before the shop callback; they come back only through focusScreen or
		// messageFinished.
		hudEnabled = false;
		
		focused = false;
		
		if(targetObjectShop != null && methodNameShop != string.Empty)
		{
			targetObjectShop.SendMessage(methodNameShop);
		}		
	}

	// Update is called once per frame
	void Update()
	{
			
		// Escape is skipped while the message screen is focused, since that screen handles its own
		// Escape.
		if (Input.GetKeyDown(KeyCode.Escape) && hudEnabled && !messageScreenScript.focused) {
			onBackHandler();
		}

	}
					
}
