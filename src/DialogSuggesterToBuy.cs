/*
 * Decides whether to offer the player one purchase and shows only the panel for it.
 * ShowDialog(true) calls ShouldShowDialog, which stores the chosen category in m_TryToSell;
 * OfferCustomItem then hides all four panels and fills the chosen one. Init must run first,
 * because it finds the dialog and caches the panel transforms that every Offer method uses. A
 * close request while the dialog is open runs the callback set by SetActionAfterDialog and then
 * clears it.
 */
using System;
using System.Collections;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class DialogSuggesterToBuy: DialogSideTransitionComponentBase
{
	public enum GoFor
	{
		Nothing,
		Character,
		PowerUp,
		MushroomCollection,
		DailyTask,
	}
	private Action m_DoAfterDialogClosed;

	/// <summary>
	/// Overwritten on every ShouldShowDialog call; Nothing leaves all four panels hidden in
	/// OfferCustomItem.
	/// </summary>
	public GoFor m_TryToSell = GoFor.Nothing;

	private Transform m_CharactersPanel;
	private Transform m_PowerUpsPanel;
	private Transform m_CollectionsPanel;
	private Transform m_DailyTasksPanel;

	public void SetActionAfterDialog(Action doAfter)
	{
		this.m_DoAfterDialogClosed = doAfter;
	}

	public override void Init()
	{
		// FindUIElements searches under m_Dialog, so the dialog lookup has to come first.
		this.FindDialog("SuggesterToBuy", "DIALOGS/");
		this.FindUIElements();
		base.Init ();
	}

	public override void ShowDialog(bool value)
	{
		// ShouldShowDialog is called here also for its side effect of setting m_TryToSell, which
		// OfferCustomItem reads below; with no offer the open request is ignored.
		if (value && !this.ShouldShowDialog())
		{
			return;
		}
		if (!value && this.IsOpened() && GetDialogObject().activeInHierarchy)
		{
			this.TransitionWindow(false, true);
			// The callback is cleared after it runs, so each SetActionAfterDialog call yields one
			// invocation.
			this.m_DoAfterDialogClosed();
			this.m_DoAfterDialogClosed = null;
		}
		else if (value)
		{
			this.OfferCustomItem();
			this.TransitionWindow(true, false);
			this.SimpleShowDialog(true);
		}
		else
		{
			// Close requests while the dialog is not open or not active in the hierarchy go to the
			// base handling.
			base.ShowDialog(value);
		}
	}

	public bool ShouldShowDialog()
	{
		// During the tutorial m_TryToSell keeps its previous value, because this return comes
		// before any assignment.
		if (LevelTutorial.IsTutorialEnabled())
		{
			return false;
		}
		// The order of these checks sets the priority: the first available category wins and later
		// ones are not checked.
		if (Get<Notifications>().IsNewCharacterAvailable())
		{
			this.m_TryToSell = GoFor.Character;
			return true;
		}
		if (Get<Notifications>().IsNewPowerUpAvailable())
		{
			this.m_TryToSell = GoFor.PowerUp;
			return true;
		}
		if (Get<Notifications>().IsNewCollectionAvailable())
		{
			this.m_TryToSell = GoFor.MushroomCollection;
			return true;
		}
		if (Get<Notifications>().IsNewDailyTaskRewardAvailable())
		{
			this.m_TryToSell = GoFor.DailyTask;
			return true;
		}
		this.m_TryToSell = GoFor.Nothing;
		return false;
	}

	private void FindUIElements()
	{
		this.m_CharactersPanel = this.m_Dialog.transform.Find("Characters");
		this.m_PowerUpsPanel = this.m_Dialog.transform.Find("PowerUps");
		this.m_CollectionsPanel = this.m_Dialog.transform.Find("Collections");
		this.m_DailyTasksPanel = this.m_Dialog.transform.Find ("DailyTasks");
	}



	/// <summary>
	/// Started as a coroutine after a successful character purchase, so the confirmation stays
	/// visible for the delay.
	/// </summary>
	public IEnumerator HideDialog(float delay)
	{
		yield return new WaitForSeconds(delay);
		this.ShowDialog(false);
		yield break;
	}

	private void OfferCustomItem()
	{
		// Every panel is hidden first so that only the one chosen below is visible.
		this.m_CharactersPanel.gameObject.SetActive(false);
		this.m_PowerUpsPanel.gameObject.SetActive(false);
		this.m_CollectionsPanel.gameObject.SetActive (false);
		this.m_DailyTasksPanel.gameObject.SetActive (false);
		switch (this.m_TryToSell)
		{
			case GoFor.Character:
				this.OfferCharacter();
				break;
			case GoFor.PowerUp:
				this.OfferPowerUp();
				break;
			case GoFor.MushroomCollection:
				this.OfferCollection ();
				break;
			case GoFor.DailyTask:
				this.OfferDailyTask ();
				break;
		}
	}

	private void OfferCharacter()
	{
		// Indexed by the same i as the player prefabs, so it needs at least m_Players.Length
		// entries.
		string[] names = new string[]{"Character_Alice", "Character_MadHatter", "Character_Queen", "Character_Cat"};
		this.m_CharactersPanel.gameObject.SetActive(true);
		for (int i = 0; i < Get<Prefabs>().m_Players.Length; i++)
		{
			this.m_CharactersPanel.FindChild("Character" + i).gameObject.SetActive(false);
		}
		// Shows only the first character in order that is not owned and is affordable in at least
		// one currency; the break below ends the loop after it.
		for (int i = 0; i < Get<Prefabs>().m_Players.Length; i++)
		{
			bool bought = Defaults.GetItemCount(names[i]) > 0;
			if (!bought)
			{
				// Alternative currency by index: 0 keeps Diamonds, 1 Hats, 2 Hearts, 3 Smiles.
				CurrencyTypes altType = CurrencyTypes.Diamonds; 
				switch (i) {
					case 0: break;
					case 1: altType = CurrencyTypes.Hats; break;
					case 2: altType = CurrencyTypes.Hearts; break;
					case 3: altType = CurrencyTypes.Smiles; break;
				}
				int priceDiamonds = Defaults.GetItemPrice(names[i]);
				int diamonds = Defaults.GetDiamondCount();
				int priceAlternative = Defaults.GetItemAlternativePrice(names[i]);
				int collectables = Defaults.GetCurrencyCount(altType);
				// Hidden only when both prices are out of reach. For example, 50 diamonds against
				// 20 owned, but an alternative price of 10 against 12 owned, still shows the
				// character.
				if (!(priceDiamonds > diamonds && priceAlternative > collectables))
				{
					var character = this.m_CharactersPanel.FindChild("Character" + i).gameObject;
					character.SetActive(true);

					// The alternative currency is preferred whenever it suffices, even if diamonds
					// would also cover the price.
					bool buyCharacterForAlternativeItems = collectables >= priceAlternative;
					if (buyCharacterForAlternativeItems)
					{
						character.transform.FindChild("Buy/CoinCount").GetComponent<Text>().text = priceAlternative + " / " + collectables;
					}
					character.transform.FindChild("Buy/TextArea").gameObject.SetActive(buyCharacterForAlternativeItems);
					character.transform.FindChild("Buy/Icon").gameObject.SetActive(buyCharacterForAlternativeItems);
					character.transform.FindChild("Buy/CoinCount").gameObject.SetActive(buyCharacterForAlternativeItems);
					character.transform.FindChild("Buy/BuyButtonUnlock").gameObject.SetActive(buyCharacterForAlternativeItems);
					character.transform.FindChild("Buy/Unlock").gameObject.SetActive(buyCharacterForAlternativeItems);

					character.transform.FindChild("Buy/BuyButton").gameObject.SetActive(!buyCharacterForAlternativeItems);
					character.transform.FindChild("Buy/BuyPrice").gameObject.SetActive(!buyCharacterForAlternativeItems);
					character.transform.FindChild("Buy/DiamondIcon").gameObject.SetActive(!buyCharacterForAlternativeItems);
					var buyBtn = character.transform.FindChild("Buy").GetComponent<Button>();
					buyBtn.gameObject.SetActive(true);
					// Clears handlers from earlier openings so one click does not trigger several
					// purchases.
					buyBtn.onClick.RemoveAllListeners();
					// The lambda captures the loop variable i; because the break follows at once,
					// i keeps the index of the character offered here.
					buyBtn.onClick.AddListener(() => {
							this.ShowCharacterEffect(i);
							Get<Sounds>().PlaySound(SoundClips.ButtonClick);
							// && binds tighter than ||, so only the selected currency is charged,
							// and ownership is granted only if that charge succeeds.
							if (buyCharacterForAlternativeItems && Defaults.ChangeCurrency(-priceAlternative, altType) ||
								!buyCharacterForAlternativeItems && Defaults.ChangeDiamonds(-priceDiamonds))
							{
								Defaults.IncreaseItemCount(names[i], 1);
								// Maps the name index to a character id. 0 stays 0, 1 becomes 2, 2
								// becomes 3, and 3 becomes 4, which reaches names.Length and wraps
								// to 1.
								int characterId = i;
								if (characterId >= 1)
								{
									characterId ++;
								}
								if (characterId >= names.Length)
								{
									characterId = 1; 
								}
								Get<DialogCharacterSelection>().ChangeCharacter (characterId);
								// Hiding the button prevents a second purchase during the 1.5
								// second close delay.
								StartCoroutine(this.HideDialog(1.5f));
								buyBtn.gameObject.SetActive(false);
								PSDKWrapper.Instance.LogNonTimedEvent("Game_Transaction", "ItemPurchase", "Character" + Get<DialogCharacterSelection>().GetKeyByID(characterId));
								PSDKWrapper.Instance.LogNonTimedEvent("Game_Transaction", "Level", (Levels.GetMaxUnlockedLevel() + 1).ToString());
								PSDKWrapper.Instance.LogNonTimedEvent("Game_Transaction", "PurchasedBy", buyCharacterForAlternativeItems ? "Collectibles" : "Gems");
							}
						});         
					break;
				}
			}
		}
	}

	private void ShowCharacterEffect(int id)
	{
		// The Particle child is switched off again by Prefabs after two seconds.
		var effect = this.m_CharactersPanel.transform.FindChild("Character" + id + "/Particle").gameObject;
		effect.SetActive(true);
		StartCoroutine(this.Get<Prefabs>().DeactivateAfterTime(effect, 2f));
		this.Get<Sounds>().PlaySound(SoundClips.PlayerPickUp);
	}

	private void OfferPowerUp()
	{
		// All child rows start hidden, and the two DialogPowerUp calls then fill in prices,
		// durations and colours for this panel.
		for(int i = 0; i < this.m_PowerUpsPanel.childCount; i++) {
			this.m_PowerUpsPanel.GetChild(i).gameObject.SetActive(false);
		}
		this.m_PowerUpsPanel.gameObject.SetActive(true);
		Get<DialogPowerUp>().UpdatePriceAndDuration(this.m_PowerUpsPanel.transform, true);
		Get<DialogPowerUp>().SetPowerUpsColors(this.m_PowerUpsPanel.transform);
	}

	private void OfferCollection()
	{
		this.m_CollectionsPanel.gameObject.SetActive (true);

		// Stays -1 when no collection is full, and is passed on unchanged.
		int fullCollectionID = -1;
		for(int id = 0; id < Constants.m_CollectionCount; id++)
		{
			if (Get<DialogCollections>().m_Collections[id].IsFullCollection())
			{
				fullCollectionID = id;

				Debug.Log(" COLLECTION ID: " + fullCollectionID );
				break;
			}
		}
		Get<DialogCollections>().FindCollectioButtons (m_CollectionsPanel.transform, fullCollectionID);
		Get<DialogCollections> ().ApplyData (true, fullCollectionID);

	}

	private void OfferDailyTask()
	{		
		this.m_DailyTasksPanel.gameObject.SetActive (true);
		// The id of the first reward selects which daily task reward the panel binds and
		// refreshes.
		int rewardId = Get<DialogDailyTasks> ().FirstRewardId ();
		Get<DialogDailyTasks> ().FindUIButtons(this.m_DailyTasksPanel, rewardId);
		Get<DialogDailyTasks> ().RefreshUIValues(rewardId, this.m_DailyTasksPanel);
	}

}
