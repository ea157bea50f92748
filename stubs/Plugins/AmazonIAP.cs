// Stands in for Prime31's Amazon In-App Purchasing plugin (AmazonIAP, AmazonIAPManager, AmazonItem,
// AmazonReceipt). The SDK becomes available on first use; the requested items are offered, but no store can
// take payment here, so a purchase raises purchaseFailedEvent. Only a test may set TestAnswersPaid to make
// purchases succeed. Answers are raised on AmazonIAPManager's events from within the call.
using System;
using System.Collections.Generic;

public static class AmazonIAP
{
    // Never set by src/ or the player: a test's own switch for the paid answer.
    public static bool TestAnswersPaid = false;

    static bool mSdkAvailable = false;
    static int mReceipts = 0;

    static void EnsureSdk()
    {
        if (!mSdkAvailable)
        {
            mSdkAvailable = true;
            AmazonIAPManager.SdkAvailable(false);
        }
    }

    public static void initiateItemDataRequest(string[] skus)
    {
        EnsureSdk();
        List<AmazonItem> items = new List<AmazonItem>();
        foreach (string sku in skus)
        {
            items.Add(new AmazonItem());
        }
        AmazonIAPManager.ItemDataFinished(new List<string>(), items);
    }

    public static void initiatePurchaseRequest(string sku)
    {
        EnsureSdk();
        if (!TestAnswersPaid)
        {
            AmazonIAPManager.PurchaseFailed("NOT_PAID: no store can take payment here (" + sku + ")");
            return;
        }
        mReceipts++;
        AmazonReceipt receipt = new AmazonReceipt();
        receipt.sku = sku;
        receipt.token = "test-token-" + mReceipts;
        AmazonIAPManager.PurchaseSuccessful(receipt);
    }
}

public static class AmazonIAPManager
{
    public static event Action<bool> onSdkAvailableEvent;
    public static event Action<string> onGetUserIdResponseEvent;
    public static event Action itemDataRequestFailedEvent;
    public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
    public static event Action purchaseUpdatesRequestFailedEvent;
    public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;

    internal static void SdkAvailable(bool isTestMode)
    {
        onSdkAvailableEvent?.Invoke(isTestMode);
    }

    internal static void ItemDataFinished(List<string> unavailableSkus, List<AmazonItem> availableItems)
    {
        itemDataRequestFinishedEvent?.Invoke(unavailableSkus, availableItems);
    }

    internal static void PurchaseFailed(string reason)
    {
        purchaseFailedEvent?.Invoke(reason);
    }

    internal static void PurchaseSuccessful(AmazonReceipt receipt)
    {
        purchaseSuccessfulEvent?.Invoke(receipt);
    }
}

public class AmazonItem
{
}

public class AmazonReceipt
{
    public string sku;
    public string token;
}
