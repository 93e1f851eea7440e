/*
 * Pauses gameplay by holding Time.timeScale at zero, setting it in ShowDialog and re-applying it
 * every frame while m_DialogOpened holds. Resume and Exit clear the flag, hide the dialog and ramp
 * time back up. Menu logs the level as aborted and loads the menu after a fade and an
 * interstitial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogPause : DialogSideTransitionComponentBase
{
	public override void Init()
	{
		FindDialog("Pause", "DIALOGS/");
		FindButtons();
	}

	/// <summary>
	/// Time scale is zeroed on both show and hide. Callers that hide must clear m_DialogOpened
	/// first and raise the scale afterwards, as ContinuePlaying and GoToMenu do.
	/// </summary>
	public override void ShowDialog(bool value)
	{
		TransitionWindow(value, false, false);
		if (value)
		{
			base.ShowDialog(value);
		}

		Time.timeScale = 0f;
	}

	public void TryHideUIForTutorial()
	{
		int curLevelIndex = App.m_Instance.Get<LevelGeneration>().GetLevelIndex();
		var menuObject = m_Dialog.transform.Find("Menu").gameObject;
		// Hides the Menu button only in levels with index 0 or 1, and only while their tutorial is
		// on.
		if (LevelTutorial.IsTutorialEnabled(curLevelIndex) && curLevelIndex <= 1)
		{
			menuObject.SetActive(false);
		}
		else
		{
			menuObject.SetActive(true);
		}
	}

	private void Update()
	{
		if (m_DialogOpened)
		{
			Time.timeScale = 0f;
		}
	}

	private void FindButtons()
	{
		Button menuButton = m_Dialog.transform.Find("Menu").GetComponent<Button>();
		menuButton.onClick.RemoveAllListeners();
		menuButton.onClick.AddListener(() =>
		{
			GoToMenu();
		});

		Button resume = m_Dialog.transform.Find("ContinuePlaying").GetComponent<Button>();
		resume.onClick.RemoveAllListeners();
		resume.onClick.AddListener(() =>
		{
			ContinuePlaying();
		});

		Button exit = m_Dialog.transform.Find("Exit").GetComponent<Button>();
		exit.onClick.RemoveAllListeners();
		exit.onClick.AddListener(() =>
		{
			ContinuePlaying();
		});
	}

	private IEnumerator FadeInTimeScale()
	{
		// Steps by 0.1 toward the current mode's scale and clamps at the target. For example, a
		// target of 0.85 goes 0.1 … 0.8, then 0.85. WaitForSeconds counts scaled time, so the
		// early waits are longer in real time.
		var currScale = Get<Levels>().IsPlayingEndless() ? Get<EndlessGeneration>().GetTimeScale() : Get<LevelGeneration>().GetTimeScale();
		while (Time.timeScale < currScale)
		{
			Time.timeScale += 0.1f;
			if (Time.timeScale > currScale)
			{
				Time.timeScale = currScale;
			}

			yield return new WaitForSeconds(0.1f);
		}
	}

	public void GoToMenu()
	{
		var args = new Dictionary<string, string>
		{
			{ "Revives", Get<DialogFail>().GetNumbOfRevivesInLevel().ToString() },
			{ "Level_end", "Abort" }
		};

		TabTale.Plugins.PSDK.PsdkSingleton<PSDKWrapper>.Instance.LogTimedEventEnd(App.m_Instance.Get<LevelGeneration>().GetLevelName(true) + "_Duration", args);
		m_DialogOpened = false;
		Get<Sounds>().PlaySound(SoundClips.ButtonClose);
		ShowDialog(false);
		Get<Prefabs>().UnreadyPlayers();
		// Normal speed is restored before fading, because the pause left the time scale at zero.
		Time.timeScale = 1f;
		GUIFader gf = Get<GUIFader>();
		gf.SetFadeToBlack();
		gf.SetFadeEndDelegate(() =>
		{
			PSDKWrapper.TryShowInterstitialAndLoadLevel(() =>
			{
				m_App.LoadMenu(Defaults.NavigationOrder.Nothing);
				Get<GUIFader>().SetFadeToAlpha();
			});
		});
	}

	public void ContinuePlaying()
	{
		m_DialogOpened = false;
		Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		ShowDialog(false);
		StartCoroutine(FadeInTimeScale());
	}
}
