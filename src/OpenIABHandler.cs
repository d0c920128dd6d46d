/*
 * Connects the game to in-app billing through OpenIAB and turns store results into player rewards.
 * OnEnable attaches the private handlers to the billing events and OnDisable removes them. Start
 * maps the product ids and begins initialization, and billingSupportedEvent sets _isInitialized,
 * which PurchaseProduct and RestorePurchase check before they call the store. Purchase, restore
 * and inventory callbacks credit diamonds, gold, items or unlocks through the UserManager
 * singleton, consume the skus that are not one of double_coins, double_xp, giftpack2 or giftpack3,
 * and close the hold-on overlay that purchase and restore requests open.
 */
using UnityEngine;
using System.Collections.Generic;
using OnePF;

public class OpenIABHandler : MonoBehaviour {
	
	const string diamonds1200  = "1200diamonds";
	const string diamonds150   = "150diamonds";
	const string diamonds230   = "230diamonds";
	const string diamonds3500  = "3500diamonds";
	const string diamonds500   = "500diamonds";
	const string diamonds60    = "60diamonds";
	const string diamonds800   = "800diamonds";
	const string double_coins  = "double_coins";
	const string double_xp     = "doubleexp";
	const string giftpack1     = "giftpack1";
	const string giftpack2     = "giftpack2new";
	const string giftpack3     = "giftpack3new";
	
	/// <summary>
	/// Stays false until the store reports billing support, and while it is false, purchase and
	/// restore requests only retry initialization.
	/// </summary>
	bool _isInitialized;
	
	/// <summary>
	/// Each += here has a matching -= in OnDisable, so a disabled handler stops receiving these
	/// static events and repeated enable cycles do not stack subscriptions.
	/// </summary>
	void OnEnable() {
		
		OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		OpenIABEventManager.restoreFailedEvent += restoreFailedEvent;
		OpenIABEventManager.restoreSucceededEvent += restoreSucceededEvent;
		OpenIABEventManager.transactionRestoredEvent += transactionRestoredEvent;
	}
	
	void OnDisable() {

		OpenIABEventManager.billingSupportedEvent -= billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
		OpenIABEventManager.restoreFailedEvent -= restoreFailedEvent;
		OpenIABEventManager.restoreSucceededEvent -= restoreSucceededEvent;
		OpenIABEventManager.transactionRestoredEvent -= transactionRestoredEvent;

	}

	/// <summary>
	/// Runs after OnEnable, so the handlers are already attached when init reports back. Every sku
	/// is mapped to an identical id for the store named in storeName, which ends up holding the
	/// Google store.
	/// </summary>
	void Start () {

		string storeName = OpenIAB_iOS.STORE;
		storeName = OpenIAB_Android.STORE_GOOGLE;

	// Map sku for different stores (equal for our test)
		OpenIAB.mapSku(diamonds1200, storeName, diamonds1200);
		OpenIAB.mapSku(diamonds150, storeName, diamonds150);
		OpenIAB.mapSku(diamonds230, storeName, diamonds230);
		OpenIAB.mapSku(diamonds3500, storeName, diamonds3500);
		OpenIAB.mapSku(diamonds500, storeName, diamonds500);
		OpenIAB.mapSku(diamonds60, storeName, diamonds60);
		OpenIAB.mapSku(diamonds800, storeName, diamonds800);
		OpenIAB.mapSku(double_coins, storeName, double_coins);
		OpenIAB.mapSku(double_xp, storeName, double_xp);
		OpenIAB.mapSku(giftpack1, storeName, giftpack1);
		OpenIAB.mapSku(giftpack2, storeName, giftpack2);
		OpenIAB.mapSku(giftpack3, storeName, giftpack3);

	// Init OpenIAB
		initOpenIAB();
		
	}

