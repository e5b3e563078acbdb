// Stand-in for the Unibill billing service (global namespace). It initialises and knows the item the
// game sells, but nothing is ever bought here: a purchase fails, a restore finds nothing and every
// purchase count is 0. Its answers come a frame later, as a store's do.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UnibillState { SUCCESS, CRITICAL_ERROR }

public enum UnibillError { SERVICE_UNAVAILABLE, AMAZON_SERVICE_UNAVAILABLE, BILLING_UNAVAILABLE }

public class PurchasableItem
{
	public string Id { get; private set; }
	public string localizedPriceString { get; private set; }
	public PurchasableItem(string id, string price) { Id = id; localizedPriceString = price; }
}

public class PurchaseEvent
{
	public PurchasableItem PurchasedItem { get; private set; }
	public PurchaseEvent(PurchasableItem item) { PurchasedItem = item; }
}

public static class Unibiller
{
	static readonly PurchasableItem[] items = { new PurchasableItem("pack1", string.Empty) };
	static readonly Dictionary<string, int> purchases = new Dictionary<string, int>();

	public static event Action<UnibillState> onBillerReady;
	public static event Action<bool> onTransactionsRestored;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchasableItem> onPurchaseFailed;

	public static bool Initialised { get; private set; }
	public static UnibillError[] Errors { get { return new UnibillError[0]; } }
	public static PurchasableItem[] AllNonConsumablePurchasableItems { get { return items; } }

	public static void Initialise()
	{
		Engine.Post(() =>
		{
			Initialised = true;
			onBillerReady?.Invoke(UnibillState.SUCCESS);
		});
	}

	public static int GetPurchaseCount(string purchasableId)
	{
		return purchases.TryGetValue(purchasableId, out int count) ? count : 0;
	}

	public static void initiatePurchase(string purchasableId, string developerPayload = "")
	{
		PurchasableItem item = Array.Find(items, i => i.Id == purchasableId) ?? new PurchasableItem(purchasableId, string.Empty);
		Engine.Post(() => onPurchaseFailed?.Invoke(item));
	}

	public static void restoreTransactions()
	{
		Engine.Post(() => onTransactionsRestored?.Invoke(true));
	}
}
