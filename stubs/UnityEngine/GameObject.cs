// Stand-in for the Unity engine (UnityEngine.GameObject): components in the order added, active state with
// OnEnable/OnDisable, tags, lookup by path. Implicit scene: GameObject.Find creates what it does not find, and
// GetComponent<T>() adds a missing stand-in (Stubs assembly) component; game components are never added.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal SceneRec m_Scene;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_Scene = Engine.CreationScene;
			m_Transform = (Transform)Engine.NewComponent(this, typeof(RectTransform));
			Engine.s_Roots.Add(this);
		}

		public Transform transform => m_Transform;
		public GameObject gameObject => this;
		public string tag { get => m_Tag; set => m_Tag = value; }
		public bool CompareTag(string tag) => m_Tag == tag;
		public bool activeSelf => m_ActiveSelf;
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf || t.m_GameObject.m_Destroyed) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			Engine.ActiveChanged(this, was);
		}

		public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);
		public T AddComponent<T>() where T : Component => (T)Engine.AddComponent(this, typeof(T));

		public Component GetComponent(Type type) => Engine.GetComponent(this, type, true);
		public T GetComponent<T>() => (T)(object)Engine.GetComponent(this, typeof(T), true);
		public T[] GetComponents<T>() => Engine.GetComponents<T>(this);
		public T GetComponentInChildren<T>() => Engine.GetComponentInChildren<T>(this);

		/// <summary>Finds by name or '/' path (an active match first, then an inactive one); creates the missing
		/// objects of the path, active, when nothing matches.</summary>
		public static GameObject Find(string name) => Engine.FindPath(name, true);
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (GameObject root in Engine.s_Roots.ToArray())
				Engine.Walk(root, go => { if (go.m_Tag == tag && go.activeInHierarchy) list.Add(go); });
			return list.ToArray();
		}
	}
}
