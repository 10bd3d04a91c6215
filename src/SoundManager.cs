/*
 * Lazily created singleton that keeps at most one music prefab instance alive, loaded from
 * Resources by path, and forwards play, stop and mute to its AudioSource. The track and its path
 * are static, so every caller sees the same state.
 */
using UnityEngine;

public class SoundManager {
	
	#region singleton
	
	private SoundManager() {}
	protected static SoundManager _instance = null;
	
	public static SoundManager instance() {
		if (_instance==null) {
			_instance = new SoundManager();
			currentPath = string.Empty;
			currentTrack = null;
		}
		return _instance;
	}
	
	#endregion singleton

	protected static string currentPath;
	protected static GameObject currentTrack;
	
	//the path will be relative to the resources folder
	public void setMusicTrack(string path) {
		// Asking again for the current path is ignored while the track still exists, so the music
		// does not restart.
		if(currentPath == path && currentTrack != null) {
			Debug.Log("Error in sound manager: Same path: " + path);
			return;
		}
		
		GameObject resource = Resources.Load(path) as GameObject;
		if(resource==null) {
			Debug.Log("Error in sound manager: Invalid Prefab: " + path);
			return;
		}
		
		GameObject newTrack = Object.Instantiate(resource) as GameObject;
		if(newTrack==null) {
			Debug.Log("Error in sound manager: Invalid Track: " + path);
			return;
		}
		// The old track is destroyed only after the new one exists, so a bad path leaves the
		// current music in place.
		destroyOldTrack();
		
		currentTrack = newTrack;
		currentPath = path;
	}
	
	public void destroyOldTrack() {
		if(currentTrack!=null) {
			Object.Destroy(currentTrack);
		}
		currentPath = string.Empty;
	}
	
	public void playMusic() {
		if (currentTrack!=null) {
			currentTrack.audio.Play();
		}
	}
	
	public void stopMusic() {
		if (currentTrack!=null) {
			currentTrack.audio.Stop();
		}
	}
	
	public bool muteMusic {
		get {
			if (currentTrack!=null) {
				return currentTrack.audio.mute;
			}
			return false;
		}
		set {
			if (currentTrack!=null) {
				currentTrack.audio.mute = value;
			}
		}
		
	}
}
