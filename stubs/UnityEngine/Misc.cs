// Stand-in for Unity's device odds and ends: SystemInfo, SleepTimeout, the Android Java bridge (no Android device here:
// calls do nothing and return default, or a blank AndroidJavaObject where one is asked for), and the UnityEngine.Assertions /
// UnityEditor namespaces that src imports.
using System;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceModel { get { return "stand-in"; } }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public class AndroidJavaObject
	{
		public AndroidJavaObject(string className, params object[] args)
		{
		}

		public void Call(string methodName, params object[] args)
		{
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Blank<T>();
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Blank<T>();
		}

		public T GetStatic<T>(string fieldName)
		{
			return Blank<T>();
		}

		static T Blank<T>()
		{
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("") : default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception
	{
		public AssertionException(string message, string userMessage) : base(userMessage ?? message)
		{
		}
	}
}

namespace UnityEditor
{
	// src only imports the namespace (LevelEditor.cs); a namespace needs one type to exist.
	public class Editor : UnityEngine.Object
	{
	}
}
