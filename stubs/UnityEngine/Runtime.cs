// Stand-in for the Unity engine (UnityEngine): time, input, logging, the application, PlayerPrefs
// and the yield instructions of coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		static float s_fScale = 1f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time - s_fLevelStart; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get { return time; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return s_fScale; } set { s_fScale = Math.Max(0f, value); } }
		static float s_fLevelStart;
		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt; unscaledTime += dt;
			deltaTime = dt * s_fScale; time += deltaTime;
			frameCount++;
		}
		internal static void LevelLoaded() { s_fLevelStart = time; }
		internal static void Reset() { time = 0; deltaTime = 0; unscaledTime = 0; unscaledDeltaTime = 0; frameCount = 0; s_fScale = 1f; s_fLevelStart = 0; }
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323, Mouse1 = 324 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	/// <summary>Input as the host sets it: the host's setters stand in for the device.</summary>
	public static class Input
	{
		static readonly bool[] s_bHeld = new bool[3], s_bDown = new bool[3], s_bUp = new bool[3];
		static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>(), s_keysHeld = new HashSet<KeyCode>(), s_keysUp = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; set; }
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static bool multiTouchEnabled { get; set; }
		public static bool anyKeyDown { get { return s_keysDown.Count > 0 || s_bDown.Any(b => b); } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetMouseButton(int button) { return s_bHeld[button]; }
		public static bool GetMouseButtonDown(int button) { return s_bDown[button]; }
		public static bool GetMouseButtonUp(int button) { return s_bUp[button]; }
		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }
		public static bool GetKey(KeyCode key) { return s_keysHeld.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_keysUp.Contains(key); }

		// The host's side.
		public static void SetMouseButton(int button, bool pressed)
		{
			if (pressed && !s_bHeld[button]) s_bDown[button] = true;
			if (!pressed && s_bHeld[button]) s_bUp[button] = true;
			s_bHeld[button] = pressed;
		}
		public static void PressKey(KeyCode key) { s_keysDown.Add(key); s_keysHeld.Add(key); }
		public static void ReleaseKey(KeyCode key) { if (s_keysHeld.Remove(key)) s_keysUp.Add(key); }
		internal static void EndFrame()
		{
			for (int i = 0; i < 3; i++) { s_bDown[i] = false; s_bUp[i] = false; }
			s_keysDown.Clear(); s_keysUp.Clear();
		}
		internal static void Reset()
		{
			EndFrame(); for (int i = 0; i < 3; i++) s_bHeld[i] = false;
			s_keysHeld.Clear(); mousePosition = Vector3.zero; touches = new Touch[0];
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 720;
		public static int height { get; set; } = 1280;
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool fullScreen { get; set; } = true;
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public enum LogType { Error, Assert, Warning, Log, Exception }
	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
		public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) LogError("Assertion failed: " + message); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void Break() { }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static string persistentDataPath { get { return Path.GetDirectoryName(Path.GetFullPath(PlayerPrefs.FilePath)); } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string version { get { return "1.0"; } }
		public static string loadedLevelName { get { return Engine.CurrentScene; } }
		public static int loadedLevel { get { return Engine.Scenes.IndexOf(Engine.CurrentScene); } }
		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
		public static void LoadLevel(int index) { Engine.LoadLevel(Engine.Scenes[index]); }
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); Engine.QuitRequested = true; }
	}

	/// <summary>Kept in a JSON file that outlives the run; its path comes from the setting UNITY_PLAYERPREFS.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> s_prefs;
		static string s_strLoadedPath;
		public static string FilePath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
				return string.IsNullOrEmpty(p) ? Path.Combine(Environment.CurrentDirectory, "playerprefs.json") : p;
			}
		}
		internal static void Reload() { s_prefs = null; }
		static Dictionary<string, JsonElement> Prefs
		{
			get
			{
				if (s_prefs == null || s_strLoadedPath != FilePath)
				{
					s_strLoadedPath = FilePath;
					s_prefs = File.Exists(s_strLoadedPath)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(s_strLoadedPath))
						: new Dictionary<string, JsonElement>();
				}
				return s_prefs;
			}
		}
		static void Set(string key, object value)
		{
			Prefs[key] = JsonSerializer.SerializeToElement(value);
			Save();
		}
		public static void Save()
		{
			string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
			Directory.CreateDirectory(dir);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
		}
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			JsonElement e;
			return Prefs.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			JsonElement e; int v;
			return Prefs.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out v) ? v : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			JsonElement e;
			return Prefs.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_fSeconds, m_fUntil;
		public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
	}
	public class WaitForSecondsRealtime : YieldInstruction
	{
		internal float m_fSeconds, m_fUntil;
		public WaitForSecondsRealtime(float time) { m_fSeconds = time; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
	public class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;
		public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
		public override bool keepWaiting { get { return !m_predicate(); } }
	}
	public class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;
		public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
		public override bool keepWaiting { get { return m_predicate(); } }
	}
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; } = true;
		public float progress { get { return isDone ? 1f : 0f; } }
		public bool allowSceneActivation { get; set; } = true;
	}
}
