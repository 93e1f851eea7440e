/*
 * Slides in a connectivity notice. Its single button closes the notice, and closing asks the intro
 * controller, if present, to fade to black before the base class hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogNoInternetConnection : DialogSideTransitionComponentBase
{
	public override void Init()
	{
		FindDialog("NoInternetConnection", "DIALOGS/");
		FindUIElements();
		base.Init();
	}

	public override void ShowDialog(bool value)
	{
		if (value)
		{
			SimpleShowDialog(true);
			TransitionWindow(true);
		}
		else
		{
			if (AppIntroController.instance)
			{
				AppIntroController.instance.FadeToBlack(true, false);
			}

			base.ShowDialog(false);
		}
	}

	private void FindUIElements()
	{
		Button closeButton = m_Dialog.transform.Find("ButtonQuitApp").GetComponent<Button>();
		// Listeners are cleared first, so repeated Init calls do not stack close handlers.
		closeButton.onClick.RemoveAllListeners();
		closeButton.onClick.AddListener(() =>
		{
			Close();
		});
	}

	private void Close()
	{
		Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		ShowDialog(false);
	}
}
