/*
 * Spins the child transforms around the Y axis, either toward a target angle at m_Speed degrees
 * per second or directly under a horizontal mouse drag. Start records each child's local position,
 * and every frame that position is rotated by the current angle, so rotation never builds up
 * drift. Rotate sets a target and a one-shot callback that Update fires once the current and
 * target angles match and no drag is active.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIRotatingElements : MonoBehaviour
{
	public float m_TargetAngle;
	public float m_Angle;

	private List<Transform> m_Buttons = new List<Transform>();
	private List<Vector3> m_InitialButtonPositions = new List<Vector3>();

	private RotationEnd m_RotationEnd;
	private bool m_MouseHold = false;
	private float m_Speed = 250.0f;

	void Start()
	{
		foreach (Transform child in transform)
		{
			m_Buttons.Add(child);
			m_InitialButtonPositions.Add(child.localPosition);
		}
		RotateInstant(m_TargetAngle);
	}

	void OnDisable()
	{
		RotateInstant(m_TargetAngle);
	}

	void Update()
	{
		if (Input.GetMouseButton(0) == false)
		{
			m_MouseHold = false;
		}
		// Angles are compared after normalizing, so a target of 450 counts as reached at 90.
		if (NormalizeAngle(m_Angle) == NormalizeAngle(m_TargetAngle) && m_MouseHold == false)
		{
			if (m_RotationEnd != null)
			{
				m_RotationEnd();
				m_RotationEnd = null;
			}
		}
		if (m_MouseHold)
		{
			// Example: a Mouse X delta of 0.5 on a 1000-pixel-wide screen lowers the angle by 0.5
			// degrees. The target follows, so the ring stays put on release.
			m_Angle -= Input.GetAxis("Mouse X") * 1000 / Screen.width;
			m_TargetAngle = m_Angle;
		}
		else if (m_MouseHold == false)
		{
			m_Angle = Mathf.MoveTowardsAngle(m_Angle, m_TargetAngle, Time.deltaTime * m_Speed);
		}
		for (int i = 0; i < m_Buttons.Count; i++)
		{
			m_Buttons[i].localPosition = Quaternion.Euler(0, m_Angle, 0) * m_InitialButtonPositions[i];
		}
	}

	public void Rotate(float angle, RotationEnd del)
	{
		m_MouseHold = false;
		m_RotationEnd = del;
		m_TargetAngle = angle;
	}

	public int GetStepAngle(float offset = 0)
	{
		float angle = m_Angle;
		angle %= 360;
		if (angle < 0)
			angle += 360;
		// Example: -100 becomes 260, and 260 / 90 rounds to step 3.
		return Mathf.RoundToInt((angle + offset) / 90);
	}

	public float NormalizeAngle(float angle)
	{
		angle %= 360;
		if (angle < 0)
			angle += 360;
		return angle;
	}

	public void RotateInstant(float angle)
	{
		m_TargetAngle = angle;
		m_Angle = angle;
		for (int i = 0; i < m_Buttons.Count; i++)
		{
			m_Buttons[i].localPosition = Quaternion.Euler(0, angle, 0) * m_InitialButtonPositions[i];
		}
	}

	public void RotateWithMouse()
	{
		m_MouseHold = true;
	}

	public float GetTargetAngle()
	{
		return m_TargetAngle;
	}

	public void SetTargetAngle(float value)
	{
		m_TargetAngle = value;
	}

	public void SetSpeed(float speed)
	{
		m_Speed = speed;
	}
}
