/*
 * Forwards Unity collision and trigger callbacks to externally set CollisionDel callbacks, passing
 * the other GameObject; a null callback is skipped. Enter events have separate callbacks, but
 * collision exit and trigger exit both use m_ExitAction.
 */
using UnityEngine;

public class CollisionDelegate : MonoBehaviour {
	
	private CollisionDel m_TriggerAction;
	private CollisionDel m_Action;
	private CollisionDel m_ExitAction;

	public bool m_IsTrigger;
	
	public void SetDelegate(CollisionDel del) 
	{
		m_Action = del;
	}
	
	public void SetTriggerDelegate(CollisionDel del) 
	{
		m_TriggerAction = del;
	}
	
	public void SetExitDelegate(CollisionDel del) 
	{
		m_ExitAction = del;
	}
	
	void OnCollisionEnter(Collision c) 
	{
		if( m_Action != null )
		{
			m_Action(c.gameObject);
		}
	}

	void OnCollisionExit(Collision c) 
	{
		if( m_ExitAction != null )
		{
			m_ExitAction(c.gameObject);
		}
	}

	void OnTriggerEnter(Collider c) 
	{
		if(m_TriggerAction != null)
		{
			m_TriggerAction(c.gameObject);
		}
	}

	void OnTriggerExit(Collider c) 
	{
		if(m_ExitAction != null)
		{
			m_ExitAction(c.gameObject);
		}
	}
}
