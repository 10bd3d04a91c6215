/*
 * One-button message overlay that tracks its own state. focusScreen pans the camera to it and sets
 * focused and hudEnabled. Escape or the back handler clears both flags, restores the camera and
 * sends the registered callback.
 */
using UnityEngine;

public class TMessageScreen : MonoBehaviour
{
	protected Vector3 cameraPositionOnBack; 
	protected GameObject targetObject;
	
	protected string methodName = string.Empty;
	
	protected tk2dTextMesh OverlayText;

	public bool focused;	
	
	public bool hudEnabled;
	
	// Use this for initialization
	void Awake() {
		OverlayText = TUtils.findChild(gameObject,"OverlayText").GetComponent<tk2dTextMesh>();
		cameraPositionOnBack = Camera.main.transform.position;
		focused = false;
		hudEnabled = false;
	}
			
	public void focusScreen() {
		Vector3 newCameraPosition = Camera.main.transform.position;
		newCameraPosition.x = transform.position.x;
		newCameraPosition.y = transform.position.y;
		Camera.main.transform.position = newCameraPosition;				
		focused = true;
		hudEnabled = true;
	}	

	public void setCallBack(GameObject targetObject,string methodName) {
		this.targetObject = targetObject;
		this.methodName = methodName;		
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
		
		// OverlayText is looked up again if it is still unset, and a missing child is only logged.
		if(OverlayText == null) {
			OverlayText = TUtils.findChild(gameObject,"OverlayText").GetComponent<tk2dTextMesh>();
		}
		
		if (OverlayText != null) {		
			if(OverlayText.text != text)
			{
				OverlayText.text = text;
				OverlayText.Commit();	
			}	
		} else {
			print("OVERLAY TEXT IS NULL: "+this+" text: "+text);	
		}					
	}
			
	void OnDestroy() {
		print("destroyad");
	}	
	
	void onBackHandler() {
		// The hudEnabled guard makes back act once per focusScreen; a second Escape does nothing
		// until the screen is focused again.
		if (!hudEnabled) {
			return;
		}
		
		// The flags are cleared before the callback, so the receiver sees this screen as
		// unfocused, for example in TNeedMoreDNAScreen's Escape check on
		// messageScreenScript.focused.
		focused = false;
		
		hudEnabled = false;
		
		print("Message screen back: "+methodName);
		
		Camera.main.transform.position = cameraPositionOnBack;
		if(targetObject != null && methodName != string.Empty)
		{
			targetObject.SendMessage(methodName);
		}
	}

	// Update is called once per frame
	void Update()
	{
		
		if (Input.GetKeyDown(KeyCode.Escape) && hudEnabled) {
			onBackHandler();
		}

	}
					
}