	/// <summary>
	/// Can run more than once: Start calls it, and so does each purchase or restore request made
	/// before billing support is reported. The result arrives through billingSupportedEvent or
	/// billingNotSupportedEvent.
	/// </summary>
	void initOpenIAB()
	{
		string publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		Options options = new Options();
		options.checkInventoryTimeoutMs           = 20000;
		options.discoveryTimeoutMs                = 10000;
		options.checkInventory                    = false;
		options.verifyMode                        = OptionsVerifyMode.VERIFY_ONLY_KNOWN;
		options.storeKeys = new Dictionary<string, string>{{OpenIAB_Android.STORE_GOOGLE, publicKey}};
		// Store preference order is Google first, then Amazon, and only Google has a key in
		// storeKeys.
		options.prefferedStoreNames               = new[] { OpenIAB_Android.STORE_GOOGLE,OpenIAB_Android.STORE_AMAZON };
		
		OpenIAB.init( options );
	}

	/// <summary>
	/// Opens the hold-on overlay before starting the purchase, and the success or failure callback
	/// closes it. When billing is not yet initialized, the SKU is dropped and init is retried, so
	/// the caller has to request the purchase again.
	/// </summary>
	public void PurchaseProduct(string SKU)
	{
		if(_isInitialized)
		{
			MonoSingleton<GlobalManager>.Instance.OpenHoldOnUI(true);
			OpenIAB.purchaseProduct( SKU );
		}
		else
		{
			initOpenIAB();
		}
	}
	
	/// <summary>
	/// Follows the same pattern as PurchaseProduct. Here the overlay is closed by
	/// restoreFailedEvent or transactionRestoredEvent, not by restoreSucceededEvent.
	/// </summary>
	public void RestorePurchase() {
		if(_isInitialized)
		{
			OpenIAB.restoreTransactions();
			MonoSingleton<GlobalManager>.Instance.OpenHoldOnUI(true);
		}
		else
		{
			initOpenIAB();
		}
	}
	
	/// <summary>
	/// This is the only place _isInitialized becomes true, and nothing in this class sets it back
	/// to false.
	/// </summary>
	void billingSupportedEvent() {
		_isInitialized = true;
		Debug.Log("billingSupportedEvent");
	}
	
	/// <summary>
	/// The result arrives through queryInventorySucceededEvent or queryInventoryFailedEvent.
	/// </summary>
	public void QueryInventory(){
		OpenIAB.queryInventory();
	}

	private void billingNotSupportedEvent(string error) {
		Debug.Log( "billingNotSupportedEvent: " + error );
	}
	
	/// <summary>
	/// Assigned from outside this class, and every use checks it for null first.
	/// </summary>
	public DiamondShop shop;

	/// <summary>
	/// Reapplies owned purchases. The four non-consumable skus grant their items again and mark
	/// that a restore happened, while any other sku is consumed without granting anything here.
	/// Example: for a list of double_xp and 60diamonds, it adds 1 of item 1002, consumes the
	/// 60diamonds purchase, then shows the restore tip once.
	/// </summary>
	private void queryInventorySucceededEvent(Inventory inventory) {
		Debug.Log( "queryInventorySucceededEvent: " + inventory );
		if(inventory != null)
		{
			var list = inventory.GetAllPurchases();
			bool iscosumedoubleitems =false;
			for (int i = 0; i < list.Count; i++)
			{
				switch (list[i].Sku) 
				{
				case double_coins:
					iscosumedoubleitems = true;
					MonoSingleton<UserManager>.Instance.UpdateItemNumber(2004,1);
					break;
				case double_xp:
					iscosumedoubleitems = true;
					MonoSingleton<UserManager>.Instance.UpdateItemNumber(1002,1);
					break;
				case giftpack2://绅士包
					iscosumedoubleitems = true;
					MonoSingleton<UserManager>.Instance.UpdateItemNumber(2004,1);
					MonoSingleton<UserManager>.Instance.UpdateItemNumber(1002,1);
					break;
				case giftpack3://尊享包
					iscosumedoubleitems = true;
					MonoSingleton<UserManager>.Instance.UpdateItemNumber(2004,1);
					MonoSingleton<UserManager>.Instance.UpdateItemNumber(1002,1);
					// Plain assignment, so restoring repeatedly leaves both unlock flags at 1.
					MonoSingleton<UserManager>.Instance.profile.lockingStates[(int)StateOpenLevel.BOSS] = 1;
					MonoSingleton<UserManager>.Instance.profile.lockingStates[(int)StateOpenLevel.StarUp] = 1;
					break;
				default:
					break;
				}
				//double_coins, double_xp, giftpack2, giftpack3是非消耗品
				if(list[i].Sku != double_coins && list[i].Sku != double_xp && list[i].Sku != giftpack2 && list[i].Sku != giftpack3)
				{
					// The outcome goes to the consume callbacks, and a failed consume queries the
					// inventory again, which leads back here to retry the consume.
					OpenIAB.consumeProduct(list[i]);
					Debug.Log("*********="+list[i]);
				}
			}
			// The tip appears at most once per query, however many restorable purchases were
			// found.
			if(iscosumedoubleitems && shop != null)
			{
				Debug.Log("2222");
				shop.RestoreTips(0);
			}
		}
	}

