// Stand-in for OpenIAB (OnePF in-app billing across app stores, not available here): billing works but
// nothing is paid: a purchase fails unless a test granted that product with OpenIAB.GrantForTest; the
// results arrive through OpenIABEventManager's events on the next frame.
using System.Collections.Generic;

namespace OnePF
{
	public enum OptionsVerifyMode { VERIFY_ONLY_KNOWN }

	public class Options
	{
		public int checkInventoryTimeoutMs;
		public int discoveryTimeoutMs;
		public bool checkInventory;
		public OptionsVerifyMode verifyMode;
		public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
		public string[] prefferedStoreNames = new string[0];
	}

	public class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
		public const string STORE_AMAZON = "com.amazon.apps";
	}

	public class OpenIAB_iOS
	{
		public const string STORE = "appstore";
	}

	public class Purchase
	{
		internal Purchase(string sku) { Sku = sku; }
		public string Sku { get; private set; }
		public override string ToString() { return "Purchase(" + Sku + ")"; }
	}

	public class Inventory
	{
		readonly List<Purchase> purchases;
		internal Inventory(List<Purchase> purchases) { this.purchases = purchases; }
		public List<Purchase> GetAllPurchases() { return new List<Purchase>(purchases); }
		public override string ToString()
		{
			return "Inventory(" + string.Join(", ", purchases.ConvertAll(p => p.Sku)) + ")";
		}
	}

	public class OpenIAB
	{
		const int ErrorPurchaseFailed = 6;
		const int ErrorAlreadyOwned = 7; // OpenIABHandler shows DiamondShop.PurchaseFailedTip for this one

		static readonly Dictionary<string, string> skuMap = new Dictionary<string, string>();
		static readonly List<string> granted = new List<string>();
		static readonly List<Purchase> owned = new List<Purchase>();

		// Test hook: the next purchaseProduct(sku) succeeds, once. Nothing else ever pays.
		public static void GrantForTest(string sku) { granted.Add(sku); }

		// Test hook: forgets grants and owned purchases.
		public static void ResetForTest() { granted.Clear(); owned.Clear(); }

		public static void mapSku(string sku, string storeName, string storeSku) { skuMap[storeName + "/" + sku] = storeSku; }

		public static void init(Options options) { OpenIABEventManager.BillingSupported(); }

		// Owned and not consumed: code 7 (already owned). Granted by a test: a purchase. Else: code 6.
		public static void purchaseProduct(string sku)
		{
			if (owned.Exists(p => p.Sku == sku))
			{
				OpenIABEventManager.PurchaseFailed(ErrorAlreadyOwned, "Item already owned: " + sku);
			}
			else if (granted.Remove(sku))
			{
				Purchase p = new Purchase(sku);
				owned.Add(p);
				OpenIABEventManager.PurchaseSucceeded(p);
			}
			else
			{
				OpenIABEventManager.PurchaseFailed(ErrorPurchaseFailed, "Purchase failed: no payment possible here (" + sku + ")");
			}
		}

		public static void queryInventory()
		{
			OpenIABEventManager.QueryInventorySucceeded(new Inventory(new List<Purchase>(owned)));
		}

		// Each owned purchase is restored, then the restore succeeds.
		public static void restoreTransactions()
		{
			foreach (Purchase p in owned) OpenIABEventManager.TransactionRestored(p.Sku);
			OpenIABEventManager.RestoreSucceeded();
		}

		public static void consumeProduct(Purchase purchase)
		{
			if (purchase != null && owned.Remove(purchase)) OpenIABEventManager.ConsumePurchaseSucceeded(purchase);
			else OpenIABEventManager.ConsumePurchaseFailed("Not owned: " + (purchase == null ? "null" : purchase.Sku));
		}
	}
}
