/*
 * Wraps the SWavesUnity SDK in static methods and routes its asynchronous replies through one
 * shared state value. initialize fetches the SDK singleton and registers the handlers below. After
 * that, isApiAvailable admits a call only while state is AVAILABLE, so only one offerwall,
 * cross-sell or banner point flow runs at a time, and other guarded calls, analytics included, are
 * dropped meanwhile. showOffers waits for the dismissal, which asks for points; offerwallPoint
 * then spends them all and reports the amount before returning to AVAILABLE.
 */
using UnityEngine;
using System.Collections.Generic;


public class T6WavesAPIManager {
    
    /// <summary>
    /// Singleton captured by initialize and null before it; the methods that skip the initialized
    /// check (spendOfferwallPoints, CompletedAction, SetSNUID) need initialize to have run first.
    /// </summary>
    protected static SWavesUnity swaves;
    
    /// <summary>
    /// Phase of the one request in flight: the plain GETTING/SPENDING states belong to the
    /// showOffers flow, the _BANNER ones to the flow bannerClosed starts, the WAITING_ ones to an
    /// open overlay.
    /// </summary>
    public enum ESWavesState
    {
        AVAILABLE,
        WAITING_OFFERWALL_CLOSED,
        WAITING_XSELL_CLOSED,
        GETTING_POINTS,
        SPENDING_POINTS,
        GETTING_POINTS_BANNER,
        SPENDING_POINTS_BANNER,
        WAITING
    };
    
    public delegate void TapjoyOfferwallFunc(bool success, int points, string reason);
    public delegate void ResultFunc(bool success, string reason);
    public delegate void BannerFunc(bool success, int points, string reason);
    public delegate void VoidFunc();
    
    /// <summary>
    /// Static, so each holds only the latest handler; xSellOverlay replaces xOfferClosedCallback on
    /// every call, while bannerClosedCallback is assigned by callers directly.
    /// </summary>
    public static ResultFunc xOfferClosedCallback;
    public static BannerFunc bannerClosedCallback;
    public static VoidFunc videoAdBeganCallback;
    public static VoidFunc videoAdFailedCallback;
    public static VoidFunc videoAdFinishedCallback;
    
    /// <summary>
    /// Passed as the reason on every failure path here, including point errors and busy states, and
    /// logged by isApiAvailable.
    /// </summary>
    public const string ERROR_API_NOT_INITIALIZED = "Api isn't ready";
    
    public static bool initialized = false;
    
    public static bool bannerAdded = false;
    public static bool xSellButtonAdded = false;
    
    /// <summary>
    /// Backing field of ignoreBannerCallbacks; while true, bannerClosed returns at once without
    /// starting a point flow.
    /// </summary>
    protected static bool _ignoreBannerCallbacks = false;
    public static TapjoyOfferwallFunc tapjoyFinishedCallback = null;
    
    /// <summary>
    /// Amount requested in the spend step, kept so the later completion reply can report it, since
    /// that reply carries its own points value.
    /// </summary>
    protected static int pointsToSpend = 0;
    
    public static ESWavesState state = ESWavesState.AVAILABLE;
    
    public static bool ignoreBannerCallbacks {
        // Writing either value aborts a banner point flow in progress by returning to AVAILABLE,
        // so new requests are not left blocked.
        set {
            _ignoreBannerCallbacks = value;
            if(state == ESWavesState.GETTING_POINTS_BANNER || state == ESWavesState.SPENDING_POINTS_BANNER){ state = ESWavesState.AVAILABLE;}
        }
		get { 
			return _ignoreBannerCallbacks;
		}
    }
    
    public static void initialize(string appid, string secret)
    {
        // A second call only logs and returns, keeping the first appid, secret and handlers.
        if (initialized) {
            Debug.Log("!!!!!!!!!!!!! 6waves already initialized");
            return;
        }
        Debug.Log ("!!!!!!!!!!!!! Initializing 6waves");
        
        swaves = SWavesUnity.Instance;
        
        swaves.Initialize(appid,secret);
        
        swaves.SetCurrentOfferWallPointCallback(offerwallPoint);
        swaves.SetOfferWallPointErrorCallback(offerwallPointError);
        swaves.SetOfferWallPresentedCallback(offerwallPresented);
        swaves.SetOfferWallDismissedCallback(offerwallDismissed);
        
        swaves.SetBannerAdSuccessCallback(bannerAdSuccess);
        swaves.SetBannerAdFailedCallback(bannerAdFailed);
        swaves.SetBannerClosedCallback(bannerClosed);
        
        swaves.SetVideoAdBeganCallback(videoAdBegan);
        swaves.SetVideoAdFailedCallback(videoAdFailed);
        swaves.SetVideoAdFinishedCallback(videoAdFinished);
        
        swaves.SetXSellOverlayDismissedCallback(xSellClosed);
        swaves.SetXSellOverlayPresentedCallback(xSellOverlayPresented);
        swaves.SetXSellViewDismissedCallback(xSellDismissed);
        swaves.SetXSellViewPresentedCallback(xSellPresented);
        
        // Set only after every handler is registered, so no guarded call reaches the SDK before
        // its replies can be received.
        initialized = true;
    }
    
