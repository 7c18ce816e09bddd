/*
 * Drives Google Play billing for the game. Start merges the consumable and non-consumable product
 * IDs and initialises the billing plugin, which answers through static GoogleIABManager events
 * that Awake subscribes to. Once billing is reported supported, the inventory is queried and
 * buying is enabled. Every owned purchase found in the inventory, and every new purchase awaiting
 * verification, is sent to the game server for receipt validation. A successful validation imports
 * the returned user data, consumes the product and broadcasts ValidationReceiptSuccess. The
 * current* fields carry the last receipt's IDs from the validation request to its success
 * callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class handles the in-app billing purchase request 
/// and manages all the available and purchased products.
/// </summary>
public class IAPManagerGooglePlay : MonoBehaviour, IIAP
{
    // Store the singleton IAPManager instance
    private static IAPManagerGooglePlay _instance;
    /// <summary>
    /// Passed unchanged to GoogleIAB.init in Start, so it has to be set on the component before
    /// Start runs.
    /// </summary>
    public string key = string.Empty;

    // Products that are consumed on use, leaving the device ready for another purchase by the same user
    // Example: consumable game coins or equipment repair kits
    [NonSerialized]
    private List<string> consumeProductIdentifiers = new List<string>()
    {
       "com.fenverix.rts.2d.iap.diamond.1",
       "com.fenverix.rts.2d.iap.diamond.2",
       "com.fenverix.rts.2d.iap.diamond.3",
       "com.fenverix.rts.2d.iap.diamond.4",
       "com.fenverix.rts.2d.iap.diamond.5",
       "com.fenverix.rts.2d.iap.diamond.6",
       "com.fenverix.rts.2d.iap.diamond.7",
       "com.fenverix.rts.2d.iap.diamond.8",
       "com.fenverix.rts.2d.iap.diamond.9",
       "com.fenverix.rts.2d.iap.diamond.10",
       "com.fenverix.rts.2d.iap.usa",
       "com.fenverix.rts.2d.iap.ger",
    };

    // Products that cannot be consumed and enable users to use the same product on many devices
    // Example: permanent game upgrades or subscriptions
    [NonSerialized]
    private List<string> noConsumeProductIdentifiers = new List<string>()
    {
        "com.fenverix.rts.2d.iap.bundle.1",
        "com.fenverix.rts.2d.iap.bundle.2",
        "com.fenverix.rts.2d.iap.bundle.3",
        "com.fenverix.rts.2d.iap.bundle.4",
        "com.fenverix.rts.2d.iap.bundle.5",
        "com.fenverix.rts.2d.iap.bundle.6",
    };

    // Product identifiers for all products, consumables and non-consumables
    List<string> productIdentifiers = new List<string>();

    // All the product info sent by the store, i.e. Titles and Prices in user's local currency
    List<GoogleSkuInfo> productList = new List<GoogleSkuInfo>();

    // Determine if in-app purchases are allowed
    bool canBuy = false;

    /// <summary>
    /// Set from the parsed receipt in PurchaseCompleteAwaitingVerificationEvent and read in
    /// OnValidationReceiptSuccess; they hold one receipt at a time, and each new validation request
    /// overwrites them.
    /// </summary>
    string currentVerifyProductId;
    string currentTransactionId;
    string currentProductName;

    // Are we currently processing restoring previous purchases
    bool restore = false;


    /// <summary>
    /// Lazy accessor that reuses _instance, otherwise searches the scene for an existing component,
    /// otherwise creates a GameObject named IAPManagerGooglePlay and adds one, so callers always
    /// get a non-null manager.
    /// </summary>
    public static IAPManagerGooglePlay Inst
    {
        get
        {
            if (_instance == null)
            {
                _instance = (IAPManagerGooglePlay)FindObjectOfType(typeof(IAPManagerGooglePlay));
                if (_instance == null)
                {
                    GameObject container = new GameObject { name = "IAPManagerGooglePlay" };
                    _instance = container.AddComponent<IAPManagerGooglePlay>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Unlike Inst, this only reports whether _instance has been set and never creates anything; it
    /// stays false until Inst has been read once.
    /// </summary>
    public static bool IsExsit()
    {
        return _instance != null;
    }

    #region Monobehaviour

    void Awake()
    {

        // A second component destroys its own GameObject without subscribing, so each billing
        // event is handled once; the kept component does not assign _instance itself, because Inst
        // does that on first access.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailedEvent;
            GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += PurchaseFailedEvent;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += PurchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchaseFailedEvent;
        }
    }

    /// <summary>
    /// Also runs for discarded duplicates; removing a handler that was never added is a no-op for
    /// C# events.
    /// </summary>
    void OnDestroy()
    {
        GoogleIABManager.billingSupportedEvent -= BillingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= BillingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= QueryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= QueryInventoryFailedEvent;
        GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= PurchaseFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= PurchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= ConsumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= ConsumePurchaseFailedEvent;
    }

    void Start()
    {
        // The combined list of 12 consumable and 6 non-consumable IDs (18 in total) must exist
        // before init, because BillingSupportedEvent queries exactly this list.
        productIdentifiers.AddRange(consumeProductIdentifiers);
        productIdentifiers.AddRange(noConsumeProductIdentifiers);
        GoogleIAB.init(key);
    }

    #endregion


    #region Billing

    /// <summary>
    /// Queries every product ID and then allows purchases; PurchaseProduct refuses to buy while
    /// canBuy is still false.
    /// </summary>
    void BillingSupportedEvent()
    {
        GoogleIAB.queryInventory(productIdentifiers.ToArray());
        canBuy = true;
    }

    void BillingNotSupportedEvent(string error)
    {
    }
    #endregion

    #region Product info

    // This forms the link between the request and the purchase manager class
    void QueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        // Store details replace productList, and each purchase still in Purchased state goes
        // through the same server validation as a new purchase, so owned, unconsumed items are
        // validated and, on success, consumed.
        productList = skus;
        foreach (var item in purchases)
        {
            if (item.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
            {
                PurchaseCompleteAwaitingVerificationEvent(item.originalJson, item.signature);
            }
        }
        // The restore flag is cleared whether the inventory query succeeds or fails.
        restore = false;
    }
    void QueryInventoryFailedEvent(string error) { restore = false; }

    #endregion



    #region Purchases

    /// <summary>
    /// Buys the product using the product identifier.
    /// </summary>
    /// <param name="productIdentifier">Product identifier.</param>
    /// <param name="quantity">Quantity.</param>
    public void PurchaseProduct(string productIdentifier, int quantity)
    {
        // Checks run in order: without a network connection the connect-failed box is shown; while
        // billing is not yet supported an alert is shown; only after both checks pass does the
        // activity indicator appear and the purchase start.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            OutUIMgr.Instance.ShowConnectFailedBox();
            return;
        }

        if (!canBuy)
        {
            EtceteraPlatformBinding.ShowAlertWithTitleMessageAndButton("Billing Not Supported", string.Empty, "OK");
            return;
        }
        Util.ShowActivityIndicator();
        GoogleIAB.purchaseProduct(productIdentifier);
    }

    public void ConsumeProduct(string productIdentifier)
    {
        GoogleIAB.consumeProduct(productIdentifier);
    }

    void PurchaseSucceededEvent(GooglePurchase purchase)
    {
    }

    /// <summary>
    /// Hides the activity indicator and tells the user; no purchase state is changed, so the same
    /// product can be bought again.
    /// </summary>
    void PurchaseFailedEvent(string error)
    {
        Handheld.StopActivityIndicator();
        EtceteraPlatformBinding.ShowAlertWithTitleMessageAndButton("Purchase Failed", string.Empty, "OK");
    }

    void PurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        Handheld.StopActivityIndicator();

        // Parses the purchase JSON. productId, orderId and packageName must be present, because
        // calling ToString on the null that a Hashtable returns for a missing key throws.
        Hashtable receipt = MiniJsonExtensions.hashtableFromJson(purchaseData);
        currentVerifyProductId = receipt["productId"].ToString();
        currentTransactionId = receipt["orderId"].ToString();
        currentProductName = receipt["packageName"].ToString();

        // The server receives the order ID, the raw purchase JSON as receiptId, the store
        // signature and the configured platform; the three callbacks passed alongside decide what
        // happens next.
        Dictionary<string, string> paramDic = new Dictionary<string, string>();
        paramDic.Add("transactionId", currentTransactionId);
        paramDic.Add("receiptId", purchaseData);
        paramDic.Add("signature", signature);
        paramDic.Add("platform", GameController.Instance.Config.platform.ToString());
        GameController.WWW.SyncData("profile:validationReceipt", paramDic, OnValidationReceiptSuccess, OnValidationReceiptFailed, OnValidationReceiptTimeOut, false);
    }

    void ConsumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("ConsumePurchaseSucceededEvent");
    }

    void ConsumePurchaseFailedEvent(string error)
    {
        Debug.Log("ConsumePurchaseFailedEvent : " + error);
    }

    #endregion


    #region Restore Purchases
    public void RestoreCompletedTransactions()
    {

    }


    #endregion

    #region send verify
    /// <summary>
    /// Only when the server succeeds is the user data imported and the verified product consumed;
    /// ValidationReceiptSuccess is then broadcast with its ID. The consume result arrives later
    /// through the consume events, which only log it.
    /// </summary>
    void OnValidationReceiptSuccess(object result)
    {
        Hashtable data = (Hashtable)result;
        Player.Instance.ImportUserInfoFromHashtable(data);
        ConsumeProduct(currentVerifyProductId);
        Messenger<string>.Broadcast("ValidationReceiptSuccess", currentVerifyProductId);
    }

    void OnValidationReceiptFailed(object result)
    {
        Hashtable data = (Hashtable)result;
    }

    void OnValidationReceiptTimeOut()
    {

    }
    #endregion
}
