// Stand-in for OpenIAB's event relay (in-app billing results, not available here): the static events
// OnePF.OpenIAB raises; this component, made on demand and kept across scenes, raises them one frame
// after the call, as the store would answer later.
using System;
using System.Collections.Generic;
using OnePF;
using UnityEngine;

#pragma warning disable 0067 // raised by the real stores only: never here
/// <summary>
/// Each internal call queues a closure that raises one static event if it has handlers. Update
/// raises the queue in order, and events posted by a handler wait for the next Update. A Post with
/// no live instance makes a persistent GameObject and drops anything still queued.
/// </summary>
public class OpenIABEventManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<Inventory> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<Purchase> purchaseSucceededEvent;
	public static event Action<int, string> purchaseFailedEvent;
	public static event Action<Purchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;
	public static event Action<string> restoreFailedEvent;
	public static event Action restoreSucceededEvent;
	public static event Action<string> transactionRestoredEvent;

	static OpenIABEventManager instance;
	static readonly List<Action> pending = new List<Action>();

	internal static void Post(Action raise)
	{
		if (instance == null)
		{
			pending.Clear(); // left over from a world that is gone
			GameObject go = new GameObject("OpenIABEventManager");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<OpenIABEventManager>();
		}
		pending.Add(raise);
	}

	void Update()
	{
		if (pending.Count == 0) return;
		Action[] now = pending.ToArray();
		pending.Clear();
		foreach (Action raise in now) raise();
	}

	internal static void BillingSupported() { Post(() => { if (billingSupportedEvent != null) billingSupportedEvent(); }); }
	internal static void QueryInventorySucceeded(Inventory i) { Post(() => { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(i); }); }
	internal static void PurchaseSucceeded(Purchase p) { Post(() => { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }); }
	internal static void PurchaseFailed(int code, string message) { Post(() => { if (purchaseFailedEvent != null) purchaseFailedEvent(code, message); }); }
	internal static void ConsumePurchaseSucceeded(Purchase p) { Post(() => { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }); }
	internal static void ConsumePurchaseFailed(string error) { Post(() => { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }); }
	internal static void RestoreSucceeded() { Post(() => { if (restoreSucceededEvent != null) restoreSucceededEvent(); }); }
	internal static void TransactionRestored(string sku) { Post(() => { if (transactionRestoredEvent != null) transactionRestoredEvent(sku); }); }
}