    public static void showOffers(TapjoyOfferwallFunc callback)
    {
        // Stored before the availability check so a refused request is still reported to the
        // caller at once, with success false and 0 points.
        tapjoyFinishedCallback = callback;
        if (!isApiAvailable()) { 
            if(tapjoyFinishedCallback!=null) tapjoyFinishedCallback(false, 0, ERROR_API_NOT_INITIALIZED);
            return;
        }
        Debug.Log ("!!!!!!!!!!!!! Show Offers");
        swaves.ShowOfferWall();
        // offerwallDismissed only requests points when it finds this state.
        state = ESWavesState.WAITING_OFFERWALL_CLOSED;
    }
        
    public static void recordEvent(string action)
    {
        if (!isApiAvailable()) { return; }
        Debug.Log ("!!!!!!!!!!!!! Record Event: "+action);
        swaves.RecordEvent(action);
         
    }
    /// <summary>
    /// actionProperties must not be null, since the foreach over it would throw before the event is
    /// sent.
    /// </summary>
    public static void recordEvent(string action, Dictionary<string, string> actionProperties)
    {
        if(!isApiAvailable()) return;
        string propertiesLog;
        propertiesLog = "";
        // Builds one log line per pair; an empty dictionary logs an empty string.
        foreach(KeyValuePair<string,string> pair in actionProperties){
            propertiesLog += "k: "+pair.Key+" v: "+pair.Value+"\n";
        }
        Debug.Log("!!!!!!!!!!!!! Record Event with properties: "+action);
        Debug.Log(propertiesLog);
        swaves.RecordEventWithProperties(action,actionProperties);
    }

    //crosssell related calls
    public static void addXSellButton(SWXSellPosition position)
    {
        // Adding needs AVAILABLE, while show and hide below only need initialized, so they still
        // work during a pending flow.
        if (!isApiAvailable()) { return; }
        Debug.Log ("!!!!!!!!!!!!! X Sell");
        swaves.CrossSellButtonAtPosition(position);
        xSellButtonAdded = true;
    }
    public static void showXSellButton()
    {
        if (!initialized) { return; }
        Debug.Log ("!!!!!!!!!!!!! show banner");
        swaves.ShowCrossSellButton();
    }
    public static void hideXSellButton()
    {
        if (!initialized) { return; }
        Debug.Log ("!!!!!!!!!!!!! hide banner");
        swaves.HideCrossSellButton();
    }
    
    public static void xSellOverlay(ResultFunc callback){
        // Stored first so a refused request is reported back at once with success false.
        xOfferClosedCallback = callback;
        if (!isApiAvailable()) { 
            if(xOfferClosedCallback!=null) xOfferClosedCallback(false, ERROR_API_NOT_INITIALIZED);
            return; 
        }
        Debug.Log ("!!!!!!!!!!!!! X Sell Overlay");
        swaves.ShowCrossSellOverlay();
        // Coroutine started by name on the SDK behaviour; xSellClosed stops it by the same name,
        // so both strings must match.
        swaves.StartCoroutine("xSellOverlayTimeOut");
        // xSellClosed reports success only if it finds this state.
        state = ESWavesState.WAITING_XSELL_CLOSED;
    }
    
    //banner related calls
    public static void addAdBanner(SWAdPosition position)
    {
        if (!isApiAvailable()) { return; }
        Debug.Log ("!!!!!!!!!!!!! banner ad");
        swaves.ShowAdBanner(position);
        bannerAdded = true;
    }
    public static void showAdBannerView()
    {
        if (!initialized) { return; }
        Debug.Log ("!!!!!!!!!!!!! show banner");
        swaves.ShowAdBannerView();
    }
    public static void hideAdBannerView()
    {
        if (!initialized) { return; }
        swaves.HideAdBannerView();
    }
    
