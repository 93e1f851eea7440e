/*
 * Turns mouse presses on this object's collider into button callbacks. A press fires m_MouseDown
 * and starts a timer, every frame while held fires m_MouseHold, and the release fires either
 * m_MouseClick or m_MouseUp depending on how long the press lasted.
 */
using UnityEngine;

public class GUIColliderAsButton : MonoBehaviour
{
	public OnMouseAction m_MouseDown;
	public OnMouseAction m_MouseUp;
	public OnMouseAction m_MouseClick;
	public OnMouseAction m_MouseHold;
	
	private bool m_Holding = false;
	float m_TimerDown = 0.0f;

	public void OnMouseDown()
	{
		if (m_MouseDown != null)
			m_MouseDown(Input.mousePosition);
		m_TimerDown = Time.time;
		m_Holding = true;
	}

	public void Update()
	{
		if (m_Holding)
		{
			if (m_MouseHold != null)
				m_MouseHold(Input.mousePosition);
			// Any left-button release ends the hold here, not only OnMouseUp.
			if (Input.GetMouseButtonUp(0))
				m_Holding = false;
		}
	}

	public void OnMouseUp()
	{
		// Presses shorter than Constants.m_ButtonClickThreshold (0.1 s) count as clicks.
		if (Time.time - m_TimerDown < Constants.m_ButtonClickThreshold)
		{
			if (m_MouseClick != null)
				m_MouseClick(Input.mousePosition);
		}
		else
		{
			if (m_MouseUp != null)
				m_MouseUp(Input.mousePosition);
		}
		m_Holding = false;
		m_TimerDown = 0.0f;
	}
}
