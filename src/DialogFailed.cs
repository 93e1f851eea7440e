/*
 * Runs the level-failed dialog: opening it takes one life through DialogLives, fills the before
 * and after health labels and the level title, shows only the selected character's model, and
 * closes the level's analytics timing. Init must run first, because it locates the dialog, caches
 * every label used later and wires the Menu and Replay buttons. While the dialog is open, Update
 * rewrites the lives count and refill timer every frame. Replay reloads the level behind a fade
 * while health is non-zero; otherwise it opens the lives dialog and blocks this dialog's buttons
 * until that dialog exits.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TabTale.Plugins.PSDK;

public class DialogFailed : DialogComponentBase
{
	#region members
	Text m_LivesCount;
	Text m_LivesTimer;
	Text m_CurrentHealth;
	Text m_LastHealth;
	Text m_Title;
	GameObject m_Fader;
	#endregion

	#region implementation
	
	public override void Init()
	{
		FindDialog("Failed", "DIALOGS/");
		FindUIElements();
	}
	
	public override void ShowDialog(bool value)
	{
		base.ShowDialog(value);
		if (value)
		{
			EnableButtons(true);
			FailLevel();
			Get<Sounds>().PlaySound(SoundClips.HeartBreak, 0.7f);
			Get<Sounds>().PlayMusic(MusicClips.FailedMusic);
			// The game music call takes the failed clip's length in seconds as its second
			// argument, the same way DialogFinish passes a delay before menu music.
			float length = (Get<Sounds>().GetClipMusic(MusicClips.FailedMusic)).length;
			Get<Sounds>().PlayMusic(MusicClips.GameMusic, length);
		}
	}
	
	public void EnableButtons(bool value)
	{
		// The half fader is active exactly when the buttons are disabled, so passing false shows
		// it over the dialog.
		m_Fader.SetActive(!value);
	}
	
	void Update()
	{
		if (m_DialogOpened)
		{
			RefreshHealthCount ();
		}
	}
	
	void RefreshHealthCount ()
	{
		m_LivesCount.text = Get<DialogLives>().GetCurrentHealth().ToString();
		m_CurrentHealth.text = Get<DialogLives>().GetCurrentHealth().ToString();
		m_LivesTimer.text = Get<DialogLives>().GetTimeleft();
	}
	
	void FailLevel()
	{
		PSDKWrapper.Instance.AddBreadCrumb(App.m_Instance.Get<LevelGeneration>().GetLevelName(false)+"_Start -> LevelFailed");

		// The timestamp is refreshed only when health is still full, before the life is taken
		// below, so it is reset only when leaving full health.
		if (Get<DialogLives>().IsFullHealth())
		{
			Get<DialogLives>().UpdateTimeStamp();
		}
		Get<Defaults>().SetLastLevelFailedTime();
		// The order matters: the before label is written before AddHealth(-1) and the after label
		// after it, e.g. 5 then 4.
		m_LastHealth.text = Get<DialogLives>().GetCurrentHealth().ToString();
		Get<DialogLives>().AddHealth(-1);
		m_CurrentHealth.text = Get<DialogLives>().GetCurrentHealth().ToString();
		// The level index is zero-based, so index 0 is shown as "Level 1".
		m_Title.text = "Level " + (Get<LevelGeneration>().GetLevelIndex() + 1).ToString();
		string charID = Get<DialogCharacterSelection>().GetCurrentCharacterID();
		for (int index = 0; index < Constants.m_PlayerCount; index++)
		{
			// Each player prefab needs a matching child under Characters; Find returns null
			// otherwise and the next line throws.
			Transform character = m_Dialog.transform.Find ("Characters/" + Get<Prefabs>().m_Players[index].name);
			character.gameObject.SetActive (character.name == charID);
		}

		var parameters = new Dictionary<string, string>()
		{
			{"Revives", Get<DialogFail>().GetNumbOfRevivesInLevel().ToString()},
			{"Level_end", "Failed"}
		};
		PSDKWrapper.Instance.LogTimedEventEnd(App.m_Instance.Get<LevelGeneration>().GetLevelName(true)+"_Duration", parameters);
		PSDKWrapper.Instance.ClearAllBreradCrumbs();
	}
	
	void FindUIElements()
	{
		m_Fader = m_Dialog.transform.Find ("HalfFader").gameObject;
		m_CurrentHealth = m_Dialog.transform.Find ("Heart/CurrentCount").GetComponent<Text> ();
		m_LastHealth = m_Dialog.transform.Find ("Heart/BeforeCount").GetComponent<Text> ();
		m_LivesCount = m_Dialog.transform.Find ("Health/Count").GetComponent<Text> ();
		m_LivesTimer = m_Dialog.transform.Find ("Health/Text").GetComponent<Text> ();
		m_Title = m_Dialog.transform.Find ("Title").GetComponent<Text> ();
		Button menuBtn = m_Dialog.transform.Find ("Menu").GetComponent<Button>();
		// Listeners are cleared first so that calling Init again does not stack duplicate
		// handlers.
		menuBtn.onClick.RemoveAllListeners();
		menuBtn.onClick.AddListener(() =>
		                            {
			                        	GoToMenu();
		                            }
		);
		Button replayBtn = m_Dialog.transform.Find ("Replay").GetComponent<Button>(); 
		replayBtn.onClick.RemoveAllListeners();
		replayBtn.onClick.AddListener(() =>
		                            {
			                        	RestartLevel();                              }
		);
	}
	
	public void GoToMenu()
	{
		Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		GUIFader fader = Get<GUIFader>();
		fader.SetFadeToBlack();
		fader.SetFadeEndDelegate(() =>
		                         {
			PSDKWrapper.TryShowInterstitialAndLoadLevel(()=>
		                       {
				m_App.LoadMenu(Defaults.NavigationOrder.Nothing);
			});
		});
	}
	
	void RestartLevel()
	{
		Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		// Only a health of exactly zero sends the player to the lives dialog instead of replaying.
		if (Get<DialogLives>().GetCurrentHealth () != 0)
		{
			GUIFader fader = Get<GUIFader>();
			fader.SetFadeToBlack();	
			fader.SetFadeEndDelegate(() =>
			                         {
				int currentLevel = Get<LevelGeneration>().GetLevelIndex();
				
				PSDKWrapper.TryShowInterstitialAndLoadLevel(()=>
				                                            {
					m_App.LoadLevel(currentLevel);
				});		
			});
		}
		else
		{
			EnableButtons(false);
			Get<DialogLives>().ShowDialog(true, false);
			Get<DialogLives>().SetExitDelegate(() =>
			                                   {
				EnableButtons(true);
			});
		}
	}
	
	#endregion
}
