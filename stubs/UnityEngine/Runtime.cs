// Stand-in for the Unity engine (UnityEngine): time, input, logging, the application, PlayerPrefs
// and the yield instructions of coroutines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		static float s_fScale = 1f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale { get { return s_fScale; } set { s_fScale = Math.Max(0f, value); } }
		/// <summary>The engine's fixed step, for FixedUpdate.</summary>
		internal const float fixedDeltaTime = 0.02f;
		internal static void Advance(float dt)
		{
			deltaTime = dt * s_fScale; time += deltaTime;
		}
		internal static void Reset() { time = 0; deltaTime = 0; s_fScale = 1f; }
	}

	public enum KeyCode { Escape }
	public struct Touch
	{
		public Vector2 position { get; set; }
	}

	/// <summary>Input as the host sets it: the host's setters stand in for the device.</summary>
	public static class Input
	{
		static readonly bool[] s_bHeld = new bool[3], s_bDown = new bool[3], s_bUp = new bool[3];
		static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; set; }
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static bool GetMouseButton(int button) { return s_bHeld[button]; }
		public static bool GetMouseButtonDown(int button) { return s_bDown[button]; }
		public static bool GetMouseButtonUp(int button) { return s_bUp[button]; }
		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }

		// The host's side.
		public static void SetMouseButton(int button, bool pressed)
		{
			if (pressed && !s_bHeld[button]) s_bDown[button] = true;
			if (!pressed && s_bHeld[button]) s_bUp[button] = true;
			s_bHeld[button] = pressed;
		}
		public static void PressKey(KeyCode key) { s_keysDown.Add(key); }
		public static void ReleaseKey(KeyCode key) { s_keysDown.Remove(key); }
		internal static void EndFrame()
		{
			for (int i = 0; i < 3; i++) { s_bDown[i] = false; s_bUp[i] = false; }
			s_keysDown.Clear();
		}
		internal static void Reset()
		{
			EndFrame(); for (int i = 0; i < 3; i++) s_bHeld[i] = false;
			mousePosition = Vector3.zero; touches = new Touch[0];
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 720;
		public static int height { get; set; } = 1280;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		/// <summary>
		/// The context argument is dropped in this stub; Unity uses it to point the console entry
		/// at that object.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}

	public enum SystemLanguage { English }

	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
		/// <summary>
		/// Only logs the URL in this stub, unlike Unity, which opens it with the system's handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		/// <summary>
		/// Logs and raises Engine.QuitRequested instead of ending the player as Unity does.
		/// </summary>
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
			// Writes the whole file on every set, whereas Unity keeps changes in memory until Save
			// or a normal quit.
			Save();
		}
		public static void Save()
		{
			string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
			Directory.CreateDirectory(dir);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
		}
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			JsonElement e;
			return Prefs.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_fSeconds, m_fUntil;
		public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
	}
}