	private void queryInventoryFailedEvent( string error ) {
		Debug.Log( "queryInventoryFailedEvent: " + error );
	}

	/// <summary>
	/// Grants rewards for a completed purchase. The diamond packs and giftpack1 are consumed before
	/// they are credited so they can be bought again. double_coins, double_xp, giftpack2 and
	/// giftpack3 are kept as owned. An unmatched sku grants nothing but still closes the overlay.
	/// </summary>
	private void purchaseSucceededEvent(Purchase purchase) {
		Debug.Log( "purchaseSucceededEvent: " + purchase );
		string productId = purchase.Sku;
		Debug.Log("productId: "+productId);
	
		switch (productId) 
		{
		case diamonds1200:
			OpenIAB.consumeProduct(purchase);
			// Credits 1200 * 10 = 12000 diamonds.
			MonoSingleton<UserManager>.Instance.UpdateDiamond(1200*10);
			break;
		case diamonds150:
			OpenIAB.consumeProduct(purchase);
			MonoSingleton<UserManager>.Instance.UpdateDiamond(150);
			break;
		case diamonds230:
			OpenIAB.consumeProduct(purchase);
			MonoSingleton<UserManager>.Instance.UpdateDiamond(230);
			break;
		case diamonds3500:
			OpenIAB.consumeProduct(purchase);
			MonoSingleton<UserManager>.Instance.UpdateDiamond(3500);
			break;
		case diamonds500:
			OpenIAB.consumeProduct(purchase);
			MonoSingleton<UserManager>.Instance.UpdateDiamond(500);
			break;
		case diamonds60:
			OpenIAB.consumeProduct(purchase);
			MonoSingleton<UserManager>.Instance.UpdateDiamond(60);
			break;
		case diamonds800:
			OpenIAB.consumeProduct(purchase);
			MonoSingleton<UserManager>.Instance.UpdateDiamond(800);
			break;
		case double_coins:
			MonoSingleton<UserManager>.Instance.UpdateItemNumber(2004,1);
			break;
		case double_xp:
			MonoSingleton<UserManager>.Instance.UpdateItemNumber(1002,1);
			break;
		case giftpack1://特惠包(消耗品)(现已下架)
			OpenIAB.consumeProduct(purchase);
			MonoSingleton<UserManager>.Instance.UpdateDiamond(60);
			MonoSingleton<UserManager>.Instance.UpdateGlod(35000);
			break;
		case giftpack2://绅士包(非消耗品)
			MonoSingleton<UserManager>.Instance.UpdateItemNumber(2004,1);
			MonoSingleton<UserManager>.Instance.UpdateItemNumber(1002,1);
			MonoSingleton<UserManager>.Instance.UpdateGlod(100000);
			break;
		case giftpack3://尊享包(非消耗品)
			MonoSingleton<UserManager>.Instance.UpdateItemNumber(2004,1);
			MonoSingleton<UserManager>.Instance.UpdateItemNumber(1002,1);
			MonoSingleton<UserManager>.Instance.UpdateDiamond(3500);
			MonoSingleton<UserManager>.Instance.UpdateGlod(150000);
			MonoSingleton<UserManager>.Instance.profile.lockingStates[(int)StateOpenLevel.BOSS] = 1;
			MonoSingleton<UserManager>.Instance.profile.lockingStates[(int)StateOpenLevel.StarUp] = 1;
			break;
		default:
			break;
		}
		// Runs for every sku, including unmatched ones, and closes the overlay opened by
		// PurchaseProduct.
		MonoSingleton<GlobalManager>.Instance.OpenHoldOnUI(false);
	}

