/*
 * Initializes itself in Start; on entry plays the first child's Animation and, with even odds, one
 * of two bridge sounds at the player.
 */
using UnityEngine;

public class TriggerBridge : CollectableBase 
{
	void Start()
	{
		this.Init();
	}
	
	override protected void ActionEnter(GameObject player) 
	{
		transform.GetChild(0).GetComponent<Animation>().Play();

		SoundClips bridgeSound = Random.value < 0.5f ? SoundClips.WoodenBridge1 : SoundClips.WoodenBridge2;
		App.m_Instance.Get<Sounds>().PlaySoundAt(bridgeSound, player.transform.position, 0);
	}
}
