// Stand-in for the Google Play in-app billing plug-in: no store here, so every purchase ends unpaid.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public class GoogleIAB {
	static string nextOrderId, nextSignature;
	static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

	/// <summary>
	/// The key is ignored and billing is always reported supported on the next frame; the plug-in
	/// asks the Play billing service and may report it unsupported.
	/// </summary>
	public static void init(string publicKey) {
		PlatformCallbacks.NextFrame(GoogleIABManager.OnBillingSupported);
	}

	// Answers with no purchases; each sku's info carries only its name.
	public static void queryInventory(string[] skus) {
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus) {
			infos.Add(new GoogleSkuInfo(sku));
		}
		PlatformCallbacks.NextFrame(() => GoogleIABManager.OnQueryInventorySucceeded(new List<GooglePurchase>(), infos));
	}

	public static void purchaseProduct(string sku) {
		if (nextOrderId == null) {
			PlatformCallbacks.NextFrame(() => GoogleIABManager.OnPurchaseFailed("User cancelled: not paid, no billing service is available"));
			return;
		}
		GooglePurchase purchase = new GooglePurchase(sku, nextOrderId, nextSignature);
		nextOrderId = null;
		nextSignature = null;
		owned.Add(purchase);
		PlatformCallbacks.NextFrame(() => {
			GoogleIABManager.OnPurchaseCompleteAwaitingVerification(purchase.originalJson, purchase.signature);
			GoogleIABManager.OnPurchaseSucceeded(purchase);
		});
	}

	// Only a purchase made through TestCompleteNextPurchase can be consumed.
	public static void consumeProduct(string sku) {
		GooglePurchase purchase = owned.Find(p => p.productId == sku);
		if (purchase == null) {
			PlatformCallbacks.NextFrame(() => GoogleIABManager.OnConsumePurchaseFailed("Item not owned: " + sku));
			return;
		}
		owned.Remove(purchase);
		PlatformCallbacks.NextFrame(() => GoogleIABManager.OnConsumePurchaseSucceeded(purchase));
	}

	/// <summary>
	/// Only a test's own call may use this: the next purchaseProduct succeeds with a purchase
	/// carrying this order id and signature instead of failing unpaid.
	/// </summary>
	public static void TestCompleteNextPurchase(string orderId, string signature) {
		nextOrderId = orderId;
		nextSignature = signature;
	}
}

public class GoogleIABManager : MonoBehaviour {
	public static event Action billingSupportedEvent;
	/// <summary>
	/// This event and queryInventoryFailedEvent are never raised in this stub, since no method of
	/// the class invokes them.
	/// </summary>
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void OnBillingSupported() { billingSupportedEvent?.Invoke(); }
	internal static void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
	internal static void OnPurchaseCompleteAwaitingVerification(string purchaseData, string signature) { purchaseCompleteAwaitingVerificationEvent?.Invoke(purchaseData, signature); }
	internal static void OnPurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
	internal static void OnPurchaseFailed(string error) { purchaseFailedEvent?.Invoke(error); }
	internal static void OnConsumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
	internal static void OnConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
}

public class GooglePurchase {
	public enum GooglePurchaseState { Purchased, Canceled, Refunded }

	public string productId { get; private set; }
	public string orderId { get; private set; }
	public string originalJson { get; private set; }
	public string signature { get; private set; }
	public GooglePurchaseState purchaseState { get; private set; }

	// The receipt holds the fields the scripts read from it: productId, orderId, packageName.
	internal GooglePurchase(string sku, string orderId, string signature) {
		productId = sku;
		this.orderId = orderId;
		this.signature = signature;
		purchaseState = GooglePurchaseState.Purchased;
		// The packageName is empty and the signature is only what the test passed, whereas a
		// Google Play receipt names the app's package and is signed by Google.
		originalJson = JsonSerializer.Serialize(new Dictionary<string, object> {
			{ "orderId", orderId }, { "packageName", string.Empty }, { "productId", sku }, { "purchaseState", 0 }
		});
	}
}

public class GoogleSkuInfo {
	public string productId;
	public string title;
	public string price;

	internal GoogleSkuInfo(string sku) {
		productId = sku;
		// Title and price just repeat the sku, where Google Play returns the product's localized
		// title and price text.
		title = sku;
		price = sku;
	}
}
