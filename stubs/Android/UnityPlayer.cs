// Stand-in for the Java class com.unity3d.player.UnityPlayer, reached through AndroidJavaClass:
// its static currentActivity, the player's activity that Tapjoy is connected with.
namespace com.unity3d.player {
	public class UnityPlayer {
		public static UnityPlayerActivity currentActivity = new UnityPlayerActivity();
	}

	public class UnityPlayerActivity {}
}
