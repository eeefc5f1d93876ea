// Stand-in for the Unity engine (UnityEngine): Time (a fixed step per frame), Application (paths from settings),
// Screen, SystemInfo, Input (touches, mouse and keys set by the host each frame) and Debug (to the console).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>The stand-in's settings, read from the environment.</summary>
	internal static class Settings
	{
		private static string Env(string name, string fallback)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? fallback : v;
		}

		/// <summary>UNITY_RANDOM_SEED: the seed of UnityEngine.Random.</summary>
		internal static int RandomSeed { get { return int.Parse(Env("UNITY_RANDOM_SEED", "1")); } }

		/// <summary>UNITY_FRAME_SECONDS: how far Time advances each frame.</summary>
		internal static float FrameSeconds { get { return float.Parse(Env("UNITY_FRAME_SECONDS", "0.0333333"), System.Globalization.CultureInfo.InvariantCulture); } }

		/// <summary>UNITY_SCREEN: the screen size in pixels, "WIDTHxHEIGHT".</summary>
		internal static int ScreenWidth { get { return int.Parse(Env("UNITY_SCREEN", "640x1136").Split('x')[0]); } }

		internal static int ScreenHeight { get { return int.Parse(Env("UNITY_SCREEN", "640x1136").Split('x')[1]); } }

		/// <summary>UNITY_ASSETS: the project's Assets folder (src/Assets); found from the working folder upward when unset.</summary>
		internal static string AssetsPath
		{
			get
			{
				string v = Environment.GetEnvironmentVariable("UNITY_ASSETS");
				if (!string.IsNullOrEmpty(v))
				{
					return Path.GetFullPath(v);
				}
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				{
					for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					{
						string candidate = Path.Combine(d.FullName, "src", "Assets");
						if (Directory.Exists(Path.Combine(candidate, "Resources")))
						{
							return candidate;
						}
					}
				}
				return Path.GetFullPath(Path.Combine("src", "Assets"));
			}
		}

		/// <summary>UNITY_PERSISTENT_DATA: Application.persistentDataPath.</summary>
		internal static string PersistentDataPath
		{
			get { return Env("UNITY_PERSISTENT_DATA", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BoldMoves")); }
		}

		/// <summary>UNITY_LOG: "all" prints every Debug.Log line, "warnings" (the default) warnings and errors only.</summary>
		internal static bool LogAll { get { return Env("UNITY_LOG", "warnings") == "all"; } }
	}

	public static class Time
	{
		private static float sTime;
		private static float sUnscaledTime;
		private static float sDeltaTime;
		private static float sUnscaledDeltaTime;
		private static int sFrameCount;

		public static float timeScale = 1f;

		internal static void Advance()
		{
			// Time moves by the fixed UNITY_FRAME_SECONDS step on each Advance, whatever
			// wall-clock time passed; Unity measures the real time between frames.
			sUnscaledDeltaTime = Settings.FrameSeconds;
			sDeltaTime = sUnscaledDeltaTime * timeScale;
			sTime += sDeltaTime;
			sUnscaledTime += sUnscaledDeltaTime;
			sFrameCount++;
		}

		public static float time { get { return sTime; } }
		public static float deltaTime { get { return sDeltaTime; } }
		public static float unscaledTime { get { return sUnscaledTime; } }
		public static float unscaledDeltaTime { get { return sUnscaledDeltaTime; } }
		/// <summary>
		/// This is the stepped unscaled time, not real elapsed time as in Unity, so it does not
		/// grow between two Advance calls.
		/// </summary>
		public static float realtimeSinceStartup { get { return sUnscaledTime; } }
		/// <summary>
		/// This is always the per-frame step and cannot be set; in Unity fixedDeltaTime is its own
		/// settable value, 0.02 by default.
		/// </summary>
		public static float fixedDeltaTime { get { return Settings.FrameSeconds; } }
		public static int frameCount { get { return sFrameCount; } }
	}

	public enum RuntimePlatform { Android = 11, IPhonePlayer = 8, LinuxPlayer = 13 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static bool runInBackground;

		public static string persistentDataPath
		{
			get
			{
				string p = Settings.PersistentDataPath;
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static string dataPath { get { return Settings.AssetsPath; } }

		public static string streamingAssetsPath { get { return Path.Combine(Settings.AssetsPath, "StreamingAssets"); } }

		public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "Cache"); } }

		public static bool isPlaying { get { return true; } }

		public static bool isEditor { get { return false; } }

		public static bool isMobilePlatform { get { return true; } }

		/// <summary>
		/// This is always Android here, whatever the host runs on; Unity reports the platform the
		/// player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static string bundleIdentifier { get { return "red.slc.matcho"; } }

		public static string identifier { get { return bundleIdentifier; } }

		public static string version { get { return "1.14"; } }

		/// <summary>
		/// Local-network reach is always reported here, even offline; Unity reports the device's
		/// actual connection state.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		/// <summary>The URLs the game asked to open, in order (nothing is opened).</summary>
		public static readonly List<string> OpenedURLs = new List<string>();

		public static void OpenURL(string url)
		{
			lock (OpenedURLs) { OpenedURLs.Add(url); }
			Debug.Log("[Application] OpenURL " + url);
		}

		/// <summary>True once the game called Quit.</summary>
		public static bool QuitRequested { get; private set; }

		public static void Quit()
		{
			// Only the flag is set and a line logged, so the program goes on running; in Unity,
			// Quit ends the player.
			QuitRequested = true;
			Debug.Log("[Application] Quit");
		}

		public static bool CanStreamedLevelBeLoaded(string levelName) { return Resources.SceneExists(levelName); }
	}

	public static class Screen
	{
		public static int width { get { return Settings.ScreenWidth; } }
		public static int height { get { return Settings.ScreenHeight; } }
		public static float dpi { get { return 326f; } }
		public static int sleepTimeout;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in Device"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return "Android OS (stand-in)"; } }
		public static string deviceUniqueIdentifier { get { return "standin-" + Environment.MachineName.ToLowerInvariant(); } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
	}

	/// <summary>Input as the host sets it: touches for this frame (the mouse follows the first touch) and keys.</summary>
	public static class Input
	{
		private static readonly List<Touch> sTouches = new List<Touch>();
		private static readonly List<Touch> sNextTouches = new List<Touch>();
		private static readonly HashSet<KeyCode> sHeld = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> sDown = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> sUp = new HashSet<KeyCode>();
		private static readonly List<KeyValuePair<KeyCode, bool>> sNextKeys = new List<KeyValuePair<KeyCode, bool>>();
		private static Vector2 sMouse;
		private static bool sMouseHeld, sMouseDown, sMouseUp;

		public static bool multiTouchEnabled = true;

		internal static void QueueTouch(Touch t) { lock (sNextTouches) { sNextTouches.Add(t); } }

		internal static void QueueKey(KeyCode key, bool down) { lock (sNextKeys) { sNextKeys.Add(new KeyValuePair<KeyCode, bool>(key, down)); } }

		internal static void BeginFrame()
		{
			// Only the touches the host queued since the last frame are listed; Unity lists every
			// finger on the screen each frame, stationary ones included.
			sTouches.Clear();
			lock (sNextTouches)
			{
				sTouches.AddRange(sNextTouches);
				sNextTouches.Clear();
			}
			sMouseDown = sMouseUp = false;
			if (sTouches.Count > 0)
			{
				Touch t = sTouches[0];
				sMouse = t.position;
				sMouseDown = t.phase == TouchPhase.Began;
				sMouseUp = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
				sMouseHeld = !sMouseUp;
			}
			lock (sNextKeys)
			{
				foreach (KeyValuePair<KeyCode, bool> k in sNextKeys)
				{
					if (k.Value)
					{
						sDown.Add(k.Key);
						sHeld.Add(k.Key);
					}
					else
					{
						sUp.Add(k.Key);
						sHeld.Remove(k.Key);
					}
				}
				sNextKeys.Clear();
			}
		}

		internal static void EndFrame()
		{
			sDown.Clear();
			sUp.Clear();
		}

		public static int touchCount { get { return sTouches.Count; } }

		public static Touch GetTouch(int index) { return sTouches[index]; }

		public static Touch[] touches { get { return sTouches.ToArray(); } }

		public static Vector3 mousePosition { get { return sMouse; } }

		/// <summary>
		/// Only button 0 is ever pressed here, and it follows the first touch; Unity reads the
		/// other mouse buttons too.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && sMouseHeld; }

		public static bool GetMouseButtonDown(int button) { return button == 0 && sMouseDown; }

		public static bool GetMouseButtonUp(int button) { return button == 0 && sMouseUp; }

		public static bool GetKey(KeyCode key) { return sHeld.Contains(key); }

		public static bool GetKeyDown(KeyCode key) { return sDown.Contains(key); }

		public static bool GetKeyUp(KeyCode key) { return sUp.Contains(key); }

		public static Vector3 acceleration { get { return new Vector3(0, 0, -1); } }
	}

	/// <summary>Debug.Log to the console (standard error, so that standard output carries the screen); every line is kept
	/// for the host as well.</summary>
	public static class Debug
	{
		private static readonly List<string> sLines = new List<string>();
		private static readonly List<Exception> sExceptions = new List<Exception>();

		public static bool isDebugBuild { get { return true; } }

		internal static List<string> Lines { get { lock (sLines) { return new List<string>(sLines); } } }

		internal static List<Exception> Exceptions { get { lock (sLines) { return new List<Exception>(sExceptions); } } }

		private static void Write(string type, object message)
		{
			string line = (type == "Log" ? "" : type + ": ") + (message == null ? "Null" : message.ToString());
			lock (sLines)
			{
				sLines.Add(line);
				if (sLines.Count > 20000)
				{
					sLines.RemoveRange(0, 10000);
				}
			}
			if (type != "Log" || Settings.LogAll)
			{
				Console.Error.WriteLine(line);
			}
		}

		public static void Log(object message) { Write("Log", message); }

		/// <summary>
		/// The context object is ignored in this stub; Unity uses it to point at that object in the
		/// Editor.
		/// </summary>
		public static void Log(object message, Object context) { Write("Log", message); }

		public static void LogFormat(string format, params object[] args) { Write("Log", string.Format(format, args)); }

		public static void LogWarning(object message) { Write("Warning", message); }

		public static void LogWarning(object message, Object context) { Write("Warning", message); }

		public static void LogError(object message) { Write("Error", message); }

		public static void LogError(object message, Object context) { Write("Error", message); }

		public static void LogException(Exception exception)
		{
			lock (sLines) { sExceptions.Add(exception); }
			Write("Exception", exception);
		}

		public static void Assert(bool condition) { if (!condition) Write("Assert", "Assertion failed"); }

		public static void Assert(bool condition, object message) { if (!condition) Write("Assert", message); }

		/// <summary>
		/// Nothing is drawn in this stub; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}
}
