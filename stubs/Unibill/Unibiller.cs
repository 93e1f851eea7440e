// Stand-in for Unibill's billing front (Unibill.Unibiller). Initialise reads the inventory from
// Data/UnibillInventory.json next to the program. Every purchase fails as unpaid unless a test sets
// TestCompletePurchases; restoring finds nothing to restore. Not the real library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Unibill
{
	public static class Unibiller
	{
		/// <summary>Only a test sets this: purchases then complete as new purchases.</summary>
		public static bool TestCompletePurchases;

		public static event Action<UnibillState> onBillerReady;
		public static event Action<bool> onTransactionsRestored;
		public static event Action<PurchaseFailedEvent> onPurchaseFailed;
		public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
#pragma warning disable 67, 414 // deferred purchases (parental approval) never happen here
		public static event Action<PurchasableItem> onPurchaseDeferred;
#pragma warning restore 67, 414

		/// <summary>Null until Initialise; then the inventory's items (empty if the file is missing).</summary>
		public static PurchasableItem[] AllPurchasableItems { get; private set; }

		private static readonly Dictionary<string, int> s_PurchaseCounts = new Dictionary<string, int>();

		/// <summary>For tests: no subscribers, no inventory, no purchases, switch off.</summary>
		public static void Reset()
		{
			TestCompletePurchases = false;
			onBillerReady = null;
			onTransactionsRestored = null;
			onPurchaseFailed = null;
			onPurchaseCompleteEvent = null;
			onPurchaseDeferred = null;
			AllPurchasableItems = null;
			s_PurchaseCounts.Clear();
		}

		/// <summary>Loads the inventory and reports ready (a critical error when it holds no item).</summary>
		public static void Initialise()
		{
			AllPurchasableItems = LoadInventory();
			UnibillState state = AllPurchasableItems.Length > 0 ? UnibillState.SUCCESS : UnibillState.CRITICAL_ERROR;
			if (onBillerReady != null)
				onBillerReady(state);
		}

		private static PurchasableItem[] LoadInventory()
		{
			string path = Path.Combine(AppContext.BaseDirectory, "Data", "UnibillInventory.json");
			List<PurchasableItem> items = new List<PurchasableItem>();
			if (!File.Exists(path))
			{
				Debug.LogWarning("Unibill stand-in: no inventory at " + path);
				return items.ToArray();
			}
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
			{
				JsonElement list;
				if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("items", out list) && list.ValueKind == JsonValueKind.Array)
				{
					foreach (JsonElement e in list.EnumerateArray())
					{
						items.Add(new PurchasableItem
						{
							Id = Text(e, "id"),
							name = Text(e, "name"),
							localizedTitle = Text(e, "title"),
							localizedDescription = Text(e, "description"),
							priceInLocalCurrency = e.TryGetProperty("price", out JsonElement price) && price.ValueKind == JsonValueKind.Number ? price.GetDecimal() : 0m,
							isoCurrencySymbol = Text(e, "isoCurrency"),
							localizedPriceString = Text(e, "priceString"),
							AvailableToPurchase = true,
						});
					}
				}
			}
			return items.ToArray();
		}

		private static string Text(JsonElement e, string key)
		{
			JsonElement v;
			return e.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : string.Empty;
		}

		/// <summary>How many purchases of the item have succeeded.</summary>
		public static int GetPurchaseCount(PurchasableItem item)
		{
			int count;
			return item != null && s_PurchaseCounts.TryGetValue(item.Id, out count) ? count : 0;
		}

		/// <summary>Fails as unpaid, unless a test set TestCompletePurchases.</summary>
		public static void initiatePurchase(PurchasableItem item, string developerPayload)
		{
			if (!TestCompletePurchases)
			{
				Debug.Log("Unibill stand-in: purchase of " + item.Id + " not paid");
				if (onPurchaseFailed != null)
					onPurchaseFailed(new PurchaseFailedEvent { PurchasedItem = item, Reason = "unpaid" });
				return;
			}
			int count = GetPurchaseCount(item) + 1;
			s_PurchaseCounts[item.Id] = count;
			if (onPurchaseCompleteEvent != null)
				onPurchaseCompleteEvent(new PurchaseEvent { PurchasedItem = item, Receipt = "test-receipt:" + item.Id + ":" + count, IsNewPurchase = true });
		}

		/// <summary>The restore runs and ends with nothing restored: no purchase event follows.</summary>
		public static void restoreTransactions()
		{
			Debug.Log("Unibill stand-in: restore found nothing to restore");
			if (onTransactionsRestored != null)
				onTransactionsRestored(true);
		}
	}
}
