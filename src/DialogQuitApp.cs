/*
 * Shows a quit-confirmation dialog whose only wired button calls Application.Quit. Closing the
 * dialog asks AppIntroController to fade to black when an instance exists.
 */
using UnityEngine;

public class DialogQuitApp:DialogSideTransitionComponentBase
{
	public DialogQuitApp()
	{
	}
	
	public override void Init()
	{
		FindDialog("QuitApp", "DIALOGS/");
		FindUIElements();
		
		base.Init();
	}

	public override void ShowDialog(bool value)
	{
		if (value == true) {
			SimpleShowDialog (true);
			TransitionWindow (true, true, true);
		} else {
			// The intro controller is optional, so the fade is skipped when no instance is
			// present.
			if(AppIntroController.instance)
			{
				AppIntroController.instance.FadeToBlack(true, false);
			}
			base.ShowDialog (false);
		}
	}
	
	void FindUIElements()
	{
		UnityEngine.UI.Button btn = m_Dialog.transform.Find("ButtonQuitApp").GetComponent<UnityEngine.UI.Button>();
		btn.onClick.RemoveAllListeners();
		btn.onClick.AddListener(() => QuitApp());
	}
	
	void QuitApp ()
	{
		Debug.Log ("Application.Quit");
		Application.Quit ();
	}
}
