// Stand-in for the store transaction record of the billing plugin: what a completed purchase event
// reports to the payment server.
/// <summary>
/// Filled from a PurchaseEvent: the receipt is the signed data; this store gives no separate
/// signature, so it stays empty.
/// </summary>
public class StoreTransaction
{
	public string OriginalJson { get; private set; }

	public string signature { get; private set; }

	public void SetStoreKitTransaction(PurchaseEvent pEvent)
	{
		OriginalJson = pEvent.Receipt;
		signature = string.Empty;
	}
}
