/*
 * Plays a five-frame intro cutscene with iTween and then loads the next scene. Each scene method
 * starts its tweens and attaches the next scene to one tween's oncomplete callback. It clears the
 * previous frame by shifting that frame's objects 1000 units up at once. Frame four is the
 * exception: Update polls the glass and eyes sprites through EIntroState before midFourthScene
 * resumes the chain. Skip presses are counted separately in EClickState, and loadLevel ends the
 * intro.
 */
using UnityEngine;

public class TIntro : MonoBehaviour{
	protected GameObject frame1;
	protected GameObject frame2;
	protected GameObject frame3;
	protected GameObject frame4;
	protected GameObject frame5;

	protected GameObject frame1Background;
	protected GameObject frame1City1;
	protected GameObject frame1City2;
	protected GameObject frame1Clouds;
	protected GameObject frame1Museum;

	protected GameObject frame2Background;
	protected GameObject frame2Board;
	protected GameObject frame2LeftLight;
	protected GameObject frame2RightLight;
	protected GameObject frame2MidLight;

	protected GameObject frame3Background;
	protected GameObject frame3Bear;
	protected GameObject frame3Crystal;
	protected GameObject frame3Dino;
	protected GameObject frame3Fly;

	protected GameObject frame4Background;
	protected GameObject frame4Eyes;
	protected GameObject frame4Glass;

	protected GameObject frame5Background;
	protected GameObject frame5Crystals1;
	protected GameObject frame5Crystals2;
	protected GameObject frame5Monsters;

	protected GameObject skipText;

	protected tk2dAnimatedSprite eyesSprite;
	protected tk2dAnimatedSprite glassSprite;

	/// <summary>
	/// Update acts only in WAITING_BROKEN_GLASS and WAITING_OPEN_EYES; the two DO_NOTHING values
	/// leave sprite polling idle before frame four and after the eyes finish.
	/// </summary>
	protected EIntroState state;
	/// <summary>
	/// The first skip press only animates the skip text; the second calls loadLevel at once.
	/// </summary>
	protected EClickState clickState;

	protected enum EIntroState{
		WAITING_OPEN_EYES,
		WAITING_BROKEN_GLASS,
		DO_NOTHING_BEFORE,
		DO_NOTHING_AFTER
	}

	protected enum EClickState {
		NO_CLICK,
		ONE_CLICK
	}

	protected SaveDataManager save;
	protected GlobalData data;


