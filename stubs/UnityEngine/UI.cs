// Stand-in for the Unity engine's UI (UnityEngine.UI: Graphic, Image, Text, Selectable, Button, ScrollRect, Shadow,
// Outline; UnityEngine.CanvasGroup). Nothing is drawn; the values the game sets are kept. Clicks come from
// EngineHost.Tap.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
	}
	public abstract class MaskableGraphic : Graphic { }
	public class Image : MaskableGraphic
	{
		float m_FillAmount = 1f;
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
	}
	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
	}

	public class Selectable : UIBehaviour, IPointerDownHandler
	{
		public bool interactable { get; set; } = true;
		public virtual void OnPointerDown(PointerEventData eventData) { }
	}
	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class ScrollRect : UIBehaviour
	{
		public float horizontalNormalizedPosition { get; set; }
	}

	public abstract class BaseMeshEffect : UIBehaviour { }
	public class Shadow : BaseMeshEffect
	{
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
	}
	public class Outline : Shadow { }
}
