/*
 * Controls the tutorial through one static instance that registers itself in OnEnable, and through
 * the PlayerPrefs integer "TutorialStateInLvlId". The value -1, which is also the default, keeps
 * the tutorial on, while 1 or more marks it finished. EnableOnLevel sets up the camera effect, the
 * help finger and the hint children for levels 0 and 1. Other code queries IsTutorialEnabled and
 * TrySetTimeScaleForTutorial. Most static methods dereference m_Instance, so an enabled instance
 * must exist.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelTutorial : MonoBehaviour
{
	public List<Transform> m_TapToJumpElements;
	public string[] m_TapToJumpElementCoinsNames;
	
	private static LevelTutorial m_Instance;
	private float m_TimeScaleInTutorial = 1.0f;	
	private bool m_TutorialEnabled = true;

	public static bool IsTutorialEnabled(int lvl = -1)
	{
		// A stored id of 1 or more means the tutorial ended in an earlier session. The first query
		// turns it off and hides its hints, and clearing m_TutorialEnabled keeps this from running again.
		if(PlayerPrefs.GetInt("TutorialStateInLvlId", -1) >= 1 && m_Instance != false && m_Instance.m_TutorialEnabled)
		{
			m_Instance.m_TutorialEnabled = false;
			App.m_Instance.Get<HUD>().DisableNavigationInTutorial(true);
			m_Instance.FinishTutorial();
		}
		
		if (m_Instance == false || m_Instance.m_TutorialEnabled ==  false)
		{
			return false;
		}
		else if(lvl == 0)
		{
			// Example: a stored 0 skips the switch-off above because it needs 1 or more. Here 0 is
			// not below 0, so level 0 reports false while other levels still report true.
			return PlayerPrefs.GetInt("TutorialStateInLvlId", -1) < 0; //order is fixed for tutorial
		}
		else
			return (m_Instance == false) ? false : m_Instance.m_TutorialEnabled;
	}

	public static void SetTutorialFinishedForLvl(int lvlId)
	{
		// Storing 0 or less only records the id, and the tutorial stays on.
		PlayerPrefs.SetInt("TutorialStateInLvlId", lvlId);
		if(lvlId >= 1)
		{
			m_Instance.m_TutorialEnabled = false;
			App.m_Instance.Get<HUD>().DisableNavigationInTutorial(true);
			m_Instance.FinishTutorial();
		}
	}

	public static float TrySetTimeScaleForTutorial(float currentTime)
	{
		// Returns the tutorial scale while the tutorial is on, and also on levels 0 to 2 after it
		// ends. Otherwise currentTime comes back unchanged.
		return (m_Instance == false || (IsTutorialEnabled() ==  false && App.m_Instance.Get<LevelGeneration>().GetLevelIndex() > 2)) ? 
			currentTime : m_Instance.m_TimeScaleInTutorial;
	}

	public static void SetTutorialEnabled(bool enabled = false)
	{
		if(m_Instance == false)
			return;

		if(enabled)
			PlayerPrefs.SetInt("TutorialStateInLvlId", -1);
		else
			PlayerPrefs.SetInt("TutorialStateInLvlId", 1);

		m_Instance.m_TutorialEnabled = enabled;

		// Only the hints collected by the last EnableOnLevel call are toggled.
		foreach(Transform tapToJumpElement in m_Instance.m_TapToJumpElements)
		{
			tapToJumpElement.gameObject.SetActive(enabled);
		}
	}

	public static void EnableOnMenu()
	{

	}

	public static void EnableOnLevel(int myLevelId = -1)
	{
		if(App.m_Instance != false)
		{
			int levelId = myLevelId;
			if(levelId < 0)
				levelId = App.m_Instance.Get<LevelGeneration>().GetLevelIndex();

			Debug.Log("levelId: " + levelId);

			switch(levelId)
			{
				case 0:
				{
					//set camera image effects	
					Camera.main.GetComponent<CameraBlur>().m_UseIOSPostEffects = false;
					Camera.main.GetComponent<CameraBlur>().Reset();
					m_Instance.m_TapToJumpElementCoinsNames = new string[]{"Offset_CoinJump0", "Offset_CoinJump1", "Offset_CoinJump2", "Offset_CoinJump3"};

					//set the targetFinger
					App.m_Instance.Get<DialogWorldSelection>().SetupTutorialHelpFinger(false);
					break;
				}
				case 1:
				{
					//set the targetFinger
					App.m_Instance.Get<DialogWorldSelection>().SetupTutorialHelpFinger(false);

					//set camera image effects	
					Camera.main.GetComponent<CameraBlur>().m_UseIOSPostEffects = false;
					Camera.main.GetComponent<CameraBlur>().Reset();
					m_Instance.m_TapToJumpElementCoinsNames = new string[]{"Offset_CoinDoubleJump0", "Offset_CoinDoubleJumpUp0"};
					break;
				}
				default:
				break;
			}

			// The dialogs are adjusted only while the tutorial is still on.
			if(LevelTutorial.IsTutorialEnabled())
			{
				App.m_Instance.Get<DialogFinish>().TryHideOrShowButtonsInTutorial(null, null);
				App.m_Instance.Get<DialogPause>().TryHideUIForTutorial();
			}

			m_Instance.m_TapToJumpElements = new List<Transform>();
			for(int index = 0; index < m_Instance.transform.childCount; index++)
			{
				// Example: for level 1, a child named "Lvl1_Jump" matches on its first four
				// characters, so it is kept as a hint. Non-matching children are hidden.
				if(m_Instance.transform.GetChild(index).name.Substring(0,4) == "Lvl" + levelId)
				{
					m_Instance.transform.GetChild(index).gameObject.SetActive((levelId == 0 || levelId == 1));
					m_Instance.m_TapToJumpElements.Add(m_Instance.transform.GetChild(index));
				}
				else
				{
					m_Instance.transform.GetChild(index).gameObject.SetActive(false);
				}
			}
		}

	}

	private void FinishTutorial()
	{
		App.m_Instance.Get<DialogFinish>().TryHideOrShowButtonsInTutorial(null, null);
		App.m_Instance.Get<DialogPause>().TryHideUIForTutorial();
		// Hides every child, not only the current level's hints.
		for(int index = 0; index < m_Instance.transform.childCount; index++)
		{
			m_Instance.transform.GetChild(index).gameObject.SetActive(false);
		}
	}

	void OnEnable()
	{
		// The last instance to be enabled is the one every static method uses.
		m_Instance = this;
	}
}
