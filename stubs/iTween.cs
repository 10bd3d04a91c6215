// Stand-in for iTween, the tweening library. A tween is an iTween component added to the tweened
// object: after its "delay" it moves the position, scale or rotation (or a plain value, reported
// through "onupdate") over "time" seconds of Time.deltaTime along its ease, once or looping, then
// sets the end value, calls "oncomplete" by name (SendMessage) and removes itself. A new position,
// scale or rotation tween on an object replaces the one of the same kind already running there.
// Only the calls, keys (any case), eases and loops that the game's scripts use.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCirc, easeOutCirc, easeInExpo, easeOutExpo, easeInOutBack }
	public enum LoopType { none, loop, pingPong }

	Hashtable args;
	string what, how;
	bool local, running, backward;
	float time, delay, clock;
	EaseType ease;
	LoopType loop;
	Vector3 from, to;

	public static Hashtable Hash(params object[] pairs) {
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < pairs.Length; i += 2) table[pairs[i]] = pairs[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { launch(target, "position", "to", args); }
	public static void MoveBy(GameObject target, Hashtable args) { launch(target, "position", "by", args); }
	/// <summary>Puts the object at the given values at once, then moves it back to where it was.</summary>
	public static void MoveFrom(GameObject target, Hashtable args) { launch(target, "position", "from", args); }
	public static void ScaleTo(GameObject target, Hashtable args) { launch(target, "scale", "to", args); }
	public static void ScaleBy(GameObject target, Hashtable args) { launch(target, "scale", "by", args); }
	/// <summary>Euler angles in degrees, each axis turning the short way round.</summary>
	public static void RotateTo(GameObject target, Hashtable args) { launch(target, "rotation", "to", args); }
	public static void ValueTo(GameObject target, Hashtable args) { launch(target, "value", "to", args); }
	/// <summary>Random offsets up to the amount, fading out over the time; ends where it started.</summary>
	public static void ShakePosition(GameObject target, Hashtable args) { launch(target, "shake", "by", args); }
	public static void ShakePosition(GameObject target, Vector3 amount, float time) {
		ShakePosition(target, Hash("x", amount.x, "y", amount.y, "z", amount.z, "time", time));
	}
	/// <summary>Removes every tween of the object at once; none of them calls back.</summary>
	public static void Stop(GameObject target) {
		foreach (iTween tween in target.GetComponents<iTween>()) tween.stop();
	}
	/// <summary>Removes the object's tweens of one kind ("value") only.</summary>
	public static void Stop(GameObject target, string type) {
		foreach (iTween tween in target.GetComponents<iTween>()) if (tween.what == type) tween.stop();
	}

	static void launch(GameObject target, string what, string how, Hashtable hash) {
		iTween tween = target.AddComponent<iTween>();
		tween.what = what;
		tween.how = how;
		tween.args = new Hashtable();
		foreach (DictionaryEntry e in hash) tween.args[((string)e.Key).ToLower()] = e.Value;
		tween.time = tween.number("time", 1f);
		tween.delay = tween.number("delay", 0f);
		tween.local = tween.args["islocal"] is bool && (bool)tween.args["islocal"];
		tween.ease = tween.pick("easetype", EaseType.easeOutExpo);
		tween.loop = tween.pick("looptype", LoopType.none);
		if (what == "position" && how == "from") {
			tween.to = tween.read();
			tween.write(tween.axes(tween.to));
		}
	}

	float number(string key, float otherwise) { return args.Contains(key) ? Convert.ToSingle(args[key]) : otherwise; }
	T pick<T>(string key, T otherwise) {
		object v = args[key];
		return v == null ? otherwise : v is string ? (T)Enum.Parse(typeof(T), (string)v, true) : (T)v;
	}
	/// <summary>The x, y and z given in the arguments, the basis's for those not given.</summary>
	Vector3 axes(Vector3 basis) { return new Vector3(number("x", basis.x), number("y", basis.y), number("z", basis.z)); }

	Vector3 read() {
		if (what == "scale") return transform.localScale;
		if (what == "rotation") return local ? transform.localEulerAngles : transform.eulerAngles;
		return local ? transform.localPosition : transform.position;
	}
	void write(Vector3 v) {
		if (what == "scale") transform.localScale = v;
		else if (what == "rotation") { if (local) transform.localEulerAngles = v; else transform.eulerAngles = v; }
		else if (local) transform.localPosition = v;
		else transform.position = v;
	}

	void Update() {
		clock += Time.deltaTime;
		if (clock < delay) return;
		if (!running) begin();
		float p = time > 0f ? (clock - delay) / time : 1f;
		if (p >= 1f && loop == LoopType.none) { finish(); return; }
		if (p >= 1f) {
			clock -= time;
			p -= 1f;
			if (loop == LoopType.pingPong) backward = !backward;
		}
		apply(backward ? 1f - p : p);
	}

	/// <summary>Reads the start once the delay is over and takes over from a running tween of the same kind.</summary>
	void begin() {
		running = true;
		if (what != "value" && what != "shake")
			foreach (iTween other in GetComponents<iTween>())
				if (other != this && other.running && other.enabled && other.what == what) other.stop();
		from = what == "value" ? new Vector3(number("from", 0f), 0f, 0f) : read();
		if (what == "value") to = new Vector3(number("to", 0f), 0f, 0f);
		else if (what == "shake") to = axes(Vector3.zero);
		else if (what == "rotation") { Vector3 e = axes(from); to = from + new Vector3(turn(from.x, e.x), turn(from.y, e.y), turn(from.z, e.z)); }
		else if (how == "to") to = axes(from);
		else if (how == "by") to = what == "scale" ? Vector3.Scale(from, axes(Vector3.one)) : from + transform.TransformDirection(axes(Vector3.zero));
	}
	static float turn(float a, float b) { return Mathf.Repeat(b - a + 180f, 360f) - 180f; }

	void apply(float p) {
		if (what == "shake") {
			float fade = 1f - p;
			write(from + new Vector3(UnityEngine.Random.Range(-to.x, to.x), UnityEngine.Random.Range(-to.y, to.y), UnityEngine.Random.Range(-to.z, to.z)) * fade);
			return;
		}
		Vector3 v = from + (to - from) * eased(p);
		if (what == "value") report(v.x);
		else write(v);
	}

	void finish() {
		if (what == "value") report(to.x);
		else write(what == "shake" ? from : to);
		send("oncomplete", "oncompletetarget", args["oncompleteparams"]);
		stop();
	}

	void stop() {
		enabled = false;
		Destroy(this);
	}

	void send(string key, string targetKey, object value) {
		string method = args[key] as string;
		if (method == null) return;
		GameObject target = args.Contains(targetKey) ? (GameObject)args[targetKey] : gameObject;
		target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
	}
	void report(float value) { send("onupdate", "onupdatetarget", value); }
	/// <summary>The share of the way done at time share p, along the ease curve.</summary>
	float eased(float p) {
		switch (ease) {
		case EaseType.easeInQuad: return p * p;
		case EaseType.easeOutQuad: return p * (2f - p);
		case EaseType.easeInOutQuad: return p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p);
		case EaseType.easeInCirc: return 1f - Mathf.Sqrt(1f - p * p);
		case EaseType.easeOutCirc: return Mathf.Sqrt(1f - (1f - p) * (1f - p));
		case EaseType.easeInExpo: return Mathf.Pow(2f, 10f * (p - 1f));
		case EaseType.easeOutExpo: return 1f - Mathf.Pow(2f, -10f * p);
		case EaseType.easeInOutBack: {
			// Back: the cubic (k+1)q^3 - kq^2 dips below 0 before rising; k = 1.70158 gives a 10%
			// overshoot, scaled by 1.525 for the half-length in-out curve.
			float k = 1.70158f * 1.525f, q = 2f * p;
			if (q < 1f) return 0.5f * q * q * ((k + 1f) * q - k);
			q -= 2f;
			return 0.5f * (q * q * ((k + 1f) * q + k) + 2f);
		}
		default: return p;
		}
	}
}
