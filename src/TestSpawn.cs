/*
 * Spawns a copy of Character as an AI runner after 0.2 s and then every Delay seconds. It uses
 * unscaled time, so a time scale of 0 does not stop it.
 */
using UnityEngine;

public class TestSpawn : MonoBehaviour
{
	public GameObject Character;
	public float Delay = 1.0f;

	private float wait = 0.2f;
	
	public void Update()
	{
		wait -= Time.unscaledDeltaTime;
	
		// A long frame can spawn several runners, since the loop keeps adding Delay until the wait
		// is positive again.
		while (wait < 0.0f)
		{
			wait += Delay;
			
			if (Character != null)
			{
				var runner = Instantiate(Character);
				
				var motor = runner.GetComponent<CustomCharacterMotor>();
								
				motor.m_Track = 0.0f;
				motor.SetApp(App.m_Instance);
				motor.DisableName();
				motor.SetAI(true);
				motor.Init();

				Animator anim = motor.GetAnimator();
				
				anim.SetBool("Sitting", false);
				anim.SetBool("StartRun", false);
				anim.SetBool("FallDownToChair", false);
				anim.SetTrigger("StandUp");
				
				// Each new runner ignores collisions with every object tagged Player at this
				// moment.
				foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player"))
				{
					Physics.IgnoreCollision(runner.GetComponent<Collider>(), player.GetComponent<Collider>());
				}
				
				runner.SetActive(true);
				
				motor.SetReady(true);
			}
		}
	}
}
