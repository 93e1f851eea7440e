// Stand-in for the Unity engine's internals (object registry, message dispatch, player loop, coroutine/Invoke
// scheduler, deferred Destroy, Instantiate, scene loads). Implicit scene: missing Find paths are created on lookup;
// missing stand-in components are added by GetComponent; game components never.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal sealed class SceneRec
	{
		public int index;
		public string name;
	}

	internal static class Engine
	{
		/// <summary>
		/// Every frame advances scaled time by exactly 1/30 s times the time scale, whatever the
		/// wall clock says, whereas Unity measures each frame's real duration.
		/// </summary>
		internal const float FrameTime = 1f / 30f;
		internal const int PhNone = 0, PhFixed = 1, PhUpdate = 2, PhEnd = 3;

		internal static GameObject s_PendingOwner;
		internal static readonly List<GameObject> s_Roots = new List<GameObject>();
		internal static readonly List<Component> s_All = new List<Component>();
		static readonly List<Behaviour> s_PendingStart = new List<Behaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeRec> s_Invokes = new List<InvokeRec>();
		static readonly List<(Object obj, double due)> s_Destroys = new List<(Object, double)>();
		static readonly List<LoadRec> s_Loads = new List<LoadRec>();
		internal static readonly List<SceneRec> s_Loaded = new List<SceneRec>();
		internal static SceneRec s_Active, s_BuildScene, s_Ddol = new SceneRec { index = -1, name = "DontDestroyOnLoad" };
		static List<Component> s_Built;
		internal static bool s_Building, s_InFrame;
		internal static int s_Frame, s_Phase;
		internal static double s_Time, s_Unscaled, s_LevelLoadTime;
		internal static float s_TimeScale = 1f, s_DeltaTime = FrameTime;
		static bool s_Dirty;

		sealed class InvokeRec { public MonoBehaviour mb; public string name; public double due; public int frame; }
		sealed class LoadRec { public int index; public string name; public bool additive; public AsyncOperation op; public int frame; }

		internal static SceneRec CreationScene => s_BuildScene ?? s_Active ?? (s_Active = new SceneRec { index = -1, name = "" });
		internal static SceneRec SceneOf(GameObject go)
		{
			Transform t = go.m_Transform;
			while (t.m_Parent != null) t = t.m_Parent;
			return t.m_GameObject.m_Scene;
		}

		// ---- messages ----
		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (s_Methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsAbstract && !m.ContainsGenericParameters && m.GetParameters().Length <= 1) { found = m; break; }
			return s_Methods[(type, name)] = found;
		}
		internal static void Send(Component c, string message, object arg = null)
		{
			if (!(c is MonoBehaviour) || c.m_Destroyed) return;
			MethodInfo m = FindMethod(c.GetType(), message);
			if (m == null) return;
			try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
			catch (ArgumentException e) { Report(e); }
		}
		internal static void Report(Exception e)
		{
			EngineHost.Exceptions.Add(e);
			Debug.LogException(e);
		}
		static void CallAll(string message)
		{
			foreach (Component c in s_All.ToArray())
				if (c is MonoBehaviour mb && mb.m_EnabledCalled && mb.m_StartState == 2 && !mb.m_Destroyed) Send(mb, message);
		}

		// ---- components ----
		internal static Component NewComponent(GameObject go, Type type)
		{
			GameObject prev = s_PendingOwner;
			s_PendingOwner = go;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { throw e.InnerException; }
			finally { s_PendingOwner = prev; }
			c.m_GameObject = go;
			go.m_Components.Add(c);
			s_All.Add(c);
			s_Built?.Add(c);
			return c;
		}
		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) throw new ArgumentException("AddComponent: not a concrete component type: " + type);
			if (typeof(Transform).IsAssignableFrom(type)) return go.m_Transform;
			Component c = NewComponent(go, type);
			if (!s_Building && go.activeInHierarchy)
			{
				c.m_Awoken = true;
				Send(c, "Awake");
				if (c is Behaviour b && b.m_Enabled && !b.m_EnabledCalled && !b.m_Destroyed && go.activeInHierarchy) Enable(b);
			}
			return c;
		}
		internal static bool IsStandIn(Type t) => t.Assembly == typeof(Engine).Assembly && typeof(Component).IsAssignableFrom(t)
			&& !t.IsAbstract && !t.IsGenericType && !typeof(Transform).IsAssignableFrom(t);

		internal static Component GetComponent(GameObject go, Type type, bool implicitAdd)
		{
			if (go == null) return null;
			foreach (Component c in go.m_Components) if (type.IsInstanceOfType(c)) return c;
			return implicitAdd && !go.m_Destroyed && IsStandIn(type) ? AddComponent(go, type) : null;
		}
		internal static T[] GetComponents<T>(GameObject go) => go.m_Components.OfType<T>().ToArray();
		internal static T GetComponentInChildren<T>(GameObject go)
		{
			// as in Unity: the object itself is searched even when inactive, its children only when active;
			// the implicit add happens only when nothing in the subtree has one
			object found = null;
			bool any = false;
			Walk(go, g =>
			{
				foreach (Component c in g.m_Components)
					if (c is T) { any = true; if (found == null && (g == go || g.activeInHierarchy)) found = c; }
			});
			if (!any && IsStandIn(typeof(T)) && !go.m_Destroyed) return (T)(object)AddComponent(go, typeof(T));
			return (T)found;
		}
		internal static T[] GetComponentsInChildren<T>(GameObject go)
		{
			var list = new List<T>();
			Walk(go, g => { if (g.activeInHierarchy) list.AddRange(g.m_Components.OfType<T>()); });
			return list.ToArray();
		}
		internal static T GetComponentInParent<T>(GameObject go)
		{
			for (Transform t = go.m_Transform; t != null; t = t.m_Parent)
				if (t.m_GameObject.activeInHierarchy)
					foreach (Component c in t.m_GameObject.m_Components) if (c is T r) return r;
			return IsStandIn(typeof(T)) && !go.m_Destroyed ? (T)(object)AddComponent(go, typeof(T)) : default;
		}
		internal static void Walk(GameObject go, Action<GameObject> action)
		{
			action(go);
			foreach (Transform t in go.m_Transform.m_Children.ToArray()) Walk(t.m_GameObject, action);
		}
		internal static List<Object> LiveObjects(Type type)
		{
			var list = new List<Object>();
			if (type == typeof(GameObject))
				foreach (GameObject r in s_Roots.ToArray()) Walk(r, g => { if (g.activeInHierarchy) list.Add(g); });
			else
				foreach (Component c in s_All) if (!c.m_Destroyed && type.IsInstanceOfType(c) && c.m_GameObject.activeInHierarchy) list.Add(c);
			return list;
		}

		// ---- lookup by path ----
		static void Collect(Transform cur, string[] segs, int i, List<Transform> found)
		{
			if (i == segs.Length) { found.Add(cur); return; }
			foreach (Transform ch in cur.m_Children)
				if (ch.m_GameObject.name == segs[i]) Collect(ch, segs, i + 1, found);
		}
		static string[] Split(string path) => path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
		internal static Transform FindChildPath(Transform t, string path, bool create)
		{
			string[] segs = Split(path);
			var found = new List<Transform>();
			Collect(t, segs, 0, found);
			if (found.Count > 0 || !create) return found.FirstOrDefault();
			Transform cur = t;
			foreach (string s in segs)
				cur = cur.m_Children.FirstOrDefault(c => c.m_GameObject.name == s) ?? CreateChild(cur, s);
			return cur;
		}
		static Transform CreateChild(Transform parent, string name)
		{
			var go = new GameObject(name);
			Attach(go, parent);
			return go.m_Transform;
		}
		static void Attach(GameObject go, Transform parent)
		{
			s_Roots.Remove(go);
			go.m_Transform.m_Parent = parent;
			parent.m_Children.Add(go.m_Transform);
		}
		internal static GameObject FindPath(string path, bool create)
		{
			if (string.IsNullOrEmpty(path)) return null;
			bool rooted = path.StartsWith("/");
			string[] segs = Split(path);
			if (segs.Length == 0) return null;
			var found = new List<Transform>();
			foreach (GameObject r in s_Roots.ToArray())
				if (r.name == segs[0]) Collect(r.m_Transform, segs, 1, found);
			if (!rooted)
				foreach (GameObject r in s_Roots.ToArray())
					Walk(r, g => { if (g.m_Transform.m_Parent != null && g.name == segs[0]) Collect(g.m_Transform, segs, 1, found); });
			Transform hit = found.FirstOrDefault(t => t.m_GameObject.activeInHierarchy) ?? found.FirstOrDefault();
			if (hit != null || !create) return hit?.m_GameObject;
			GameObject root = s_Roots.FirstOrDefault(r => r.name == segs[0] && r.m_ActiveSelf) ?? s_Roots.FirstOrDefault(r => r.name == segs[0]) ?? new GameObject(segs[0]);
			return segs.Length == 1 ? root : FindChildPath(root.m_Transform, string.Join("/", segs.Skip(1)), true).m_GameObject;
		}

		// ---- activation ----
		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (s_Building || was == now) return;
			if (now) Activate(go); else Deactivate(go);
		}
		static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_Destroyed) continue;
				if (!c.m_Awoken) { c.m_Awoken = true; Send(c, "Awake"); }
				if (c is Behaviour b && b.m_Enabled && !b.m_EnabledCalled && !b.m_Destroyed && go.activeInHierarchy) Enable(b);
			}
			foreach (Transform t in go.m_Transform.m_Children.ToArray())
				if (t.m_GameObject.m_ActiveSelf && !t.m_GameObject.m_Destroyed) Activate(t.m_GameObject);
		}
		static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c is Behaviour b && b.m_EnabledCalled) Disable(b);
				if (c is MonoBehaviour mb) StopCoroutines(mb);
			}
			foreach (Transform t in go.m_Transform.m_Children.ToArray()) Deactivate(t.m_GameObject);
		}
		static void Enable(Behaviour b)
		{
			b.m_EnabledCalled = true;
			if (b.m_StartState == 0) { b.m_StartState = 1; s_PendingStart.Add(b); }
			Send(b, "OnEnable");
		}
		static void Disable(Behaviour b)
		{
			b.m_EnabledCalled = false;
			Send(b, "OnDisable");
		}
		internal static void EnabledChanged(Behaviour b)
		{
			if (s_Building || !b.m_Awoken || b.m_Destroyed || !b.m_GameObject.activeInHierarchy) return;
			if (b.m_Enabled && !b.m_EnabledCalled) Enable(b);
			else if (!b.m_Enabled && b.m_EnabledCalled) Disable(b);
		}

		// ---- destruction ----
		internal static void DestroyLater(Object obj, float t)
		{
			if (!ReferenceEquals(obj, null) && !obj.m_Destroyed) s_Destroys.Add((obj, s_Time + t));
		}
		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
			s_Dirty = true;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Deactivate(go);
				Walk(go, g => { foreach (Component c in g.m_Components.ToArray()) if (c.m_Awoken) Send(c, "OnDestroy"); });
				if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
				else s_Roots.Remove(go);
				Walk(go, Kill);
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
			else if (obj is Component c)
			{
				if (c is Behaviour b && b.m_EnabledCalled) Disable(b);
				if (c.m_Awoken) Send(c, "OnDestroy");
				c.m_GameObject.m_Components.Remove(c);
				KillComponent(c);
			}
			else obj.m_Destroyed = true;
		}
		static void Kill(GameObject go)
		{
			go.m_Destroyed = true;
			foreach (Component c in go.m_Components) KillComponent(c);
		}
		static void KillComponent(Component c)
		{
			c.m_Destroyed = true;
			if (c is MonoBehaviour mb) { StopCoroutines(mb); s_Invokes.RemoveAll(r => r.mb == mb); }
		}
		internal static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
			if (go == null) return;
			if (go.m_Transform.m_Parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects."); return; }
			go.m_Scene = s_Ddol;
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Tuple<Vector3, Quaternion> at)
		{
			GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
			if (src == null)
			{
				// An original that is neither a GameObject nor a component gets a shallow
				// member-by-member copy here, so reference fields such as lists stay shared with
				// the original, whereas Unity's Instantiate clones such objects through
				// serialization.
				var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			GameObject root = CopyTree(src, null, map, pairs);
			foreach (var (a, b) in pairs) CopyFields(a, b, map);
			root.name = src.name + "(Clone)";
			root.m_Transform.position = at != null ? at.Item1 : src.m_Transform.position;
			root.m_Transform.rotation = at != null ? at.Item2 : src.m_Transform.rotation;
			if (!s_Building && root.activeInHierarchy) Activate(root);
			return map[original];
		}
		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var go = new GameObject(src.name) { tag = src.tag };
			go.m_ActiveSelf = src.m_ActiveSelf;
			if (parent != null) Attach(go, parent);
			map[src] = go;
			map[src.m_Transform] = go.m_Transform;
			Transform st = src.m_Transform, dt = go.m_Transform;
			dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
			((RectTransform)dt).sizeDelta = ((RectTransform)st).sizeDelta;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform) continue;
				Component n = NewComponent(go, c.GetType());
				if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform ch in st.m_Children) CopyTree(ch.m_GameObject, dt, map, pairs);
			return go;
		}
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				bool own = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!own && (f.IsInitOnly || !(f.IsPublic || f.GetCustomAttributes().Any(a => a.GetType().Name == "SerializeField")))) continue;
					if (TryCopy(f.GetValue(src), map, depth, out object v)) f.SetValue(dst, v);
				}
			}
		}
		static bool TryCopy(object v, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = v;
			if (v == null || v is string || v.GetType().IsValueType) return true;
			if (v is Object o) { result = map.TryGetValue(o, out Object m) ? m : o; return true; }
			if (depth > 7 || v is Delegate) return false;
			// Event fields come out as new, empty events, so persistent listeners set on the
			// original are dropped, whereas Unity's Instantiate copies them with the rest of the
			// serialized data.
			if (v is Events.UnityEventBase) { result = Activator.CreateInstance(v.GetType(), true); return true; }
			if (v is Array arr)
			{
				var na = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) if (TryCopy(arr.GetValue(i), map, depth + 1, out object e)) na.SetValue(e, i);
				result = na;
				return true;
			}
			Type type = v.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(type);
				foreach (object e in (IList)v) nl.Add(TryCopy(e, map, depth + 1, out object ne) ? ne : null);
				result = nl;
				return true;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				result = Activator.CreateInstance(type, true);
				CopyFields(v, result, map, depth + 1);
				return true;
			}
			return false;
		}

		// ---- coroutines and Invoke ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) return null;
			if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_Owner = mb, m_Root = routine };
			c.m_Stack.Push(routine);
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}
		static void Step(Coroutine c)
		{
			while (!c.m_Done)
			{
				IEnumerator e = c.m_Stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { c.m_Done = true; Report(ex); return; }
				if (c.m_Done) return;
				if (!more)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0) c.m_Done = true;
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
				c.m_Phase = y is WaitForFixedUpdate ? PhFixed : y is WaitForEndOfFrame ? PhEnd : PhUpdate;
				c.m_ReadyFrame = c.m_Phase == PhEnd && s_InFrame && s_Phase < PhEnd ? s_Frame : s_Frame + 1;
				c.m_Until = y is WaitForSeconds w ? s_Time + w.m_Seconds : double.MinValue;
				c.m_WaitOn = y is Coroutine || y is AsyncOperation ? y : null;
				return;
			}
		}
		static void RunCoroutines(int phase)
		{
			s_Phase = phase;
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done || c.m_Phase != phase || s_Frame < c.m_ReadyFrame || c.m_Until > s_Time + 1e-6) continue;
				if (c.m_WaitOn is Coroutine w && !w.m_Done || c.m_WaitOn is AsyncOperation op && !op.isDone) continue;
				Step(c);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}
		internal static void StopCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			foreach (Coroutine c in s_Coroutines) if (c.m_Owner == (object)mb && c.m_Root == routine) c.m_Done = true;
		}
		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in s_Coroutines) if (c.m_Owner == (object)mb) c.m_Done = true;
		}
		internal static void Invoke(MonoBehaviour mb, string name, float t)
			=> s_Invokes.Add(new InvokeRec { mb = mb, name = name, due = s_Time + t, frame = s_Frame });
		internal static void CancelInvoke(MonoBehaviour mb, string name) => s_Invokes.RemoveAll(r => r.mb == (object)mb && r.name == name);
		static void RunInvokes()
		{
			foreach (InvokeRec r in s_Invokes.ToArray())
			{
				if (!s_Invokes.Contains(r) || s_Frame <= r.frame || r.due > s_Time + 1e-6) continue;
				s_Invokes.Remove(r);
				MethodInfo m = FindMethod(r.mb.GetType(), r.name);
				if (m == null || m.GetParameters().Length != 0) { Debug.LogError("Trying to Invoke method: " + r.mb.GetType().Name + "." + r.name + " couldn't be called."); continue; }
				if (!r.mb.m_Destroyed) Send(r.mb, r.name);
			}
		}

		// ---- scenes ----
		internal static AsyncOperation RequestLoad(int index, string name, bool additive, bool async)
		{
			string[] names = EngineHost.SceneNames ?? new string[0];
			if (name != null) index = Array.IndexOf(names, name);
			if (index < 0 || index >= names.Length) { Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded."); return null; }
			var rec = new LoadRec { index = index, name = names[index], additive = additive, op = async ? new AsyncOperation() : null, frame = s_InFrame ? s_Frame : s_Frame + 1 };
			if (async) rec.frame++;
			s_Loads.Add(rec);
			return rec.op;
		}
		static void RunLoads()
		{
			foreach (LoadRec r in s_Loads.ToArray())
			{
				if (s_Frame < r.frame) { if (r.op != null) r.op.progress = 0.9f; continue; }
				s_Loads.Remove(r);
				Load(r.index, r.name, r.additive);
				if (r.op != null) { r.op.progress = 1f; r.op.isDone = true; }
			}
		}
		internal static void Load(int index, string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject r in s_Roots.ToArray()) if (r.m_Scene != s_Ddol) DestroyNow(r);
				s_Loaded.Clear();
			}
			var scene = new SceneRec { index = index, name = name };
			s_Loaded.Add(scene);
			if (!additive) { s_Active = scene; s_LevelLoadTime = s_Time; }
			s_BuildScene = scene;
			s_Building = true;
			var built = s_Built = new List<Component>();
			try { EngineHost.SceneBuilder?.Invoke(name); }
			finally { s_Building = false; s_BuildScene = null; s_Built = null; }
			foreach (Component c in built)
			{
				if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) continue;
				if (!c.m_Awoken) { c.m_Awoken = true; Send(c, "Awake"); }
				if (c is Behaviour b && b.m_Enabled && !b.m_EnabledCalled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy) Enable(b);
			}
		}
		internal static bool Unload(int index)
		{
			var scenes = s_Loaded.Where(s => s.index == index).ToList();
			if (scenes.Count == 0) return false;
			foreach (GameObject r in s_Roots.ToArray()) if (scenes.Contains(r.m_Scene)) DestroyNow(r);
			s_Loaded.RemoveAll(scenes.Contains);
			if (scenes.Contains(s_Active)) s_Active = s_Loaded.LastOrDefault();
			return true;
		}

		// ---- the frame ----
		internal static void Frame()
		{
			s_InFrame = true;
			s_Frame++;
			s_DeltaTime = FrameTime * s_TimeScale;
			s_Time += s_DeltaTime;
			s_Unscaled += FrameTime;
			Input.BeginFrame();
			s_Phase = PhNone;
			var keep = new List<Behaviour>();
			for (int i = 0; i < s_PendingStart.Count; i++)
			{
				Behaviour b = s_PendingStart[i];
				if (b.m_Destroyed) continue;
				if (!b.m_EnabledCalled) { keep.Add(b); continue; }
				b.m_StartState = 2;
				Send(b, "Start");
			}
			s_PendingStart.Clear();
			s_PendingStart.AddRange(keep);
			// FixedUpdate and its coroutines run exactly once per frame whenever the time scale is
			// positive, unlike Unity, which runs them on its fixed timestep and so may run them
			// zero or several times in one frame.
			if (s_TimeScale > 0f) { s_Phase = PhFixed; CallAll("FixedUpdate"); RunCoroutines(PhFixed); }
			s_Phase = PhUpdate;
			CallAll("Update");
			RunCoroutines(PhUpdate);
			RunInvokes();
			CallAll("LateUpdate");
			CallAll("OnGUI");
			RunCoroutines(PhEnd);
			foreach (var d in s_Destroys.ToArray())
				if (d.due <= s_Time + 1e-6) { s_Destroys.Remove(d); DestroyNow(d.obj); }
			RunLoads();
			if (s_Dirty) { s_All.RemoveAll(c => c.m_Destroyed); s_Dirty = false; }
			Input.EndFrame();
			s_Phase = PhNone;
			s_InFrame = false;
		}

		internal static void Reset()
		{
			foreach (GameObject r in s_Roots.ToArray()) Walk(r, Kill);
			foreach (Component c in s_All) c.m_Destroyed = true;
			s_Roots.Clear(); s_All.Clear(); s_PendingStart.Clear(); s_Coroutines.Clear(); s_Invokes.Clear();
			s_Destroys.Clear(); s_Loads.Clear(); s_Loaded.Clear();
			s_Active = s_BuildScene = null;
			s_Ddol = new SceneRec { index = -1, name = "DontDestroyOnLoad" };
			s_Built = null; s_Building = s_InFrame = s_Dirty = false;
			s_Frame = 0; s_Phase = PhNone;
			s_Time = s_Unscaled = s_LevelLoadTime = 0;
			s_TimeScale = 1f; s_DeltaTime = FrameTime;
		}
	}
}
