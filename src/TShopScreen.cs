/*
 * Sells DNA packs through StoreBilling. A pack handler runs only while the shop is focused with
 * its HUD on, turns the HUD off and asks the store for that pack's product. onPurchaseFinished
 * matches the returned product id to a pack, credits and saves on a paid answer, and in every case
 * opens the nested message. That message's close calls messageFinished, which turns focus and HUD
 * back on.
 */
using UnityEngine;

/// <summary>
/// DNA shop dialog opened over a menu. Each pack button buys through the store; a paid answer adds
/// the pack's DNA and saves, any other answer credits nothing and says why in the nested message.
/// </summary>
public class TShopScreen : MonoBehaviour
{
	/// <summary>
	/// productIds, packDNA and packPrices are matched by index, so a pack's id, DNA and price must
	/// share a slot: pack 1 is "dna_pack_medium", 1500 DNA, 1.99.
	/// </summary>
	public string[] productIds = new string[] { "dna_pack_small", "dna_pack_medium", "dna_pack_big" };
	public int[] packDNA = new int[] { 500, 1500, 4000 };
	public float[] packPrices = new float[] { 0.99f, 1.99f, 3.99f };
	
	protected Vector3 cameraPositionOnBack; 
	protected GameObject targetObject;
	protected string methodName = string.Empty;
	protected SaveDataManager save;
	protected TMessageScreen messageScreenScript;
	
	public bool hudEnabled;
	public bool focused;
	
	// Use this for initialization
	void Awake() {
		save = SaveDataManager.instance();
		messageScreenScript = TUtils.findChild(gameObject,"MessageScreenShop").GetComponent<TMessageScreen>();
		// Back returns the camera here unless a caller sets another spot with
		// setCameraPositionOnBack.
		cameraPositionOnBack = Camera.main.transform.position;
		
		// The nested message returns the camera to the shop.
		messageScreenScript.setCameraPositionOnBack(transform.position.x,transform.position.y, Camera.main.transform.position.z);
		messageScreenScript.setCallBack(gameObject,"messageFinished");
		// Hidden only after its callbacks are set; showMessageScreen shows it again.
		messageScreenScript.gameObject.SetActiveRecursively(false);
		hudEnabled = true;
		focused = false;
	}
	
	public void initPayment() {
		StoreBilling.connect();
	}
	
	public void focusShopScreen() {
		Vector3 newCameraPosition = Camera.main.transform.position;
		newCameraPosition.x = transform.position.x;
		newCameraPosition.y = transform.position.y;
		Camera.main.transform.position = newCameraPosition;
		
		T6WavesAPIManager.TrackShopVisit();
		focused = true;
		hudEnabled = true;
	}
	
	public void setCallBack(GameObject targetObject,string methodName) {
		this.targetObject = targetObject;
		this.methodName = methodName;		
	}
	
	public void setCameraPositionOnBack(float x, float y, float z) {
		cameraPositionOnBack.x = x;
		cameraPositionOnBack.y = y;		
		cameraPositionOnBack.z = z;		
	}
	
	public bool messageScreenFocused {
		get {
			return messageScreenScript != null && messageScreenScript.focused;
		}
	}
	
	protected void showMessageScreen(string text) {
		messageScreenScript.gameObject.SetActiveRecursively(true);
		messageScreenScript.setMessage(text);
		messageScreenScript.focusScreen();
		focused = false;
		hudEnabled = false;
	}
	
	void messageFinished() {
		messageScreenScript.gameObject.SetActiveRecursively(false);
		focused = true;
		hudEnabled = true;
	}
	
	void onBuySmallHandler() {
		buyPack(0);
	}
	
	void onBuyMediumHandler() {
		buyPack(1);
	}
	
	void onBuyBigHandler() {
		buyPack(2);
	}
	
	protected void buyPack(int pack) {
		if (!hudEnabled || !focused) {
			return;
		}
		// Turned off before the call so a second tap starts no second purchase; only
		// messageFinished turns it back on.
		hudEnabled = false;
		StoreBilling.purchase(productIds[pack], onPurchaseFinished);
	}
	
	public void onPurchaseFinished(bool paid, string productId, string reason) {
		// An id missing from productIds gives -1, which takes the failure branch even on a paid
		// answer.
		int pack = System.Array.IndexOf(productIds, productId);
		if (paid && pack >= 0) {
			// Added and saved at once, so the DNA is kept whatever happens next.
			save.dna += packDNA[pack];
			save.saveData();
			T6WavesAPIManager.TrackShopPurchase(productId, packPrices[pack]);
			showMessageScreen("Received "+packDNA[pack]+" DNA");
		} else {
			print("purchase failed: "+reason);
			T6WavesAPIManager.TrackPurchaseFailure();
			showMessageScreen("No DNA added:\n"+reason);
		}
	}
	
	void onBackHandler() {
		if (!hudEnabled || !focused) {
			return;
		}
		// Buy and back are ignored from here until focusShopScreen runs again.
		focused = false;
		Camera.main.transform.position = cameraPositionOnBack;
		if(targetObject != null && methodName != string.Empty)
		{
			targetObject.SendMessage(methodName);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// Escape leaves the shop only while the nested message is not focused.
		if (Input.GetKeyDown(KeyCode.Escape) && !messageScreenFocused) {
			onBackHandler();
		}
	}
}
