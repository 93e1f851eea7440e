/*
 * Owns a swinging rope set. Init sets the "Swing" clip speed and starts the animation after
 * m_Delay seconds. ResetTriggers reinitializes every child TriggerRope, links it back to this
 * parent and re-enables grabbing. DisableTriggers turns grabbing off for all of them at once, so
 * releasing one rope blocks the whole set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TriggerRopeParent : GenerationObject 
{
	public float m_Delay = 1.0f;
	public float m_SwingSpeed = 1.0f;
	
	public override void Init()
	{
		GetComponent<Animation>()["Swing"].speed = m_SwingSpeed;
		StartCoroutine(StartAnimationAfterDelay());
		ResetTriggers();
	}

	private IEnumerator StartAnimationAfterDelay()
	{
		yield return new WaitForSeconds(m_Delay);
		GetComponent<Animation>().Play();
	}

	public void ResetTriggers()
	{
		TriggerRope[] ropes = transform.GetComponentsInChildren<TriggerRope>();
		for(int i = 0; i < ropes.Length; ++i)
		{
			ropes[i].Init();
			ropes[i].m_Parent = this;
			ropes[i].m_CanGrab = true;
		}
	}

	public void DisableTriggers()
	{
		TriggerRope[] ropes = transform.GetComponentsInChildren<TriggerRope>();
		for(int i = 0; i < ropes.Length; ++i)
		{
			ropes[i].m_CanGrab = false;
		}
	}
}
