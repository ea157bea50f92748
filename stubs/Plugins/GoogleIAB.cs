// Stands in for Prime31's Google Play In-App Billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo). No store can take payment here: billing is supported, the inventory holds no purchase and
// a purchase raises purchaseFailedEvent. Only a test may set TestAnswersPaid to make purchases succeed.
// Answers are raised on GoogleIABManager's events from within the call, after the caller has subscribed.
using System;
using System.Collections.Generic;

public static class GoogleIAB
{
    // Never set by src/ or the player: a test's own switch for the paid answer.
    public static bool TestAnswersPaid = false;

    static readonly List<GooglePurchase> mOwned = new List<GooglePurchase>();
    static int mOrders = 0;

    /// <summary>
    /// The key is ignored and billingSupportedEvent fires at once, inside this call. The plugin
    /// answers only after binding to Google Play's billing service, and it may raise
    /// billingNotSupportedEvent instead.
    /// </summary>
    public static void init(string publicKey)
    {
        GoogleIABManager.BillingSupported();
    }

    /// <summary>
    /// The body is empty here; the plugin releases its connection to the billing service.
    /// </summary>
    public static void unbindService()
    {
    }

    public static void queryInventory(string[] skus)
    {
        List<GooglePurchase> purchases = mOwned.FindAll(p => Array.IndexOf(skus, p.productId) >= 0);
        List<GoogleSkuInfo> details = new List<GoogleSkuInfo>();
        foreach (string sku in skus)
        {
            // Each entry is a blank GoogleSkuInfo, without the title, price or description that
            // Google Play returns.
            details.Add(new GoogleSkuInfo());
        }
        GoogleIABManager.InventorySucceeded(purchases, details);
    }

    public static void purchaseProduct(string sku, string developerPayload)
    {
        if (!TestAnswersPaid)
        {
            GoogleIABManager.PurchaseFailed("Payment not made: no store can take payment here", 6);
            return;
        }
        mOrders++;
        GooglePurchase purchase = new GooglePurchase();
        purchase.productId = sku;
        purchase.orderId = "TEST.ORDER." + mOrders;
        purchase.originalJson = "{\"orderId\":\"" + purchase.orderId + "\",\"productId\":\"" + sku + "\",\"purchaseState\":0,\"developerPayload\":\""
            + developerPayload + "\",\"purchaseToken\":\"test-token-" + mOrders + "\"}";
        // The signature is empty, whereas Google Play signs the JSON of every real purchase.
        purchase.signature = string.Empty;
        mOwned.Add(purchase);
        GoogleIABManager.PurchaseSucceeded(purchase);
    }

    public static void consumeProduct(string sku)
    {
        GooglePurchase purchase = mOwned.Find(p => p.productId == sku);
        if (purchase == null)
        {
            GoogleIABManager.ConsumeFailed("Item not owned: " + sku);
            return;
        }
        mOwned.Remove(purchase);
        GoogleIABManager.ConsumeSucceeded(purchase);
    }
}

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void BillingSupported()
    {
        billingSupportedEvent?.Invoke();
    }

    internal static void InventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> details)
    {
        queryInventorySucceededEvent?.Invoke(purchases, details);
    }

    internal static void PurchaseSucceeded(GooglePurchase purchase)
    {
        purchaseSucceededEvent?.Invoke(purchase);
    }

    internal static void PurchaseFailed(string message, int response)
    {
        purchaseFailedEvent?.Invoke(message, response);
    }

    internal static void ConsumeSucceeded(GooglePurchase purchase)
    {
        consumePurchaseSucceededEvent?.Invoke(purchase);
    }

    internal static void ConsumeFailed(string message)
    {
        consumePurchaseFailedEvent?.Invoke(message);
    }
}

public class GooglePurchase
{
    public string productId;
    public string orderId;
    public string originalJson;
    public string signature;
}

public class GoogleSkuInfo
{
}
