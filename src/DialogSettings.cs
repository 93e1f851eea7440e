/*
 * Settings panel that toggles sound effects and music. The HUD button flips the panel open or
 * closed, and inside it each setting has an ON and an OFF button, of which exactly one is visible
 * to show the current state.
 */
using UnityEngine;

public class DialogSettings:DialogComponentBase
{

	Sounds m_Sounds;

	UnityEngine.UI.Button m_SoundON;
	UnityEngine.UI.Button m_SoundOFF;
	
	UnityEngine.UI.Button m_MusicON;
	UnityEngine.UI.Button m_MusicOFF;

	public DialogSettings()
	{
	}

	
	public override void Init()
	{
		FindNavigation("Settings", "HUD/");
		FindDialog("Settings/Buttons", "HUD/");
		m_Sounds = this.Get<Sounds>();
		FindButtons();
		
		// Starts the panel closed; this also calls the exit delegate once through ShowDialog.
		ShowDialog(false);	
	}

	/// <summary>
	/// Overridden so the navigation button toggles the panel using m_DialogOpened instead of only
	/// opening it.
	/// </summary>
	protected override void FindNavigation(string buttonName, string path = "HUD/Navigation/")
	{
		m_NavButton = m_GUI.transform.Find(path+buttonName).gameObject;
		UnityEngine.UI.Button b = m_NavButton.GetComponent<UnityEngine.UI.Button>();
		b.onClick.RemoveAllListeners();
		b.onClick.AddListener(() => {
							ShowDialog(!m_DialogOpened); 
							this.Get<Sounds>().PlaySound(SoundClips.ButtonClick);
							});
	}
	
	public override void ShowDialog(bool value)
	{
		// The flag is set first because the navigation handler reads it on the next press to
		// decide the direction.
		m_DialogOpened = value;
		
		if(value)
		{
			ReactivateButtons();
		}
		else
		{
			CallExitDelegate ();
		}
		
		m_Dialog.SetActive(value);
	}
	
	/// <summary>
	/// The ON and OFF buttons of each pair share one toggle handler, since only the visible one can
	/// be pressed.
	/// </summary>
	void FindButtons()
	{
		m_SoundON = m_Dialog.transform.Find("SoundsON").GetComponent<UnityEngine.UI.Button>();
		m_SoundON.onClick.RemoveAllListeners();
		m_SoundON.onClick.AddListener(() => ToggleSounds());

		m_SoundOFF = m_Dialog.transform.Find("SoundsOFF").GetComponent<UnityEngine.UI.Button>();
		m_SoundOFF.onClick.RemoveAllListeners();
		m_SoundOFF.onClick.AddListener(() => ToggleSounds());
		
		m_MusicON = m_Dialog.transform.Find("MusicON").GetComponent<UnityEngine.UI.Button>();
		m_MusicON.onClick.RemoveAllListeners();
		m_MusicON.onClick.AddListener(() => ToggleMusic());
		
		m_MusicOFF = m_Dialog.transform.Find("MusicOFF").GetComponent<UnityEngine.UI.Button>();
		m_MusicOFF.onClick.RemoveAllListeners();
		m_MusicOFF.onClick.AddListener(() => ToggleMusic());		
	}
	
	/// <summary>
	/// Reads the enabled flags from Sounds, so the visible buttons always reflect the stored
	/// settings, including after a toggle.
	/// </summary>
	void ReactivateButtons()
	{
		m_MusicOFF.gameObject.SetActive(!Sounds.IsMusicEnabled());
		m_MusicON.gameObject.SetActive(Sounds.IsMusicEnabled());
		m_SoundOFF.gameObject.SetActive(!Sounds.IsSoundsEnabled());
		m_SoundON.gameObject.SetActive(Sounds.IsSoundsEnabled());
	}
	
	void ToggleSounds()
	{
		this.Get<Sounds>().PlaySound(SoundClips.ButtonClick);

		m_Sounds.EnableSounds(!Sounds.IsSoundsEnabled());
		
		ReactivateButtons ();
	}
	
	void ToggleMusic()
	{
		this.Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		m_Sounds.EnableMusic(!Sounds.IsMusicEnabled());
		ReactivateButtons ();
	}
}
