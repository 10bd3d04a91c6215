// Stand-in for Tapjoy's Java classes com.tapjoy.TapjoyLog and com.tapjoy.TapjoyConnect, reached
// through AndroidJavaClass by TTapjoyManager. Tapjoy answers as an account with 0 tap points
// unless the host sets TapjoyConnect.tapPoints. Each request answers at once by raising its
// "received" flag (or its "failed" flag), which the manager polls with the didReceive* calls;
// a new request of a kind clears that kind's flags first. Spending a negative amount or more than
// the balance fails.
namespace com.tapjoy {
	public class TapjoyLog {
		public static void enableLogging(bool enable) {}
	}

	public class TapjoyConnect {
		static TapjoyConnect instance;

		/// <summary>The account's tap-point balance (host-settable).</summary>
		public static int tapPoints;
		bool featuredApp, featuredAppFail, getPoints, getPointsFail, spend, spendFail, award, awardFail, displayAd, displayAdFail;

		public static void requestTapjoyConnect(object context, string appId, string secretKey) {
			instance = new TapjoyConnect();
		}
		public static TapjoyConnect getTapjoyConnectInstance() { return instance; }

		public void showOffers() {}
		public void getFeaturedApp() { featuredApp = true; featuredAppFail = false; }
		public void getTapPoints() { getPoints = true; getPointsFail = false; }
		public int getTapPointsTotal() { return tapPoints; }
		public void spendTapPoints(int amount) {
			spendFail = amount < 0 || amount > tapPoints;
			spend = !spendFail;
			if (spend) tapPoints -= amount;
		}
		public void awardTapPoints(int amount) {
			awardFail = amount < 0;
			award = !awardFail;
			if (award) tapPoints += amount;
		}
		public void setBannerAdPosition(int x, int y) {}
		public void getDisplayAd() { displayAd = true; displayAdFail = false; }
		public void showBannerAd() {}

		public bool didReceiveFeaturedAppData() { return featuredApp; }
		public bool didReceiveFeaturedAppDataFail() { return featuredAppFail; }
		public bool didReceiveGetTapPointsData() { return getPoints; }
		public bool didReceiveGetTapPointsDataFail() { return getPointsFail; }
		public bool didReceiveSpendTapPointsData() { return spend; }
		public bool didReceiveSpendTapPointsDataFail() { return spendFail; }
		public bool didReceiveAwardTapPointsData() { return award; }
		public bool didReceiveAwardTapPointsDataFail() { return awardFail; }
		public bool didReceiveDisplayAdData() { return displayAd; }
		public bool didReceiveDisplayAdDataFail() { return displayAdFail; }
	}
}
