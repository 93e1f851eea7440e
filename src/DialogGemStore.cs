/*
 * Runs the gem store: diamond packs and ad removal are bought through StoreService, and a surprise
 * box is bought with gems or by watching a rewarded ad. Init wires the buttons and fills in prices
 * and pack decorations once. Both ShowDialog forms refuse to open while the store reports itself
 * unavailable and show the no-connection dialog instead. SetFastClosing makes the next close skip
 * the transition. Each opening refreshes m_PayWithRV, which BuySurprizeBox reads to pick the
 * payment path, and a received box reopens the store when its dialog exits.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TabTale;
using TabTale.Plugins.PSDK;

public class DialogGemStore : DialogSideTransitionComponentBase 
{
	/// <summary>
	/// Set at each opening by ReactivateSurprizeBoxPrice; decides whether the box button pays with
	/// an ad or with gems.
	/// </summary>
	private bool 	m_PayWithRV;
	/// <summary>
	/// One-shot: set by SetFastClosing, consumed by the next close.
	/// </summary>
	private bool	m_FastClosing = false;
	public Button	m_ButtonRemoveAds;
	
	public override void    Init()
	{
		FindNavigationBase("Diamonds", "HUD/");
		
		FindDialog("GemStore", "DIALOGS/");
		
		base.Init();
		
		FindButtons();
	}
	  
	public override void 	ShowDialog(bool value)
	{
		// Only opening is checked here; a close always goes ahead.
		if(value && StoreService.GetInstance().IsStoreAvailable() != StoreService.PurchaseProductResult.Ok)
		{
			Debug.Log("CAN NOT OPEN STORE: " + StoreService.GetInstance().IsStoreAvailable());
			Get<DialogNoInternetConnection>().ShowDialog(true);
			return;
		}
		
		// A fast close hides through the base without TransitionWindow.
		if(m_FastClosing && !value)
		{
			base.ShowDialog(value);
			
			m_FastClosing = false;
		}
		else
		{
			// Opening while the purchase suggester is open sets the exit delegate to bring that
			// suggester back.
			if(value && Get<DialogSuggesterToBuy>().IsOpened())
			{
				SetExitDelegate(delegate{
					Get<DialogSuggesterToBuy>().ShowDialog(true);
				});
			}
			
			TransitionWindow(value);
			
			if(value)
			{
				base.ShowDialog(value);
				
				ReactivateSurprizeBoxPrice();
				
				m_CloseButton.gameObject.SetActive(true);
				
			}
			else{
				// On close the intro controller fades to black when one exists, and the close
				// button is turned off after 0.5 seconds.
				if (AppIntroController.instance) {
					AppIntroController.instance.FadeToBlack (true);
				}
				StartCoroutine(Get<Prefabs>().DeactivateAfterTime(m_CloseButton, 0.5f));
            }
        }
	}
	
	/// <summary>
	/// Calls with one argument bind to the override above, since C# prefers the candidate that
	/// needs no default, so this form runs only when closeOthers is passed. Its store check applies
	/// to closing too. A pending exit delegate is handed to the no-connection dialog so it still
	/// runs after that dialog closes.
	/// </summary>
	public void 	ShowDialog(bool value, bool closeOthers = true)
	{
		if (StoreService.GetInstance ().IsStoreAvailable () != StoreService.PurchaseProductResult.Ok) {
			Debug.Log ("CAN NOT OPEN STORE: " + StoreService.GetInstance ().IsStoreAvailable ());
			if (m_ExitDelegate != null) {
				Get<DialogNoInternetConnection> ().SetExitDelegate (delegate {
					CallExitDelegate ();
				});
			}
			Get<DialogNoInternetConnection> ().ShowDialog (true);
			return;
		}

		if(m_FastClosing && !value)
		{
			base.ShowDialog(value);
			
			m_FastClosing = false;
		}
		else
		{
			
			if(value)
			{
				ReactivateSurprizeBoxPrice();
				
				// Shown without transition first, then transitioned in with closeOthers.
				SimpleShowDialog(true);
				TransitionWindow(true, closeOthers, true);
				
				m_CloseButton.gameObject.SetActive(true);				
			}
			else{
				base.ShowDialog(false);
				StartCoroutine(Get<Prefabs>().DeactivateAfterTime(m_CloseButton, 0.5f));
			}
		}
	}
	
	private void	FindButtons()
	{
		Button btn = m_Dialog.transform.Find("SurprizeBox").GetComponent<Button>();
		btn.onClick.RemoveAllListeners();
		btn.onClick.AddListener(delegate{BuySurprizeBox();});
		// The box price comes from gem store price entry 0, the same value BuySurprizeBox parses
		// and charges.
		btn.transform.Find("PriceDiamonds/PriceCount").GetComponent<Text>().text = Defaults.GetGemStorePrice(0).ToString();
		
		m_ButtonRemoveAds = m_Dialog.transform.Find("RemoveAds").GetComponent<Button>();
		m_ButtonRemoveAds.onClick.RemoveAllListeners();
		m_ButtonRemoveAds.onClick.AddListener(delegate{BuyRemoveAds();});
		m_ButtonRemoveAds.transform.Find("PriceCount").GetComponent<Text>().text = StoreService.GetInstance().GetProductPrice(StoreService.AvailableProduct.RemoveAds);
		
		// Ad removal is offered only while advertisements are enabled.
		if (!PSDKWrapper.AdvertisementsEnabled)
		{
			m_ButtonRemoveAds.gameObject.SetActive(false);
		}
		
		Button restorePurchases = m_Dialog.transform.Find("RestorePurchases").GetComponent<Button>();
		restorePurchases.onClick.RemoveAllListeners();
		restorePurchases.onClick.AddListener(delegate {RestorePurchases();});
		// Restore is wired but kept hidden.
		restorePurchases.gameObject.SetActive(false);		

		for(int i = 1; i <= 4; ++i)
		{
			// Copying i gives each listener its own pack number; capturing the loop variable would
			// make all four see its final value, 5.
			int pack = i;
			btn = m_Dialog.transform.Find("Diamonds" + i).GetComponent<Button>();
			btn.onClick.RemoveAllListeners();
			btn.onClick.AddListener(delegate{BuyDiamonds(pack);});
			
			// Pack numbers 1 to 4 double as StoreService product values, here and in BuyDiamonds;
			// a null or empty price leaves the authored text.
			string price = StoreService.GetInstance().GetProductPrice((StoreService.AvailableProduct)i);
			
			if (price != null && price.Length > 0)
			{
				btn.transform.Find("PriceCount").GetComponent<Text>().text = price;
			}
			
			btn.transform.Find("DiamondCount").GetComponent<Text>().text = "x" + Defaults.GetGemStoreDiamondCount(i).ToString();
			
			AddRibbon(pack, Defaults.GetGemStoreRibbonType(i));
			AddStar(pack, Defaults.GetGemStoreDiscountType(i));
		}
	}
	
	/// <summary>
	/// Shows only the child named after ribbonType's number and hides the rest, so a type with no
	/// matching child hides them all. The text is read at buttonIndex + 1: pack 2 reads ribbon text
	/// 3.
	/// </summary>
	public void	AddRibbon(int buttonIndex, int ribbonType)
	{
		Transform ribbons = m_Dialog.transform.Find("Diamonds" + buttonIndex + "/Ribbons");
		
		foreach(Transform child in ribbons)
		{
			bool match = child.name == ribbonType.ToString();
			child.gameObject.SetActive(match);
			
			if(match)
				child.GetChild(0).GetComponent<Text>().text = Defaults.GetGemStoreRibbonText(buttonIndex + 1);
		}
	}
	
	/// <summary>
	/// Same matching as AddRibbon, with discount text read at buttonIndex + 1.
	/// </summary>
	public void	AddStar(int buttonIndex, int starType)
	{
		Transform stars = m_Dialog.transform.Find("Diamonds" + buttonIndex + "/Stars");
		
		foreach(Transform child in stars)
		{
			bool match = child.name == starType.ToString();
			child.gameObject.SetActive(match);
			
			if(match)
				child.GetChild(0).GetComponent<Text>().text = Defaults.GetGemStoreDiscountText(buttonIndex + 1);
		}
	}
	
	public void	SetFastClosing()
	{
		m_FastClosing = true;
	}
	
	private void ReactivateSurprizeBoxPrice()
	{
		
		// A missing wrapper counts as no ad ready.
		m_PayWithRV = PSDKWrapper.Instance != null && PSDKWrapper.Instance.IsRewardedAdReady();
		m_Dialog.transform.Find("SurprizeBox/PriceRV").gameObject.SetActive(m_PayWithRV);
		m_Dialog.transform.Find("SurprizeBox/PriceDiamonds").gameObject.SetActive(!m_PayWithRV);
	}
	
	/// <summary>
	/// Called with whether the rewarded ad finished; the store is hidden without transition either
	/// way, and the box is granted only when value is true.
	/// </summary>
	private void EndOfRV(bool value)
	{
		SimpleShowDialog(false);
		
		PSDKWrapper.Instance.AddBreadCrumb("DialogGemsStore" + (App.m_Instance.m_LoadedLevel ? "Level" : "Map") + " -> RV_Finished:" + value);
		
		if(value)
		{
			ReceiveSurprizeBox();
			
			PSDKWrapper.Instance.LogNonTimedEvent("Game_Transaction", "ItemPurchase", "SurpiseBox");
			PSDKWrapper.Instance.LogNonTimedEvent("Game_Transaction", "PurchasedBy", "RV");
		}
		
		PSDKWrapper.Instance.ClearAllBreradCrumbs();
	}
	
	private void WatchRV()
	{
		PSDKWrapper.Instance.AddBreadCrumb("DialogGemsStore" + (App.m_Instance.m_LoadedLevel ? "Level" : "Map") + " -> WatchRV");
		Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		
		// Analytics are logged only if the ad actually started.
		if (PSDKWrapper.TryShowRV(EndOfRV))
		{
			PSDKWrapper.Instance.LogNonTimedEvent("RV_watch_Scene", "Surprise_Jems", Get<LevelGeneration>().GetLevelName(false));
			PSDKWrapper.Instance.LogNonTimedEvent("RV_watch_Highest_Level", "Surprise_Jems", (Levels.GetMaxUnlockedLevel() + 1).ToString());
			PSDKWrapper.Instance.AddBreadCrumb("DialogGemsStore" + (App.m_Instance.m_LoadedLevel ? "Level" : "Map") + " -> RV_Started");
		}

	}
	
	/// <summary>
	/// Collects and shows the box; when its dialog exits, menu music plays and the store reopens
	/// through the two-argument form.
	/// </summary>
	private void	ReceiveSurprizeBox()
	{
		PSDKWrapper.Instance.LogNonTimedEvent("Game_Transaction", "Level", (Levels.GetMaxUnlockedLevel() + 1).ToString());

		Get<DialogSurprizeBox>().CollectBox();
		Get<DialogSurprizeBox>().ShowDialog(true);
		Get<DialogSurprizeBox>().SetExitDelegate(delegate{
															Get<Sounds>().PlayMusic(MusicClips.MenuMusic);
															ShowDialog(true, true);
														});
	}
	
	private void BuySurprizeBox()
	{
		Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		
		if(m_PayWithRV)
			WatchRV();
		else
		{
			// Charges the box's gem price; if ChangeDiamonds reports failure, no box is given and
			// nothing is logged.
			int price = int.Parse(Defaults.GetGemStorePrice(0));
			
			if(Defaults.ChangeDiamonds(-price))
			{
				ReceiveSurprizeBox();
				
				SimpleShowDialog(false);
				
				PSDKWrapper.Instance.LogNonTimedEvent("Game_Transaction", "ItemPurchase", "SurpiseBox");
				PSDKWrapper.Instance.LogNonTimedEvent("Game_Transaction", "PurchasedBy", "Gems");
			}
		}
	}
	
	private void	BuyDiamonds(int id)
	{
		// With the store disabled the pack is granted directly; otherwise the purchase is handed
		// to StoreService.
		if(StoreService.m_StoreDisabled)
		{
			Defaults.ChangeDiamonds(Defaults.GetGemStoreDiamondCount(id));
			
			Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		}
		else
		{
			StoreService.GetInstance().purchaseProduct((StoreService.AvailableProduct)id);
		}
	}
	
	private void	BuyRemoveAds()
	{
		// Same split as BuyDiamonds: with the store disabled, ads are switched off directly.
		if (StoreService.m_StoreDisabled)
		{
			PSDKWrapper.Instance.SetAdvertisementsEnabled(false);
			Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		}
		else
		{
			StoreService.GetInstance().purchaseProduct(StoreService.AvailableProduct.RemoveAds);
		}
	}

	private void RestorePurchases()
	{
		// With the store disabled only the click sound plays.
		if (StoreService.m_StoreDisabled)
			Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		else
			StoreService.GetInstance().restoreCompletedTransactions();
    }
}
