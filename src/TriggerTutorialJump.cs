/*
 * Tutorial zone that either slows time while the player is inside or checks for a jump there. In
 * slow-down mode, FixedUpdate eases Time.timeScale down by the m_SlowDownBy fraction over
 * m_slowDownDuration, and after the player leaves it ramps back up to the tutorial scale.
 * Otherwise it marks the zone once the player's first-jump flag is set while inside. On exit it
 * checks the zone's coin groups, found through the parent LevelTutorial, and shows and voices
 * praise on a sibling Reply label, stronger when all those coins were collected.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu (fileName = "TriggerTutorialJump.cs", menuName = "Scripts/Triggers/TriggerTutorialJump.cs")]
public class TriggerTutorialJump : CollectableBase
{    
	private void OnEnable()
	{
		// Initialises on every enable and hides the reply label again.
		base.Init();        
		SetSoftCheck(true);

		m_JumpDoneInArea = false;

		ResetJumpRateLabel();
	}

	public float m_slowDownDuration = 1.5f;
	public float m_SlowDownBy = 0.3f;
	public float m_SpeedUpAfterSlowSpeed = 0.75f;

	public bool m_PlayerInTriggerArea = false;
	public bool m_JumpDoneInArea = false;
	public bool m_OnlySlowDown = false;

	private float m_SlowDownDurationStart;

	private void ResetJumpRateLabel()
	{
		// Needs a sibling named Reply that carries a TweenScale.
		transform.parent.FindChild("Reply").gameObject.SetActive (false);
		transform.parent.FindChild("Reply").GetComponent<TweenScale> ().Reset ();
	}

	void FixedUpdate()
	{
		if (m_PlayerInTriggerArea)
		{
			if (m_OnlySlowDown)
			{
				// The base scale is fetched from the tutorial on every step.
				float startTimeScale = LevelTutorial.TrySetTimeScaleForTutorial(Time.timeScale);

				float timeFromSlowDownStart = Time.timeSinceLevelLoad - m_SlowDownDurationStart;
				if(timeFromSlowDownStart < m_slowDownDuration)
				{            		
					// Linear ramp: with base 1, m_SlowDownBy 0.3 and duration 1.5, the scale is 1
					// - 0.3 * 0.75 / 1.5 = 0.85 after 0.75 s, and it holds at 0.7 from 1.5 s on.
					Time.timeScale = startTimeScale - (startTimeScale * m_SlowDownBy * (timeFromSlowDownStart)     / m_slowDownDuration);            
				}
				else
				{            		
					Time.timeScale = startTimeScale - (startTimeScale * m_SlowDownBy * (1));                            
				}
			}
			else
			{
				CustomCharacterMotor mainPlayerMotor = App.m_Instance.Get<Prefabs>().GetMainPlayer().GetComponent<CustomCharacterMotor>();
				// Any step inside the zone that finds m_FirstJump set marks the jump as done.
				if (mainPlayerMotor.m_FirstJump == true)
					m_JumpDoneInArea = true;
			}
		}
		else
		{
			if (m_OnlySlowDown)
			{
				if(Time.timeScale < LevelTutorial.TrySetTimeScaleForTutorial (Time.timeScale) )
				{
					// Raises the scale by fixedDeltaTime times m_SpeedUpAfterSlowSpeed per step
					// without overshooting: 0.02 * 0.75 = 0.015, so going from 0.7 to 1 takes 20
					// steps.
					if(Time.timeScale + Time.fixedDeltaTime * m_SpeedUpAfterSlowSpeed < LevelTutorial.TrySetTimeScaleForTutorial (Time.timeScale) )
					{
						Time.timeScale += Time.fixedDeltaTime * m_SpeedUpAfterSlowSpeed;
					}
					else
						Time.timeScale = LevelTutorial.TrySetTimeScaleForTutorial (Time.timeScale);
				}
			}
		}
	}

	protected override void ActionEnter(GameObject player)
	{
		// Only the object tagged Player counts.
		if (player.tag != "Player") return;
		m_PlayerInTriggerArea = true;        

		ResetJumpRateLabel ();        

		// Start time of the slow-down ramp.
		if(m_OnlySlowDown)
			m_SlowDownDurationStart = Time.timeSinceLevelLoad;
	}

	protected override void ActionExit(GameObject player)
	{        
		if (player.tag != "Player") return;
		m_PlayerInTriggerArea = false;



		if (m_OnlySlowDown)
			Time.timeScale = LevelTutorial.TrySetTimeScaleForTutorial(Time.timeScale);

		if (m_JumpDoneInArea)
		{            
			// The grandparent must hold the LevelTutorial, and this zone's parent must be in its
			// m_TapToJumpElements, because the same index picks the coin group name.
			LevelTutorial tutorialController = transform.parent.parent.GetComponent<LevelTutorial>();

			int indexToJumpGroup = -1;

			for(int i = 0; i < tutorialController.m_TapToJumpElements.Count; i++)
			{        		
				if(tutorialController.m_TapToJumpElements[i] == transform.parent)
				{
					indexToJumpGroup = i;
					break;
				}
			}

			bool jumpedProperlyForCoinGrabbing = true;

			string nameToJumpGroup = tutorialController.m_TapToJumpElementCoinsNames[indexToJumpGroup];



			// An UpDown name covers two groups: the Up group is checked here, and the name is then
			// changed to the Down group for the check below.
			if(nameToJumpGroup.Contains("UpDown"))
			{
				Transform upCoinsGroup = App.m_Instance.Get<LevelGeneration>().transform.FindDeep(nameToJumpGroup.Replace("UpDown", "Up"));
				//now we have to check both up and down coins to see if the player jumped properly for both of them now
				if(upCoinsGroup)
				{
					//if no coins in that group, then it's not about coins, and play random animation
					jumpedProperlyForCoinGrabbing = upCoinsGroup.childCount == 0 || upCoinsGroup.GetComponent<CoinGroupHolder>().AllCoinsCollected();
				}

				nameToJumpGroup = nameToJumpGroup.Replace("UpDown", "Down");

				Debug.Log("Collected1:" + jumpedProperlyForCoinGrabbing);
			}


			Transform downCoinsGroup = App.m_Instance.Get<LevelGeneration>().transform.FindDeep(nameToJumpGroup);
			if (downCoinsGroup && jumpedProperlyForCoinGrabbing)
			{                
				// A group with no children counts as passed; otherwise every coin in it must be
				// collected. The Down check runs only if the Up check passed.
				jumpedProperlyForCoinGrabbing = downCoinsGroup.childCount == 0 || downCoinsGroup.GetComponent<CoinGroupHolder>().AllCoinsCollected();
			}


			// A pass gives Wow or Fantastic at random; otherwise the reply is Nice.
			if (jumpedProperlyForCoinGrabbing)
			{
				Debug.Log ("TALKING FROM TUTORIAL");
				if (Random.Range (0, 2) == 0)
				{
					transform.parent.FindChild ("Reply").GetComponent<Text> ().text = "Wow!";
					App.m_Instance.Get<Sounds>().PlaySound (SoundClips.Wow, 0.1f);
				}
				else 
				{
					transform.parent.FindChild ("Reply").GetComponent<Text> ().text = "Fantastic!";
					App.m_Instance.Get<Sounds>().PlaySound (SoundClips.Fantastic, 0.1f);
				}
			}
			else
			{
				transform.parent.FindChild ("Reply").GetComponent<Text> ().text = "Nice!";
				App.m_Instance.Get<Sounds>().PlaySound (SoundClips.Nice, 0.1f);
			}

			// Shows and animates the reply label.
			transform.parent.FindChild ("Reply").gameObject.SetActive (true);
			transform.parent.FindChild ("Reply").GetComponent<TweenScale> ().Play (true);



		}


	}
}
