// Stand-in for Unity's bridge to Java, AndroidJavaClass and AndroidJavaObject. A Java class name
// resolves to the C# stand-in class of the same full name in this assembly (the namespace is the
// Java package, e.g. com.tapjoy.TapjoyConnect in TapjoyConnect.cs); calls and static fields go
// to it by name through reflection. Java objects passed as arguments reach the stand-in as the
// C# objects they wrap, and objects returned as AndroidJavaObject are wrapped.
using System;
using System.Reflection;

namespace UnityEngine {
	public class AndroidJavaObject {
		internal object target;
		internal Type type;

		internal AndroidJavaObject() {}
		internal AndroidJavaObject(object target) { this.target = target; type = target.GetType(); }

		public void Call(string methodName, params object[] args) { invoke(target, methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return result<T>(invoke(target, methodName, args)); }

		internal object invoke(object on, string methodName, object[] args) {
			object[] plain = Array.ConvertAll(args, a => a is AndroidJavaObject ? ((AndroidJavaObject)a).target : a);
			return type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance).Invoke(on, plain);
		}
		internal static T result<T>(object value) {
			if (typeof(T) == typeof(AndroidJavaObject)) return value == null ? default(T) : (T)(object)new AndroidJavaObject(value);
			return (T)value;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) {
			type = typeof(AndroidJavaClass).Assembly.GetType(className);
			if (type == null) throw new Exception("java.lang.ClassNotFoundException: " + className);
		}

		public void CallStatic(string methodName, params object[] args) { invoke(null, methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return result<T>(invoke(null, methodName, args)); }
		public T GetStatic<T>(string fieldName) { return result<T>(type.GetField(fieldName).GetValue(null)); }
	}
}
