// Stand-in for the SmartIAP in-app billing plug-in (the plug-in is not available here).
// There is no store: billing answers unpaid. A purchase fails and a restore restores nothing, on the next frame.
// Only a test's own call to SmartIAPAgent.CompletePurchaseForTest reports a completed purchase.
using System;
using UnityEngine;

public enum SmartIAPStoreType
{
	None,
	GooglePlay,
	Amazon,
	AppStore
}

public class SmartIAPReceipt
{
	public string sku, orderId, purchaseToken, packageName, originalJson, developerPayload, data;
	public long purchaseTime;
	public int purchaseState;
}

public class SmartIAP
{
	static SmartIAP instance;

	static SmartIAP()
	{
		EngineHost.Resetting += () => instance = null;
	}

	public static SmartIAP Instance()
	{
		if (instance == null)
		{
			instance = new SmartIAP();
			EngineHost.Post(() =>
			{
				SmartIAPAgent.OnStoreDetected?.Invoke(SmartIAPStoreType.None);
				SmartIAPAgent.OnBillingSupported?.Invoke(false, "No store on this device: nothing can be paid.");
			});
		}
		return instance;
	}

	public void Purchase(string sku)
	{
		Debug.Log("[billing] purchase of " + sku + " requested; not paid");
		EngineHost.Post(() => SmartIAPAgent.OnPurchaseFailed?.Invoke(sku, "The payment was not completed."));
	}

	public void RestoreCompletedTransactions()
	{
		EngineHost.Post(() => SmartIAPAgent.OnCompletedTransactionsRestored?.Invoke());
	}
}

public static class SmartIAPAgent
{
	public static Action<bool, string> OnBillingSupported, OnSubscriptionSupported;
	public static Action OnItemDataReady, OnCompletedTransactionsRestored;
	public static Action<string> OnItemDataFailed, OnOwnedItemReported, OnPurchaseCancelled, OnItemAlreadyOwned;
	public static Action<string> OnPurchaseCancelledByStore, OnReceiptPosted, OnFailedToPostReceipt, OnCompletedTransactionsFailedToRestore;
	public static Action<SmartIAPReceipt> OnPurchaseCompleted;
	public static Action<string, string> OnPurchaseFailed;
	public static Action<SmartIAPStoreType> OnStoreDetected;

	static SmartIAPAgent()
	{
		EngineHost.ClearEventsOnReset(typeof(SmartIAPAgent));
	}

	// For tests only: reports a completed purchase of sku, as a store would after payment.
	// Nothing in the game or the host calls this.
	public static void CompletePurchaseForTest(string sku)
	{
		OnPurchaseCompleted?.Invoke(new SmartIAPReceipt
		{
			sku = sku,
			orderId = "test-" + Guid.NewGuid().ToString("N"),
			purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
			developerPayload = string.Empty
		});
	}
}