    //Video ad related calls
    public static void displayVideoAds(VoidFunc onVideoAdBegan, VoidFunc onVideoAdFailed, VoidFunc onVideoAdFinished)
    {
        // When refused, the previously stored video callbacks stay in place and none of the new
        // ones is ever called.
        if (!isApiAvailable()) { return; }
        Debug.Log ("!!!!!!!!!!!!! VideoAd");
        videoAdBeganCallback = onVideoAdBegan;
        videoAdFailedCallback = onVideoAdFailed;
        videoAdFinishedCallback = onVideoAdFinished;
        swaves.DisplayVideoAds();
    }
    
    //currency related calls
    protected static void getOfferwallPoints()
    {
        // Leaves state unchanged, so the reply arrives in AVAILABLE, matches no case in
        // offerwallPoint and is only logged.
        if (!isApiAvailable()) { return; }
        Debug.Log ("!!!!!!!!!!!!! get offerwall point");
        swaves.GetOfferWallPoint();
    }
    
    protected static void spendOfferwallPoints(int quantity)
    {
        Debug.Log ("!!!!!!!!!!!!! spend offerwall points");
        swaves.SpendOfferWallPoint(quantity);
    }
    
    
    //analytics related calls
    public static void TrackGameStart()
    {
        // Like every Track method here, the event is silently dropped while a request is pending
        // or before initialize.
        if (!isApiAvailable()) { return; }
		Debug.Log ("!!!!!!!!!!!!! TrackGameStart");
        swaves.TrackGameStart();
    }
    
    public static void TrackGameContinue()
    {
        if (!isApiAvailable()) { return; }
		Debug.Log ("!!!!!!!!!!!!! TrackGameContinue");
        swaves.TrackGameContinue();
    }
    
    public static void TrackGameEnd()
    {
        if (!isApiAvailable()) { return; }
		Debug.Log ("!!!!!!!!!!!!! TrackGameEnd");
        swaves.TrackGameEnd();
    }
    
    public static void TrackTutorialStart()
    {
        if (!isApiAvailable()) { return; }
		Debug.Log ("!!!!!!!!!!!!! TrackTutorialStart");
        swaves.TrackTutorialStart();
    }
    
    public static void TrackTutorialCompletion(string step)
    {
        if (!isApiAvailable()) { return; }
		Debug.Log ("!!!!!!!!!!!!! TrackTutorialCompletion: "+step);
        swaves.TrackTutorialCompletion(step);
    }
    
    public static void TrackMoreGamePage()
    {
        if (!isApiAvailable()) { return; }
		Debug.Log ("!!!!!!!!!!!!! TrackMoreGamePage");
        swaves.TrackMoreGamePage();
    }

    public static void TrackShopVisit()
    {
        if (!isApiAvailable()) { return; }
		Debug.Log ("!!!!!!!!!!!!! TrackShopVisit");
        swaves.TrackShopVisit();
    }
    
    public static void TrackShopPurchase(string itemID, float itemValue)
    {
        if (!isApiAvailable()) { return; }
		Debug.Log ("!!!!!!!!!!!!! TrackShopPurchase");
        swaves.TrackShopPurchase(itemID, itemValue);
    }
    
    public static void TrackPurchaseFailure()
    {
        if (!isApiAvailable()) { return; }
		Debug.Log ("!!!!!!!!!!!!! TrackPurchaseFailure");
        swaves.TrackPurchaseFailure();
    }
    
    public static void TrackGameFeed(string channelName)
    {
        if (!isApiAvailable()) { return; }
		Debug.Log ("!!!!!!!!!!!!! TrackGameFeed");
        swaves.TrackGameFeed(channelName);
    }
    
    public static void TrackCoinBalance(int balance)
    {
        if (!isApiAvailable()) { return; }
		Debug.Log ("!!!!!!!!!!!!! TrackCoinBalance");
        swaves.TrackCoinBalance(balance);
    }
    
    public static void TrackGameLevel(string level)
    {
        if (!isApiAvailable()) { return; }
		Debug.Log ("!!!!!!!!!!!!! TrackGameLevel");
        swaves.TrackGameLevel(level);
    }
    
