/*
 * Invokes the onDown UnityEvent as soon as a pointer is pressed on this object; the event is
 * created in the constructor.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine;

public class HoldButton : MonoBehaviour, IPointerDownHandler
{
	public UnityEvent onDown { get; set; }

	public HoldButton ()
	{
		onDown = new UnityEvent ();
	}    

	public void OnPointerDown(PointerEventData eventData)
	{
		onDown.Invoke ();
	}
	
}