	// Use this for initialization 
	void Start() {
		save = SaveDataManager.instance();
		data = GlobalData.instance();
		
		SoundManager.instance().stopMusic();

		state = EIntroState.DO_NOTHING_BEFORE;
		clickState = EClickState.NO_CLICK;

		skipText = GameObject.Find("skipText");
		frame1 = GameObject.Find ("Frame1");
		frame2 = GameObject.Find ("Frame2");
		frame3 = GameObject.Find ("Frame3");
		frame4 = GameObject.Find ("Frame4");
		frame5 = GameObject.Find ("Frame5");
		
		// The scene methods look these objects up again by name with GameObject.Find, so each name
		// must stay unique in the scene.
		frame1Background = TUtils.findChild (frame1,"frame1Background");
		frame1City1 = TUtils.findChild (frame1,"frame1City1");
		frame1City2= TUtils.findChild (frame1,"frame1City2");
		frame1Clouds = TUtils.findChild (frame1,"frame1Clouds");
		frame1Museum = TUtils.findChild (frame1,"frame1Museum");
		
		frame2Background  = TUtils.findChild (frame2,"frame2Background");
		frame2Board = TUtils.findChild (frame2,"frame2Board"); 
		frame2LeftLight = TUtils.findChild (frame2,"frame2LeftLight");
		frame2RightLight = TUtils.findChild (frame2,"frame2RightLight");
		frame2MidLight = TUtils.findChild (frame2,"frame2MidLight");

		frame3Background = TUtils.findChild (frame3,"frame3Background");
		frame3Bear = TUtils.findChild (frame3,"frame3Bear");
		frame3Crystal = TUtils.findChild (frame3,"frame3Crystal");
		frame3Dino = TUtils.findChild (frame3,"frame3Dino");
		frame3Fly = TUtils.findChild (frame3,"frame3Fly");

		frame4Background = TUtils.findChild (frame4,"frame4Background");
		frame4Eyes = TUtils.findChild (frame4,"frame4Eyes");
		frame4Glass = TUtils.findChild (frame4,"frame4Glass");

		frame5Background = TUtils.findChild (frame5, "frame5Background");
		frame5Crystals1  = TUtils.findChild (frame5, "frame5Crystals1");
		frame5Crystals2 = TUtils.findChild (frame5, "frame5Crystals2");
		frame5Monsters = TUtils.findChild (frame5, "frame5Monsters");

		glassSprite = frame4Glass.GetComponent<tk2dAnimatedSprite>();
		eyesSprite = frame4Eyes.GetComponent<tk2dAnimatedSprite>();
	
		// A time of 0 applies the scale at once, enlarging frame four's eyes and background by
		// 1.25. fourthScene later scales them by 0.8, so 1.25 × 0.8 = 1.0.
		iTween.ScaleBy (GameObject.Find("frame4Eyes"), iTween.Hash ("x", 1.25f, "y", 1.25f, "time", 0, "easetype", "easeInOutQuad"));
		iTween.ScaleBy (GameObject.Find("frame4Background"), iTween.Hash ("x", 1.25f, "y", 1.25f, "time", 0, "easetype", "easeInOutQuad"));

		firstScene();
	}

	private void firstScene(){
		// MoveFrom places each layer at the given y and eases it back to its scene position over 4
		// seconds, so the layers cover different distances (-240, -220, -200) in the same time.
		iTween.MoveFrom (GameObject.Find ("frame1Background"), iTween.Hash ("y", -240, "time", 4, "easetype", "easeInOutQuad"));
		iTween.MoveFrom (GameObject.Find ("frame1City1"), iTween.Hash ("y", -240, "time", 4, "easetype", "easeInOutQuad"));
		iTween.MoveFrom (GameObject.Find ("frame1City2"), iTween.Hash ("y", -220, "time", 4, "easetype", "easeInOutQuad"));
		iTween.MoveFrom (GameObject.Find ("frame1Clouds"), iTween.Hash ("y", -200, "time", 4, "easetype", "easeInOutQuad"));
		iTween.MoveFrom (GameObject.Find ("frame1Museum"), iTween.Hash ("y", -220, "time", 4, "easetype", "easeInOutQuad", "oncomplete", "secondScene", "oncompletetarget", this.gameObject));
	}

