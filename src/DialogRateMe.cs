/*
 * Shows a rate prompt only before the configured levels and only until the player opts out, with
 * the choice stored in PlayerPrefs under "RateDontAskAgain". The game is paused while the prompt
 * is open. Pressing Rate opens the store page, and when the app resumes afterwards, the prompt
 * closes and never asks again.
 */
using UnityEngine;
using System.Linq;
using TabTale.Plugins.PSDK;

public class DialogRateMe:DialogSideTransitionComponentBase
{
	/// <summary>
	/// Level numbers as strings from the PSDK game level data, compared against the next level's
	/// number.
	/// </summary>
	string[] m_ShowDialogBeforeLevels;
	/// <summary>
	/// Set when the store page is opened; OnApplicationPause uses it to tell a return from the
	/// store apart from other resumes.
	/// </summary>
	bool m_UrlWasCalled;
	
	public DialogRateMe()
	{
	}
	
	public override void Init()
	{
		FindDialog("RateMe", "DIALOGS/");
		FindUIElements();
		
		base.Init();

		if(PSDKWrapper.GameLevelData != null && PSDKWrapper.GameLevelData.ContainsKey("RateDialogAfterLevel") )
		{
			m_ShowDialogBeforeLevels = PSDKWrapper.GetGameLevelData("RateDialogAfterLevel");
		}
	}
	
	/// <summary>
	/// Clears the opt-out and adds the upcoming level number to the list, so ShouldShowRateDialog
	/// passes and the prompt appears.
	/// </summary>
	public void DebugShowForce()
	{
		PlayerPrefs.SetInt("RateDontAskAgain", 0);
		var levels = (m_ShowDialogBeforeLevels ?? new string[0]).ToList();
		levels.Add((this.Get<LevelGeneration>().GetLevelIndex() + 1).ToString());
		m_ShowDialogBeforeLevels = levels.ToArray();
		ShowDialog(true);
	}

	
	public override void ShowDialog(bool value)
	{
		if(value && !ShouldShowRateDialog()) //To prevent dialog obj to be open, when it doesn't con. 
		{
			return;
		}

		// The early return above runs before this line, so a blocked prompt leaves timeScale
		// untouched; otherwise opening freezes game time and closing restores it to 1.
		Time.timeScale = value?0:1;

		if(!value && IsOpened () && GetDialogObject().activeInHierarchy)
		{
			TransitionWindow(false, true, true);
		}else if(value)
		{
			m_UrlWasCalled = false;
			TransitionWindow(true, false, true);
			SimpleShowDialog(true);
		}else{
			base.ShowDialog(value);
		}

	}


	/// <summary>
	/// Returns true only when the player has not opted out and the next level number is in the
	/// list. Example: level index 4 gives "5", which must appear in the configured entries.
	/// </summary>
	public bool ShouldShowRateDialog()
	{
		bool shouldShow = PlayerPrefs.GetInt("RateDontAskAgain", 0) == 0;
		if(shouldShow)
		{
			// Loads the configuration here when Init found no entry.
			if(m_ShowDialogBeforeLevels == null)
			{
				m_ShowDialogBeforeLevels = PSDKWrapper.GetGameLevelData("RateDialogAfterLevel");
			}
			shouldShow = m_ShowDialogBeforeLevels.Any(t => t == (this.Get<LevelGeneration>().GetLevelIndex() + 1).ToString());
		}

		return shouldShow;
	}
	
	void FindUIElements()
	{
		UnityEngine.UI.Button btn1 = m_Dialog.transform.Find("ButtonLater").GetComponent<UnityEngine.UI.Button>();
		btn1.onClick.RemoveAllListeners();
		btn1.onClick.AddListener(() => AskLater());
		
		UnityEngine.UI.Button btn2 = m_Dialog.transform.Find("ButtonRate").GetComponent<UnityEngine.UI.Button>();
		btn2.onClick.RemoveAllListeners();
		btn2.onClick.AddListener(() => RateNow());
		
		UnityEngine.UI.Button btn3 = m_Dialog.transform.Find("ButtonDontAsk").GetComponent<UnityEngine.UI.Button>();
		btn3.onClick.RemoveAllListeners();
		btn3.onClick.AddListener(() => ToggleDontAskMeAgain());
	}
	
	void ToggleDontAskMeAgain()
	{
		this.Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		
		Transform check = m_Dialog.transform.Find("ButtonDontAsk/Checked");
		// The checkmark's active state is the only record of the toggle, so it and the stored
		// preference are flipped together.
		if(check.gameObject.activeSelf == true)
		{
			check.gameObject.SetActive(false);
			SetDontAskAgain(false);
		}else{
			check.gameObject.SetActive(true);
			SetDontAskAgain();
		}
	}
	
	void AskLater()
	{
		this.Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		ShowDialog(false);
	}
	
	void RateNow()
	{
		this.Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		ShowRateSystemDialog();

	}
	
	/// <summary>
	/// Unity calls this on pause and resume; a resume after RateNow closes the prompt and stores
	/// the opt-out.
	/// </summary>
	void OnApplicationPause(bool paused) 
	{
		if(!paused && m_UrlWasCalled)
		{
			ShowDialog(false);
			SetDontAskAgain();
		}
	}

	void ShowRateSystemDialog()
	{
		m_UrlWasCalled = true;
		Application.OpenURL ("market://details?id=com.example.app");
	}
	
	void SetDontAskAgain(bool dontAsk = true)
	{
		PlayerPrefs.SetInt("RateDontAskAgain", dontAsk?1:0);
	}
}