	/// <summary>
	/// Shows the shop's failure tip only for error code 7 when a shop is set, and closes the
	/// overlay in every case.
	/// </summary>
	private void purchaseFailedEvent(int errorCode, string errorMessage) {
		Debug.Log( "purchaseFailedEvent: " + errorMessage + ", errorCode = " + errorCode );
		if( errorCode == 7 && shop != null)//已经拥有不可消耗性商品
		{
			shop.PurchaseFailedTip();
		}
		MonoSingleton<GlobalManager>.Instance.OpenHoldOnUI(false);
	}

	private void consumePurchaseSucceededEvent(Purchase purchase) {
		Debug.Log( "consumePurchaseSucceededEvent: " + purchase );
	}
	
	/// <summary>
	/// Re-querying lets queryInventorySucceededEvent find the unconsumed purchase and consume it
	/// again.
	/// </summary>
	private void consumePurchaseFailedEvent(string error) {
		Debug.Log( "consumePurchaseFailedEvent: " + error );
		OpenIAB.queryInventory();
	}
	
	/// <summary>
	/// Closes the overlay opened by RestorePurchase.
	/// </summary>
	private void restoreFailedEvent(string error) {
		Debug.Log ("restoreFailedEvent: " + error);
		MonoSingleton<GlobalManager>.Instance.OpenHoldOnUI(false);
	}
	
	private void restoreSucceededEvent() {
		Debug.Log ("restoreSucceededEvent");
	}
	
	/// <summary>
	/// Called once per restored sku. The four non-consumables grant the same items and unlocks as
	/// queryInventorySucceededEvent and show the restore tip, while any other sku clears the flag
	/// so no tip appears. The overlay is closed on every call.
	/// </summary>
	private void transactionRestoredEvent(string sku) {
		Debug.Log ("transactionRestoredEvent: " + sku);
		bool iscosumedoubleitems =true;
		switch (sku) 
		{
		case double_coins:
			MonoSingleton<UserManager>.Instance.UpdateItemNumber(2004,1);
			break;
		case double_xp:
			MonoSingleton<UserManager>.Instance.UpdateItemNumber(1002,1);
			break;
		case giftpack2:
			MonoSingleton<UserManager>.Instance.UpdateItemNumber(2004,1);
			MonoSingleton<UserManager>.Instance.UpdateItemNumber(1002,1);
			break;
		case giftpack3:
			MonoSingleton<UserManager>.Instance.UpdateItemNumber(2004,1);
			MonoSingleton<UserManager>.Instance.UpdateItemNumber(1002,1);
			MonoSingleton<UserManager>.Instance.profile.lockingStates[(int)StateOpenLevel.BOSS] = 1;
			MonoSingleton<UserManager>.Instance.profile.lockingStates[(int)StateOpenLevel.StarUp] = 1;
			break;
		default:
			iscosumedoubleitems = false;
			break;
		}
		if(iscosumedoubleitems && shop != null)
		{
			shop.RestoreTips(0);
		}
		MonoSingleton<GlobalManager>.Instance.OpenHoldOnUI(false);
	}
}
