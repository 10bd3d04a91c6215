// Stand-in for the 6Waves ad/offer SDK's Unity side: SWavesUnity (a kept singleton component),
// SWXSellPosition and SWAdPosition. It answers as a device with no account: an offer-wall balance
// of 0 unless the host sets `points`. Callbacks come back as the SDK sends them, one per frame
// from Update, in order: offer wall presented then dismissed; a point event after a get or a
// spend (a spend of a negative amount or more than the balance gives a point error); banner
// loaded; cross-sell overlay presented then dismissed; video ad began then finished. The host
// closes the banner with closeBanner(), as a user would. Analytics calls are kept in `events`.
// With `noAnswer` set the device does not answer: no callbacks are queued, and the game's
// timeouts getPointsTimeOut and xSellOverlayTimeOut send the point error or overlay dismissal
// after `timeOut` seconds.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum SWXSellPosition { SWXSellPositionBottomLeft }
public enum SWAdPosition { SWAdPositionTop }

public class SWavesUnity : MonoBehaviour {
	static SWavesUnity instance;

	/// <summary>The offer-wall balance the service holds for this device.</summary>
	public int points;
	/// <summary>The device does not answer: no callback is queued while this is set.</summary>
	public bool noAnswer;
	/// <summary>Seconds getPointsTimeOut and xSellOverlayTimeOut wait for an answer.</summary>
	public float timeOut = 10f;
	public bool bannerShown, crossSellButtonShown;
	/// <summary>Every event and tracking call, as "Name" or "Name:argument".</summary>
	public List<string> events = new List<string>();
	List<Action> pending = new List<Action>();

	Action<int> currentPoint;
	Action pointError, offerWallPresented, offerWallDismissed, bannerAdSuccess, bannerAdFailed, bannerClosed;
	Action videoAdBegan, videoAdFailed, videoAdFinished;
	Action xSellOverlayDismissed, xSellOverlayPresented, xSellViewDismissed, xSellViewPresented;

	/// <summary>Made on first use (again after the scene was cleared) and kept across scene loads.</summary>
	public static SWavesUnity Instance {
		get {
			if (instance == null) {
				instance = new GameObject("SWavesUnity").AddComponent<SWavesUnity>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	void Update() {
		if (pending.Count == 0) return;
		Action next = pending[0];
		pending.RemoveAt(0);
		if (next != null) next();
	}
	void later(Action callback) { if (!noAnswer) pending.Add(callback); }
	void track(string name) { events.Add(name); }

	// ---- the host's part ----

	/// <summary>The user closes the banner: the banner-closed callback comes on a later frame.</summary>
	public void closeBanner() {
		if (!bannerShown) return;
		bannerShown = false;
		later(bannerClosed);
	}

	// ---- the SDK ----

	public void Initialize(string appId, string secret) {}

	public void SetCurrentOfferWallPointCallback(Action<int> callback) { currentPoint = callback; }
	public void SetOfferWallPointErrorCallback(Action callback) { pointError = callback; }
	public void SetOfferWallPresentedCallback(Action callback) { offerWallPresented = callback; }
	public void SetOfferWallDismissedCallback(Action callback) { offerWallDismissed = callback; }
	public void SetBannerAdSuccessCallback(Action callback) { bannerAdSuccess = callback; }
	public void SetBannerAdFailedCallback(Action callback) { bannerAdFailed = callback; }
	public void SetBannerClosedCallback(Action callback) { bannerClosed = callback; }
	public void SetVideoAdBeganCallback(Action callback) { videoAdBegan = callback; }
	public void SetVideoAdFailedCallback(Action callback) { videoAdFailed = callback; }
	public void SetVideoAdFinishedCallback(Action callback) { videoAdFinished = callback; }
	public void SetXSellOverlayDismissedCallback(Action callback) { xSellOverlayDismissed = callback; }
	public void SetXSellOverlayPresentedCallback(Action callback) { xSellOverlayPresented = callback; }
	public void SetXSellViewDismissedCallback(Action callback) { xSellViewDismissed = callback; }
	public void SetXSellViewPresentedCallback(Action callback) { xSellViewPresented = callback; }

	public void ShowOfferWall() {
		later(offerWallPresented);
		later(offerWallDismissed);
	}
	public void GetOfferWallPoint() { later(() => { if (currentPoint != null) currentPoint(points); }); }
	public void SpendOfferWallPoint(int amount) {
		if (amount < 0 || amount > points) {
			later(pointError);
			return;
		}
		points -= amount;
		GetOfferWallPoint();
	}

	IEnumerator getPointsTimeOut() {
		yield return new WaitForSeconds(timeOut);
		if (pointError != null) pointError();
	}
	IEnumerator xSellOverlayTimeOut() {
		yield return new WaitForSeconds(timeOut);
		if (xSellOverlayDismissed != null) xSellOverlayDismissed();
	}

	public void CrossSellButtonAtPosition(SWXSellPosition position) { crossSellButtonShown = true; }
	public void ShowCrossSellButton() { crossSellButtonShown = true; }
	public void HideCrossSellButton() { crossSellButtonShown = false; }
	public void ShowCrossSellOverlay() {
		later(xSellOverlayPresented);
		later(xSellOverlayDismissed);
	}

	public void ShowAdBanner(SWAdPosition position) {
		bannerShown = true;
		later(bannerAdSuccess);
	}
	public void ShowAdBannerView() { bannerShown = true; }
	public void HideAdBannerView() { bannerShown = false; }

	public void DisplayVideoAds() {
		later(videoAdBegan);
		later(videoAdFinished);
	}

	public void RecordEvent(string action) { track("RecordEvent:" + action); }
	public void RecordEventWithProperties(string action, Dictionary<string, string> properties) { track("RecordEvent:" + action); }
	public void TrackGameStart() { track("TrackGameStart"); }
	public void TrackGameContinue() { track("TrackGameContinue"); }
	public void TrackGameEnd() { track("TrackGameEnd"); }
	public void TrackTutorialStart() { track("TrackTutorialStart"); }
	public void TrackTutorialCompletion(string step) { track("TrackTutorialCompletion:" + step); }
	public void TrackMoreGamePage() { track("TrackMoreGamePage"); }
	public void TrackShopVisit() { track("TrackShopVisit"); }
	public void TrackShopPurchase(string itemID, float itemValue) { track("TrackShopPurchase:" + itemID); }
	public void TrackPurchaseFailure() { track("TrackPurchaseFailure"); }
	public void TrackGameFeed(string channelName) { track("TrackGameFeed:" + channelName); }
	public void TrackCoinBalance(int balance) { track("TrackCoinBalance:" + balance); }
	public void TrackGameLevel(string level) { track("TrackGameLevel:" + level); }
	public void TrackInGameItemPurchase(string itemID, Dictionary<string, string> eventProperties) { track("TrackInGameItemPurchase:" + itemID); }
	public void CompletedAction(string actionID) { track("CompletedAction:" + actionID); }
	public void SetSNUID(string snuid) {}
}
