/*
 * On entry stores a restart point one unit above this trigger in the player's motor, if it has
 * one.
 */
using UnityEngine;

public class TriggerRestartPosition : CollectableBase 
{

	public override void Init() 
	{
		base.Init();
	}
	
	override protected void ActionEnter(GameObject player) 
	{
		CustomCharacterMotor motor = player.GetComponent<CustomCharacterMotor>();
		if(motor != null)
		{
			motor.SetRestartPosition(this.transform.position + new Vector3(0.0f, 1, 0.0f)); 
		}
	}
}
