/*
 * A one-use trap: when a hittable player other than its creator enters, it plays the close and
 * ouch sounds, stuns that player for the set duration, spawns an effect and destroys its parent
 * object. Setup records the creator and the duration and plays the placing sound.
 */
using UnityEngine;

//
// Main functionality: sets trap. 
// Player touches -> player stunned
// 
[CreateAssetMenu (fileName = "TriggerTrap.cs", menuName = "Scripts/Triggers/TriggerTrap.cs")]
public class TriggerTrap : CollectableBase
{
	private bool m_IsUsedUp;

	private GameObject m_Creator;
	private float m_StunDuration = 1.0f;

	public override void Init()
	{
		base.Init();
		SetSoftCheck(true);
	}

	protected override void ActionEnter(GameObject player)
	{
		// The creator cannot trigger its own trap, and m_IsUsedUp blocks a second entry before the
		// deferred Destroy takes effect.
		if (player == m_Creator || m_IsUsedUp)
			return;

		CustomCharacterMotor playerMotor = player.GetComponent<CustomCharacterMotor>();                
		// Unhittable players pass through without using the trap up.
		if (playerMotor.IsUnhittable()) return;

		App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.BearTrapClose, player.transform.position, 0.0f);
		App.m_Instance.Get<Sounds>().PlayOuch(player);

		playerMotor.Stun(m_StunDuration);
		App.m_Instance.Get<Prefabs>().SpawnEffect(PrefabEffect.Default, playerMotor.transform.position, 1f );
		m_IsUsedUp = true;

		Destroy(transform.parent.gameObject);
	}

	public void Setup(GameObject creator, float stunDuration)
	{        
		m_Creator = creator;
		m_StunDuration = stunDuration; 

		App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.BearTrapPlace, creator.transform.position, 0.0f);
	}

}