	private void secondScene(){
		// A 1000-unit upward shift with time 0 moves frame one out of the way at once; later
		// scenes clear their frames the same way.
		iTween.MoveBy(GameObject.Find("frame1Background"), iTween.Hash("y", 1000, "time", 0, "easetype", "easeInOutQuad"));
		iTween.MoveBy(GameObject.Find("frame1City1"), iTween.Hash("y", 1000, "time", 0, "easetype", "easeInOutQuad"));
		iTween.MoveBy(GameObject.Find("frame1City2"), iTween.Hash("y", 1000, "time", 0, "easetype", "easeInOutQuad"));
		iTween.MoveBy(GameObject.Find("frame1Clouds"), iTween.Hash("y", 1000, "time", 0, "easetype", "easeInOutQuad"));
		iTween.MoveBy(GameObject.Find("frame1Museum"), iTween.Hash("y", 1000, "time", 0, "easetype", "easeInOutQuad"));

		// This 4-second zoom to 1.3 is the tween that triggers thirdScene; the board zooms
		// alongside it without a callback.
		iTween.ScaleTo(GameObject.Find("frame2Background"), iTween.Hash("x", 1.3f, "y", 1.3f, "time", 4, "easetype", "easeInOutQuad", "oncomplete", "thirdScene", "oncompletetarget", this.gameObject));
		iTween.ScaleTo(GameObject.Find("frame2Board"), iTween.Hash ("x", 1.3f, "y", 1.3f, "time", 4, "easetype", "easeInOutQuad"));
		
		// pingPong keeps each light swinging to z -10 and back, one second per direction, while
		// the MoveBy calls below drift the lights 15 units over 4 seconds.
		iTween.RotateTo(GameObject.Find("frame2LeftLight"), iTween.Hash("z", -10, "time", 1, "easetype", "easeInOutQuad", "looptype", "pingPong"));
		iTween.RotateTo(GameObject.Find("frame2RightLight"), iTween.Hash("z", -10, "time", 1, "easetype", "easeInOutQuad", "looptype", "pingPong"));
		iTween.RotateTo(GameObject.Find("frame2MidLight"), iTween.Hash("z", -10, "time", 1, "easetype", "easeInOutQuad", "looptype", "pingPong"));

		
		iTween.MoveBy(GameObject.Find("frame2LeftLight"), iTween.Hash("x", -15, "y", 15, "time", 4, "easetype", "easeInOutQuad"));
		iTween.MoveBy(GameObject.Find("frame2RightLight"), iTween.Hash("x", 15, "y", 15, "time", 4, "easetype", "easeInOutQuad"));
		iTween.MoveBy(GameObject.Find("frame2MidLight"), iTween.Hash("y", 15, "time", 4, "easetype", "easeInOutQuad"));
	}

	private void thirdScene(){
		iTween.MoveBy(GameObject.Find("frame2Background"), iTween.Hash("y", 1000, "time", 0, "easetype", "easeInOutQuad"));
		iTween.MoveBy(GameObject.Find("frame2Board"), iTween.Hash("y", 1000, "time", 0, "easetype", "easeInOutQuad"));
		iTween.MoveBy(GameObject.Find("frame2LeftLight"), iTween.Hash("y", 1000, "time", 0, "easetype", "easeInOutQuad"));
		iTween.MoveBy(GameObject.Find("frame2RightLight"), iTween.Hash("y", 1000, "time", 0, "easetype", "easeInOutQuad"));		
		iTween.MoveBy(GameObject.Find("frame2MidLight"), iTween.Hash("y", 1000, "time", 0, "easetype", "easeInOutQuad"));
		
		// Background and crystal pan 42 units left together over 4 seconds, and only the
		// background tween triggers fourthScene.
		iTween.MoveBy(GameObject.Find("frame3Background"), iTween.Hash("x", -42, "time", 4, "easetype", "easeInOutQuad", "oncomplete", "fourthScene", "oncompletetarget", this.gameObject));
		iTween.MoveBy(GameObject.Find("frame3Crystal"), iTween.Hash("x", -42, "time", 4, "easetype", "easeInOutQuad"));
		// Each creature moves in two legs: 2 seconds easing up-left, then after a 2-second delay 2
		// seconds easing down-left. For example, the bear goes +10 then -10 in y and ends 40 units
		// left at its starting height.
		iTween.MoveBy(GameObject.Find("frame3Bear"), iTween.Hash("x", -20, "y", 10, "time", 2, "easetype", "easeInQuad"));
		iTween.MoveBy(GameObject.Find("frame3Dino"), iTween.Hash("x", -20, "y", 8, "time", 2, "easetype", "easeInQuad"));
		iTween.MoveBy(GameObject.Find("frame3Fly"), iTween.Hash("x", -20, "y", 5, "time", 2, "easetype", "easeInQuad"));
		
		iTween.MoveBy(GameObject.Find("frame3Bear"), iTween.Hash("x", -20, "y", -10, "time", 2, "delay", 2, "easetype", "easeOutQuad"));
		iTween.MoveBy(GameObject.Find("frame3Dino"), iTween.Hash("x", -20, "y", -8, "time", 2, "delay", 2, "easetype", "easeOutQuad"));
		iTween.MoveBy(GameObject.Find("frame3Fly"), iTween.Hash("x", -20, "y", -5, "time", 2, "delay", 2, "easetype", "easeOutQuad"));
	}

	
	private void fourthScene(){
		iTween.MoveBy(GameObject.Find("frame3Background"), iTween.Hash("y", 1000, "time", 0, "easetype", "easeInOutQuad"));
		iTween.MoveBy(GameObject.Find("frame3Bear"), iTween.Hash("y", 1000, "time", 0, "easetype", "easeInOutQuad"));
		iTween.MoveBy(GameObject.Find("frame3Crystal"), iTween.Hash("y", 1000, "time", 0, "easetype", "easeInOutQuad"));
		iTween.MoveBy(GameObject.Find("frame3Dino"), iTween.Hash("y", 1000, "time", 0, "easetype", "easeInOutQuad"));
		iTween.MoveBy(GameObject.Find("frame3Fly"), iTween.Hash("y", 1000, "time", 0, "easetype", "easeInOutQuad"));

		iTween.ScaleBy(GameObject.Find("frame4Eyes"), iTween.Hash ("x", .8f, "y", .8f, "time", 3, "easetype", "easeInOutQuad"));
		iTween.ScaleBy(GameObject.Find("frame4Background"), iTween.Hash ("x", .8f, "y", .8f, "time", 3, "easetype", "easeInOutQuad"));
		iTween.ShakePosition(GameObject.Find ("frame4Glass"), iTween.Hash ("x", 5, "y", 5, "time", 2.75f));
		
		// The state is set before Play so the next Update starts watching the glass; the isPlaying
		// check keeps a running animation from restarting.
		if(!glassSprite.isPlaying()){
			state = EIntroState.WAITING_BROKEN_GLASS;
			glassSprite.Play ();
		}
	}

