// Stand-in for Unibill's PurchaseEvent: the item and receipt of a completed purchase.
/// <summary>
/// Given to Unibiller.onPurchaseCompleteEvent.
/// </summary>
public class PurchaseEvent
{
	public PurchasableItem PurchasedItem { get; private set; }

	public string Receipt { get; private set; }
}
