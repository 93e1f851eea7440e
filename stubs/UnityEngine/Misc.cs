// Stand-in for the Unity engine (Time, Debug, Random, PlayerPrefs, Input, Application, Screen, SystemInfo,
// QualitySettings, IMGUI types, Gizmos): time comes from EngineHost's frame loop; prefs live in memory and, when
// EngineHost.PlayerPrefsPath is set, in a JSON file; device values describe one fixed Android phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime => Engine.s_DeltaTime;
		public static float unscaledDeltaTime => Engine.FrameTime;
		/// <summary>
		/// Fixed at 0.02 with no setter in this stub, while Unity's fixedDeltaTime is settable and
		/// only defaults to 0.02.
		/// </summary>
		public static float fixedDeltaTime => 0.02f;
		public static float time => (float)Engine.s_Time;
		public static float unscaledTime => (float)Engine.s_Unscaled;
		public static float timeSinceLevelLoad => (float)(Engine.s_Time - Engine.s_LevelLoadTime);
		internal static int frameCount => Engine.s_Frame;
		public static float timeScale
		{
			get => Engine.s_TimeScale;
			set { if (value < 0f) Debug.LogError("Time.timeScale is out of range."); else Engine.s_TimeScale = value; }
		}
	}

	public static class Debug
	{
		/// <summary>
		/// Always false in this stub, while Unity reports true in the Editor and in development
		/// builds.
		/// </summary>
		public static bool isDebugBuild => false;
		public static void Log(object message) { if (EngineHost.LogEnabled) Console.WriteLine(message); }
		public static void LogWarning(object message) { if (EngineHost.LogEnabled) Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { if (EngineHost.LogEnabled) Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception)
		{
			if (!EngineHost.LogEnabled) return;
			string at = exception.StackTrace?.Split('\n')[0].Trim();
			Console.Error.WriteLine(exception.GetType().Name + ": " + exception.Message + (at != null ? " (" + at + ")" : ""));
		}
		/// <summary>
		/// The debug drawing calls here do nothing, while Unity draws these lines in the Scene
		/// view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 0, so every run gives the same sequence, while Unity seeds its generator
		/// differently at each start.
		/// </summary>
		internal static System.Random s_Rng = new System.Random(0);
		public static float value => (float)(s_Rng.Next(0, 0x1000001) / (double)0x1000000);
		public static float Range(float min, float max) => min + (max - min) * value;
		/// <summary>min inclusive, max exclusive (min when they are equal).</summary>
		public static int Range(int min, int max)
		{
			if (min < max) return min + s_Rng.Next(max - min);
			if (min > max) return max + 1 + s_Rng.Next(min - max);
			return min;
		}
	}

	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
		internal static string s_Path;

		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => s_Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static string GetString(string key) => s_Values.TryGetValue(key, out object v) && v is string s ? s : "";
		public static bool HasKey(string key) => s_Values.ContainsKey(key);
		/// <summary>
		/// Each set or delete rewrites the whole JSON file at once, while Unity keeps changes in
		/// memory until PlayerPrefs.Save or quit.
		/// </summary>
		public static void SetInt(string key, int value) { s_Values[key] = value; Write(); }
		public static void SetString(string key, string value) { s_Values[key] = value ?? ""; Write(); }
		public static void DeleteAll() { s_Values.Clear(); Write(); }
		static void Write()
		{
			if (s_Path == null) return;
			string dir = Path.GetDirectoryName(Path.GetFullPath(s_Path));
			Directory.CreateDirectory(dir);
			File.WriteAllText(s_Path, JsonSerializer.Serialize(s_Values));
		}
		internal static void LoadFile()
		{
			if (s_Path == null || !File.Exists(s_Path)) return;
			s_Values.Clear();
			using var doc = JsonDocument.Parse(File.ReadAllText(s_Path));
			foreach (JsonProperty p in doc.RootElement.EnumerateObject())
				s_Values[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : (object)p.Value.GetString();
		}
	}

	public enum KeyCode
	{
		None = 0, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, S = 115, LeftAlt = 308
	}
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>No touches, mouse or axes; keys come from EngineHost.PressKey, down for one frame, and EngineHost.HoldKey,
	/// held (GetKey, between frames too) until EngineHost.ReleaseKey.</summary>
	public static class Input
	{
		internal static readonly HashSet<KeyCode> s_Pending = new HashSet<KeyCode>(), s_Now = new HashSet<KeyCode>(), s_Held = new HashSet<KeyCode>();
		internal static void BeginFrame() { s_Now.Clear(); s_Now.UnionWith(s_Pending); s_Pending.Clear(); }
		internal static void EndFrame() => s_Now.Clear();
		public static bool GetKey(KeyCode key) => s_Now.Contains(key) || s_Held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_Now.Contains(key);
		public static Vector3 mousePosition => Vector3.zero;
		public static int touchCount => 0;
		public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
		public static float GetAxis(string axisName) => 0f;
		public static bool GetMouseButton(int button) => false;
		public static bool GetMouseButtonUp(int button) => false;
	}

	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>
		/// Always true in this stub, while Unity returns false in the Editor outside play mode.
		/// </summary>
		public static bool isPlaying => true;
		public static RuntimePlatform platform => RuntimePlatform.Android;
		/// <summary>Settable stand-in value.</summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; }
		public static int loadedLevel => Engine.s_Active?.index ?? -1;
		public static string loadedLevelName => Engine.s_Active?.name ?? "";
		public static void LoadLevel(int index) => Engine.RequestLoad(index, null, false, false);
		public static void LoadLevel(string name) => Engine.RequestLoad(-1, name, false, false);
		public static AsyncOperation LoadLevelAsync(int index) => Engine.RequestLoad(index, null, false, true);
		/// <summary>
		/// Only records the URL on EngineHost, while Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) => EngineHost.LastOpenedURL = url;
		/// <summary>
		/// Only sets a flag on EngineHost, while Unity shuts the player down.
		/// </summary>
		public static void Quit() => EngineHost.QuitRequested = true;
	}

	public sealed class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	public static class Screen
	{
		public static int width => 1920;
		public static int height => 1080;
		public static float dpi => 480f;
	}

	public static class SystemInfo
	{
		public static string deviceModel => "StandIn Android Phone";
		public static int systemMemorySize => 3072;
	}

	public static class QualitySettings
	{
		internal static int s_Level = 2;
		public static int GetQualityLevel() => s_Level;
		public static void SetQualityLevel(int index) => s_Level = index;
	}

	public sealed class GUIContent { public GUIContent(string text) { this.text = text; } public string text { get; set; } }
	public sealed class RectOffset { public int left { get; set; } public int right { get; set; } public int top { get; set; } public int bottom { get; set; } }
	public sealed class GUIStyleState { public Texture2D background { get; set; } public Color textColor { get; set; } }
	public sealed class GUIStyle
	{
		public Font font { get; set; }
		public GUIStyleState normal { get; } = new GUIStyleState();
		public GUIStyleState hover { get; } = new GUIStyleState();
		public GUIStyleState onHover { get; } = new GUIStyleState();
		public RectOffset padding { get; } = new RectOffset();
	}
	/// <summary>IMGUI is never drawn: OnGUI is called each frame; a button reports a press only when EngineHost.PressButton
	/// names its label, once, in the frame PressButton runs.</summary>
	public static class GUI
	{
		internal static string s_Press;
		public static bool Button(Rect position, string text)
		{
			if (s_Press == null || text != s_Press) return false;
			s_Press = null;
			return true;
		}
	}
	public static class Gizmos
	{
		public static Color color { get; set; }
		/// <summary>
		/// Draws nothing, while Unity draws the wire cube in the Scene view.
		/// </summary>
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}

namespace UnityEngine.SocialPlatforms
{
	/// <summary>Stand-in for the engine's social API namespace; only imported by the game, nothing used.</summary>
	public interface ISocialPlatform { }
}
