// Stand-in for the Unity engine's object model: Object, Component, Behaviour, GameObject and
// Transform, with Unity 3 rules (each GameObject has its own active flag; destroyed objects
// compare equal to null). The frame loop and the host's entry are in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		string objectName = "";
		internal bool destroyed;
		internal bool keepOnLoad;

		public string name { get { return getName(); } set { setName(value); } }
		internal virtual string getName() { return objectName; }
		internal virtual void setName(string value) { objectName = value; }

		static bool isNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !isNull(o); }
		public static bool operator ==(Object a, Object b) {
			bool an = isNull(a), bn = isNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && isNull(this); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) { return Engine.instantiate(original); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Object copy = Engine.instantiate(original);
			Transform t = copy is GameObject ? ((GameObject)copy).transform : ((Component)copy).transform;
			t.position = position;
			t.rotation = rotation;
			return copy;
		}
		public static void Destroy(Object obj) { Engine.destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.destroy(obj, t); }
		/// <summary>The components of that type on the scene's active objects.</summary>
		public static Object[] FindObjectsOfType(Type type) {
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.sceneObjects())
				if (go.active) foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
			return found.ToArray();
		}
		public static void DontDestroyOnLoad(Object obj) {
			GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object {
		internal GameObject owner;
		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		internal override string getName() { return owner.name; }
		internal override void setName(string value) { owner.name = value; }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public bool active { get { return owner.active; } set { owner.active = value; } }
		public bool CompareTag(string t) { return owner.CompareTag(t); }
		public T GetComponent<T>() where T : class { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponentInChildren<T>() where T : class { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : class { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T[] GetComponents<T>() where T : class { return owner.GetComponents<T>(); }
		public void SendMessage(string method) { owner.SendMessage(method); }
		public void SendMessage(string method, object value) { owner.SendMessage(method, value); }
		public void SendMessage(string method, object value, SendMessageOptions options) { owner.SendMessage(method, value, options); }
		public void SendMessage(string method, SendMessageOptions options) { owner.SendMessage(method, options); }
		public Renderer renderer { get { return owner.renderer; } }
		public AudioSource audio { get { return owner.audio; } }
		public Collider collider { get { return owner.collider; } }
		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Camera camera { get { return owner.camera; } }
		public ParticleEmitter particleEmitter { get { return owner.particleEmitter; } }
	}

	public class Behaviour : Component {
		internal bool isEnabled = true;
		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled == value) return;
				isEnabled = value;
				// Unlike Unity, this property sends OnEnable or OnDisable even when the GameObject
				// is inactive, as long as it is live. Unity calls neither on an inactive object.
				if (this is MonoBehaviour && owner.live) Engine.call((MonoBehaviour)this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
		internal List<Engine.Routine> routines = new List<Engine.Routine>();

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.startRoutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) {
			if (!Engine.hasMethod(GetType(), methodName)) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			object result = Engine.invoke(this, methodName, value, value != null);
			return result is IEnumerator ? Engine.startRoutine(this, (IEnumerator)result, methodName) : null;
		}
		public void StopCoroutine(string methodName) {
			foreach (Engine.Routine r in routines) if (r.methodName == methodName) r.done = true;
		}
		public void StopAllCoroutines() {
			foreach (Engine.Routine r in routines) r.done = true;
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool selfActive = true;
		internal bool asset;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") {}
		public GameObject(string name, params Type[] types) {
			this.name = name;
			Transform t = new Transform();
			t.owner = this;
			components.Add(t);
			Engine.addRoot(this);
			foreach (Type type in types) AddComponent(type);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>Not an asset and not destroyed: its components take part in the frame.</summary>
		internal bool live { get { return !destroyed && !transform.root.gameObject.asset; } }

		public bool active {
			get { return selfActive; }
			set {
				if (selfActive == value) return;
				selfActive = value;
				if (!live) return;
				if (value) Engine.activate(this);
				else Engine.deactivate(this);
			}
		}
		/// <summary>Sets the whole tree's flags first, then wakes or disables its scripts, so an Awake finds its children active.</summary>
		public void SetActiveRecursively(bool state) {
			List<GameObject> changed = new List<GameObject>();
			setTree(state, changed);
			foreach (GameObject go in changed) if (go.live && go.selfActive == state) { if (state) Engine.activate(go); else Engine.deactivate(go); }
		}
		void setTree(bool state, List<GameObject> changed) {
			if (selfActive != state) { selfActive = state; changed.Add(this); }
			foreach (Transform child in transform.children) child.gameObject.setTree(state, changed);
		}
		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			Engine.fillSerialized(c, 0);
			components.Add(c);
			if (live && active && c is MonoBehaviour) Engine.awake((MonoBehaviour)c);
			return c;
		}

		public T GetComponent<T>() where T : class {
			foreach (Component c in components) if (c is T) return c as T;
			return null;
		}
		public Component GetComponent(Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() where T : class {
			List<T> found = new List<T>();
			foreach (Component c in components) if (c is T) found.Add(c as T);
			return found.ToArray();
		}
		/// <summary>Depth first through active objects, this one included.</summary>
		public T GetComponentInChildren<T>() where T : class {
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>() where T : class { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class {
			List<T> found = new List<T>();
			collect(found, includeInactive);
			return found.ToArray();
		}
		void collect<T>(List<T> found, bool includeInactive) where T : class {
			if (!includeInactive && !active) return;
			foreach (Component c in components) if (c is T) found.Add(c as T);
			foreach (Transform child in transform.children) child.gameObject.collect(found, includeInactive);
		}

		public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
		/// <summary>Reaches the method, of any access level, on every MonoBehaviour of this active object.</summary>
		public void SendMessage(string method, object value, SendMessageOptions options) {
			bool received = false;
			if (active && !destroyed) {
				foreach (Component c in components.ToArray()) {
					if (c is MonoBehaviour && Engine.hasMethod(c.GetType(), method)) {
						Engine.invoke((MonoBehaviour)c, method, value, value != null);
						received = true;
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver! (" + name + ")");
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		/// <summary>An active object by name, or by a path of names separated by '/'.</summary>
		public static GameObject Find(string name) {
			string[] path = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.sceneObjects()) {
				if (!go.active || go.name != path[0]) continue;
				if (path.Length == 1) return go;
				Transform t = go.transform.Find(string.Join("/", path, 1, path.Length - 1));
				if (t != null && t.gameObject.active) return t.gameObject;
			}
			return null;
		}
	}

	public class Transform : Component, IEnumerable {
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

		public Vector3 position {
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); } }

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 local = localPos + localRot * Vector3.Scale(localScl, p);
			return parentTransform == null ? local : parentTransform.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (parentTransform != null) p = parentTransform.InverseTransformPoint(p);
			return Vector3.Scale(inverse(localScl), Quaternion.Inverse(localRot) * (p - localPos));
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		static Vector3 inverse(Vector3 s) { return new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z); }

		public Matrix4x4 worldToLocalMatrix { get { return new Matrix4x4(this); } }

		/// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
		public Transform parent {
			get { return parentTransform; }
			set {
				if (parentTransform == value) return;
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				if (parentTransform != null) parentTransform.children.Remove(this);
				else Engine.removeRoot(owner);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				else Engine.addRoot(owner);
				position = pos;
				rotation = rot;
				localScale = value == null ? scale : Vector3.Scale(scale, inverse(value.lossyScale));
			}
		}
		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		/// <summary>A child by name, or a path of names separated by '/'; inactive children too.</summary>
		public Transform Find(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		/// <summary>The old form: about an axis through this position, the angle in radians.</summary>
		public void RotateAround(Vector3 axis, float angle) { RotateAround(position, axis, angle * Mathf.Rad2Deg); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}

	/// <summary>
	/// Unlike Unity's Matrix4x4, which stores sixteen entries and offers many operations, this one
	/// keeps only a world position, an inverted rotation and a lossy scale, and MultiplyPoint is
	/// its only method.
	/// </summary>
	public struct Matrix4x4 {
		Vector3 offset;
		Quaternion turn;
		Vector3 scale;
		internal Matrix4x4(Transform t) { offset = t.position; turn = Quaternion.Inverse(t.rotation); scale = t.lossyScale; }
		/// <summary>World to local, as the transform it was read from.</summary>
		public Vector3 MultiplyPoint(Vector3 p) {
			Vector3 v = turn * (p - offset);
			return new Vector3(scale.x == 0 ? 0 : v.x / scale.x, scale.y == 0 ? 0 : v.y / scale.y, scale.z == 0 ? 0 : v.z / scale.z);
		}
	}
}
