// Stand-in for the Unity engine's player loop. Engine is not Unity API: it is the host's part,
// the one entry a test or the example uses to run frames, register the assets that
// Resources.Load returns, press keys and clear the scene. Everything else here is what the engine
// does by itself: Awake/OnEnable/Start/FixedUpdate/Update/LateUpdate, coroutines, Instantiate,
// Destroy at the end of the frame and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		static List<GameObject> roots = new List<GameObject>();
		static List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static string pendingLevel;
		internal static List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
		internal static HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
		internal static bool mouseNext;

		/// <summary>Every scene the game asked for, in order.</summary>
		public static List<string> levelsRequested = new List<string>();
		public static bool quitRequested;
		/// <summary>Exceptions thrown by the game's scripts; the engine logs them and goes on, as Unity does.</summary>
		public static List<Exception> exceptions = new List<Exception>();

		public static string levelRequested { get { return levelsRequested.Count > 0 ? levelsRequested[levelsRequested.Count - 1] : null; } }

		// ---- the host's part ----

		/// <summary>Runs one frame with the given time step in seconds.</summary>
		public static void frame(float dt) {
			Time.beginFrame(dt);
			Input.beginFrame(keysNext, mouseNext);
			List<MonoBehaviour> all = behaviours();
			foreach (MonoBehaviour b in all) if (runs(b) && !b.started) { b.started = true; call(b, "Start"); }
			// FixedUpdate runs exactly once per frame here whatever dt is, while Unity runs it
			// zero or more times per frame on its fixed time step.
			pass(all, "FixedUpdate");
			pass(all, "Update");
			foreach (MonoBehaviour b in all) advanceRoutines(b);
			pass(all, "LateUpdate");
			endFrame();
		}
		/// <summary>Calls the method on the behaviours that ran when the pass began and still run:
		/// one enabled or activated during the pass joins the next pass.</summary>
		static void pass(List<MonoBehaviour> all, string method) {
			List<MonoBehaviour> running = all.FindAll(b => runs(b) && b.started);
			foreach (MonoBehaviour b in running) if (runs(b)) call(b, method);
		}
		public static void frames(int count, float dt) { for (int i = 0; i < count; i++) frame(dt); }
		public static void frames(int count) { frames(count, 1f / 30f); }
		/// <summary>Runs frames of 1/30 s until the seconds of unscaled time have passed.</summary>
		public static void run(float seconds) { frames((int)Math.Ceiling(seconds * 30f)); }

		/// <summary>Sets a key held or released from the next frame on.</summary>
		public static void key(KeyCode k, bool down) { if (down) keysNext.Add(k); else keysNext.Remove(k); }
		public static void mouse(bool down) { mouseNext = down; }

		/// <summary>A new object that is an asset: it is outside the scene and none of its scripts run.</summary>
		public static GameObject prefab(string name) {
			GameObject go = new GameObject(name);
			go.asset = true;
			roots.Remove(go);
			return go;
		}
		/// <summary>What Resources.Load returns for the path.</summary>
		public static void register(string path, Object asset) {
			GameObject go = asset as GameObject;
			if (go != null && !go.asset) { go.asset = true; roots.Remove(go); }
			assets[path] = asset;
		}
		internal static Object load(string path) {
			Object o;
			return assets.TryGetValue(path, out o) ? o : null;
		}

		/// <summary>Clears the scene, time, input and requests; registered assets stay.</summary>
		public static void reset() {
			foreach (GameObject go in sceneObjects()) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			roots.Clear();
			pendingDestroys.Clear();
			pendingLevel = null;
			pendingLoads.Clear();
			levelsRequested.Clear();
			exceptions.Clear();
			quitRequested = false;
			keysNext.Clear();
			mouseNext = false;
			Input.beginFrame(keysNext, false);
			Input.beginFrame(keysNext, false);
			Time.reset();
			AudioListener.volume = 1f;
		}

		// ---- scene ----

		internal static void addRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
		internal static void removeRoot(GameObject go) { roots.Remove(go); }

		/// <summary>Every object of the scene, depth first, roots in creation order.</summary>
		internal static List<GameObject> sceneObjects() {
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject root in roots.ToArray()) addTree(root, list);
			return list;
		}
		static void addTree(GameObject go, List<GameObject> list) {
			if (go.destroyed || go.asset) return;
			list.Add(go);
			foreach (Transform child in go.transform.children) addTree(child.gameObject, list);
		}
		static List<MonoBehaviour> behaviours() {
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in sceneObjects())
				foreach (Component c in go.components) if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list;
		}
		static bool runs(MonoBehaviour b) { return !b.destroyed && b.owner.live && b.owner.active && b.enabled; }

		internal static void loadLevel(string name, AsyncOperation op) {
			levelsRequested.Add(name);
			pendingLevel = name;
			if (op != null) pendingLoads.Add(op);
		}

		static void endFrame() {
			foreach (KeyValuePair<Object, float> p in pendingDestroys.ToArray()) {
				if (p.Value > Time.time) continue;
				pendingDestroys.Remove(p);
				destroyNow(p.Key);
			}
			// A requested level is handled at the end of the frame by destroying every root not
			// marked keepOnLoad and marking pending async loads done at once; unlike Unity, no
			// objects of the new scene are created here.
			if (pendingLevel != null) {
				pendingLevel = null;
				foreach (GameObject root in roots.ToArray()) if (!root.keepOnLoad) destroyNow(root);
				foreach (AsyncOperation op in pendingLoads) op.isDone = true;
				pendingLoads.Clear();
			}
		}

		// ---- lifecycle ----

		internal static void awake(MonoBehaviour b) {
			b.awoken = true;
			call(b, "Awake");
			if (b.enabled && !b.destroyed) call(b, "OnEnable");
		}
		internal static void activate(GameObject go) {
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null) continue;
				if (!b.awoken) awake(b);
				else if (b.enabled) call(b, "OnEnable");
			}
		}
		internal static void deactivate(GameObject go) {
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || !b.awoken) continue;
				foreach (Routine r in b.routines) r.done = true;
				if (b.enabled) call(b, "OnDisable");
			}
		}

		internal static void destroy(Object obj, float delay) {
			if (obj == null) return;
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}
		internal static void destroyNow(Object obj) {
			if (obj == null) return;
			GameObject go = obj as GameObject;
			if (go != null) {
				foreach (Transform child in go.transform.children.ToArray()) destroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) destroyComponent(c);
				go.destroyed = true;
				if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
				else roots.Remove(go);
				return;
			}
			Component comp = (Component)obj;
			destroyComponent(comp);
			comp.owner.components.Remove(comp);
		}
		static void destroyComponent(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && b.awoken && !b.destroyed) {
				foreach (Routine r in b.routines) r.done = true;
				if (b.owner.active && b.enabled) call(b, "OnDisable");
				call(b, "OnDestroy");
			}
			c.destroyed = true;
		}

		// ---- messages ----

		static Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
		/// <summary>The methods of that name, any access level, declared in the script's class or its bases.</summary>
		static MethodInfo[] methods(Type type, string name) {
			string key = type.FullName + ":" + name;
			MethodInfo[] found;
			if (methodCache.TryGetValue(key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1) list.Add(m);
			found = list.ToArray();
			methodCache[key] = found;
			return found;
		}
		internal static bool hasMethod(Type type, string name) { return methods(type, name).Length > 0; }
		internal static void call(MonoBehaviour b, string name) { if (hasMethod(b.GetType(), name)) invoke(b, name, null, false); }

		/// <summary>Calls the method by name, passing the value when the method takes one.</summary>
		internal static object invoke(MonoBehaviour b, string name, object value, bool hasValue) {
			MethodInfo chosen = null;
			foreach (MethodInfo m in methods(b.GetType(), name)) {
				int count = m.GetParameters().Length;
				if (chosen == null || (hasValue ? count == 1 : count == 0) && chosen.GetParameters().Length != count) chosen = m;
			}
			if (chosen == null) return null;
			object[] args = null;
			if (chosen.GetParameters().Length == 1) {
				Type p = chosen.GetParameters()[0].ParameterType;
				if (value == null) value = p.IsValueType ? Activator.CreateInstance(p) : null;
				else if (p.IsPrimitive && value is IConvertible && !p.IsInstanceOfType(value)) value = Convert.ChangeType(value is float || value is double ? Math.Round(Convert.ToDouble(value)) : value, p);
				args = new object[] { value };
			}
			try {
				return chosen.Invoke(b, args);
			} catch (TargetInvocationException e) {
				Exception inner = e.InnerException;
				exceptions.Add(inner);
				Debug.LogError(inner.GetType().Name + ": " + inner.Message + " in " + b.GetType().Name + "." + name + "\n" + inner.StackTrace);
				return null;
			}
		}

		// ---- coroutines ----

		internal class Routine {
			internal MonoBehaviour owner;
			internal string methodName;
			internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
			internal object waitingFor;
			internal float resumeAt;
			internal bool done;
		}

		internal static Coroutine startRoutine(MonoBehaviour b, IEnumerator e, string methodName) {
			Routine r = new Routine();
			r.owner = b;
			r.methodName = methodName;
			r.stack.Push(e);
			b.routines.Add(r);
			step(r);
			return new Coroutine(r);
		}

		static void advanceRoutines(MonoBehaviour b) {
			if (b.destroyed || !b.owner.live || !b.owner.active) return;
			foreach (Routine r in b.routines.ToArray()) {
				if (!r.done && ready(r)) step(r);
			}
			b.routines.RemoveAll(r => r.done);
		}
		static bool ready(Routine r) {
			if (r.waitingFor is Coroutine) return ((Coroutine)r.waitingFor).routine.done;
			if (r.waitingFor is AsyncOperation) return ((AsyncOperation)r.waitingFor).isDone;
			return Time.time >= r.resumeAt;
		}
		static void step(Routine r) {
			r.waitingFor = null;
			r.resumeAt = 0;
			while (!r.done && r.stack.Count > 0) {
				IEnumerator top = r.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					exceptions.Add(e);
					Debug.LogError(e.GetType().Name + ": " + e.Message + " in a coroutine of " + r.owner.GetType().Name + "\n" + e.StackTrace);
					r.done = true;
					return;
				}
				if (!more) { r.stack.Pop(); continue; }
				object current = top.Current;
				if (current is IEnumerator) { r.stack.Push((IEnumerator)current); continue; }
				if (current is WaitForSeconds) r.resumeAt = Time.time + ((WaitForSeconds)current).seconds;
				else if (current is Coroutine || current is AsyncOperation) r.waitingFor = current;
				else r.resumeAt = Time.time + 1e-6f;
				return;
			}
			r.done = true;
		}

		// ---- Instantiate ----

		internal static Object instantiate(Object original) {
			Component comp = original as Component;
			GameObject source = comp != null ? comp.gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = cloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = source.transform.position;
			copy.transform.localRotation = source.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component) copyFields((Component)pair.Key, (Component)pair.Value, map);
			}
			List<GameObject> created = new List<GameObject>();
			addTree(copy, created);
			foreach (GameObject go in created) if (go.active) activate(go);
			return comp != null ? map[comp] : copy;
		}

		static GameObject cloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(source.name);
			if (parent != null) {
				roots.Remove(go);
				go.transform.parentTransform = parent;
				parent.children.Add(go.transform);
			}
			go.tag = source.tag;
			go.layer = source.layer;
			go.selfActive = source.selfActive;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components) {
				if (c is Transform) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.owner = go;
				go.components.Add(nc);
				map[c] = nc;
			}
			foreach (Transform child in source.transform.children) cloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static void copyFields(Component from, Component to, Dictionary<Object, Object> map) {
			if (from is Behaviour) ((Behaviour)to).isEnabled = ((Behaviour)from).isEnabled;
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (serialized(f)) f.SetValue(to, copyValue(f.GetValue(from), map));
		}
		/// <summary>As Unity's serializer leaves them: serialized strings, arrays and classes are never null.</summary>
		internal static void fillSerialized(object target, int depth) {
			for (Type t = target.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!serialized(f) || f.GetValue(target) != null || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
					if (f.FieldType == typeof(string)) f.SetValue(target, "");
					else if (f.FieldType.IsArray) f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0));
					else if (!f.FieldType.IsValueType && depth < 7) {
						object value = Activator.CreateInstance(f.FieldType, true);
						fillSerialized(value, depth + 1);
						f.SetValue(target, value);
					}
				}
		}
		/// <summary>What Unity serializes: public or [SerializeField] fields of serializable types.</summary>
		static bool serialized(FieldInfo f) {
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			return serializable(f.FieldType);
		}
		static bool serializable(Type t) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return serializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			// Here any struct counts as serializable, while Unity serializes a custom struct only
			// when it carries [Serializable]; other classes need the attribute in both.
			return t.IsValueType || t.GetCustomAttribute<SerializableAttribute>() != null;
		}
		static object copyValue(object value, Dictionary<Object, Object> map) {
			if (value == null) return null;
			Object o = value as Object;
			if (!ReferenceEquals(o, null)) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || t.IsValueType || value is string) return value;
			if (value is Array) {
				Array a = (Array)value;
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(copyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (value is IList) {
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) copy.Add(copyValue(item, map));
				return copy;
			}
			object result = Activator.CreateInstance(t, true);
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (serialized(f)) f.SetValue(result, copyValue(f.GetValue(value), map));
			return result;
		}
	}

	public sealed class Coroutine {
		internal Engine.Routine routine;
		internal Coroutine(Engine.Routine r) { routine = r; }
	}
	public class YieldInstruction {}
	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
	}
}
