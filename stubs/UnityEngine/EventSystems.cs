// Stand-in for the Unity engine (UnityEngine.EventSystems: EventSystem, StandaloneInputModule, UIBehaviour,
// EventTrigger, pointer event data and handler interfaces). Pointer-down events come from EngineHost.Tap.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { currentInputModule = eventSystem; }
		internal EventSystem currentInputModule;
	}
	public class PointerEventData : BaseEventData { public PointerEventData(EventSystem eventSystem) : base(eventSystem) { } }

	public abstract class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour
	{
		static EventSystem s_Current;
		/// <summary>The last EventSystem enabled (null when none is).</summary>
		public static EventSystem current => s_Current ? s_Current : null;
		void OnEnable() => s_Current = this;
		void OnDisable() { if (s_Current == this) s_Current = null; }
		/// <summary>There is no pointer over anything here.</summary>
		public bool IsPointerOverGameObject(int pointerId) => false;
	}
	/// <summary>
	/// This stub's module is empty, unlike Unity's, which reads mouse, touch and keyboard input and
	/// sends UI events; here EngineHost.Tap sends the pointer-downs.
	/// </summary>
	public class StandaloneInputModule : UIBehaviour { }

	public enum EventTriggerType
	{
		PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect,
		Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel
	}

	/// <summary>
	/// Unity's EventTrigger also handles enter, exit, up, click, drag and the other event types;
	/// this stub handles only pointer-down, so entries of any other type never run.
	/// </summary>
	public class EventTrigger : MonoBehaviour, IPointerDownHandler
	{
		[Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}
		List<Entry> m_Delegates;
		public List<Entry> triggers { get => m_Delegates ??= new List<Entry>(); set => m_Delegates = value; }
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			foreach (Entry e in triggers.ToArray())
				if (e.eventID == EventTriggerType.PointerDown) e.callback?.Invoke(eventData);
		}
	}
}
