/*
 * Drives the Android Tapjoy Java SDK from static methods through Unity's Java bridge. init must
 * run once to connect and cache the SDK instance. Request methods act only when initialized and
 * idle, and most of them move the shared state to a pending query. update must then be polled
 * repeatedly: it checks the SDK's received and failed flags and returns to AVAILABLE once either
 * is set. The free-DNA flow chains several states: open the offer wall, read the points total,
 * spend all of it, then credit the game's saved dna.
 */
using System;
using UnityEngine;

public class TTapjoyManager
{
    /// <summary>
    /// Set only by a successful init. Every request and update checks it before touching the SDK
    /// instance.
    /// </summary>
    public static bool initialized;
    protected static float mainTimer;
    protected static float mainTimerDelta;
    /// <summary>
    /// Holds the points total read in the check step, so the spend step can credit exactly that
    /// amount once the spend is confirmed.
    /// </summary>
    protected static int dnaObtained;
    /// <summary>
    /// One state is shared by every request, so only one tracked request can be pending at a time.
    /// It starts at AVAILABLE, the enum's first value, meaning idle.
    /// </summary>
    public static ETapjoyState state;
    protected static AndroidJavaClass tapjoyConnect;
    protected static AndroidJavaObject tapjoyConnectInstance;
    protected static AndroidJavaObject currentActivity;
    protected const string APP_ID = "YOUR_TAPJOY_APP_ID";
    protected const string APP_SECRET_KEY = "YOUR_TAPJOY_SECRET_KEY";

    public static event Action<bool> initializingFinishedEvent;

    /// <summary>
    /// Returns false without reconnecting if already initialized. Otherwise it enables SDK logging,
    /// takes Unity's current activity, requests a connection with the app id and key, and caches
    /// the connect instance. The flag is set only after these calls, so if one of them throws, the
    /// flag stays false.
    /// </summary>
    public static bool init()
    {
        if (initialized)
        {
            Debug.Log("Payment API already initialized");
            return false;
        }

        AndroidJavaClass tapjoyLog = new AndroidJavaClass("com.tapjoy.TapjoyLog");
        tapjoyLog.CallStatic("enableLogging", new object[] { true });

        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        tapjoyConnect = new AndroidJavaClass("com.tapjoy.TapjoyConnect");
        tapjoyConnect.CallStatic("requestTapjoyConnect", new object[] { currentActivity, APP_ID, APP_SECRET_KEY });
        tapjoyConnectInstance = tapjoyConnect.CallStatic<AndroidJavaObject>("getTapjoyConnectInstance", new object[] { });

        initialized = true;

        return true;
    }

