// Stand-in for the Unity engine (UnityEngine.Component, Behaviour, MonoBehaviour and the coroutine yield types):
// component lookups matching base types in the order added, enabled state, coroutines, Invoke by method name.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_Awoken, m_EnabledCalled;
		internal int m_StartState; // 0 not due, 1 pending, 2 done

		protected Component() { m_GameObject = Engine.s_PendingOwner; }

		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject?.m_Transform;
		public override string name { get => m_GameObject != null ? m_GameObject.name : base.name; set { if (m_GameObject != null) m_GameObject.name = value; } }
		public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
		public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

		public Component GetComponent(Type type) => Engine.GetComponent(m_GameObject, type, true);
		public T GetComponent<T>() => (T)(object)Engine.GetComponent(m_GameObject, typeof(T), true);
		public T[] GetComponents<T>() => Engine.GetComponents<T>(m_GameObject);
		public T GetComponentInChildren<T>() => Engine.GetComponentInChildren<T>(m_GameObject);
		public T[] GetComponentsInChildren<T>() => Engine.GetComponentsInChildren<T>(m_GameObject);
		public T GetComponentInParent<T>() => Engine.GetComponentInParent<T>(m_GameObject);
	}

	public abstract class Behaviour : Component
	{
		internal bool m_Enabled = true;
		public bool enabled
		{
			get => m_Enabled;
			set { if (m_Enabled != value) { m_Enabled = value; Engine.EnabledChanged(this); } }
		}
		public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
	}

	public abstract class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.m_Done = true; }
		public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(this, routine);
		public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
		public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal IEnumerator m_Root;
		internal bool m_Done;
		internal int m_Phase, m_ReadyFrame;
		internal double m_Until;
		internal object m_WaitOn;
		internal Coroutine() { }
	}
}