    public static void TrackInGameItemPurchase(string itemID, Dictionary<string,string> eventProperties)
    {
        if (!isApiAvailable()) { return; }
		Debug.Log ("!!!!!!!!!!!!! TrackInGameItemPurchase");
        swaves.TrackInGameItemPurchase(itemID, eventProperties);
    }
    
    public static void CompletedAction(string actionID)
    {
		// No guard: needs initialize to have run, and is sent even while a request is pending.
		swaves.CompletedAction(actionID);
    }
    
    public static void SetSNUID(string snuid)
    {
		swaves.SetSNUID(snuid);
    }
    
    //6waves callbacks
    protected static void videoAdBegan()
    {
        Debug.Log("!!!!!!!!!!!!! video ad began");
        // Each video handler forwards to the matching stored callback when one is set.
        if(videoAdBeganCallback!=null){ videoAdBeganCallback(); }
    }
    
    protected static void videoAdFailed()
    {
        Debug.Log ("!!!!!!!!!!!!! video ad failed");
        if(videoAdFailedCallback!=null){ videoAdFailedCallback(); }
    }
    
    protected static void videoAdFinished()
    {
        Debug.Log ("!!!!!!!!!!!!! video ad finished");
        if(videoAdFinishedCallback!=null){ videoAdFinishedCallback(); }
    }
    
    public static void offerwallDismissed()
    {
        Debug.Log ("!!!!!!!!!!!!! offerwall closed");
        // Normal path after showOffers: request the balance and start a named timeout coroutine,
        // which offerwallPoint or offerwallPointError stops.
        if(initialized && state == ESWavesState.WAITING_OFFERWALL_CLOSED){
             Debug.Log ("!!!!!!!!!!!!! getting points");
            state = ESWavesState.GETTING_POINTS;
             swaves.GetOfferWallPoint();
             swaves.StartCoroutine("getPointsTimeOut");
         }else if(initialized && state == ESWavesState.GETTING_POINTS){
             //do nothing
         }else if(state == ESWavesState.GETTING_POINTS_BANNER){
             //do nothing
         }else{
            // Every other case, including SPENDING_POINTS and SPENDING_POINTS_BANNER, resets to
            // AVAILABLE and reports failure; clearing the callback keeps it from firing twice.
            Debug.Log ("!!!!!!!!!!!!! cannot get points");
            state = ESWavesState.AVAILABLE;
            if(tapjoyFinishedCallback!=null) tapjoyFinishedCallback(false, 0, ERROR_API_NOT_INITIALIZED);
            tapjoyFinishedCallback = null;
        }
    }
    
    public static void offerwallPresented()
    {
        Debug.Log ("!!!!!!!!!!!!! offerwall presented");
    }
    
    protected static void bannerClosed()
    {
        Debug.Log ("!!!!!!!!!!!!! banner closed: "+state);
        // With the ignore flag set, a banner close changes nothing.
        if(_ignoreBannerCallbacks){  return; }
        // Starts the banner point flow only when nothing else is pending; GETTING_POINTS_BANNER
        // routes the reply to the banner branch of offerwallPoint.
        if(isApiAvailable()){
            state = ESWavesState.GETTING_POINTS_BANNER;
            swaves.GetOfferWallPoint();
        }else if(state == ESWavesState.SPENDING_POINTS){
            //do nothing
        }else{
            // Here state is not AVAILABLE unless initialize has not run; any pending flow other
            // than SPENDING_POINTS is dropped without calling its callback.
            state = ESWavesState.AVAILABLE;
        }
    }
        
    protected static void xSellClosed()
    {
        Debug.Log ("!!!!!!!!!!!!! xSell closed");
        swaves.StopCoroutine("xSellOverlayTimeOut");
        // Success only when the close ends a request opened by xSellOverlay; state is reset to
        // AVAILABLE either way.
        if(initialized && state == ESWavesState.WAITING_XSELL_CLOSED){
             if(xOfferClosedCallback!=null) xOfferClosedCallback(true, "success");
         }else{
             if(xOfferClosedCallback!=null) xOfferClosedCallback(false, ERROR_API_NOT_INITIALIZED);
        }
        state = ESWavesState.AVAILABLE;
    }
    
