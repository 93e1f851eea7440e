/*
 * A one-shot punch hitbox set up by Setup with its creator, pull velocity and duration. Entry
 * ignores the creator, a used-up punch and unhittable motors. Otherwise it pulls the player,
 * spawns an effect, destroys its parent object and plays hit sounds.
 */
using UnityEngine;

public class TriggerPunch : CollectableBase 
{
	private bool m_IsUsedUp;

	private GameObject m_Creator;
	private Vector3 m_Velocity;
	private float m_Duration;


	public override void Init() 
	{
		base.Init();
		SetSoftCheck(true);
	}

	override protected void ActionEnter(GameObject player) 
	{
		if(player == m_Creator || m_IsUsedUp)
		{
			return;
		}
				
		CustomCharacterMotor motor = player.GetComponent<CustomCharacterMotor>();
		
		if(motor.IsUnhittable())
		{
			return;
		}

		motor.Pull(m_Velocity, m_Duration);
		App.m_Instance.Get<Prefabs>().SpawnEffect(PrefabEffect.Default, motor.transform.position, 1.0f);
		// The flag blocks a second hit before the deferred Destroy takes effect at the end of the
		// frame.
		m_IsUsedUp = true;
		Destroy(this.transform.parent.gameObject);
		App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.PunchBox, player.transform.position, 0);
		App.m_Instance.Get<Sounds>().PlayOuch(player);
	}

	public void Setup(GameObject creator, Vector3 velocity, float duration)
	{
		m_Creator = creator;
		m_Velocity = velocity;
		m_Duration = duration;
	}
}