	/// <summary>
	/// Called from Update when the glass animation ends. The MoveBy of 0 moves nothing; it acts as
	/// a 0.3-second timer whose oncomplete calls beforeFifthScene.
	/// </summary>
	private void midFourthScene(){
		iTween.ScaleTo (GameObject.Find ("frame4Background"), iTween.Hash ("x", 1, "y", 1, "time", 0.3f, "easetype", "easeInQuad"));
		iTween.ScaleTo (GameObject.Find ("frame4Eyes"), iTween.Hash ("x", 1, "y", 1, "time", 0.3f, "easetype", "easeInQuad"));
		iTween.MoveBy (GameObject.Find("frame4Background"), iTween.Hash ("y", 0, "time", 0.3f, "easetype", "easeInOutQuad", "oncomplete", "beforeFifthScene", "oncompletetarget", this.gameObject));
	}

	private void beforeFifthScene(){
		// Frame four's objects leave after a 0.3-second delay. A second zero-distance MoveBy with
		// a 0.6-second delay fires fifthScene, about 0.6 seconds after this call.
		TUtils.flashScreen (0.1f, 0.4f, 0.1f);
		iTween.MoveBy(GameObject.Find("frame4Background"), iTween.Hash("y", 1000, "time", 0, "delay", 0.3f, "easetype", "easeInOutQuad"));
		iTween.MoveBy(GameObject.Find("frame4Eyes"), iTween.Hash("y", 1000, "time", 0, "delay", 0.3f, "easetype", "easeInOutQuad"));
		// MoveTo sets y to 1000 as a position rather than shifting by 1000, over 0.1 seconds.
		iTween.MoveTo(GameObject.Find("frame4Glass"), iTween.Hash("y", 1000, "time", 0.1f, "delay", 0.3f));
		iTween.MoveBy (GameObject.Find("frame4Background"), iTween.Hash ("y", 0, "time", 0, "delay", 0.6f, "easetype", "easeInOutQuad", "oncomplete", "fifthScene", "oncompletetarget", this.gameObject));
	}
	
