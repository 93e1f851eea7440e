/*
 * Slides a dialog horizontally with its TweenAnchorPosition between x = 0 and a hidden position
 * past the left edge. It also binds navigation buttons in the HUD and in several dialogs to open
 * the dialog. Hiding calls the base hide only after the slide-out ends, while showing calls the
 * base show immediately, and only when closeOthers is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DialogSideTransitionComponentBase : DialogComponentBase
{
	public void TransitionWindow(bool value, bool closeOthers = true, bool activateNavigation = true)
	{
		Get<Sounds>().PlaySound(SoundClips.DialogOpen);
		TweenAnchorPosition tap = m_Dialog.GetComponent<TweenAnchorPosition>();
		RectTransform rect = m_Dialog.GetComponent<RectTransform>();
		// Screen width in GUI units for a reference height of 1536. For example, a 2048×1536
		// screen gives 2048, and a 1000-wide dialog then gets the hidden x of -0.5 × (2048 + 1000)
		// = -1524.
		float realW = 1.0f * Screen.width / Screen.height * 1536;
		float guiW = m_Dialog.GetComponent<RectTransform>().sizeDelta.x;
		tap.from = value ? new Vector3(-0.5f * (realW + guiW), rect.anchoredPosition3D.y, rect.anchoredPosition3D.z) : new Vector3(0, rect.anchoredPosition3D.y, rect.anchoredPosition3D.z);
		tap.to = value ? new Vector3(0, rect.anchoredPosition3D.y, rect.anchoredPosition3D.z) : new Vector3(-0.5f * (realW + guiW), rect.anchoredPosition3D.y, rect.anchoredPosition3D.z);
		if (!value)
		{
			tap.Reset();
			tap.enabled = true;
			// The handler clears itself, so it runs once, for this slide-out only.
			tap.onFinished = delegate()
			{
				if (activateNavigation)
				{
					Get<HUD>().EnableNavigation(true);
				}

				m_HideNavigationOnNextShow = true;
				base.ShowDialog(false);
				tap.onFinished = null;
			};

			Get<HUD>().EnableHudButtons(!value);
		}
		else
		{
			tap.Reset();
			tap.enabled = true;

			if (activateNavigation)
			{
				Get<HUD>().EnableNavigation(false);
			}

			// Clears itself after the slide-in, so it cannot fire on a later tween.
			tap.onFinished = delegate()
			{
				tap.from = new Vector3(0, rect.anchoredPosition3D.y, rect.anchoredPosition3D.z);
				tap.onFinished = null;
			};

			if (closeOthers)
			{
				base.ShowDialog(value);
			}

			if (Get<Defaults>().IsNowAnyTutorialEnabled())
			{
				Defaults.SetTutorialNavigationCompleted(Get<Defaults>().m_CurrentNavigationTutorialMode);
			}
		}
	}

	/// <summary>
	/// Binds the same button name under the HUD path and under four dialogs, so this dialog can be
	/// opened from any of them. Every path must exist, because Transform.Find returns null
	/// otherwise.
	/// </summary>
	protected override void FindNavigation(string buttonName, string path = "HUD/Navigation/")
	{
		m_NavButton = m_GUI.transform.Find(path + buttonName).gameObject;
		ApplyButtonDelegate(path + buttonName);
		ApplyButtonDelegate("DIALOGS/Character/" + buttonName);
		ApplyButtonDelegate("DIALOGS/Collection/" + buttonName);
		ApplyButtonDelegate("DIALOGS/PowerUp/" + buttonName);
		ApplyButtonDelegate("DIALOGS/DailyTasks/" + buttonName);
	}

	/// <summary>
	/// Lets subclasses use the base binding instead of the override above.
	/// </summary>
	protected void FindNavigationBase(string buttonName, string path = "HUD/Navigation/")
	{
		base.FindNavigation(buttonName, path);
	}

	private void ApplyButtonDelegate(string name)
	{
		var go = m_GUI.transform.Find(name);
		Button button = go.GetComponent<Button>();
		EventTrigger et = go.GetComponent<EventTrigger>();
		// Click and pointer-down both open the dialog and play the click sound. Clearing the
		// listeners first keeps repeated bindings from stacking.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(() =>
		{
			ShowDialog(true);
			Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		});

		AddEventTrigger(et, () =>
		{
			ShowDialog(true);
			Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		}, EventTriggerType.PointerDown);
	}
}
