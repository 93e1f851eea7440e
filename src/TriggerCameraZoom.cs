/*
 * Init sizes the BoxCollider, if present, to m_ColliderSize; enter and exit do nothing here, and
 * m_ZoomValue is not read in this class.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TriggerCameraZoom : CollectableBase 
{
	public float m_ZoomValue = 1;
	public Vector3 m_ColliderSize = new Vector3(2, 3, 5);
	public override void Init()
	{
		base.Init();
		if(GetComponent<BoxCollider>() != null)
		{
			GetComponent<BoxCollider>().size = this.m_ColliderSize;
		}
	}
	
	override protected void ActionEnter(GameObject player) 
	{

	}

	override protected void ActionExit(GameObject player) 
	{

	}

}