    /// <summary>
    /// Opens the offer wall without changing state, so update has nothing to poll for it. Returns
    /// false when not initialized or while another request is pending.
    /// </summary>
    public static bool showOffers()
    {
        if (initialized == true && state == ETapjoyState.AVAILABLE)
        {
            tapjoyConnectInstance.Call("showOffers", new object[] { });
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets QUERY_FEATURED_APP. update goes back to AVAILABLE when the data or a failure is
    /// reported.
    /// </summary>
    public static bool getFeaturedApp()
    {
        if (initialized == true && state == ETapjoyState.AVAILABLE)
        {
            tapjoyConnectInstance.Call("getFeaturedApp", new object[] { });
            state = ETapjoyState.QUERY_FEATURED_APP;
            return true;
        }
        return false;
    }

    /// <summary>
    /// A negative quantity is rejected before the state check, while zero passes through. update
    /// tracks the result under QUERY_SPEND_POINTS.
    /// </summary>
    public static bool spendTapPoints(int quantity)
    {
        if (quantity < 0)
        {
            return false;
        }
        else if (initialized == true && state == ETapjoyState.AVAILABLE)
        {
            tapjoyConnectInstance.Call("spendTapPoints", new object[] { quantity });
            state = ETapjoyState.QUERY_SPEND_POINTS;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same checks as spendTapPoints. The result is tracked under QUERY_AWARDS_POINTS.
    /// </summary>
    public static bool awardTapPoints(int quantity)
    {
        if (quantity < 0)
        {
            return false;
        }
        else if (initialized == true && state == ETapjoyState.AVAILABLE)
        {
            tapjoyConnectInstance.Call("awardTapPoints", new object[] { quantity });
            state = ETapjoyState.QUERY_AWARDS_POINTS;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The banner position is set before the ad is requested. The banner is shown later by update,
    /// once the ad data has arrived.
    /// </summary>
    public static bool showDisplayAd(int positionX, int positionY)
    {
        if (initialized == true && state == ETapjoyState.AVAILABLE)
        {
            tapjoyConnectInstance.Call("setBannerAdPosition", new object[] { positionX, positionY });
            tapjoyConnectInstance.Call("getDisplayAd", new object[] { });
            state = ETapjoyState.QUERY_DISPLAY_AD;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Issues the points request without changing state, and returns false when not idle or not
    /// initialized.
    /// </summary>
    public static bool getTapPoints()
    {
        if (initialized == true && state == ETapjoyState.AVAILABLE)
        {
            tapjoyConnectInstance.Call("getTapPoints", new object[] { });
            return true;
        }
        return false;
    }

    /// <summary>
    /// Opens the offer wall and sets GET_FREE_POINTS_INIT, so the next update call starts reading
    /// the points total.
    /// </summary>
    public static bool getFreeDNA()
    {
        if (initialized == true && state == ETapjoyState.AVAILABLE)
        {
            tapjoyConnectInstance.Call("showOffers", new object[] { });
            state = ETapjoyState.GET_FREE_POINTS_INIT;
            mainTimer = 0.5f;
            mainTimerDelta = 0;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Needs to be polled, for example once per frame. Each query state first checks the success
    /// flag, then the failure flag. If neither is set, the state is left unchanged and checked
    /// again on the next call. Success and failure both return to AVAILABLE.
    /// </summary>
    public static void update()
    {
        if (initialized == true)
        {
            bool received;
            switch (state)
            {
                case ETapjoyState.QUERY_FEATURED_APP:
                    received = tapjoyConnectInstance.Call<bool>("didReceiveFeaturedAppData", new object[] { });
                    if (received == true)
                    {
                        state = ETapjoyState.AVAILABLE;
                    }
                    else
                    {
                        received = tapjoyConnectInstance.Call<bool>("didReceiveFeaturedAppDataFail", new object[] { });
                        if (received == true)
                        {
                            Debug.Log("Get Featured App failed");
                            state = ETapjoyState.AVAILABLE;
                        }
                    }
                    break;
                case ETapjoyState.QUERY_TAP_POINTS:
                    received = tapjoyConnectInstance.Call<bool>("didReceiveGetTapPointsData", new object[] { });
                    if (received == true)
                    {
                        Debug.Log("Total TapPoints: " + tapjoyConnectInstance.Call<int>("getTapPointsTotal", new object[] { }));
                        state = ETapjoyState.AVAILABLE;
                    }
                    else
                    {
                        received = tapjoyConnectInstance.Call<bool>("didReceiveGetTapPointsDataFail", new object[] { });
                        if (received == true)
                        {
                            Debug.Log("Get Tap Points failed");
                            state = ETapjoyState.AVAILABLE;
                        }
                    }
                    break;
                case ETapjoyState.QUERY_SPEND_POINTS:
                    received = tapjoyConnectInstance.Call<bool>("didReceiveSpendTapPointsData", new object[] { });
                    if (received == true)
                    {
                        Debug.Log("Total TapPoints: " + tapjoyConnectInstance.Call<int>("getTapPointsTotal", new object[] { }));
                        state = ETapjoyState.AVAILABLE;
                    }
                    else
                    {
                        received = tapjoyConnectInstance.Call<bool>("didReceiveSpendTapPointsDataFail", new object[] { });
                        if (received == true)
                        {
                            Debug.Log("Spend Points failed");
                            state = ETapjoyState.AVAILABLE;
                        }
                    }
                    break;
                case ETapjoyState.QUERY_AWARDS_POINTS:
                    received = tapjoyConnectInstance.Call<bool>("didReceiveAwardTapPointsData", new object[] { });
                    if (received == true)
                    {
                        Debug.Log("Total TapPoints: " + tapjoyConnectInstance.Call<int>("getTapPointsTotal", new object[] { }));
                        state = ETapjoyState.AVAILABLE;
                    }
                    else
                    {
                        received = tapjoyConnectInstance.Call<bool>("didReceiveAwardTapPointsDataFail", new object[] { });
                        if (received == true)
                        {
                            Debug.Log("Award Points failed");
                            state = ETapjoyState.AVAILABLE;
                        }
                    }
                    break;
                // On success the received banner is shown before going back to idle.
                case ETapjoyState.QUERY_DISPLAY_AD:
                    received = tapjoyConnectInstance.Call<bool>("didReceiveDisplayAdData", new object[] { });
                    if (received == true)
                    {
                        tapjoyConnectInstance.Call("showBannerAd", new object[] { });
                        state = ETapjoyState.AVAILABLE;
                    }
                    else
                    {
                        received = tapjoyConnectInstance.Call<bool>("didReceiveDisplayAdDataFail", new object[] { });
                        if (received == true)
                        {
                            Debug.Log("Get Display Ad failed");
                            state = ETapjoyState.AVAILABLE;
                        }
                    }
                    break;

                // Moves straight to CHECK on the same call after requesting points, without
                // waiting on any flag.
                case ETapjoyState.GET_FREE_POINTS_INIT:
                    tapjoyConnectInstance.Call("getTapPoints", new object[] { });
                    mainTimer = 1f;
                    mainTimerDelta = 0;
                    state = ETapjoyState.GET_FREE_POINTS_CHECK;
                    break;
                // If the total is above zero, all of it is recorded and spent. For example, a
                // total of 25 stores 25 and spends 25, then moves to SPEND. A total of 0 goes
                // straight back to AVAILABLE and credits nothing.
                case ETapjoyState.GET_FREE_POINTS_CHECK:
                    received = tapjoyConnectInstance.Call<bool>("didReceiveGetTapPointsData", new object[] { });
                    if (received == true)
                    {
                        Debug.Log("Total TapPoints: " + tapjoyConnectInstance.Call<int>("getTapPointsTotal", new object[] { }));
                        if (tapjoyConnectInstance.Call<int>("getTapPointsTotal", new object[] { }) > 0)
                        {
                            dnaObtained = tapjoyConnectInstance.Call<int>("getTapPointsTotal", new object[] { });
                            tapjoyConnectInstance.Call("spendTapPoints", new object[] { tapjoyConnectInstance.Call<int>("getTapPointsTotal", new object[] { }) });
                            state = ETapjoyState.GET_FREE_POINTS_SPEND;
                        }
                        else
                        {
                            state = ETapjoyState.AVAILABLE;
                        }
                        mainTimer = 1f;
                        mainTimerDelta = 0;
                    }
                    else
                    {
                        received = tapjoyConnectInstance.Call<bool>("didReceiveGetTapPointsDataFail", new object[] { });
                        if (received == true)
                        {
                            Debug.Log("Get Tap Points failed");
                            state = ETapjoyState.AVAILABLE;
                            mainTimer = 1f;
                            mainTimerDelta = 0;
                        }
                    }
                    break;
                // dna is credited and saved only after the SDK confirms the spend. A reported
                // spend failure returns to idle without crediting. With neither flag set, the
                // check repeats on the next update.
                case ETapjoyState.GET_FREE_POINTS_SPEND:
                    received = tapjoyConnectInstance.Call<bool>("didReceiveSpendTapPointsData", new object[] { });
                    if (received == true)
                    {
                        SaveDataManager.instance().dna += dnaObtained;
                        SaveDataManager.instance().saveData();

                        state = ETapjoyState.AVAILABLE;
                    }
                    else
                    {
                        received = tapjoyConnectInstance.Call<bool>("didReceiveSpendTapPointsDataFail", new object[] { });
                        if (received == true)
                        {
                            state = ETapjoyState.AVAILABLE;
                        }
                    }
                    mainTimer = 0.5f;
                    mainTimerDelta = 0;
                    break;
            }
        }
    }

    public static void disconnect()
    {
        Debug.Log("HOW");
    }

    /// <summary>
    /// AVAILABLE is the only idle state. Every other value marks a request that update still has to
    /// resolve.
    /// </summary>
    public enum ETapjoyState
    {
        AVAILABLE,
        QUERY_FEATURED_APP,
        QUERY_TAP_POINTS,
        QUERY_SPEND_POINTS,
        QUERY_AWARDS_POINTS,
        QUERY_DISPLAY_AD,
        GET_FREE_POINTS_INIT,
        GET_FREE_POINTS_CHECK,
        GET_FREE_POINTS_SPEND,
    }
}
