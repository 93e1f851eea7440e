/*
 * Builds the character picker: one button set per entry of Prefabs.m_Players, located by child
 * name and wired once in Init, then repainted from Defaults whenever the dialog opens or a
 * purchase or switch happens. The active character is kept as a key, the player prefab's name, in
 * m_ActiveCharacterKEY and is rescanned from Defaults' in-use flags. Buying first tries the
 * character's own token currency, then diamonds, and otherwise opens the gem store with a return
 * path back here. Switching clears the old in-use flag before setting the new one and rescanning,
 * then refreshes the world pin icon and notifications.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogCharacterSelection : DialogSideTransitionComponentBase
{
    /// <summary>
    /// Name of the player prefab currently in use, filled by InitCharacterKey from the saved in-use
    /// flags.
    /// </summary>
    string m_ActiveCharacterKEY;
    /// <summary>
    /// One entry per player prefab in the same order, so m_Buttons[id] and m_Players[id] describe
    /// the same character.
    /// </summary>
    private System.Collections.Generic.List<CharacterSelectionButton> m_Buttons = new System.Collections.Generic.List<CharacterSelectionButton>();

    public override void Init()
    {
        FindDialog("Character", "DIALOGS/");
        FindNavigation("Character", "HUD/Navigation/");
        FindScrollObject("ScrollRect");
        FindUIElements();
        InitCharacterKey();
        // base.Init runs last because it looks up the Exit child of m_Dialog, which FindDialog
        // sets at the start.
        base.Init();
    }

    public override void LateInit()
    {
        Get<DialogWorldSelection>().UpdatePinIcon();
    }

    public override void ShowDialog(bool value)
    {
        // Opening an already open dialog does nothing, so the transition and refresh below don't
        // replay.
        if (value && IsOpened())
        {
            return;
        }

        // Slides in only when none of the three sibling side dialogs is open; if one is, the final
        // branch switches instantly with the anchor tween disabled. Closing slides out only while
        // the dialog is visible in the hierarchy.
        if (value && !Get<DialogPowerUp>().IsOpened() && !Get<DialogCollections>().IsOpened() && !Get<DialogDailyTasks>().IsOpened()) 
        {
            TransitionWindow(true, true, true);
        }
        else 
        if (!value && IsOpened() && GetDialogObject().activeInHierarchy) 
        {
            TransitionWindow(false, true, true);
        }
        else
        {
            m_Dialog.GetComponent<TweenAnchorPosition>().enabled = false;
            base.ShowDialog(value);
        }

        // Buttons are repainted on each opening so owned, in-use and price states match Defaults
        // at that moment.
        for (int i = 0; i < Get<Prefabs>().m_Players.Length; i++)
        {
            if(value)
                UpdateButtonVisuals(i);
        }

        if (value)
        {
            Get<Notifications>().HideSign((int)NavigationButton.Type.CHARACTER); // Character-based Notification
            m_CloseButton.gameObject.SetActive(true);
        }
        else
        {
            // The close button stays active for half a second after closing, then the Prefabs
            // coroutine deactivates it.
            StartCoroutine(Get<Prefabs>().DeactivateAfterTime(m_CloseButton, 0.5f));
        }

        ScrollToNotableContent();
    }

    public string GetCurrentCharacterID() { return m_ActiveCharacterKEY; }

    private void InitCharacterKey()
    {
        // If several players are flagged in use the last index wins; if none is, the key keeps its
        // previous value.
        for (int i = 0; i < Get<Prefabs>().m_Players.Length; i++)
        {
            if (Defaults.IsItemInUse(Get<Prefabs>().m_Players[i].name))
            {
                m_ActiveCharacterKEY = GetKeyByID(i);
            }
        }
    }

    private void FindUIElements()
    {
        Transform content = m_Dialog.transform.Find("ScrollRect/Content");
        for (int i = 0; i < Get<Prefabs>().m_Players.Length; i++)
        {
            // The loop variable is copied so each click lambda captures its own index; capturing i
            // directly would give every button the final value of i.
            int index = i;
            // Requires a child named Character0, Character1 and so on under ScrollRect/Content for
            // every player index.
            Transform child = content.transform.Find("Character" + i);
            CharacterSelectionButton csb = new CharacterSelectionButton();
            csb.m_CheckMark = child.transform.Find("Checkmark").gameObject;
            csb.m_SelectButton = child.transform.Find("Select").gameObject;
            csb.m_BuyButton = child.transform.Find("Buy").gameObject;
            csb.m_PriceText = child.transform.Find("Buy/CoinCount").GetComponent<Text>();
            csb.m_DiamondPriceText = child.transform.Find("Buy/BuyPrice").GetComponent<Text>();
            csb.m_ModelAnimator = child.transform.Find("Model").GetComponent<Animator>();
            csb.m_DiamondIcon = child.transform.Find("Buy/DiamondIcon").gameObject;
            csb.m_UnlockText = child.transform.Find("Buy/Unlock").gameObject;
            Button buyButton = csb.m_BuyButton.transform.Find("BuyButton").GetComponent<Button>();
            // Earlier runtime listeners are dropped so a repeated setup does not stack several
            // handlers on one button.
            buyButton.onClick.RemoveAllListeners();
            buyButton.onClick.AddListener(() => { BuyCharacter(index); });
            Button selectButton = csb.m_SelectButton.GetComponent<Button>();
            selectButton.onClick.RemoveAllListeners();
            selectButton.onClick.AddListener(() => { ChangeCharacter(index); });
            m_Buttons.Add(csb);
        }
    }

    private void UpdateButtonVisuals(int id)
    {
        string key = GetKeyByID(id);
        bool isPurchased = Defaults.GetItemCount(key) > 0;
        bool inUse = Defaults.IsItemInUse(key);
        int tokenPrice = Defaults.GetItemAlternativePrice(key);
        // Each character has its own token currency, chosen by casting the character index to
        // CurrencyTypes; the diamond price is the shared alternative.
        int tokenCount = Defaults.GetCurrencyCount((CurrencyTypes)id);
        int diamondPrice = Defaults.GetItemPrice(key);

        // Only the character in use waves and shows the checkmark; Select appears for owned
        // characters not in use, Buy for unowned ones.
        m_Buttons[id].m_ModelAnimator.SetBool("Wave", inUse);

        m_Buttons[id].m_CheckMark.SetActive(inUse);
        m_Buttons[id].m_SelectButton.SetActive(isPurchased && !inUse);
        m_Buttons[id].m_BuyButton.SetActive(!isPurchased);

        if (!isPurchased)
        {
            // With 3 tokens against a price of 5, the diamond price and icon show, Unlock hides
            // and the text reads "<color=red>3</color> / 5"; with 5 of 5 it reads "5 / 5" and
            // Unlock replaces the diamond price.
            m_Buttons[id].m_DiamondPriceText.gameObject.SetActive(tokenCount < tokenPrice);
            m_Buttons[id].m_DiamondIcon.gameObject.SetActive(tokenCount < tokenPrice);
            m_Buttons[id].m_UnlockText.gameObject.SetActive(tokenCount >= tokenPrice);
            m_Buttons[id].m_PriceText.text = (tokenCount >= tokenPrice ? tokenCount.ToString() : "<color=red>" + tokenCount + "</color>") + " / " + (tokenPrice);
            m_Buttons[id].m_DiamondPriceText.text = diamondPrice.ToString();
            // Diamond price text and its outline switch colour depending on whether the current
            // diamond count covers the price.
            m_Buttons[id].m_DiamondPriceText.color = Defaults.GetDiamondCount() >= diamondPrice ? Color.white : Color.red;
            m_Buttons[id].m_DiamondPriceText.GetComponent<Outline>().effectColor = (Defaults.GetDiamondCount() >= diamondPrice ? new Color(0.0039215686274509803921568627451f, 0.3019607843137254901960784313725f, 0f) : new Color(0.3019607843137254901960784313725f, 1f, 0f));
        }
    }

    private void ShowEffect(int id)
    {
        // The particle lives at Character{id}/Particle and is switched off again after two
        // seconds.
        GameObject particle = m_Dialog.transform.Find("ScrollRect/Content/Character"+ id + "/Particle").gameObject;
        particle.SetActive(true);

        StartCoroutine(Get<Prefabs>().DeactivateAfterTime(particle, 2));

        Get<Sounds>().PlaySound(SoundClips.PlayerPickUp);
    }

    public void BuyCharacter(int id)
    {
        Get<Sounds>().PlaySound(SoundClips.ButtonClick);

        int diamondPrice = Defaults.GetItemPrice(GetKeyByID(id));
        int inGamePrice = Defaults.GetItemAlternativePrice(GetKeyByID(id));

        // Token payment is tried first; the diamond price is attempted only when ChangeCurrency
        // reports failure, and the store opens only if both fail. Both success paths grant the
        // item, make it active, play the effect and repaint every button, differing only in the
        // logged PurchasedBy value.
        if (Defaults.ChangeCurrency(-inGamePrice, (CurrencyTypes)id))
        {
            Defaults.IncreaseItemCount(GetKeyByID(id), 1);
            ChangeCharacter(id);
            ShowEffect(id);

            for (int i = 0; i < Get<Prefabs>().m_Players.Length; i++)
            {
                UpdateButtonVisuals(i);
            }


            TabTale.Plugins.PSDK.PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction", "ItemPurchase", GetKeyByID(id));
            TabTale.Plugins.PSDK.PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction", "Level", (Levels.GetMaxUnlockedLevel() + 1).ToString());
            TabTale.Plugins.PSDK.PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction", "PurchasedBy", "Collectibles");
        }
        else 
        if (Defaults.ChangeDiamonds(-diamondPrice))
        {
            Defaults.IncreaseItemCount(GetKeyByID(id), 1);
            ChangeCharacter(id);
            ShowEffect(id);

            for (int i = 0; i < Get<Prefabs>().m_Players.Length; i++)
            {
                UpdateButtonVisuals(i);
            }

            TabTale.Plugins.PSDK.PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction", "ItemPurchase", GetKeyByID(id));
            TabTale.Plugins.PSDK.PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction", "Level", (Levels.GetMaxUnlockedLevel() + 1).ToString());
            TabTale.Plugins.PSDK.PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction", "PurchasedBy", "Gems");
        }
        else
        {
            Get<DialogGemStore>().SetFastClosing();
            // When the gem store closes, this delegate reopens the character list so the player
            // lands back here after buying diamonds.
            Get<DialogGemStore>().SetExitDelegate(() =>
            {
                ShowDialog(true);
            });
            // Opened after the return is set, so an offline store hands it on to the no-internet dialog.
            Get<DialogGemStore>().ShowDialog(true, true);
        }
    }

    public void ChangeCharacter(int id)
    {
        Get<Sounds>().PlaySound(SoundClips.ButtonClick);
        // The old flag must be cleared before the rescan: InitCharacterKey keeps the last in-use
        // index, so a higher-indexed old character left flagged would stay the active key.
        Get<Defaults>().SetItemInUse(m_ActiveCharacterKEY, false);
        Get<Defaults>().SetItemInUse(GetKeyByID(id), true);
        InitCharacterKey();
        Get<DialogWorldSelection>().UpdatePinIcon();
        Get<Notifications>().CheckNotifications();

        for (int i = 0; i < Get<Prefabs>().m_Players.Length; i++)
        {
            UpdateButtonVisuals(i);
        }

        // Narration is keyed by the freshly rescanned key, so it names the newly selected
        // character.
        Get<Sounds>().PlayNarration(Narrations.CharacterSelected, GetCurrentCharacterID(), 0.5f);
    }

    public string GetKeyByID(int id)
    {
        // The key is the player prefab's name; an index outside m_Players throws.
        return Get<Prefabs>().m_Players[id].name;
    }

    /// <summary>
    /// Linear search by prefab name; an unknown or null key falls back to index 0, so
    /// GetCharacterID then reports the first character.
    /// </summary>
    int GetIDByKey(string key)
    {
        for (int i = 0; i < Get<Prefabs>().m_Players.Length; i++)
        {
            if (Get<Prefabs>().m_Players[i].name == key) return i;
        }
        return 0;
    }

    public int GetCharacterID()
    {
        return GetIDByKey(m_ActiveCharacterKEY);
    }

    public string ConvertCharacterId(int value) { return GetKeyByID(value); }
}

/// <summary>
/// Holds the scene references FindUIElements resolves for one character slot, so repaints don't
/// repeat the transform lookups.
/// </summary>
public class CharacterSelectionButton
{
    public Animator m_ModelAnimator;
    public GameObject m_CheckMark;
    public GameObject m_SelectButton;
    public GameObject m_BuyButton;
    public GameObject m_DiamondIcon;
    public GameObject m_UnlockText;
    public Text m_PriceText;
    public Text m_DiamondPriceText;
}
