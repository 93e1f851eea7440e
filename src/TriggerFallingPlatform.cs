/*
 * A platform whose first child holds a Rigidbody. RestartPlatform makes it kinematic, without
 * gravity, at local origin with zero velocity, and plays "Idle". Entry turns on gravity and
 * physics and plays "Fall". Init caches the Rigidbody before RestartPlatform needs it, and
 * OnDisable resets the platform so a reused one starts in place.
 */
using UnityEngine;

public class TriggerFallingPlatform : CollectableBase 
{
	private Rigidbody m_RigidBody;
	public void RestartPlatform()
	{
		m_RigidBody.useGravity = false;
		m_RigidBody.isKinematic = true;
		m_RigidBody.velocity = Vector3.zero;
		m_RigidBody.transform.localPosition = Vector3.zero;
		// The animation is looked up only when the hierarchy has exactly one child with exactly
		// one grandchild.
		if(transform.childCount == 1 && transform.GetChild(0).childCount == 1)
		{
			Animation animation = transform.GetChild(0).GetChild(0).GetComponent<Animation>();
			if(animation != null)
			{
				animation.Play("Idle");
			}
		}
	}

	public override void Init()
	{
		base.Init();
		m_RigidBody = transform.GetChild(0).GetComponent<Rigidbody>();
		RestartPlatform();
	}
	
	override protected void ActionEnter(GameObject player) 
	{
		m_RigidBody.useGravity = true;
		m_RigidBody.isKinematic = false;
		if(transform.childCount == 1 && transform.GetChild(0).childCount == 1)
		{
			Animation animation = transform.GetChild(0).GetChild(0).GetComponent<Animation>();
			if(animation != null)
			{
				animation.Play("Fall");
			}
		}
	}

	void OnDisable()
	{
		RestartPlatform();
	}
}
