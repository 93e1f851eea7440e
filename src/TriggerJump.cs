/*
 * A jump pad. Init turns on soft checking, caches the first child Renderer and clears m_Triggered.
 * While that renderer is visible, Update plays "Before Jump" on Flower05 the first time any player
 * comes within 15 units. Reset clears the flag and returns the jelly to "Idle". On entry it plays
 * a sound when App exists, launches the player upward at m_Velocity and briefly disables controls.
 * It then plays "Jump" on whichever of Flower05 and jelly exist.
 */
using UnityEngine;

public class TriggerJump : CollectableBase 
{
	public float m_Velocity = 18.0f;
	private Renderer m_Renderer;
	private bool m_Triggered;

	public override void Init() 
	{
		base.Init();
		SetSoftCheck(true);
		m_Renderer = transform.GetComponentInChildren<Renderer>();
		m_Triggered = false;
	}

	void Update()
	{
		if(m_Renderer != null)
		{
			if(m_Renderer.isVisible)
			{
				for(int i = 0; i < App.m_Instance.Get<Prefabs>().GetMaxPlayers(); ++i)
				{
					GameObject player = App.m_Instance.Get<Prefabs>().GetPlayer(i);
					if (player == null)
						continue;

					CustomCharacterMotor motor = player.GetComponent<CustomCharacterMotor>();
					if(Vector3.Distance(motor.transform.position, this.transform.position) < 15.0f)
					{
						// The flag stops the anticipation animation from restarting every frame;
						// only Init and Reset clear it.
						if(!m_Triggered)
						{
							if(transform.Find("Flower05") != null)
							{
								transform.Find("Flower05").GetComponent<Animation>().Play("Before Jump");
							}
							m_Triggered = true;
						}
					}
				}
			}
		}
	}

	public void Reset()
	{
		m_Triggered = false;
		if(transform.Find("jelly") != null)
		{
			transform.Find("jelly").GetComponent<Animation>().Play("Idle");
		}
	}

	override protected void ActionEnter(GameObject player) 
	{
		if(App.m_Instance != null)
		{
			App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.JumpMushroomCake, player.transform.position, 0);
		}
		player.GetComponent<CustomCharacterMotor>().Jump(new Vector3(0.0f, m_Velocity, 0.0f));
		player.GetComponent<CustomCharacterMotor>().SetDisableControlls(true, 0.1f);
		if(transform.Find("Flower05") != null)
		{
			transform.Find("Flower05").GetComponent<Animation>().Play("Jump");
		}
		if(transform.Find("jelly") != null)
		{
			transform.Find("jelly").GetComponent<Animation>().Play("Jump");
		}
	}
}