	private void fifthScene(){
		// The background is set to 1.25 at once and eased back to 1 over 4 seconds. That 4-second
		// tween carries the oncomplete that calls loadLevel.
		iTween.ScaleTo (GameObject.Find ("frame5Background"), iTween.Hash ("x", 1.25f, "y", 1.25f, "time", 0, "easetype", "easeInOutQuad"));
		iTween.ScaleTo (GameObject.Find ("frame5Background"), iTween.Hash ("x", 1, "y", 1, "time", 4, "oncomplete", "loadLevel", "oncompletetarget", this.gameObject));

		iTween.MoveFrom (GameObject.Find ("frame5Crystals1"), iTween.Hash ("y", 40, "time", 4, "easetype", "linear"));
		iTween.MoveFrom (GameObject.Find ("frame5Crystals2"), iTween.Hash ("y", 30, "time", 4, "easetype", "linear"));
		iTween.ScaleTo (GameObject.Find ("frame5Monsters"), iTween.Hash ("x", 1.2f, "y", 1.2f, "time", 4));
	}
	// Update is called once per frame
	void Update () {
		// When the glass stops, the eyes animation and midFourthScene start in the same frame.
		// When the eyes stop, polling ends in DO_NOTHING_AFTER.
		switch (state) {
		case EIntroState.WAITING_BROKEN_GLASS:
			if(!glassSprite.isPlaying()){
				state = EIntroState.WAITING_OPEN_EYES;
				if(!eyesSprite.isPlaying()){
					eyesSprite.Play ();
					midFourthScene ();
				}
			}
			break;
		case EIntroState.WAITING_OPEN_EYES:
			if(!eyesSprite.isPlaying()){
				state = EIntroState.DO_NOTHING_AFTER;
			}
			break;
		}
		// This switch takes at most one step per frame, so a single press cannot both show the
		// skip text and load the level.
		switch (clickState) {
		case EClickState.NO_CLICK:
			if(wantToSkip ()){
				textAnimation ();
				clickState = EClickState.ONE_CLICK;
			}
			break;
		case EClickState.ONE_CLICK:
			if(wantToSkip ()){
				loadLevel ();
			}
			break;
		}
	}

	/// <summary>
	/// Reached from the fifthScene tween or from a second skip press. The intro is marked viewed
	/// and saved only the first time.
	/// </summary>
	void loadLevel(){
		if(!save.introViewed){
			save.introViewed = true;
			save.saveData();
		}
		// Goes to data.nextIntroState when set, otherwise to mainMenu. ON_MENU is recorded
		// whenever the destination is mainMenu; for example, an empty nextIntroState loads
		// mainMenu and records it.
		if(data.nextIntroState != string.Empty){
			if(data.nextIntroState == "mainMenu") T6WavesAPIManager.recordEvent("ON_MENU");
			Application.LoadLevel(data.nextIntroState);
		}
		else{
			T6WavesAPIManager.recordEvent("ON_MENU");
			Application.LoadLevel("mainMenu");
		}
	}
	
	void textAnimation(){
		// The text rises 50 units over 2 seconds, then after a 2-second delay drops 50 units,
		// ending where it started.
		iTween.MoveBy(GameObject.Find("skipText"), iTween.Hash("y", 50, "time", 2, "easetype", "easeInOutQuad"));
		iTween.MoveBy(GameObject.Find("skipText"), iTween.Hash("y", -50, "time", 2, "delay", 2, "easetype", "easeInOutQuad"));
	}

	/// <summary>
	/// True only on the frame the left mouse button or Escape goes down, so holding either does not
	/// repeat a skip.
	/// </summary>
	public bool wantToSkip(){
		return (Input.GetMouseButtonDown(0) ||	Input.GetKeyDown(KeyCode.Escape));
	}
}
