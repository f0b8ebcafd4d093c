// Stand-in for Unibill's Unibiller store front: the store is reachable but takes no money, so every
// purchase ends failed (unpaid).
using System;
using System.Collections.Generic;

/// <summary>
/// In-app billing. Items are known by id; Initialise reports the store ready, and initiatePurchase
/// answers through onPurchaseFailed with the item, never charging.
/// </summary>
public static class Unibiller
{
	private static readonly Dictionary<string, PurchasableItem> items = new Dictionary<string, PurchasableItem>();

	public static event Action<UnibillState> onBillerReady;
	public static event Action<bool> onTransactionsRestored;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;

	public static bool IsInitialised { get; private set; }

	public static void Initialise()
	{
		IsInitialised = true;
		if (onBillerReady != null)
			onBillerReady(UnibillState.SUCCESS);
	}

	/// <summary>Nothing to fetch: the items are the ones added by id.</summary>
	public static void InitProductData()
	{
	}

	public static void AddPurchaseItem(string pId)
	{
		if (!items.ContainsKey(pId))
			items.Add(pId, new PurchasableItem(pId));
	}

	public static PurchasableItem GetPurchasableItemById(string pId)
	{
		PurchasableItem item;
		return pId != null && items.TryGetValue(pId, out item) ? item : null;
	}

	public static void initiatePurchase(string pId, string pDeveloperPayload)
	{
		PurchasableItem item = GetPurchasableItemById(pId) ?? new PurchasableItem(pId);
		if (onPurchaseFailed != null)
			onPurchaseFailed(item);
	}
}
