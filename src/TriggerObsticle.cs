/*
 * A fall trigger that calls Fail(true) on any player with a motor. If the motor is ready and App
 * exists, it first plays the falling narration. It also logs a hole failure with the level and
 * segment names.
 */
using UnityEngine;

public class TriggerObsticle : CollectableBase 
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
			if(motor.IsReady() && App.m_Instance != null)
			{
				App.m_Instance.Get<Sounds>().PlayNarration(Narrations.Falling, motor.GetCharacterId(), 0.0f);
				PSDKWrapper.Instance.LogNonTimedEvent("Level_Fail_by_Hole", "Level", App.m_Instance.Get<LevelGeneration>().GetLevelName(false));
				PSDKWrapper.Instance.LogNonTimedEvent("Level_Fail_by_Hole", "Segment_Id", DebugCurrentPlatform.m_Instance.GetCurrentSegmentName());
			}
			motor.Fail(true);
		}
	}
}
