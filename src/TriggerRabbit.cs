/*
 * Drives the rabbit on the first child. The first Init caches that child and its local start
 * position; later Inits move it back and reactivate it. Every Init sets the runner not ready with
 * zero rotation. Entry makes it ready, and the narration plays only on the first entry after each
 * Init.
 */
using UnityEngine;

public class TriggerRabbit : CollectableBase 
{
	private bool m_ActionEnterUsed;
	private Vector3 m_StartOffset;
	private GameObject m_Rabbit;
	public override void Init() 
	{
		base.Init();
		if(m_Rabbit == null)
		{
			m_Rabbit = transform.GetChild(0).gameObject;
			m_StartOffset = m_Rabbit.transform.localPosition;
		}
		else
		{
			m_Rabbit.transform.localPosition = m_StartOffset;
			m_Rabbit.SetActive(true);
		}
		m_Rabbit.GetComponent<RabbitRunner>().SetReady(false);
		m_Rabbit.transform.localEulerAngles = Vector3.zero;
		m_ActionEnterUsed = false;
	}
	
	override protected void ActionEnter(GameObject player) 
	{
		m_Rabbit.GetComponent<RabbitRunner>().SetReady(true);
		if(!m_ActionEnterUsed)
		{
			App.m_Instance.Get<Sounds>().PlayNarration(Narrations.Rabbit_RunsAway, player.GetComponent<CustomCharacterMotor>().GetCharacterId(), 0);
			m_ActionEnterUsed = true;
		}
	}
}
