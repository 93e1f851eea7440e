/*
 * Wraps the Unibill in-app purchase library in a lazily created singleton MonoBehaviour that maps
 * the game's product enum to store ids. GetInstance creates a persistent GameObject, subscribes
 * static handlers to Unibiller events, initialises the biller and builds combo-box labels.
 * onBillerReady records the state that IsStoreAvailable later checks. purchaseProduct only starts
 * a purchase; the outcome arrives in onPurchased, which reports analytics, changes the diamond
 * count for coin packs and turns ads off for the remove-ads product. Shared state lives in static
 * fields, so the handlers work without an instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TabTale.Plugins.PSDK;
using Unibill;
using Unibill.Impl;
using Unibill.Demo;

public class StoreService : MonoBehaviour {
	private const string DLC_ID = "episode2";

	private int selectedItemIndex;

	private static ComboBox box;

	private static PurchasableItem[] items;

	private static GUIStyle listStyle;

	private static GUIContent[] comboBoxList;

	public static Font font;

	private static UnibillState m_StoreState;

	private static StoreService instance = null;
	public static bool m_StoreDisabled = false;

	/// <summary>
	/// Reverse lookups from a store id use FirstOrDefault, so an id missing from this map yields
	/// default(AvailableProduct), which is 0 and matches no enum member.
	/// </summary>
	private static Dictionary<AvailableProduct, string> m_AvailableProducts = new Dictionary<AvailableProduct, string> {
		{AvailableProduct.Coins1, "com.sybedex.coins1"},
		{AvailableProduct.Coins2, "com.sybedex.coins2"},
		{AvailableProduct.Coins3, "com.sybedex.coins3"},
		{AvailableProduct.Coins4, "com.sybedex.coins4"},
		{AvailableProduct.RemoveAds, "com.sybedex.removeads"},
	};

	/// <summary>
	/// Creates the object only on the first call and returns the cached instance after that. The
	/// handlers are attached before Initialise, so they are in place when the biller starts
	/// reporting.
	/// </summary>
	public static StoreService GetInstance() {
		if (instance == null) {
			var go = new GameObject();
			instance = go.AddComponent<StoreService>();
			go.name = "StoreService";
			// Only logs an error and does not stop initialisation.
			if (Resources.Load("unibillInventory.json") == null) {
				Debug.LogError("You must define your purchasable inventory within the inventory editor!");
			}
			Unibiller.onBillerReady += onBillerReady;
			Unibiller.onTransactionsRestored += onTransactionsRestored;
			Unibiller.onPurchaseFailed += onFailed;
			Unibiller.onPurchaseCompleteEvent += onPurchased;
			Unibiller.onPurchaseDeferred += onDeferred;
			Unibiller.Initialise();
			// Runs right after Initialise, so the labels use whatever items and prices the biller
			// reports at that moment.
			initCombobox();

			DontDestroyOnLoad(go);
		}
		return instance;
	}

	private static void initCombobox() {
		box = new ComboBox();
		items = Unibiller.AllPurchasableItems;
		comboBoxList = new GUIContent[items.Length];
		for (var i = 0; i < items.Length; i++) {
			comboBoxList[i] = new GUIContent(String.Format("{0} - {1}", items[i].localizedTitle, items[i].localizedPriceString));
		}
		listStyle = new GUIStyle();
		listStyle.font = font;
		listStyle.normal.textColor = Color.white;
		var texture2D = new Texture2D(2, 2);
		listStyle.hover.background = (listStyle.onHover.background = texture2D);
		listStyle.padding.bottom = (listStyle.padding.top = (listStyle.padding.right = (listStyle.padding.left = 4)));
	}

	void Start() {
		// GetInstance returns early once instance is set, so repeated Start calls create nothing
		// new.
		GetInstance();
	}

	public void Update() {
		// Rebuilds every label each frame, so later price updates show up. This relies on items
		// and comboBoxList from initCombobox having the same length.
		for (var i = 0; i < items.Length; i++) {
			comboBoxList[i] = new GUIContent(String.Format("{0} - {1} - {2}", items[i].name, items[i].localizedTitle, items[i].localizedPriceString));
		}
	}

	#region Handlers


	private static void onBillerReady(UnibillState state) {
		// Kept for IsStoreAvailable, which treats CRITICAL_ERROR as not ready.
		m_StoreState = state;
		Debug.Log("onBillerReady:" + state);
		if (state != UnibillState.CRITICAL_ERROR) {
			Debug.Log("Available items:");

			foreach (var item in Unibiller.AllPurchasableItems) {
				if (item.AvailableToPurchase) { 
					var product = m_AvailableProducts.FirstOrDefault(x => x.Value == item.Id).Key;
					Debug.Log(string.Join(" - ", new[] {
						item.localizedTitle,
						item.localizedDescription,
						item.isoCurrencySymbol,
						item.priceInLocalCurrency.ToString(),
						item.localizedPriceString
					}));
				}
			}
		}
	}

	private static void onTransactionsRestored (bool success) {
		Debug.Log("Transactions restored.");
	}


	private static void onPurchased(PurchaseEvent e) {
		Debug.Log("Purchase OK: " + e.PurchasedItem.Id);
		Debug.Log("Receipt: " + e.Receipt);
		Debug.Log(string.Format("{0} has now been purchased {1} times.", e.PurchasedItem.name, Unibiller.GetPurchaseCount(e.PurchasedItem)));
		var appFlyerService = TabTale.Plugins.PSDK.PSDKMgr.Instance.GetAnalyticsService ();
		if (appFlyerService != null) {
			try {
				string price = e.PurchasedItem.localizedPriceString;
				// Keeps only digits and dots, so "$4.99" becomes "4.99" before it is reported.
				price = new string(price.Where(itemc => Char.IsDigit(itemc) || itemc == '.').ToArray());
				appFlyerService.ReportPurchase(price, e.PurchasedItem.isoCurrencySymbol, e.PurchasedItem.Id);
			} catch (Exception ex) {
				Debug.Log ("REPORT PURCHASE ERROR: " + ex.ToString ());
			}
			
		} else {
			Debug.Log("app flyer service is null");
		}

        var product = m_AvailableProducts.FirstOrDefault(x => x.Value == e.PurchasedItem.Id).Key;

        // Only new purchases of values 1 to 4 (Coins1 to Coins4) change the diamond count. Events
        // with IsNewPurchase false skip this block.
        if (e.IsNewPurchase && (int)product <= (int)AvailableProduct.Coins4) {
            // Rounds the balance before the change to the nearest multiple of 5. For example, 23
            // gives 4.6, which rounds to 5, so 25 is logged. Math.Round rounds halves to even, so
            // 12 gives 2.5, which rounds to 2, so 10 is logged.
            var ch = (int)(Math.Round(Defaults.GetDiamondCount() / 5f)) * 5;
            
            PSDKWrapper.Instance.LogNonTimedEvent("Store_Gem_purchase", "Gem_Balance", ch.ToString());
            Defaults.ChangeDiamonds(Defaults.GetGemStoreDiamondCount((int)product));
            App.m_Instance.Get<Sounds>().PlaySound(SoundClips.ButtonClick);
        }

        Debug.Log("onPurchased id: " + (int)product + " remove ads id: " + (int)AvailableProduct.RemoveAds);
        if (product == AvailableProduct.RemoveAds) {
            PSDKWrapper.Instance.SetAdvertisementsEnabled(false);
        }

		if (App.m_Instance) {
            PSDKWrapper.Instance.LogNonTimedEvent("Store_Gem_purchase", "Level", (Levels.GetMaxUnlockedLevel() + 1).ToString());
			PSDKWrapper.Instance.LogNonTimedEvent ("Store_Gem_purchase", "Package_name", e.PurchasedItem.name);
			// The count is stored in PlayerPrefs and starts at 0, so the first purchase logs 1.
			int count = UnityEngine.PlayerPrefs.GetInt("sumOfPurchases",0);
			++count;
			UnityEngine.PlayerPrefs.SetInt("sumOfPurchases", count);
			PSDKWrapper.Instance.LogNonTimedEvent ("Store_Gem_purchase", "Purchases", count.ToString());
		}
	}


	private static void onDeferred(PurchasableItem item) {
		Debug.Log("Purchase deferred blud: " + item.Id);
	}


	private static void onFailed(PurchaseFailedEvent e) {
		Debug.Log("Purchase failed: " + e.PurchasedItem.Id);
		Debug.Log(e.Reason);
	}

	
	#endregion


	#region Methods

	/// <summary>
	/// Returns null when the biller has no items or the mapped id is not among them. A value
	/// missing from m_AvailableProducts throws on the indexer.
	/// </summary>
	public string GetProductPrice (AvailableProduct product) {
		if (Unibiller.AllPurchasableItems == null || Unibiller.AllPurchasableItems.Length <= 0) {
			return null;
		}
		var res = Unibiller.AllPurchasableItems.FirstOrDefault(t => t.Id == m_AvailableProducts[product]);
		return (res != null) ? res.localizedPriceString : null;
	}

	public PurchaseProductResult IsStoreAvailable() {
		// Connectivity is checked first, so NoInternet takes priority over a biller that is not
		// ready.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return PurchaseProductResult.NoInternet;
		}
		if (Unibiller.AllPurchasableItems == null || Unibiller.AllPurchasableItems.Length == 0 || m_StoreState == UnibillState.CRITICAL_ERROR) {
			return PurchaseProductResult.BillerNotReady;
		}
		if (Unibiller.AllPurchasableItems.Length <= 0) {
			return PurchaseProductResult.ItemMissing;
		}
		return PurchaseProductResult.Ok;
	}

	/// <summary>
	/// Ok means only that a purchase was started. The result arrives later through onPurchased,
	/// onFailed or onDeferred. Any exception, such as a null item list, is caught and returns
	/// Error.
	/// </summary>
	public PurchaseProductResult purchaseProduct(AvailableProduct product) {
		try {
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				return PurchaseProductResult.NoInternet;
			}
			if (Unibiller.AllPurchasableItems.Length == 0) {
				return PurchaseProductResult.BillerNotReady;
			}
			var productId = m_AvailableProducts[product];
			foreach (var i in Unibiller.AllPurchasableItems) {
				if (i.Id == productId) {
					Unibiller.initiatePurchase(i, string.Empty);
					return PurchaseProductResult.Ok;
				}
			}
			return PurchaseProductResult.ItemMissing;
		} catch (Exception exp) {
			Debug.Log("Purchase error: " + exp.Message);
			return PurchaseProductResult.Error;
		}
	}

	/// <summary>
	/// Results arrive in onTransactionsRestored, which only logs them.
	/// </summary>
	public void restoreCompletedTransactions() {
		Unibiller.restoreTransactions();
	}

	#endregion

	/// <summary>
	/// Starts at 1, so 0 is not a member. onPurchased treats every value up to Coins4 as a coin
	/// pack, so new coin packs must come before RemoveAds.
	/// </summary>
	public enum AvailableProduct {
		Coins1 = 1,
		Coins2,
		Coins3,
		Coins4,
		RemoveAds,
	}

	/// <summary>
	/// Returned by IsStoreAvailable and purchaseProduct.
	/// </summary>
	public enum PurchaseProductResult {
		Ok,
		Error,
		NoInternet,
		BillerNotReady,
		ItemMissing,
	}
}
