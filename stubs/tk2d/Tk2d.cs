// Stand-in for 2D Toolkit (tk2d): sprites, animated sprites with their clip library, sprite
// collections, text meshes and buttons. Nothing is drawn: each keeps the state the game's scripts
// set and read, and animated sprites really step through their clips in time.
// tk2dCameraResolutionOverride and tk2dRuntime.ISpriteCollectionForceBuild are the game's own (src/).
using System;
using UnityEngine;

/// <summary>A sprite sheet asset; the sprites are only referred to by id.</summary>
public class tk2dSpriteCollectionData : MonoBehaviour {}

public class tk2dSprite : MonoBehaviour {
	public tk2dSpriteCollectionData collection;
	public int spriteId;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	/// <summary>Sprites are drawn by a mesh renderer on the same object.</summary>
	void Awake() {
		if (renderer == null) gameObject.AddComponent<MeshRenderer>();
	}

	public void SwitchCollectionAndSprite(tk2dSpriteCollectionData newCollection, int newSpriteId) {
		collection = newCollection;
		spriteId = newSpriteId;
	}

	/// <summary>The mesh's bounds in local space: the renderer's size at scale one times the sprite's scale.</summary>
	public Bounds GetBounds() {
		Vector3 s = Vector3.Scale(renderer.localSize, scale);
		return new Bounds(Vector3.zero, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
	}
}

[Serializable]
public class tk2dSpriteAnimationFrame {
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
	public bool triggerEvent;
	public string eventInfo = "";
}

[Serializable]
public class tk2dSpriteAnimationClip {
	public enum WrapMode { Loop, Once }
	public string name = "";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public WrapMode wrapMode = WrapMode.Loop;
}

/// <summary>A library of clips, found by index or name.</summary>
public class tk2dSpriteAnimation : MonoBehaviour {
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public int GetClipIdByName(string name) {
		for (int i = 0; i < clips.Length; i++) if (clips[i].name == name) return i;
		return -1;
	}
}

public class tk2dAnimatedSprite : tk2dSprite {
	public delegate void AnimationEventDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum);

	public tk2dSpriteAnimation anim;
	public int clipId;
	/// <summary>Called for each frame entered that has triggerEvent set.</summary>
	public AnimationEventDelegate animationEventDelegate;

	bool playing;
	float clipTime;
	int step;
	public bool paused { get; private set; }

	public tk2dSpriteAnimationClip CurrentClip { get { return anim.clips[clipId]; } }
	public bool isPlaying() { return playing; }

	public void Play() { Play(clipId); }
	public void Play(string name) { Play(anim.GetClipIdByName(name)); }
	/// <summary>Starts the clip from its first frame.</summary>
	public void Play(int id) {
		clipId = id;
		clipTime = 0f;
		step = 0;
		playing = true;
		paused = false;
		show(CurrentClip, 0);
	}
	public void Pause() { paused = true; }
	public void Resume() { paused = false; }

	void Update() {
		if (!playing || paused) return;
		clipTime += Time.deltaTime;
		tk2dSpriteAnimationClip clip = CurrentClip;
		// one step per frame due; an event may start another clip, pause or restart this one
		while (playing && !paused && clip == CurrentClip && step + 1 <= (int)(clipTime * clip.fps)) {
			if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && step + 1 >= clip.frames.Length) {
				playing = false;
				break;
			}
			step++;
			show(clip, step % clip.frames.Length);
		}
	}

	void show(tk2dSpriteAnimationClip clip, int index) {
		tk2dSpriteAnimationFrame frame = clip.frames[index];
		if (frame.spriteCollection != null) collection = frame.spriteCollection;
		spriteId = frame.spriteId;
		if (frame.triggerEvent && animationEventDelegate != null) animationEventDelegate(this, clip, frame, index);
	}
}

public class tk2dTextMesh : MonoBehaviour {
	public string text = "";
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	/// <summary>The text as last committed: what the mesh shows (not tk2d API).</summary>
	public string shownText { get; private set; }

	void Awake() {
		if (renderer == null) gameObject.AddComponent<MeshRenderer>();
	}

	/// <summary>Rebuilds the mesh from text, color and scale.</summary>
	public void Commit() { shownText = text; }
}

/// <summary>A touch button. The host taps it, or sets pressed/justDown/justUp for gameplay buttons.</summary>
public class tk2dButton : MonoBehaviour {
	public GameObject targetObject;
	public string messageName = "";
	/// <summary>The scale the button grows to while held.</summary>
	public float targetScale = 1.1f;
	public bool pressed;
	public bool justDown;
	public bool justUp;

	/// <summary>A tap, as a touch down and up on it (not tk2d API): sends messageName to targetObject.</summary>
	public void tap() {
		if (!enabled || !gameObject.active || targetObject == null) return;
		targetObject.SendMessage(messageName);
	}
}
