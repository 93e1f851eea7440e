/*
 * Makes AI runners jump inside its zone. Entry by an AI motor starts JumpLoop, which jumps, waits
 * m_RepeatTime, and repeats while the player stays inside the BoxCollider bounds. The loop ends
 * once the player is destroyed or outside.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TriggerJumpAI : CollectableBase 
{
	public float m_MinDelay = 0.05f;
	public float m_MaxDelay = 0.4f;
	public float m_FailChance = 0.05f;

	public float m_RepeatTime = 1.5f;

	public override void Init() 
	{
		base.Init();
		SetSoftCheck(true);
	}

	override protected void ActionEnter(GameObject player) 
	{
		CustomCharacterMotor motor = player.GetComponent<CustomCharacterMotor>();
		if(motor.IsAI())
		{
			StartCoroutine(JumpLoop(player));
		}
	}

	private IEnumerator JumpLoop(GameObject player)
	{
		int count = 0;
		while(player != null)
		{
			// Attempts with count 0 to 2 are weak: each is skipped with chance m_FailChance, else
			// delayed by a random m_MinDelay to m_MaxDelay. From the fourth attempt on, count > 2
			// forces an immediate InputJump.
			Jump(player, count > 2);

			yield return new WaitForSeconds(m_RepeatTime);

			count++;
			BoxCollider box = GetComponent<BoxCollider>();
			if(player != null)
				if(box.bounds.Contains(player.transform.position))
					continue;
			break;
		}
	}

	private void Jump(GameObject player, bool isStrong)
	{
		CustomCharacterMotor motor = player.GetComponent<CustomCharacterMotor>();
		if(isStrong)
		{
			motor.InputJump(true);
		}
		else
		{
			float roll = Random.Range(0.0f, 1.0f);
			if(roll >= m_FailChance)
			{
				float delay = Random.Range(m_MinDelay, m_MaxDelay);
				motor.DelayedJump(delay);
			}
		}
	}


}
