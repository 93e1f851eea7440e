/*
 * Turns a runner by m_Angle when it crosses the centre of this trigger box. ActionEnter records
 * the runner and its heading, then FixedUpdate tracks its horizontal distance to the trigger each
 * physics step. Turn is called once CanTurn sees the runner close to the centre or moving away
 * while still heading within 15 degrees of the trigger. Turn snaps the runner onto the trigger's x
 * and z and passes the new direction to whichever motor type it has. ActionExit clears the state
 * and gives the tagged player a restart position.
 */
using UnityEngine;

//
// Main functionality: turn character in given direction after some steps
//
[CreateAssetMenu (fileName = "TriggerTurn.cs", menuName = "Scripts/Triggers/TriggerTurn.cs")]
public class TriggerTurn : CollectableBase
{
	private GameObject m_Player;

	private bool m_InTrigger;
	private GameObject m_StayingObject;
	private Rigidbody m_RigidBody;

	public Vector3 m_Size = Vector3.one;

	public float m_Angle;

	private bool m_Turned;
	private float m_EnteredAngle;
	private float m_LastDistance, m_CurrentDistance;

	public override void Init()
	{
		base.Init();
		SetSoftCheck(true);

		// Box size comes from m_Size when a BoxCollider is present.
		BoxCollider collider = GetComponent<BoxCollider>();
		if(collider != null)
			collider.size = m_Size;

		m_RigidBody = GetComponent<Rigidbody>();

		m_Turned = false;

		m_EnteredAngle = 0;
		m_LastDistance = 0;
		m_CurrentDistance = 0;
	}


	void FixedUpdate()
	{
		m_RigidBody.WakeUp();

		if (m_InTrigger && m_Player != null)
		{
			m_CurrentDistance = GetDistance(m_Player.transform.position);

			// A runner deactivated inside the trigger gets no exit event, so the exit delegate is
			// called by hand.
			if(!m_Player.activeSelf)
			{
				m_DelegateExit(m_Player);
				return;
			}

			if (this.CanTurn ())
			{
				m_Turned = true;
				Turn (m_Player);
			}
			// Stored after the check so CanTurn compares this step with the previous one.
			m_LastDistance = m_CurrentDistance;
		}
	}

	protected override void ActionEnter(GameObject player)
	{
		m_InTrigger = true;
		m_Player = player;


		// Both distances start equal, so the moving-away test cannot pass on the first step.
		m_LastDistance 		= GetDistance(player.transform.position);
		m_CurrentDistance 	= m_LastDistance;

		// Heading is read from the model of whichever runner component is present.
		if(player.GetComponent<CustomCharacterMotor>())
			m_EnteredAngle = player.GetComponent<CustomCharacterMotor>().GetModel().eulerAngles.y;

		if(player.GetComponent<RabbitRunner>())
			m_EnteredAngle = player.GetComponent<RabbitRunner>().GetModel().eulerAngles.y;
	}

	protected override void ActionStay(GameObject player)
	{
	}

	protected override void ActionExit(GameObject player)
	{
		m_Player = null;
		m_InTrigger = false;
		// Only the tagged player gets a restart position, set to where its motor currently is.
		if (player.CompareTag("Player"))
		{
			Vector3 restartPos = player.GetComponent<CustomCharacterMotor>().m_CurrentPosition;
			player.GetComponent<CustomCharacterMotor>().SetRestartPosition(restartPos);
		}

		m_StayingObject = null;
		m_Turned = false;
	}

	void OnTriggerStay(Collider c)
	{        
		// Forwards stay events from the player, and with soft check also from TriggerCheck
		// colliders, remembering the object; the trigger is recycled when m_NeedDeactivation is
		// set.
		if (m_SoftCheck == false)
		{
			if (c.CompareTag("Player"))
			{
				m_StayingObject = c.gameObject;
				m_DelegateStay(c.gameObject);

				if (m_NeedDeactivation)
				{
					transform.Recycle();
				}
			}
		}
		else
		{
			if (c.CompareTag("TriggerCheck") || c.CompareTag("Player"))
			{
				m_StayingObject = c.gameObject;
				m_DelegateStay(c.gameObject);

				if (m_NeedDeactivation)
				{
					transform.Recycle();
				}
			}
		}
	}

	float GetDistance(Vector3 pos)
	{
		// Measured on the x/z plane only, so height does not affect when the turn fires.
		Vector2 turnPos = new Vector2(transform.position.x, transform.position.z);
		Vector2 playerPos = new Vector2(pos.x, pos.z);			


		return Vector2.Distance(turnPos, playerPos);		
	}

	void Turn(GameObject player)
	{
		// Set correct height
		player.transform.position = new Vector3(transform.position.x, player.transform.position.y, transform.position.z);

		CustomCharacterMotor motor = player.GetComponent<CustomCharacterMotor>();
		if (motor)
			motor.RotateDirection(m_Angle, transform.position, transform.position + Quaternion.Euler (0, m_Angle, 0) * transform.forward * 100000);

		RabbitRunner runner = player.GetComponent<RabbitRunner>();
		if(runner)
			runner.RotateDirection(m_Angle, transform.position, transform.position + Quaternion.Euler (0, m_Angle, 0) * transform.forward * 100000);
	}

	bool CanTurn()
	{
		float diffAngle = 0.0f;

		// Example: an entered heading of 92 against a trigger yaw of 90 gives 2, so the turn fires
		// once the distance drops below 0.45 or grows since the last step; m_Turned blocks repeats
		// until exit.
		diffAngle = Mathf.DeltaAngle(m_EnteredAngle, transform.eulerAngles.y);
		diffAngle = Mathf.Abs(diffAngle);

		return  (diffAngle < 15.0f) && (m_CurrentDistance < 0.45f || m_CurrentDistance > m_LastDistance) && !m_Turned;
	} 

}
