// Stand-in for Unibill's data types (namespace Unibill): the purchasable item, purchase events and
// biller state, with the members src reads. Not the real library.
namespace Unibill
{
	public enum UnibillState
	{
		SUCCESS,
		CRITICAL_ERROR,
	}

	public class PurchasableItem
	{
		public string Id { get; internal set; }
		public string name { get; internal set; }
		public string localizedTitle { get; internal set; }
		public string localizedDescription { get; internal set; }
		public string localizedPriceString { get; internal set; }
		public string isoCurrencySymbol { get; internal set; }
		public decimal priceInLocalCurrency { get; internal set; }
		public bool AvailableToPurchase { get; internal set; }
	}

	public class PurchaseEvent
	{
		public PurchasableItem PurchasedItem { get; internal set; }
		public string Receipt { get; internal set; }
		public bool IsNewPurchase { get; internal set; }
	}

	public class PurchaseFailedEvent
	{
		public PurchasableItem PurchasedItem { get; internal set; }
		public string Reason { get; internal set; }
	}
}

namespace Unibill.Impl
{
	/// <summary>Placeholder: src imports Unibill.Impl but uses nothing from it.</summary>
	public static class NamespacePlaceholder { }
}
