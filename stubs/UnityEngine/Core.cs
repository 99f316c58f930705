// Stand-ins for Unity's Time, Input, Screen, Application, Debug and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>The length of one frame of the stand-in's loop, in unscaled seconds.</summary>
		public static float frameStep = 1f / 60f;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// Unity gives the measured length of the last frame, but here it is always frameStep, so
		/// timing code always sees even frames.
		/// </summary>
		public static float unscaledDeltaTime { get { return frameStep; } }
		/// <summary>
		/// Unity smooths this over recent frames; this stub just returns deltaTime.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		/// <summary>
		/// Counts only whole frame steps here, so it does not move within a frame. Unity reads the
		/// wall clock, which keeps moving during a frame and grows more on long frames.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static int frameCount { get; private set; }
		static float levelLoadTime;

		internal static void Advance()
		{
			frameCount++;
			unscaledTime += frameStep;
			deltaTime = frameStep * timeScale;
			time += deltaTime;
		}

		internal static void LevelLoaded()
		{
			levelLoadTime = time;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = levelLoadTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		public int tapCount;
	}

	public enum KeyCode
	{
		None = 0, Space = 32, Escape = 27, Return = 13,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow
	}

	/// <summary>Input that the host or a test sets for the next frame: keys, mouse and touches.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly List<Touch> touchList = new List<Touch>();
		static bool mouseHeld, mouseDown;
		public static Vector3 mousePosition;
		/// <summary>As on a device: a new touch also presses the mouse button.</summary>
		public static bool simulateMouseWithTouches = true;

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool anyKeyDown { get { return down.Count > 0 || mouseDown; } }
		/// <summary>
		/// Only the left button exists here: buttons 1 and 2 always read false, unlike Unity, which
		/// reports right and middle clicks.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static int touchCount { get { return touchList.Count; } }
		public static Touch[] touches { get { return touchList.ToArray(); } }
		public static Touch GetTouch(int index) { return touchList[index]; }

		/// <summary>The key goes down in the next frame and stays held until ReleaseKey.</summary>
		public static void PressKey(KeyCode key)
		{
			held.Add(key);
			down.Add(key);
		}

		public static void ReleaseKey(KeyCode key)
		{
			held.Remove(key);
		}

		/// <summary>A finger (and the mouse) goes down at, or moves to, the screen point in the next frame.</summary>
		public static void SetTouch(float x, float y)
		{
			SetTouch(0, x, y);
		}

		/// <summary>As SetTouch, for the finger of that id: a new finger comes after those already down, as on a device.</summary>
		public static void SetTouch(int fingerId, float x, float y)
		{
			Vector2 p = new Vector2(x, y);
			Touch t = new Touch { fingerId = fingerId, position = p, phase = TouchPhase.Began, tapCount = 1 };
			int i = touchList.FindIndex(o => o.fingerId == fingerId);
			if(i >= 0)
			{
				t.deltaPosition = p - touchList[i].position;
				t.phase = t.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
				touchList[i] = t;
			}
			else
			{
				if(touchList.Count == 0)
					mouseDown = simulateMouseWithTouches;
				touchList.Add(t);
			}
			mouseHeld = simulateMouseWithTouches;
			mousePosition = new Vector3(x, y, 0f);
		}

		/// <summary>The finger lifts in the next frame.</summary>
		public static void ReleaseTouch()
		{
			ReleaseTouch(0);
		}

		/// <summary>The finger of that id lifts in the next frame.</summary>
		public static void ReleaseTouch(int fingerId)
		{
			mouseHeld = false;
			int i = touchList.FindIndex(o => o.fingerId == fingerId);
			if(i >= 0)
				touchList[i] = new Touch { fingerId = fingerId, position = touchList[i].position, phase = TouchPhase.Ended, tapCount = 1 };
		}

		internal static void EndFrame()
		{
			down.Clear();
			mouseDown = false;
			for(int i = touchList.Count - 1; i >= 0; i--)
			{
				Touch t = touchList[i];
				if(t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
					touchList.RemoveAt(i);
				else
				{
					t.phase = TouchPhase.Stationary;
					t.deltaPosition = Vector2.zero;
					touchList[i] = t;
				}
			}
		}

		internal static void Reset()
		{
			held.Clear();
			down.Clear();
			touchList.Clear();
			mouseHeld = mouseDown = false;
			simulateMouseWithTouches = true;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// These are plain settable fields with fixed defaults in this stub; Unity's are read-only
		/// properties that report the real display.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
		public static float dpi = 160f;
		public static int sleepTimeout = -1;
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static bool isEditor { get { return false; } }

		/// <summary>Answers from this machine's network, as a device reports its own; a test may set it.</summary>
		public static NetworkReachability internetReachability = MachineReachability();
		public static bool isPlaying { get { return true; } }

		internal static NetworkReachability MachineReachability()
		{
			return NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
		}

		public static string persistentDataPath
		{
			get { return Path.GetDirectoryName(PlayerPrefs.FilePath); }
		}

		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevel(string name)
		{
			SceneManagement.SceneManager.LoadScene(name);
		}

		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevel(int index)
		{
			SceneManagement.SceneManager.LoadScene(index);
		}

		public static void Quit()
		{
			Engine.QuitRequested = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		/// <summary>
		/// The context is dropped; Unity uses it to tie the Console entry to that object.
		/// </summary>
		public static void Log(object message, Object context)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}

		public static void LogError(object message, Object context)
		{
			LogError(message);
		}

		public static void LogException(Exception exception)
		{
			Console.WriteLine("Exception: " + exception);
		}

	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class ContextMenuItemAttribute : Attribute
	{
		public ContextMenuItemAttribute(string name, string function) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
		}
	}
}
