/*
 * Base for UI dialogs: a subclass's Init locates its dialog, navigation button and scroll object
 * by hierarchy path under m_GUI, then base Init finds the dialog's Exit child, wires it to close
 * the dialog and hides it. Because of that order, FindDialog must run before base.Init. ShowDialog
 * coordinates the HUD on each change: opening hides every other open dialog except
 * DialogWorldSelection, and closing runs a one-shot exit delegate that other dialogs use to send
 * the player back. SimpleShowDialog toggles visibility without those side effects.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;

public class DialogComponentBase : MainComponent
{
    /// <summary>
    /// When set, the next close leaves HUD navigation disabled; ShowDialog clears it on every call.
    /// </summary>
    protected bool m_HideNavigationOnNextShow = false;
    protected bool m_DialogOpened;
    protected GameObject m_CloseButton;
    protected GameObject m_NavButton;
    protected GameObject m_Dialog;
    protected GameObject m_ScrollObject;
    protected VoidDelegate m_ExitDelegate;
    protected bool m_NotificationEnabled;
    protected int m_NotificationIndex;

    #region Public Methods
    public override void Init()
    {
 	    FindCloseButton();        

        SimpleShowDialog(false);
    }

    protected virtual void FindNavigation(string buttonName, string path = "HUD/Navigation/")
    {
        m_NavButton = m_GUI.transform.Find(path + buttonName).gameObject;

        Button b = m_NavButton.GetComponent<Button>();
        b.onClick.RemoveAllListeners();
        b.onClick.AddListener(() => 
        {
            ShowDialog(true);
            Get<Sounds>().PlaySound(SoundClips.ButtonClick);
        });        
    }

    protected void FindDialog(string dialogName, string path = "DIALOGS/")
    {
        m_Dialog = m_GUI.transform.Find(path + dialogName).gameObject;
    }

    protected void FindScrollObject(string objectName)
    {
        m_ScrollObject = m_Dialog.transform.Find(objectName).gameObject;
    }

    protected void AddEventTrigger(EventTrigger et, UnityEngine.Events.UnityAction action,  EventTriggerType triggerType)
    {        
        EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
        // The event data is discarded, since the wrapped action takes no arguments.
        trigger.AddListener((eventData) => {
            action();
        });

        EventTrigger.Entry entry = new EventTrigger.Entry
        {
            callback = trigger,
            eventID = triggerType
        };

        et.triggers.Add(entry);        
    }

    #endregion Public Methods

    #region Private Methods

    private void FindCloseButton()
    {
        m_CloseButton = m_Dialog.transform.Find("Exit").gameObject;        

        Button b = m_CloseButton.GetComponent<Button>();
        b.onClick.RemoveAllListeners();        
        b.onClick.AddListener(() => 
        {
            ShowDialog(false);   
            Get<Sounds>().PlaySound(SoundClips.ButtonClose);
        });
    }

    #endregion Private Methods
    #region Public Methods

    public virtual void ShowDialog(bool value)
    {        
        // Navigation is restored on close only outside active level play.
        if (!value && !Get<Levels>().IsPlaying() && !m_HideNavigationOnNextShow)
        {
            Get<HUD>().EnableNavigation(true);            
        }
        m_HideNavigationOnNextShow = false;
        // HUD buttons are disabled while a dialog opens and enabled again when it closes.
        Get<HUD>().EnableHudButtons(!value);


        if (value)
        {
            // Passing false excludes this dialog, so only the others are force-closed.
            DeactivateAll(!value);
        }
        else
        {
            // Runs before the dialog is hidden; CallExitDelegate clears the delegate afterwards so
            // it fires once.
            CallExitDelegate();
        }

        SimpleShowDialog(value);
    }

    public void SimpleShowDialog(bool value)
    {
        // Sets state only; DeactivateAll relies on this to close other dialogs without running
        // their exit delegates or HUD changes.
        m_DialogOpened = value;
        m_Dialog.SetActive(value);
    }

    public void ScrollToNotableContent()
    {
        ScrollRect scroll = m_ScrollObject.GetComponent<ScrollRect>();
        // The count is the number of content children minus one, because a normalized position of
        // 1 is the last child. With 5 children and notification index 2, the position is 2/4 =
        // 0.5. A single child leaves nothing to scroll, so the position stays 0.
        int count = m_ScrollObject.transform.GetChild(0).childCount-1;
        scroll.horizontalNormalizedPosition = count > 0 ? 1f * (m_NotificationEnabled ? m_NotificationIndex : 0) / count : 0f;
    }

    public void SetExitDelegate(VoidDelegate del) { m_ExitDelegate = del; }

    public void SetNotificationEnabled(bool value, int index = 0) { m_NotificationEnabled = value; m_NotificationIndex = index; }

    public void CallExitDelegate() { if (m_ExitDelegate != null) { m_ExitDelegate(); m_ExitDelegate = null; } }

    public void DeactivateAll(bool includeself = true)
    {
        // Walks every registered app component and closes each opened dialog; DialogWorldSelection
        // is always skipped, and this dialog too when includeself is false.
        for (int i = 0; i < m_App.GetComponentCount(); i++)
        {
            
            if (m_App.Get(i) is DialogComponentBase)
            {
                DialogComponentBase comp = (DialogComponentBase)m_App.Get(i);
                if (comp == Get<DialogWorldSelection>())
                {

                    continue;
                }
                if (!includeself && comp == this)
                {
                    continue;
                }
                if (comp != null && comp.IsOpened())
                {
                    comp.SimpleShowDialog(false);
                }

            }
        }
    }

    public override void Reset()
    {
        // Clears the notification index so ScrollToNotableContent scrolls back to the start.
        SetNotificationEnabled(false);
        base.Reset();
    }

    #endregion Public Methods

    #region Getters / Setters   
    public GameObject GetNavigationButton() { return m_NavButton; }
    public GameObject GetDialogObject() { return m_Dialog; }
    public bool IsOpened() { return m_DialogOpened; }
    #endregion Getters / Setters
}
