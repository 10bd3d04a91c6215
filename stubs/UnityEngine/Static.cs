// Stand-in for the Unity engine's static services: time, input, application, logging,
// resources, quality settings, device info, layers and script attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class Time {
		public static float timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static int frameCount { get; private set; }
		internal static void beginFrame(float dt) {
			deltaTime = dt * timeScale;
			time += deltaTime;
			frameCount++;
		}
		internal static void reset() { timeScale = 1f; deltaTime = 0f; time = 0f; frameCount = 0; }
	}

	public enum KeyCode { None, C, E, Q, W, X, Z, UpArrow, Escape }

	public static class Input {
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
		static bool mouse, mouseBefore;
		internal static void beginFrame(HashSet<KeyCode> next, bool mouseNext) {
			before = held;
			held = new HashSet<KeyCode>(next);
			mouseBefore = mouse;
			mouse = mouseNext;
		}
		public static bool GetKey(KeyCode k) { return held.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return held.Contains(k) && !before.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return !held.Contains(k) && before.Contains(k); }
		/// <summary>
		/// Only button 0 can report a press here, where Unity also reports the other mouse buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouse && !mouseBefore; }
	}

	public static class Application {
		public static int targetFrameRate = -1;
		public static bool isWebPlayer { get { return false; } }
		/// <summary>The folder named by GAME_DATA_PATH, else a folder under the system temp dir.</summary>
		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "monster-game") : path;
			}
		}
		/// <summary>Takes effect at the end of the frame: the scene is cleared, kept objects stay.</summary>
		public static void LoadLevel(string name) { Engine.loadLevel(name, null); }
		public static AsyncOperation LoadLevelAsync(string name) {
			AsyncOperation op = new AsyncOperation();
			Engine.loadLevel(name, op);
			return op;
		}
		public static void Quit() { Engine.quitRequested = true; }
	}

	public class UnityException : Exception {
		public UnityException(string message) : base(message) {}
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
	}

	public static class Resources {
		/// <summary>The asset the host registered under the path, or null.</summary>
		public static Object Load(string path) { return Engine.load(path); }
	}

	public static class QualitySettings {
		public static string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int level = 3;
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = Mathf.Clamp(index, 0, names.Length - 1); }
		public static void IncreaseLevel() { SetQualityLevel(level + 1); }
	}

	public static class SystemInfo {
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		/// <summary>
		/// The name is always "none" and the ID always 0, where Unity reports the real graphics
		/// device.
		/// </summary>
		public static string graphicsDeviceName { get { return "none"; } }
		public static int graphicsDeviceID { get { return 0; } }
	}

	/// <summary>Layer names as the project's settings would give them: each new name takes the next free user layer.</summary>
	public struct LayerMask {
		static Dictionary<string, int> layers = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 } };
		public static int NameToLayer(string name) {
			int layer;
			if (!layers.TryGetValue(name, out layer)) {
				// A name that is not in the table is given the next number upward from 8 and keeps
				// it. Unity instead returns -1 for a layer that is not defined.
				layer = 8 + layers.Count - 4;
				layers[name] = layer;
			}
			return layer;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute {}
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute {}
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute {}
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) {} }
}
