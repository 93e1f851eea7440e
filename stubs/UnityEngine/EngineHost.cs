// Stand-in for the Unity engine's player loop and scene loader, for the host and the tests (the only non-Unity
// type of the engine stand-in). Scenes are not shipped, so they are implicit: SceneBuilder builds a scene's
// objects when it loads; paths that Transform.Find/FindChild/GameObject.Find do not find are created, active, on
// lookup; GetComponent<T>() adds a missing stand-in component type (declared in the Stubs assembly), game
// components never. Every object carries a RectTransform. Physics is not simulated.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>Build index to scene name.</summary>
		public static string[] SceneNames = new string[0];
		/// <summary>Builds the named scene; objects created meanwhile belong to it, Awake/OnEnable run after it returns.</summary>
		public static Action<string> SceneBuilder;
		/// <summary>Debug.Log* write to the console while this is true.</summary>
		public static bool LogEnabled = true;
		/// <summary>Exceptions thrown by engine messages, coroutines and invokes (logged, then the loop goes on, as in Unity).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static bool QuitRequested { get; internal set; }
		public static string LastOpenedURL { get; internal set; }
		/// <summary>While a test sets it (null after Reset): the clips AudioSource.PlayClipAtPoint was given, in order.</summary>
		public static List<AudioClip> PlayedClips;

		/// <summary>null: PlayerPrefs live in memory only; a path: loaded from that file (if present) and written on every change.</summary>
		public static string PlayerPrefsPath
		{
			get => PlayerPrefs.s_Path;
			set { PlayerPrefs.s_Path = value; PlayerPrefs.LoadFile(); }
		}

		public static void LoadFirstScene() => Engine.Load(0, SceneNames.Length > 0 ? SceneNames[0] : "", false);

		public static void Frame() => Engine.Frame();
		public static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }
		/// <summary>Runs ceil(s * 30) frames.</summary>
		public static void Seconds(float s) => Frames((int)Math.Ceiling(s * 30.0 - 1e-4));

		/// <summary>Taps the object at path (no implicit creation): pointer-down handlers, then the Button click.
		/// Like the event system, a handler is looked for on the object first, then up its parents.</summary>
		public static bool Tap(string path)
		{
			GameObject go = Engine.FindPath(path, false);
			if (go == null || !go.activeInHierarchy) return false;
			for (Transform t = go.transform; t != null; t = t.m_Parent)
				foreach (CanvasGroup g in t.m_GameObject.m_Components.OfType<CanvasGroup>())
					if (g.enabled && !g.blocksRaycasts) return false;
			bool any = false;
			var data = new PointerEventData(EventSystem.current);
			for (Transform t = go.transform; t != null; t = t.m_Parent)
			{
				var handlers = t.m_GameObject.m_Components.Where(c => c is IPointerDownHandler && ((Behaviour)c).isActiveAndEnabled).ToList();
				if (handlers.Count == 0) continue;
				foreach (Component c in handlers)
					if (!c.m_Destroyed) { Guard(() => ((IPointerDownHandler)c).OnPointerDown(data)); any |= !(c is Selectable); }
				break;
			}
			for (Transform t = go.transform; t != null; t = t.m_Parent)
			{
				// the click goes to the nearest enabled click handler: a Button, or an EventTrigger (whose click entries the game never uses)
				var h = t.m_GameObject.m_Components.FirstOrDefault(x => (x is Button || x is EventTrigger) && ((Behaviour)x).isActiveAndEnabled);
				if (h == null) continue;
				if (h is Button b && b.interactable && CanvasInteractable(b.transform)) { Guard(b.onClick.Invoke); any = true; }
				break;
			}
			return any;
		}
		// the event system logs a handler's exception and goes on
		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Engine.Report(e); }
		}
		static bool CanvasInteractable(Transform t)
		{
			for (; t != null; t = t.m_Parent)
				foreach (CanvasGroup g in t.m_GameObject.m_Components.OfType<CanvasGroup>())
					if (g.enabled && !g.interactable) return false;
			return true;
		}

		/// <summary>Input.GetKey/GetKeyDown answer true for key during the next frame only.</summary>
		public static void PressKey(KeyCode key) => Input.s_Pending.Add(key);
		/// <summary>The key goes down (GetKeyDown during the next frame) and stays held (GetKey, also during a Tap) until ReleaseKey.</summary>
		public static void HoldKey(KeyCode key) { Input.s_Pending.Add(key); Input.s_Held.Add(key); }
		public static void ReleaseKey(KeyCode key) => Input.s_Held.Remove(key);

		/// <summary>Runs one frame in which the IMGUI button drawn with label reports a press; false when no OnGUI drew it.</summary>
		public static bool PressButton(string label)
		{
			GUI.s_Press = label;
			Engine.Frame();
			bool pressed = GUI.s_Press == null;
			GUI.s_Press = null;
			return pressed;
		}

		public static void ApplicationPause(bool paused) => Broadcast("OnApplicationPause", paused);
		public static void ApplicationFocus(bool focused) => Broadcast("OnApplicationFocus", focused);
		public static void ApplicationQuit() => Broadcast("OnApplicationQuit", null);
		static void Broadcast(string message, object arg)
		{
			foreach (Component c in Engine.s_All.ToArray())
				if (!c.m_Destroyed && c.m_Awoken && c.m_GameObject.activeInHierarchy) Engine.Send(c, message, arg);
		}

		/// <summary>Lookup by name or '/' path, inactive objects included, without implicit creation.</summary>
		public static GameObject FindNoCreate(string path) => Engine.FindPath(path, false);

		/// <summary>Delivers an engine message (OnTriggerEnter with a Collider, OnCollisionEnter with a Collision, ...)
		/// to every component of an active object, as physics would.</summary>
		public static void Send(GameObject go, string message, object arg = null)
		{
			if (!go || !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components.ToArray()) Engine.Send(c, message, arg);
		}

		/// <summary>Destroys everything (no messages), time 0, timeScale 1, clears in-memory prefs (and PlayerPrefsPath),
		/// input and scene state, reseeds Random. SceneNames, SceneBuilder and LogEnabled are kept.</summary>
		public static void Reset(int seed = 0)
		{
			Engine.Reset();
			PlayerPrefs.s_Path = null;
			PlayerPrefs.s_Values.Clear();
			Input.s_Pending.Clear();
			Input.s_Now.Clear();
			Input.s_Held.Clear();
			Random.s_Rng = new System.Random(seed);
			Exceptions.Clear();
			QuitRequested = false;
			LastOpenedURL = null;
			PlayedClips = null;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			QualitySettings.s_Level = 2;
		}
	}
}
