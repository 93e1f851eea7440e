/*
 * Initializes itself in Start. On entry a start trigger deactivates every object in
 * m_ObjectsToDisable; otherwise it calls ActivateIntroCharacters on the parent's TriggerFinish,
 * which the parent must carry.
 */
using UnityEngine;

public class TriggerDisableTable : CollectableBase 
{
	public GameObject[] m_ObjectsToDisable;
	public bool m_TriggerIsForStart;
	public override void Init()
	{
		Debug.Log("TriggerDisableTable:Init");
		base.Init();
	}

	void Start()
	{
		this.Init();
	}

	override protected void ActionEnter(GameObject player) 
	{
		if(m_TriggerIsForStart)
		{
			for(int i = 0; i < m_ObjectsToDisable.Length; ++i)
			{
				m_ObjectsToDisable[i].SetActive(false);
			}
		}
		else
		{
			transform.parent.GetComponent<TriggerFinish>().ActivateIntroCharacters(true);
		}
	}
}
