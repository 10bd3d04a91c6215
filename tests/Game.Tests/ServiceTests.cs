// Jobs 29 and 30: the 6Waves wrapper's flows on the SDK stand-in, and Tapjoy's free DNA through
// the Java stand-in. Both managers are static, so each test starts them afresh.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ServiceTests : GameTest {
	SWavesUnity sdk;
	List<string> reports = new List<string>();

	/// <summary>
	/// Each xUnit test gets a new instance, so this runs before every test. Because both managers
	/// are static, it clears the 6Waves flag and any pending callbacks before initializing again,
	/// so that a flow left over from an earlier test cannot report into this test's list. It also
	/// puts Tapjoy back to AVAILABLE with a zero balance.
	/// </summary>
	public ServiceTests() {
		T6WavesAPIManager.initialized = false;
		T6WavesAPIManager.cancelCallbacks();
		T6WavesAPIManager.initialize("app", "secret");
		sdk = SWavesUnity.Instance;
		TTapjoyManager.initialized = false;
		TTapjoyManager.state = TTapjoyManager.ETapjoyState.AVAILABLE;
		com.tapjoy.TapjoyConnect.tapPoints = 0;
	}

	/// <summary>
	/// Records only the ok flag and the points; the reason is dropped, so the assertions compare
	/// strings such as "wall True 30".
	/// </summary>
	void offerWall() { T6WavesAPIManager.showOffers((ok, points, reason) => reports.Add("wall " + ok + " " + points)); }

	[Fact]
	public void offerWallSpendsTheWholeBalanceAndRefusesOtherFlowsMeanwhile() {
		// Trace: with 30 points the wall is still running after 2 frames, so the cross-sell is
		// refused at once and reports False. Three frames later the wall reports True 30 and the
		// SDK balance is 0, because the whole balance was spent. A second wall on the empty
		// balance still succeeds, with 0 points.
		sdk.points = 30;
		offerWall();
		Engine.frames(2);
		T6WavesAPIManager.xSellOverlay((ok, reason) => reports.Add("xsell " + ok));
		Assert.Equal(new[] { "xsell False" }, reports);
		Engine.frames(3);
		Assert.Equal(new[] { "xsell False", "wall True 30" }, reports);
		Assert.Equal(0, sdk.points);
		Assert.Equal(T6WavesAPIManager.ESWavesState.AVAILABLE, T6WavesAPIManager.state);

		offerWall();
		Engine.frames(5);
		Assert.Equal("wall True 0", reports[2]);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void aPointErrorEndsTheFlowAndTheNextOneRuns() {
		// A negative balance counts as an error: the wall reports False 0, yet the state returns
		// to AVAILABLE, so the next wall, on 8 points, runs and reports True 8.
		sdk.points = -5;
		offerWall();
		Engine.frames(5);
		Assert.Equal(new[] { "wall False 0" }, reports);
		Assert.Equal(T6WavesAPIManager.ESWavesState.AVAILABLE, T6WavesAPIManager.state);
		sdk.points = 8;
		offerWall();
		Engine.frames(5);
		Assert.Equal("wall True 8", reports[1]);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void withTheSdkNotAnsweringTheDailyOfferGoesOnAfterTheTimeout() {
		// With the SDK never answering, the daily offer must not move on before the timeout. At
		// timeOut − 1 s no level has been requested; 2 s later exactly one SplashScreen request
		// exists and the manager is AVAILABLE again.
		sdk.noAnswer = true;
		obj("DailyOffer").AddComponent<T6WavesDailyOffer>();
		Engine.run(sdk.timeOut - 1f);
		Assert.Null(Engine.levelRequested);
		Engine.run(2f);
		Assert.Equal(new[] { "SplashScreen" }, Engine.levelsRequested);
		Assert.Equal(T6WavesAPIManager.ESWavesState.AVAILABLE, T6WavesAPIManager.state);
	}

	[Fact]
	public void bannerPointsCrossSellAndVideoAdsReportToTheirCallbacks() {
		sdk.points = 20;
		// The banner reports through this static callback rather than a per-call one, and it fires
		// only after closeBanner, carrying the 20 points.
		T6WavesAPIManager.bannerClosedCallback = (ok, points, reason) => reports.Add("banner " + ok + " " + points);
		T6WavesAPIManager.addAdBanner(SWAdPosition.SWAdPositionTop);
		Engine.frames(1);
		sdk.closeBanner();
		Engine.frames(4);
		Assert.Equal(new[] { "banner True 20" }, reports);

		T6WavesAPIManager.xSellOverlay((ok, reason) => reports.Add("xsell " + ok));
		// The cross-sell needs two frames: after one frame only the banner report exists.
		Engine.frames(1);
		Assert.Single(reports);
		Engine.frames(1);
		Assert.Equal("xsell True", reports[1]);

		// Expected order: began then finished, with no failed report.
		T6WavesAPIManager.displayVideoAds(() => reports.Add("began"), () => reports.Add("failed"), () => reports.Add("finished"));
		Engine.frames(2);
		Assert.Equal(new[] { "banner True 20", "xsell True", "began", "finished" }, reports);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// Sets the balance, requires getFreeDNA to accept, then pumps update until the state is
	/// AVAILABLE again. The 10-step bound turns a stuck state into a failed assertion instead of an
	/// endless loop.
	/// </summary>
	void freeDNA(int tapPoints) {
		com.tapjoy.TapjoyConnect.tapPoints = tapPoints;
		Assert.True(TTapjoyManager.getFreeDNA());
		for (int i = 0; i < 10 && TTapjoyManager.state != TTapjoyManager.ETapjoyState.AVAILABLE; i++) TTapjoyManager.update();
		Assert.Equal(TTapjoyManager.ETapjoyState.AVAILABLE, TTapjoyManager.state);
	}

	[Fact]
	public void tapjoyFreeDNACreditsTheSpentBalanceToTheSave() {
		SaveDataManager save = SaveDataManager.instance();
		save.createNewSaveData();
		save.dna = 5;
		Assert.True(TTapjoyManager.init());
		freeDNA(40);
		Assert.Equal(0, com.tapjoy.TapjoyConnect.tapPoints);
		// Clearing the cached singleton forces instance() to build a new object, and loadData
		// reads the stored save. The 5 + 40 therefore proves the credit was persisted, not only
		// held in memory.
		setStatic(typeof(SaveDataManager), "_instance", null);
		SaveDataManager.instance().loadData();
		Assert.Equal(5 + 40, SaveDataManager.instance().dna);

		// A zero balance credits nothing, so the DNA stays at 45.
		freeDNA(0);
		Assert.Equal(5 + 40, SaveDataManager.instance().dna);
		com.tapjoy.TapjoyConnect.tapPoints = 3;
		// A spend of −1 is refused, leaves the state AVAILABLE and leaves the 3 points untouched.
		Assert.False(TTapjoyManager.spendTapPoints(-1));
		Assert.Equal(TTapjoyManager.ETapjoyState.AVAILABLE, TTapjoyManager.state);
		Assert.Equal(3, com.tapjoy.TapjoyConnect.tapPoints);
		// tapPoints is static, so it is reset to 0 here as well as in the constructor.
		com.tapjoy.TapjoyConnect.tapPoints = 0;
	}
}
