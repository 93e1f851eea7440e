/*
 * A rope grab zone that tries to grab on both enter and stay while m_CanGrab is set. A motor
 * already on this rope is not grabbed again. DisableGrabbing requires m_Parent, which
 * TriggerRopeParent.ResetTriggers assigns.
 */
using UnityEngine;

public class TriggerRope : CollectableBase 
{
	public bool m_CanGrab;
	public TriggerRopeParent m_Parent;
	override protected void ActionEnter(GameObject player) 
	{
		Trigger(player);
	}

	override protected void ActionStay(GameObject player) 
	{
		Trigger(player);
	}

	public void DisableGrabbing()
	{
		m_Parent.DisableTriggers();
	}

	private void Trigger(GameObject player)
	{
		CustomCharacterMotor motor = player.GetComponent<CustomCharacterMotor>();
		// With a child, grabbing is skipped only when the motor's m_RopeCollider already is that
		// child. Without one, grabbing needs the motor to hold no rope.
		if(this.transform.childCount > 0)
		{
			if(motor.m_RopeCollider != this.transform.GetChild(0) && m_CanGrab)
			{
				motor.GrabRope(this.transform);
			}
		}
		else if(motor.m_RopeCollider == null && m_CanGrab)
		{
			motor.GrabRope(this.transform);
		}
	}
}
