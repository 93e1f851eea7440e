/*
 * Shows coin-bought collection slots grouped into collections; once every slot of a collection is
 * owned, its main slot is enabled and can be sold for diamonds. Ownership is stored in Defaults
 * under keys "Collection_{c}_Item_{i}", and ApplyData repaints the views from those counts after
 * each change. Besides the main list in m_Collections, FindCollectioButtons can bind one
 * collection laid out under another parent into m_SuggesterCollectionItem; the callerParent
 * captured in each click handler routes buys and sells back to that copy, and selling through it
 * hides DialogSuggesterToBuy. Opening and closing follow the same side-transition rules as the
 * other side dialogs.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class DialogCollections : DialogSideTransitionComponentBase
{
    private PotionCollection m_SuggesterCollectionItem;
    /// <summary>
    /// Indexed by collection id to build analytics names, so it covers collection ids 0 to 4.
    /// </summary>
    private string[] m_CollectionItemColors = new string[5] { "Green", "Red", "Blue", "Yellow", "Purple" };

    /// <summary>
    /// m_Collections[i] lines up with collection i because the full pass in FindCollectioButtons
    /// appends in order starting at 0.
    /// </summary>
    public List<PotionCollection> m_Collections = new List<PotionCollection>();

    public override void Init()
    {
        FindDialog("Collection", "DIALOGS/");
        FindNavigation("Collection", "HUD/Navigation/");
        FindScrollObject("ScrollRect");
        // Buttons must be bound before ApplyData, which indexes m_Collections and their slot
        // lists.
        FindCollectioButtons();

        ApplyData();
        base.Init();
    }

    public override void ShowDialog(bool value)
    {
        if (value && IsOpened())
        {
            return;
        }

        if (value && !Get<DialogPowerUp>().IsOpened() && !Get<DialogCharacterSelection>().IsOpened() && !Get<DialogDailyTasks>().IsOpened()) 
        {
            // Data is refreshed before either visible opening path, so slot states and price
            // colours match the current coins.
            ApplyData();
            TransitionWindow(true, true, true);
        }
        else 
        if (!value && IsOpened() && GetDialogObject().activeInHierarchy)
        {
            TransitionWindow(false, true, true);
        }
        else
        {
            ApplyData();
            m_Dialog.GetComponent<TweenAnchorPosition>().enabled = false;
            base.ShowDialog(value);
        }

        if (value)
        {
            Get<Notifications>().HideSign((int)NavigationButton.Type.COLLECTION); // Collection-based Notification

            m_CloseButton.gameObject.SetActive(true);
        }
        else
        {
            StartCoroutine(Get<Prefabs>().DeactivateAfterTime(m_CloseButton,0.5f));
        }

        ScrollToNotableContent();
    }

    public void CollectItem(int collectionID, int itemID)
    {
        // Adds one copy of the given slot whatever its current count, then repaints and rechecks
        // notifications.
        Defaults.IncreaseItemCount("Collection_" + collectionID + "_Item_" + itemID, 1);
        ApplyData();

        Get<Notifications>().CheckNotifications();
    }

    public void FindCollectioButtons(Transform callerParent = null, int customId = -1)
    {
        // Without callerParent every collection under ScrollRect/Collections is bound into
        // m_Collections; with one, only collection customId under that parent is bound into
        // m_SuggesterCollectionItem, and its child is activated first.
        Transform parentCollection = m_Dialog.transform.Find("ScrollRect/Collections");

        int iteratorStartIndex = 0;
        int iteratorEndIndex = Constants.m_CollectionCount;
        if (callerParent)
        {
            parentCollection = callerParent;
            iteratorStartIndex = customId;
            iteratorEndIndex = iteratorStartIndex + 1;

            parentCollection.Find("Collection" + customId).gameObject.SetActive(true);
        }

        for (int i = iteratorStartIndex; i < iteratorEndIndex; i++)
        {
            int collectionId = i;
            PotionCollection pc = new PotionCollection();
            // The suggester copy has no disabled main slot, so its m_PotionDisabled stays null;
            // SetFullCollection checks for that.
            if (!callerParent)
            {
                pc.m_PotionDisabled = parentCollection.Find("Collection" + i + "/MainSlotDisabled").gameObject;
            }
            pc.m_PotionEnabled = parentCollection.Find("Collection" + i + "/MainSlot").gameObject;
            pc.m_ParticleDiamonds = parentCollection.Find("Collection" + i + "/ParticleDiamonds").gameObject;

            

            if (!callerParent)
            {
                Text mainSlotEnabledPrice = pc.m_PotionEnabled.transform.Find("Button/Price").GetComponent<Text>();

                int itemPrice = Defaults.GetCollectionTradePrice(i);

                mainSlotEnabledPrice.text = itemPrice.ToString();
            }

            if (!callerParent)
            {
                Text mainSlotDisabledPrice = pc.m_PotionDisabled.transform.Find("Price").GetComponent<Text>();

                int itemPrice = Defaults.GetCollectionTradePrice(i);

                mainSlotDisabledPrice.text = itemPrice.ToString();
            }
            else
            {
                Text mainSlotPrice = parentCollection.Find("Collection" + i + "/Price").GetComponent<Text>();

                
                // The suggester copy shows its trade price as one label, so a price of 30 reads "
                // x 30".
                string prefix = " x ";
                int itemPrice = Defaults.GetCollectionTradePrice(i);

                mainSlotPrice.text = prefix + itemPrice.ToString();
            }

            Button b = pc.m_PotionEnabled.GetComponent<Button>();
            b.onClick.RemoveAllListeners();
            // collectionId and callerParent are captured so the sell click acts on the view it was
            // bound from.
            b.onClick.AddListener(() =>
            {
                SellPotion(collectionId, callerParent);
            });

            for (int j = 0; j < Constants.m_CollectionItemCount; j++)
            {
                // Copied for the same reason as collectionId: each slot's lambda must keep its own
                // slot index.
                int slotId = j;
                GameObject collectItem = parentCollection.Find("Collection" + i + "/Slot" + j).gameObject;
                int itemPrice = Defaults.GetItemPrice("Collection_" + i + "_Item_" + j);

                collectItem.transform.Find("Price/Price").GetComponent<Text>().text = itemPrice.ToString();

                pc.m_CollectingItems.Add(collectItem);

                // b is reused for each slot's button after serving the main slot.
                b = pc.m_CollectingItems[j].GetComponent<Button>();
                b.onClick.RemoveAllListeners();
                b.onClick.AddListener(() =>
                {
                    BuyItem(collectionId, slotId, callerParent);
                });
                
            }

            if (callerParent)
            {
                // A later call with a parent replaces the previous suggester binding.
                m_SuggesterCollectionItem = pc;
            }
            else
            {
                m_Collections.Add(pc);
            }
        }
    }

    public void ApplyData(bool workWithSuggesterItem = false, int itemId = -1)
    {
        int iteratorEndIndex = Constants.m_CollectionCount;
        int iteratorStartIndex = 0;
        // On the suggester path itemId must be the collection last bound with a parent, since keys
        // are built from itemId while views come from m_SuggesterCollectionItem.
        if (workWithSuggesterItem) {
            iteratorStartIndex = itemId;
            iteratorEndIndex = iteratorStartIndex + 1;
        }

        for (int i = iteratorStartIndex; i < iteratorEndIndex; i++)
        {
            // totalPieces counts distinct owned slots, not copies: counts 1, 0, 2, 1 over four
            // slots give 3, so the collection is not full until every slot has a count above zero.
            int totalPieces = 0;
            int min = int.MaxValue;
            for (int j = 0; j < Constants.m_CollectionItemCount; j++)
            {
                int itemPrice = Defaults.GetItemPrice("Collection_" + i + "_Item_" + j);
                // A slot's price turns red when the current coins fall short of it.
                bool isEnoughCoins = Defaults.GetCoinCount() >= itemPrice;

                ((workWithSuggesterItem ? m_SuggesterCollectionItem : m_Collections[i]).m_CollectingItems[j].transform.Find("Price/Price").GetComponent<Text>()).color = isEnoughCoins ? Color.white : Color.red;


                int itemCount = Defaults.GetItemCount("Collection_" + i + "_Item_" + j);
                totalPieces += itemCount > 0 ? 1: 0;

                (workWithSuggesterItem ? m_SuggesterCollectionItem : m_Collections[i]).SetItemVisibility(j, itemCount);

                if (min > itemCount) min = itemCount;
            }
            (workWithSuggesterItem ? m_SuggesterCollectionItem : m_Collections[i]).SetFullCollection(totalPieces == Constants.m_CollectionItemCount );
        }
    }

    void ShowBigEffect(int collectionID, Transform callerParent = null)
    {
        GameObject particle;
        if (callerParent)
        {
            particle = callerParent.Find("Collection" + collectionID + "/Particle").gameObject;
        }
        else
        {
            particle = m_Dialog.transform.Find("ScrollRect/Collections/Collection" + collectionID + "/Particle").gameObject;
        }
        
        particle.SetActive(true);
        StartCoroutine(Get<Prefabs>().DeactivateAfterTime(particle, 2));
        Get<Sounds>().PlaySound(SoundClips.PlayerPickUp);
        
    }

    void ShowSmallEffect(int collectionID, int itemID, Transform callerParent = null)
    {
        // Uses the suggester parent when one is given, otherwise the main list root.
        GameObject particle = (callerParent ? callerParent : m_Dialog.transform.Find("ScrollRect/Collections")).Find("Collection" + collectionID + "/Slot"+ itemID + "/Particle").gameObject;
        particle.SetActive(true);

        StartCoroutine(Get<Prefabs>().DeactivateAfterTime(particle, 2));

        Get<Sounds>().PlaySound(SoundClips.PlayerPickUp);
    }

    void DiamondFlyAnimation(int collectionID, Transform callerParent = null)
    {
        // The diamond particle tweens from the main slot's world position towards the HUD diamond
        // panel and is deactivated after two seconds.
        TweenPosition flyGoTween = (callerParent != null ? m_SuggesterCollectionItem : m_Collections[collectionID]).m_ParticleDiamonds.GetComponent<TweenPosition>();
        Vector3 startPosition = (callerParent != null ? m_SuggesterCollectionItem : m_Collections[collectionID]).m_PotionEnabled.transform.position;
        flyGoTween.from = startPosition;
        flyGoTween.to = Get<HUD>().GetDiamonPanel().transform.position + new Vector3(0,0,-200);
        flyGoTween.gameObject.SetActive(true);
        StartCoroutine(Get<Prefabs>().DeactivateAfterTime(flyGoTween.gameObject, 2));
    }

    void SellPotion(int collectionID, Transform callerParent = null)
    {
        Get<Sounds>().PlaySound(SoundClips.ButtonClick);
        // Selling is refused unless the chosen view is marked full; that flag is set by the last
        // ApplyData, so it reflects the counts at that repaint.
        if (!(callerParent != null ? m_SuggesterCollectionItem : m_Collections[collectionID]).IsFullCollection()) return;

        DiamondFlyAnimation(collectionID, callerParent);
        ShowBigEffect(collectionID, callerParent);

        // Diamonds equal to the collection's trade price are credited before
        // Defaults.SellCollectionPotion updates the stored collection; ApplyData then repaints the
        // main list from the new counts.
        Defaults.ChangeDiamonds(Defaults.GetCollectionTradePrice(collectionID));

        Get<Defaults>().SellCollectionPotion(collectionID);

        TabTale.Plugins.PSDK.PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction", "ItemPurchase", "Gems");
        TabTale.Plugins.PSDK.PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction", "Level", (Levels.GetMaxUnlockedLevel() + 1).ToString());
        TabTale.Plugins.PSDK.PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction", "PurchasedBy", "Collectibles");

        ApplyData();

        // ApplyData without arguments repaints only m_Collections, so the suggester copy hides its
        // main slot directly, then the suggester dialog is hidden through a coroutine and the
        // collection sign removed.
        if (callerParent)
        {
            m_SuggesterCollectionItem.m_PotionEnabled.SetActive(false);
            StartCoroutine(Get<DialogSuggesterToBuy>().HideDialog(1));
            Get<Notifications>().HideSign((int)NavigationButton.Type.COLLECTION);
        }
    }

    private void BuyItem(int collectionID, int itemID, Transform callerParent = null)
    {
        Get<Sounds>().PlaySound(SoundClips.ButtonClick);
        // Slots already owned ignore the click apart from the sound.
        if (Defaults.GetItemCount("Collection_" + collectionID + "_Item_" + itemID) == 0)
        {
            // The coin change doubles as the affordability check: on failure nothing is granted
            // and the gold store opens instead.
            if (Get<Defaults>().ChangeCoins(-Defaults.GetItemPrice("Collection_" + collectionID + "_Item_" + itemID)))
            {
                string collectionItemColor = m_CollectionItemColors[collectionID];

                // The item letter comes from the slot index, so collection 1, slot 2 logs
                // "CollectibleRedC".
                TabTale.Plugins.PSDK.PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction", "ItemPurchase", "Collectible" + collectionItemColor + ("ABCD")[itemID].ToString());
                TabTale.Plugins.PSDK.PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction", "Level", (Levels.GetMaxUnlockedLevel() + 1).ToString());
                TabTale.Plugins.PSDK.PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction", "PurchasedBy", "Coins");

                Defaults.IncreaseItemCount("Collection_" + collectionID + "_Item_" + itemID, 1);
                // The main list is always repainted; the suggester copy is repainted too when the
                // purchase came from it.
                ApplyData();
                if (callerParent)
                {
                    ApplyData(true, collectionID);
                }

                Get<Notifications>().CheckNotifications();

                ShowSmallEffect(collectionID, itemID, callerParent);
            }
            else
            {
                Get<DialogGoldStore>().SetFastClosing();
                // When the gold store closes, navigation is disabled and this dialog reopened so
                // the player returns to the collections.
                Get<DialogGoldStore>().SetExitDelegate(() => { Get<HUD>().EnableNavigation(false); ShowDialog(true); });
                Get<DialogGoldStore>().ShowDialog(true);
                
            }
            
        }
    }
}

/// <summary>
/// View state for one collection: the main slot objects, the diamond particle and the slot objects
/// in slot order.
/// </summary>
public class PotionCollection
{
    public bool m_FullCollection;

    public GameObject m_PotionEnabled;
    public GameObject m_PotionDisabled;
    public GameObject m_ParticleDiamonds;
    public List<GameObject> m_CollectingItems = new List<GameObject>();

    /// <summary>
    /// Count 0 shows Deactivated and the price; count 1 shows Activated only; count 3 also shows
    /// the Count label reading "3". The New marker is hidden in every case.
    /// </summary>
    public void SetItemVisibility(int index, int count)
    {
        m_CollectingItems[index].transform.Find("New").gameObject.SetActive(false);
        m_CollectingItems[index].transform.Find("Activated").gameObject.SetActive(count > 0);
        m_CollectingItems[index].transform.Find("Deactivated").gameObject.SetActive(count == 0);
        m_CollectingItems[index].transform.Find("Price").gameObject.SetActive(count == 0);
        m_CollectingItems[index].transform.Find("Count").gameObject.SetActive(count > 1);
        if (count > 1)
        {
            m_CollectingItems[index].transform.Find("Count").GetComponent<Text>().text = count.ToString();
        }
    }

    public void SetFullCollection(bool value)
    {
        m_FullCollection = value;
        m_PotionEnabled.SetActive(value);
        // Only toggled when present, which it is not on the suggester copy.
        if (m_PotionDisabled)
        {
            m_PotionDisabled.SetActive(!value);
        }
        
    }

    public bool IsFullCollection()
    {
        return m_FullCollection;
    }
}
