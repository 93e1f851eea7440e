/*
 * Runs the gold store, where five coin packs are bought with diamonds. Opening and closing follow
 * the gem store's pattern without its store availability check, including one-shot fast closing
 * and returning to an open purchase suggester. When a diamond charge fails, the gem store opens
 * and returns here on exit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TabTale.Plugins.PSDK;
using TabTale;

public class DialogGoldStore : DialogSideTransitionComponentBase 
{
	private bool m_FastClosing = false;
	
	public override void Init()
	{
		FindNavigationBase("Coins", "HUD/");
		
		FindDialog("GoldStore", "DIALOGS/");
		
		base.Init();
		
		FindButtons();
	}
	
	public override void ShowDialog(bool value)
	{
		if(m_FastClosing && !value)
		{
			base.ShowDialog(false);
			
			m_FastClosing = false;
		}
		else
		{
			if(value && Get<DialogSuggesterToBuy>().IsOpened())
			{
				SetExitDelegate(delegate{
					Get<DialogSuggesterToBuy>().ShowDialog(true);
				});
			}
			
			TransitionWindow(value);
			
			if(value)
				base.ShowDialog(value);
			
			if(value)
			{
				m_CloseButton.gameObject.SetActive(true);
			}
			else{
				StartCoroutine(Get<Prefabs>().DeactivateAfterTime(m_CloseButton, 0.5f));
			}
		}
	}
	
	public void	SetFastClosing()
	{
		m_FastClosing = true;
	}
	
	private void	FindButtons()
	{
		// Packs run 0 to 4, so there are five buttons, Gold0 to Gold4; pack copies i so each
		// listener keeps its own number.
		for(int i = 0; i <= 4; ++i)
		{
			int pack = i;
			Button btn = m_Dialog.transform.Find("Gold" + i).GetComponent<Button>();
			btn.onClick.RemoveAllListeners();
			btn.onClick.AddListener(delegate{BuyGold(pack);});
			btn.transform.Find("GoldCount").GetComponent<Text>().text = Defaults.GetGoldStoreCoinCount(i).ToString();
			btn.transform.Find("PriceCount").GetComponent<Text>().text = Defaults.GetGoldStorePrice(i).ToString();
		}
	}
	
	private void	BuyGold(int id)
	{
		Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		
		int price = Defaults.GetGoldStorePrice(id);
		
		Debug.Log("price is " + price);
		
		// On a failed charge the gem store opens with an exit delegate that reopens this store.
		if(Defaults.ChangeDiamonds(-price))
		{
			int amount = Defaults.GetGoldStoreCoinCount(id);

			// The balance is logged before the coins are added, rounded to the nearest 5: 123
			// coins gives 24.6, rounded to 25, logged as 125.
			int balance = ((int)System.Math.Round(Defaults.GetCoinCount() / 5.0f)) * 5;
			
			PSDKWrapper.Instance.LogNonTimedEvent("Store_Coins_purchase", "Coin_Balance", balance.ToString());
			Get<Defaults>().ChangeCoins(amount);
			PSDKWrapper.Instance.LogNonTimedEvent("Store_Coins_purchase", "Level", (Levels.GetMaxUnlockedLevel() + 1).ToString());
			PSDKWrapper.Instance.LogNonTimedEvent("Store_Coins_purchase", "Package_name", "Coins_" + amount);
			// A running purchase count is kept in PlayerPrefs and logged after each purchase.
			int counter = PlayerPrefs.GetInt("sumOfCoinsPurchases", 0);
			counter++;
			PlayerPrefs.SetInt("sumOfCoinsPurchases", counter);
			PSDKWrapper.Instance.LogNonTimedEvent("Store_Coins_purchase", "Purchases", counter.ToString());
			
			PSDKWrapper.Instance.LogNonTimedEvent("Game_Transaction", "ItemPurchase", "Coins_" + amount);
			PSDKWrapper.Instance.LogNonTimedEvent("Game_Transaction", "Level", (Levels.GetMaxUnlockedLevel() + 1).ToString());
			PSDKWrapper.Instance.LogNonTimedEvent("Game_Transaction", "PurchasedBy", "Gems");
		}
		else
		{
			Get<DialogGemStore>().SetExitDelegate(delegate{ShowDialog(true);});
			Get<DialogGemStore>().ShowDialog(true, true);
		}
	}
}
