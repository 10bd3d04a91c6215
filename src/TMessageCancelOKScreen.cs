/*
 * Two-button message overlay. focusScreen pans the camera onto it, and the cancel or OK handler
 * moves the camera back to cameraPositionOnBack and then sends the registered method name to its
 * target, if both are set.
 */
using UnityEngine;

public class TMessageCancelOKScreen : MonoBehaviour
{
	protected Vector3 cameraPositionOnBack; 
	protected GameObject targetObjectCancel;
	protected GameObject targetObjectOK;
	protected tk2dTextMesh OverlayText;
	
	protected string methodNameCancel = string.Empty;
	protected string methodNameOK = string.Empty;

	// Use this for initialization
	void Awake() {
		OverlayText = TUtils.findChild(gameObject,"OverlayText").GetComponent<tk2dTextMesh>();
		// The default return position is wherever the camera is at Awake; setCameraPositionOnBack
		// overrides it.
		cameraPositionOnBack = Camera.main.transform.position;
	}
			
	public void focusScreen() {
		Vector3 newCameraPosition = Camera.main.transform.position;
		// Only x and y follow the overlay; z is kept so the camera's depth does not change.
		newCameraPosition.x = transform.position.x;
		newCameraPosition.y = transform.position.y;
		Camera.main.transform.position = newCameraPosition;				
	}	

	public void setCallBackCancel(GameObject targetObject,string methodName) {
		targetObjectCancel = targetObject;
		methodNameCancel = methodName;
	}	
	
	public void setCallBackOK(GameObject targetObject,string methodName) {
		targetObjectOK = targetObject;
		methodNameOK = methodName;		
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
	}	

	/// <summary>
	/// Private, so it is reached by name through Unity messaging; the camera is restored even when
	/// no callback is registered.
	/// </summary>
	void onCancelHandler() {
		
		Camera.main.transform.position = cameraPositionOnBack;
		if(targetObjectCancel != null && methodNameCancel != string.Empty)
		{
			targetObjectCancel.SendMessage(methodNameCancel);
		}
	}

	void onOKHandler() {
		
		Camera.main.transform.position = cameraPositionOnBack;
		if(targetObjectOK != null && methodNameOK != string.Empty)
		{
			targetObjectOK.SendMessage(methodNameOK);
		}
	}
		
	// Update is called once per frame
	void Update()
	{

	}
					
}