    protected static void offerwallPoint(int points)
    {
        Debug.Log ("!!!!!!!!!!!!! POINT EVENT "+points + " State: "+state);
        // Two replies per flow: with a balance of 30, the first arrives in GETTING_POINTS and
        // spends all 30; the spend reply arrives in SPENDING_POINTS and reports 30 from
        // pointsToSpend, whatever points it carries.
        switch(state){
            case ESWavesState.GETTING_POINTS: {
                 Debug.Log ("!!!!!!!!!!!!! GET POINTS "+points);
                swaves.StopCoroutine("getPointsTimeOut");
                 state = ESWavesState.SPENDING_POINTS;
                 pointsToSpend = points;
                 swaves.SpendOfferWallPoint(points);
                 break;
            }
            case ESWavesState.GETTING_POINTS_BANNER: {
                 Debug.Log ("!!!!!!!!!!!!! GET POINTS BANNER "+points+" "+_ignoreBannerCallbacks);
                if(_ignoreBannerCallbacks){ break; }
                state = ESWavesState.SPENDING_POINTS_BANNER;
                pointsToSpend = points;
                swaves.SpendOfferWallPoint(points);
                break;
            }
            case ESWavesState.SPENDING_POINTS: {
                 Debug.Log ("!!!!!!!!!!!!! SPEND POINTS FINISHED "+pointsToSpend);
                 state = ESWavesState.AVAILABLE;
                 if(tapjoyFinishedCallback!=null) tapjoyFinishedCallback(true, pointsToSpend, "Tapjoy offerwall successful");
                 // Cleared so a later point reply cannot report this flow again.
                 tapjoyFinishedCallback = null;
                 break;
            }
            case ESWavesState.SPENDING_POINTS_BANNER: {
                 Debug.Log ("!!!!!!!!!!!!! SPEND POINTS FINISHED BANNER "+pointsToSpend + " "+_ignoreBannerCallbacks);
                if(_ignoreBannerCallbacks){ break; }
                state = ESWavesState.AVAILABLE;
                // bannerClosedCallback is not cleared, so it stays set for later banner flows.
                if(bannerClosedCallback!=null) bannerClosedCallback(true, pointsToSpend, "banner successful");
                break;
            }
        }
        
        Debug.Log ("!!!!!!!!!!!!! offerwall Point: "+points);
    }
    
    protected static void offerwallPointError()
    {
        Debug.Log ("!!!!!!!!!!!!! offerwall Point error");
        swaves.StopCoroutine("getPointsTimeOut");
        switch(state){
            // Errors in the showOffers flow fail its one-shot callback; errors in any other state
            // go to bannerClosedCallback.
            case ESWavesState.GETTING_POINTS:
            case ESWavesState.SPENDING_POINTS: {
                if(tapjoyFinishedCallback!=null) tapjoyFinishedCallback(false, 0, ERROR_API_NOT_INITIALIZED);
                tapjoyFinishedCallback = null;
                break;
            }
            default: {
                if(bannerClosedCallback!=null) bannerClosedCallback(false, 0, ERROR_API_NOT_INITIALIZED);
                break;
            }
        }
        state = ESWavesState.AVAILABLE;
    }
    
    protected static void bannerAdSuccess()
    {
        Debug.Log ("!!!!!!!!!!!!! banner ad success");
    }
    public static void bannerAdFailed()
    {
        Debug.Log ("!!!!!!!!!!!!! banner ad failed");
    }

    public static void xSellOverlayDismissed()
    {
        Debug.Log ("!!!!!!!!!!!!! x sell overlay dismissed");
    }
    
    public static void xSellOverlayPresented()
    {
        Debug.Log ("!!!!!!!!!!!!! x sell overlay presented");
    }
        
    public static void xSellDismissed()
    {
        Debug.Log ("!!!!!!!!!!!!! x sell dismissed");
    }
    
    public static void xSellPresented()
    {
        Debug.Log ("!!!!!!!!!!!!! x sell presented");
    }
    
    public static void cancelCallbacks()
    {
        // Drops every stored handler and reopens the gate; point replies to a request already sent
        // then arrive in AVAILABLE and match no case in offerwallPoint.
        xOfferClosedCallback = null;
        tapjoyFinishedCallback= null;
        
        videoAdBeganCallback = null;
        videoAdFailedCallback = null;
        videoAdFinishedCallback = null;
        
        bannerClosedCallback = null;
        
        state = ESWavesState.AVAILABLE;
    }
    
    public static bool isApiAvailable()
    {
        // Logs the not-initialized message whenever it returns false, also when the API is merely
        // busy with another request.
        if(!initialized || state!=ESWavesState.AVAILABLE){
            Debug.Log(ERROR_API_NOT_INITIALIZED);
            return false;
        }
        return true;
    }
}
