/*
 * Runs in-app purchasing through either Amazon or Google billing, chosen by
 * AppGlobal.mBillingMethod. Awake subscribes handlers to the chosen store plugin's static events
 * and starts that store. Start calls Initialize, which requests items or inventory, revalidates
 * receipts and resends logged transactions. A successful purchase shows the validation dialog and
 * passes the receipt to WebInterface.StartSaveSKTrans. A failure sets AddIns.ErrorsOccurred, so
 * OnDisable uploads the event log. Two XML lists are kept in prefs: a log of transactions that are
 * resent on start, and Google consumables still to be consumed, which are consumed one at a time
 * through m_ConsumingProductID; a timed message is also drawn centered on screen.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using AddIns = SharedCode.AddIns;
using System.Security;

public class AddInsManager : MonoBehaviour
{
    #region Fields
    /// <summary>
    /// Prefs key for the XML transaction log. SaveTransaction appends to it, DeleteTransaction
    /// removes one entry, and SendFailedTransactions resends every entry.
    /// </summary>
    private const string mTransLogKey = "translog";
    /// <summary>
    /// Prefs key for the XML list of Google consumable purchases, each recorded by product id and
    /// order id, that are still waiting to be consumed.
    /// </summary>
    private const string mPendingConsumeablesKey = "psc";

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no instance is alive.
    /// </summary>
    public static AddInsManager mSelf;

    public GUIStyle m_MessageStyle;
    Rect m_MessageRect;
    public bool m_DebugMode = false;

    public Clickable3DObject m_Button_Support;

    public Clickable3DObject m_Button_Redeem;

    /// <summary>
    /// Filled from AddInSkus only in the Amazon branch of Awake; Initialize sends the same array
    /// again when no items have arrived.
    /// </summary>
    string[] productIDs = null;
    /// <summary>
    /// Product id and order id of the Google consumable whose consume call is in flight, or null
    /// when none is. ValidatePendingConsumables starts a new consume only while this is null, and
    /// DeletePendingConsumable sets it back to null.
    /// </summary>
    KeyValuePair<string, string>? m_ConsumingProductID;

    /// <summary>
    /// Drawn by OnGUI while non-empty; set through ShowMessage or cleared directly by the billing
    /// and lifecycle handlers.
    /// </summary>
    string m_Message = string.Empty;
    /// <summary>
    /// Time.time at which Update clears the message; 0 means no timeout is pending.
    /// </summary>
    float m_MessageTimeout = 0;
    [HideInInspector]
    public List<AmazonItem> m_AvailableItems = new List<AmazonItem>();

    string m_PublicKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
    #endregion

    #region Enums
    public enum BillingMethod { 
        Android = 0,
        Amazon = 1,
        StoreKit = 2,
        WindowsMetro = 3
    }
    #endregion

    #region Properties
    /// <summary>
    /// Builds SKU names from add-in type values and leaves out hidden types. The loop bound is 1,
    /// so only the type with value 0 is checked, and the array holds zero or one SKU.
    /// </summary>
    public static string[] AddInSkus
    {
        get
        {
            List<string> skus = new List<string>();
            for (int x = 0; x < 1; x++)
            {
                if (!AddIns.IsTypeHidden((AddIns.AddInType)x))
                {
                    skus.Add(AddIns.GetTypeName((AddIns.AddInType)x));
                }
            }
            return skus.ToArray();
        }
    }
    #endregion

    /// <summary>
    /// Registers this instance in mSelf, then wires up the store named by AppGlobal.mBillingMethod.
    /// Billing methods other than Amazon and Android register no handlers here.
    /// </summary>
    void Awake()
    {
        mSelf = this;

        m_MessageRect = new Rect(Screen.width * 0.5f, Screen.height * 0.5f, Screen.width, Screen.height);

        if (Application.isEditor)
        {
            Debug.Log("Current billing method: " + AppGlobal.mBillingMethod.ToString());
        }

		// In beta builds no handler is subscribed and no store is started, although Start still
		// calls Initialize.
		if (AppGlobal.mIsBeta) 
		{
			return;
		}

        // The Amazon branch subscribes eight handlers and requests item data for the SKUs. The
        // Android branch subscribes nine handlers and starts Google billing with the license key;
        // its billing-supported or not-supported event later sets AddIns.mIsBillingInitialized.
        switch (AppGlobal.mBillingMethod)
        {
            #region Amazon
            case AddIns.BillingMethod.Amazon:
                AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailedEvent;
                AmazonIAPManager.itemDataRequestFinishedEvent += itemDataRequestFinishedEvent;
                AmazonIAPManager.purchaseFailedEvent += amazonPurchaseFailedEvent;
                AmazonIAPManager.purchaseSuccessfulEvent += purchaseSuccessfulEvent;
                AmazonIAPManager.purchaseUpdatesRequestFailedEvent += purchaseUpdatesRequestFailedEvent;
                AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += purchaseUpdatesRequestSuccessfulEvent;
                AmazonIAPManager.onSdkAvailableEvent += onSdkAvailableEvent;
                AmazonIAPManager.onGetUserIdResponseEvent += onGetUserIdResponseEvent;
                productIDs = AddInSkus;
                AmazonIAP.initiateItemDataRequest(productIDs);
                break;
            #endregion
            #region Android
            case AddIns.BillingMethod.Android:
                GoogleIABManager.billingNotSupportedEvent += GoogleIABManager_billingNotSupportedEvent;
                GoogleIABManager.billingSupportedEvent += GoogleIABManager_billingSupportedEvent;
                GoogleIABManager.consumePurchaseFailedEvent += GoogleIABManager_consumePurchaseFailedEvent;
                GoogleIABManager.consumePurchaseSucceededEvent += GoogleIABManager_consumePurchaseSucceededEvent;
                GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += GoogleIABManager_purchaseCompleteAwaitingVerificationEvent;
                GoogleIABManager.purchaseFailedEvent += GoogleIABManager_purchaseFailedEvent;
                GoogleIABManager.purchaseSucceededEvent += GoogleIABManager_purchaseSucceededEvent;
                GoogleIABManager.queryInventoryFailedEvent += GoogleIABManager_queryInventoryFailedEvent;
                GoogleIABManager.queryInventorySucceededEvent += GoogleIABManager_queryInventorySucceededEvent;
                GoogleIAB.init(m_PublicKey);
                break;
            #endregion
        }
    }

    
    /// <summary>
    /// Draws in development-screen coordinates: the box is 60 units tall, spans the full design
    /// width and is centred vertically. The finally block restores the default GUI matrix even if
    /// drawing throws, so other OnGUI code is not left scaled.
    /// </summary>
    void OnGUI()
    {
        AppGlobal.GUIMatrix_AdjustToScreen();
 
        try
        {
            if (m_Message != string.Empty)
            {
                GUI.Box(new Rect(0, AppGlobal.mDevelopmentScreenSize.y * 0.5f - 30,
                    AppGlobal.mDevelopmentScreenSize.x, 60), m_Message, m_MessageStyle);
            }
        }
        finally
        {
            AppGlobal.GUIMatrix_RestoreDefault();
        }
    }

    /// <summary>
    /// In the editor the add-in is granted at once through HandlePurchase with quantity 1, and no
    /// store is contacted. On device, a store purchase is only launched once billing has been
    /// initialized; the result arrives later through the purchase events. Exceptions are logged and
    /// not rethrown.
    /// </summary>
    public void StartBuy(AddIns.AddInType type)
    {
        AddIns.LogPurchaseAttempt(type);

        string sku = AddIns.GetTypeName(type);

        try
        {
            if (Application.isEditor)
            {
                AddIns.HandlePurchase(sku, 1);
            }
            else
            {
                switch (AppGlobal.mBillingMethod)
                {
                    case AddIns.BillingMethod.Amazon:
                        if (AddIns.mIsBillingInitialized)
                        {
                            AmazonIAP.initiatePurchaseRequest(sku);
                            AddIns.LogEvent("Amazon purchaseProduct Launched", sku);
                        }
                        else
                        {
                            ShowMessage("Could not connect to the marketplace!");
                            AddIns.LogEvent("Amazon not initialized", sku);
                        }
                        break;
                    case AddIns.BillingMethod.Android:
                        // Only mIsBillingInitialized is checked, so after the not-supported event
                        // (initialized true, supported false) the purchase request is still sent.
                        if (AddIns.mIsBillingInitialized)
                        {
                            GoogleIAB.purchaseProduct(sku, AddIns.Payload);
                            AddIns.LogEvent("Android purchaseProduct Launched", sku);
                        }
                        else
                        {
                            ShowMessage("Could not connect to the marketplace!");
                            AddIns.LogEvent("Android not initialized", sku);
                        }
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            AddIns.LogEvent("AddInPurchaseDialog.m_BuyButton_OnMouseUp Exception: " + type, ex.Message);
        } 
    }

    #region GoogleIABManager events

    /// <summary>
    /// Restores ownership from the Google inventory. Owned consumables are recorded as pending
    /// consumption rather than granted. A non-consumable is granted only when the local count for
    /// its type is 0, so repeated queries never grant it twice.
    /// </summary>
    void GoogleIABManager_queryInventorySucceededEvent(List<GooglePurchase> arg1, List<GoogleSkuInfo> arg2)
    {
        try
        {
            foreach (GooglePurchase item in arg1)
            {
                if (AddIns.GetCategoryForType(AddIns.GetTypeForName(item.productId)) == AddIns.Category.Consumable)
                {
                    SavePendingConsumable(item.productId, item.orderId);
                }
                else
                {
                    if (AddIns.GetPurchasedAddins(AddIns.GetTypeForName(item.productId)) == 0)
                    {
                        AddIns.HandlePurchase(item.productId, 1);
                    }
                }
            }
            AddIns.LogEvent("GoogleIABManager_queryInventorySucceededEvent", "arg1: " + arg1.Count + " arg2: " + arg2.Count);
        }
        catch (Exception ex)
        {
            WebInterface.StartUploadError(ex);
        }
    }

    void GoogleIABManager_queryInventoryFailedEvent(string obj)
    {
        AddIns.LogEvent("GoogleIABManager_queryInventoryFailedEvent", "obj: " + obj);
    }

    /// <summary>
    /// Does not grant the add-in here. The receipt string is the original JSON and the signature
    /// joined by "|LVG|", and it is sent to WebInterface.StartSaveSKTrans with quantity 1 and false
    /// as the last argument; SendFailedTransactions passes true for resends.
    /// </summary>
    void GoogleIABManager_purchaseSucceededEvent(GooglePurchase obj)
    {
        try
        {
            string productID = obj.productId;
            string signature = obj.signature;
            string originalJson = obj.originalJson;
            StoreKitValidationDialog.Show();
            WebInterface.mSelf.StartSaveSKTrans(productID, originalJson + "|LVG|" + signature, 1, false);
            AddIns.LogEvent("GoogleIABManager_purchaseSucceededEvent", "productId: " + productID + ", originalJson: " + originalJson + ", signature: " + signature);
        }
        catch (Exception ex)
        {            
            WebInterface.StartUploadError(ex);
        }
    }

    /// <summary>
    /// Flags the error so OnDisable uploads the event log. The store's error text is wrapped at 50
    /// characters by FormatCaption before it is shown.
    /// </summary>
    void GoogleIABManager_purchaseFailedEvent(string arg1, int arg2)
    {
        AddIns.ErrorsOccurred = true;
        AddIns.LogEvent("GoogleIABManager_purchaseFailedEvent", "arg1 = " + arg1 + " arg2 = " + arg2 + " billingSupport: " + AddIns.mIsBillingSupported);
        ShowMessage("Purchase Failed.\nError: " + FormatCaption(arg1, 50));
        MusicController.PlayEffect(MusicController.EffectClip.AddInPurchaseFailed, SharedCode.GameOptions.SoundVolume);        
    }

    void GoogleIABManager_purchaseCompleteAwaitingVerificationEvent(string arg1, string arg2)
    {
        AddIns.LogEvent("GoogleIABManager_purchaseCompleteAwaitingVerificationEvent", "arg1 = " + arg1 + " arg2 = " + arg2);
    }

    /// <summary>
    /// Removes the pending record matching both product id and order id; DeletePendingConsumable
    /// also clears m_ConsumingProductID so the next consume can start.
    /// </summary>
    void GoogleIABManager_consumePurchaseSucceededEvent(GooglePurchase obj)
    {
        try
        {
            DeletePendingConsumable(obj.productId, obj.orderId);
            AddIns.LogEvent("GoogleIABManager_consumePurchaseSucceededEvent", "obj.productId = " + obj.productId);
        }
        catch (Exception ex)
        {            
            WebInterface.StartUploadError(ex);
        }
    }

    /// <summary>
    /// The failure event carries only a string, so the record to drop is taken from
    /// m_ConsumingProductID. The record is deleted just as on success. If no consume is in flight,
    /// .Value throws InvalidOperationException, which is caught and uploaded.
    /// </summary>
    void GoogleIABManager_consumePurchaseFailedEvent(string obj)
    {
        try
        {
            DeletePendingConsumable(m_ConsumingProductID.Value.Key, m_ConsumingProductID.Value.Value);
            AddIns.LogEvent("GoogleIABManager_consumePurchaseFailedEvent", "m_ConsumingProductID.Key = " + m_ConsumingProductID.Value.Key + " m_ConsumingProductID.Value = " + m_ConsumingProductID.Value.Value + " obj = " + obj);
        }
        catch (Exception ex)
        {
            WebInterface.StartUploadError(ex);
        }
    }

    /// <summary>
    /// Sets both billing flags to true and clears any message on screen.
    /// </summary>
    void GoogleIABManager_billingSupportedEvent()
    {
        try
        {
            AddIns.LogEvent("Android billingSupportedEvent", true.ToString());
            AddIns.mIsBillingInitialized = true;
            AddIns.mIsBillingSupported = true;
            m_Message = string.Empty;
            AddIns.LogEvent("GoogleIABManager_billingSupportedEvent", string.Empty);
        }
        catch (Exception ex)
        {
            WebInterface.StartUploadError(ex);
        }
    }

    /// <summary>
    /// Marks billing initialized but unsupported, and tells the player that billing is unavailable.
    /// </summary>
    void GoogleIABManager_billingNotSupportedEvent(string obj)
    {
        try
        {
            AddIns.LogEvent("Android billingSupportedEvent", false.ToString());
            AddIns.mIsBillingInitialized = true;
            AddIns.mIsBillingSupported = false;
            ShowMessage("In-App Billing is not enabled on this device.");
            AddIns.LogEvent("GoogleIABManager_billingNotSupportedEvent", string.Empty);
        }
        catch (Exception ex)
        {
            WebInterface.StartUploadError(ex);
        }
    }

    #endregion

    /// <summary>
    /// Shows the message for 5 seconds.
    /// </summary>
    public void ShowMessage(string message)
    {
        ShowMessage(message, 5);
    }

    /// <summary>
    /// An empty message sets the timeout to 0, so Update has nothing to clear. Otherwise the
    /// message expires after the given duration: at Time.time 12.0 with duration 5, Update clears
    /// it on the first frame after 17.0.
    /// </summary>
    public void ShowMessage(string message, float duration)
    {        
        m_Message = message;
        if (m_Message != string.Empty)
        {
            m_MessageTimeout = Time.time + duration;
        }
        else
        {
            m_MessageTimeout = 0;
        }
    }

    /// <summary>
    /// Suppressed in the editor, where purchases never reach a store.
    /// </summary>
    public void ShowLoadFailedMessage()
    {
        if (!Application.isEditor)
        {
            ShowMessage("Failed to Load the Store.\nPlease check your internet connection.");
        }
    }

    void m_Button_Redeem_OnMouseUp(object sender, int fingerID)
    {
    }

    void m_Button_Account_OnMouseUp(object sender, int fingerID)
    {
    }

    void m_Button_Support_OnMouseUp(object sender, int fingerID)
    {
    }

    void m_Button_ClearAddIns_OnMouseUp(object sender, int fingerID)
    {
        AddIns.ResetAllValues();
    }

    void Start()
    {
        Initialize();
    }

    void Store_licenseChangedEvent()
    {
    }

    /// <summary>
    /// Splits on single spaces and adds the lengths of the words only, ignoring the spaces. When
    /// the running total reaches the limit, a newline goes before the current word and the count
    /// restarts at 0. A word that already contains "\n" resets the count but adds no extra newline.
    /// Every word is followed by a space, including the last one. With limit 10, "Item already
    /// owned by user account" becomes "Item \nalready owned by \nuser account ".
    /// </summary>
    string FormatCaption(string caption, int limit)
    {
        string formattedString = string.Empty;
        string[] words = caption.Split(new string[] { " " }, StringSplitOptions.None);
        int length = 0;
        for (int i = 0; i < words.Length; i++)
        {
            length += words[i].Length;
            if (length >= limit || words[i].Contains("\n"))
            {
                
                length = 0;
                if (!words[i].Contains("\n"))
                {
                    formattedString += "\n";
                }
            }
            formattedString += words[i] + " ";
        }
        return formattedString;
    }

    void ShowLoadingMessage()
    {
        if (!Application.isEditor)
        {
            ShowMessage("Loading Store...");
        }
    }

    /// <summary>
    /// Amazon: item data is requested again, with a loading message, only while no items have
    /// arrived. Android: the inventory is queried for AddInSkus, and the results go to the
    /// inventory handler. Receipt validation then runs for each of the four billing methods, and
    /// logged transactions are resent last.
    /// </summary>
    public void Initialize()
    {
        if (AppGlobal.mBillingMethod == AddIns.BillingMethod.Amazon)
        {
            if (m_AvailableItems.Count <= 0)
            {
                AmazonIAP.initiateItemDataRequest(this.productIDs);
                ShowLoadingMessage();
            }
        }
        else if (AppGlobal.mBillingMethod == AddIns.BillingMethod.Android)
        {
            GoogleIAB.queryInventory(AddInSkus);
        }       

        switch (AppGlobal.mBillingMethod)
        {
            case AddIns.BillingMethod.Android:
            case AddIns.BillingMethod.Amazon:
            case AddIns.BillingMethod.StoreKit:
            case AddIns.BillingMethod.WindowsMetro:
                WebInterface.mSelf.StartValidateReceipts();
                break;
        }
        SendFailedTransactions();
    }

    /// <summary>
    /// Clears the message once its deadline has passed; a timeout of 0 never triggers this.
    /// </summary>
    void Update()
    {
        if (m_MessageTimeout > 0  && m_MessageTimeout < Time.time)
        {
            m_MessageTimeout = 0;
            m_Message = string.Empty;
        }
    }

    /// <summary>
    /// Hides the redeem button and clears the text. m_MessageTimeout is left unchanged, so an old
    /// deadline can still run out.
    /// </summary>
    void OnEnable()
    {
        if (m_Button_Redeem != null)
        {
            m_Button_Redeem.gameObject.SetActive(false);            
        }

        m_Message = string.Empty;
    }

    /// <summary>
    /// Clears the purchase attempts before reading the event log, and uploads the log only when it
    /// has content.
    /// </summary>
    public static void UploadAddinsEventLog()
    {
        AddIns.ClearAttempts();
        string eventLog = AddIns.GetEventLog();
        if (!string.IsNullOrEmpty(eventLog))
        {
            WebInterface.mSelf.StartUploadIABEvent(eventLog);
        }
    }

    /// <summary>
    /// Clears the message and its timeout. The event log is uploaded only when a store handler or
    /// purchase failure has set AddIns.ErrorsOccurred.
    /// </summary>
    void OnDisable()
    {
        m_Message = string.Empty;
        m_MessageTimeout = 0;

        if (AddIns.ErrorsOccurred)
        {
            UploadAddinsEventLog();
        }
    }

    /// <summary>
    /// Removes the same handlers that Awake added for the chosen store. On Android, the billing
    /// service is unbound first. The event log is cleared and mSelf is released last.
    /// </summary>
    void OnDestroy()
    {
        switch (AppGlobal.mBillingMethod)
        {
            case AddIns.BillingMethod.Amazon:                
                AmazonIAPManager.itemDataRequestFailedEvent -= itemDataRequestFailedEvent;
                AmazonIAPManager.itemDataRequestFinishedEvent -= itemDataRequestFinishedEvent;
                AmazonIAPManager.purchaseFailedEvent -= amazonPurchaseFailedEvent;
                AmazonIAPManager.purchaseSuccessfulEvent -= purchaseSuccessfulEvent;
                AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= purchaseUpdatesRequestFailedEvent;
                AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= purchaseUpdatesRequestSuccessfulEvent;
                AmazonIAPManager.onSdkAvailableEvent -= onSdkAvailableEvent;
                AmazonIAPManager.onGetUserIdResponseEvent -= onGetUserIdResponseEvent;
                break;
            case AddIns.BillingMethod.Android:
                GoogleIAB.unbindService();
                GoogleIABManager.billingNotSupportedEvent -= GoogleIABManager_billingNotSupportedEvent;
                GoogleIABManager.billingSupportedEvent -= GoogleIABManager_billingSupportedEvent;
                GoogleIABManager.consumePurchaseFailedEvent -= GoogleIABManager_consumePurchaseFailedEvent;
                GoogleIABManager.consumePurchaseSucceededEvent -= GoogleIABManager_consumePurchaseSucceededEvent;
                GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= GoogleIABManager_purchaseCompleteAwaitingVerificationEvent;
                GoogleIABManager.purchaseFailedEvent -= GoogleIABManager_purchaseFailedEvent;
                GoogleIABManager.purchaseSucceededEvent -= GoogleIABManager_purchaseSucceededEvent;
                GoogleIABManager.queryInventoryFailedEvent -= GoogleIABManager_queryInventoryFailedEvent;
                GoogleIABManager.queryInventorySucceededEvent -= GoogleIABManager_queryInventorySucceededEvent;
                break;
        }
        AddIns.ClearEventLog();
        mSelf = null;
    }

    #region Amazon methods
    /// <summary>
    /// Flags the error so the event log is uploaded on disable.
    /// </summary>
    void itemDataRequestFailedEvent()
    {
        AddIns.ErrorsOccurred = true;
        AddIns.LogEvent("Amazon itemDataRequestFailedEvent", string.Empty);
    }

    /// <summary>
    /// Takes the Amazon item list as given, even when it is null. The log text runs its two counts
    /// together, for example "availableItems: 3unavailableSkus: 0". A null or empty item list
    /// counts as an error.
    /// </summary>
    void itemDataRequestFinishedEvent(List<string> unavailableSkus, List<AmazonItem> availableItems)
    {
        m_AvailableItems = availableItems;
        string log = "availableItems: ";
        if (availableItems != null)
        {
            log += availableItems.Count;
        }
        else
        {
            log += "null";
        }
        log += "unavailableSkus: ";
        if (unavailableSkus != null)
        {
            log += unavailableSkus.Count;
        }
        else
        {
            log += "null";
        }
        AddIns.LogEvent("Amazon itemDataRequestFinishedEvent", log);
        if (availableItems == null || availableItems.Count <= 0)
        {
            AddIns.ErrorsOccurred = true;
        }
    }

    void amazonPurchaseFailedEvent(string reason)
    {
        AddIns.ErrorsOccurred = true;
        AddIns.LogEvent("Amazon purchaseFailedEvent", "reason=" + reason);
    }

    /// <summary>
    /// Mirrors the Google success path: the validation dialog is shown and the Amazon receipt token
    /// is sent as the receipt with quantity 1. The add-in is not granted here.
    /// </summary>
    void purchaseSuccessfulEvent(AmazonReceipt receipt)
    {
        StoreKitValidationDialog.Show();

        WebInterface.mSelf.StartSaveSKTrans(receipt.sku, receipt.token, 1, false);
        AddIns.LogEvent("Amazon purchaseSuccessfulEvent", receipt.sku);
    }

    void purchaseUpdatesRequestFailedEvent()
    {
        AddIns.ErrorsOccurred = true;
        AddIns.LogEvent("Amazon purchaseUpdatesRequestFailedEvent", string.Empty);
    }

    /// <summary>
    /// Always sets ErrorsOccurred, so the event log is uploaded on disable. Each receipt for a
    /// managed add-in that is not yet owned locally is granted once; consumable receipts are
    /// skipped.
    /// </summary>
    void purchaseUpdatesRequestSuccessfulEvent(List<string> revokedSkus, List<AmazonReceipt> receipts)
    {
        AddIns.ErrorsOccurred = true;
        AddIns.LogEvent("Amazon purchaseUpdatesRequestSuccessfulEvent", "revokedSkus.Count = " + revokedSkus.Count + " receipts.Count = " + receipts.Count);
        try
        {
            if (receipts != null && receipts.Count > 0)
            {
                foreach (AmazonReceipt receipt in receipts)
                {
                    AddIns.AddInType type = AddIns.GetTypeForName(receipt.sku);
                    if (AddIns.GetCategoryForType(type) == AddIns.Category.Managed &&
                        AddIns.GetPurchasedAddins(type) == 0)
                    {
                        AddIns.HandlePurchase(receipt.sku, 1);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            AddIns.LogEvent("Amazon purchaseUpdatesRequestSuccessfulEvent", "ex.Message = " + ex.Message);
        }
    }

    /// <summary>
    /// Marks Amazon billing as initialized and clears the loading message that Initialize shows;
    /// mIsBillingSupported is not set here.
    /// </summary>
    void onSdkAvailableEvent(bool isTestMode)
    {
        AddIns.mIsBillingInitialized = true;

        AddIns.LogEvent("Amazon onSdkAvailableEvent", "isTestMode = " + isTestMode);
        m_Message = string.Empty;
    }

    /// <summary>
    /// Stores the Amazon user id globally for use outside this class.
    /// </summary>
    void onGetUserIdResponseEvent(string userId)
    {
        AppGlobal.mAmazonUserID = userId;
        AddIns.LogEvent("Amazon onGetUserIdResponseEvent", userId);
    }
    #endregion

    #region Addin Transactions

    /// <summary>
    /// Reads the log, starting from an empty &lt;Transactions/&gt; root when none is stored. It
    /// appends one Trans element with escaped product id and receipt, then writes the whole
    /// document back. Identical entries are appended again rather than merged.
    /// </summary>
    public static void SaveTransaction(string productID, string receipt, int quantity)
    {
        try
        {
            XmlDocument doc = new XmlDocument();
            string log = SharedCode.Prefs_ReadXml(mTransLogKey, "<Transactions/>", false);
            doc.LoadXml(log);
            XmlNode node = doc.CreateElement("Trans");
            node.SetAttributeValue("productid", SecurityElement.Escape(productID));
            node.SetAttributeValue("receipt", SecurityElement.Escape(receipt));
            node.SetAttributeValue("quantity", quantity.ToString());
            doc.DocumentElement.AppendChild(node);
            SharedCode.Prefs_WriteString(mTransLogKey, doc.OuterXml);
        } catch (Exception ex)
        {
            WebInterface.StartUploadError(ex);
        }
    }
    /// <summary>
    /// Removes only the first entry whose product id, receipt and quantity all match. Prefs are
    /// rewritten only when a match is found.
    /// </summary>
    public static void DeleteTransaction(string productID, string receipt, int quantity)
    {
        try
        {
            XmlDocument doc = new XmlDocument();
            string log = SharedCode.Prefs_ReadXml(mTransLogKey, "<Transactions/>");
            doc.LoadXml(log);
            XmlNode removeNode = null;
            foreach (XmlNode item in doc.DocumentElement.ChildNodes)
            {
                if (item.GetAttributeValue("productid") == productID && item.GetAttributeValue("receipt") == receipt && item.GetAttributeValue_Int("quantity") == quantity)
                {
                    removeNode = item;
                    break;
                }
            }
            if (removeNode != null)
            {
                doc.DocumentElement.RemoveChild(removeNode);
                SharedCode.Prefs_WriteString(mTransLogKey, doc.OuterXml);
            }
        }
        catch (Exception ex)
        {
            WebInterface.StartUploadError(ex);
        }
    }

    /// <summary>
    /// Resends every logged transaction, in stored order, with true as the last argument. Entries
    /// are not removed here; that is left to DeleteTransaction.
    /// </summary>
    public static void SendFailedTransactions()
    {
        try
        {
            XmlDocument doc = new XmlDocument();
            string log = SharedCode.Prefs_ReadXml(mTransLogKey, "<Transactions/>", false);
            doc.LoadXml(log);
            if (doc.DocumentElement.HasChildNodes)
            {
                foreach (XmlNode item in doc.DocumentElement.ChildNodes)
                {
                    WebInterface.mSelf.StartSaveSKTrans(item.GetAttributeValue("productid"), item.GetAttributeValue("receipt"), item.GetAttributeValue_Int("quantity"), true);
                }
            }
        }
        catch (Exception ex)
        {            
            WebInterface.StartUploadError(ex);
        }
    }

    #endregion

    #region Android Pending Consumable transactions

    /// <summary>
    /// Loads the pending-consumable list from prefs and looks up one record; it returns null when
    /// nothing matches or on any error.
    /// </summary>
    public static XmlNode GetPendingConsumableByProductID(string productID, string orderID)
    {
        try
        {
            XmlDocument doc = new XmlDocument();
            string log = SharedCode.Prefs_ReadXml(mPendingConsumeablesKey, "<Transactions/>", false);
            doc.LoadXml(log);
            return GetPendingConsumableByProductID(productID, orderID, ref doc);
        }
        catch (Exception ex)
        {
            WebInterface.StartUploadError(ex);
        }
        return null;
    }

    /// <summary>
    /// Finds the Trans element whose productid and orderid attributes both equal the escaped
    /// arguments; it returns null when nothing matches.
    /// </summary>
    public static XmlNode GetPendingConsumableByProductID(string productID, string orderID, ref XmlDocument doc)
    {
        try
        {
            return doc.DocumentElement.SelectSingleNode("Trans[@productid='" + SecurityElement.Escape(productID) + "' and @orderid='" + SecurityElement.Escape(orderID) + "']");
        }
        catch (Exception ex)
        {
            WebInterface.StartUploadError(ex);
        }
        return null;
    }

    /// <summary>
    /// Only consumables are recorded. It returns true when the record was added or already existed,
    /// so a repeated inventory query never duplicates it. It returns false for other categories or
    /// when an error occurs.
    /// </summary>
    public static bool SavePendingConsumable(string productID, string orderID)
    {
        if (AddIns.GetCategoryForType(AddIns.GetTypeForName(productID)) == AddIns.Category.Consumable)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                string log = SharedCode.Prefs_ReadXml(mPendingConsumeablesKey, "<Transactions/>", false);
                doc.LoadXml(log);
                XmlNode node = GetPendingConsumableByProductID(productID, orderID, ref doc);
                if (node == null)
                {
                    node = doc.CreateElement("Trans");
                    node.SetAttributeValue("productid", SecurityElement.Escape(productID));
                    node.SetAttributeValue("orderid", SecurityElement.Escape(orderID));
                    doc.DocumentElement.AppendChild(node);
                    SharedCode.Prefs_WriteString(mPendingConsumeablesKey, doc.OuterXml);
                }
                return true;
            }
            catch (Exception ex)
            {
                WebInterface.StartUploadError(ex);
            }
        }
        return false;
    }

    /// <summary>
    /// Clears m_ConsumingProductID whether or not a matching record was found, so the next consume
    /// can start.
    /// </summary>
    public void DeletePendingConsumable(string productID, string orderID)
    {
        try
        {
            XmlDocument doc = new XmlDocument();
            string log = SharedCode.Prefs_ReadXml(mPendingConsumeablesKey, "<Transactions/>", false);
            doc.LoadXml(log);
            XmlNode node = GetPendingConsumableByProductID(productID, orderID, ref doc);
            if (node != null)
            {
                doc.DocumentElement.RemoveChild(node);
                SharedCode.Prefs_WriteString(mPendingConsumeablesKey, doc.OuterXml);
            }
            m_ConsumingProductID = null;
        }
        catch (Exception ex)
        {
            WebInterface.StartUploadError(ex);
        }
    }

    /// <summary>
    /// Starts consuming only the first pending record, and only when no consume is in flight, so at
    /// most one consume call runs at a time. The consume-result handlers delete that record and
    /// clear the field, so the next call picks up the following record.
    /// </summary>
    public void ValidatePendingConsumables()
    {
        try
        {
            XmlDocument doc = new XmlDocument();
            string log = SharedCode.Prefs_ReadXml(mPendingConsumeablesKey, "<Transactions/>", false);
            doc.LoadXml(log);
            if (doc.DocumentElement.HasChildNodes)
            {
                if (!m_ConsumingProductID.HasValue || m_ConsumingProductID == null)
                {
                    foreach (XmlNode item in doc.DocumentElement.ChildNodes)
                    {
                        m_ConsumingProductID = new KeyValuePair<string, string>(item.GetAttributeValue("productid"), item.GetAttributeValue("orderid"));
                        GoogleIAB.consumeProduct(item.GetAttributeValue("productid"));
                        break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            WebInterface.StartUploadError(ex);
        }
    }

    #endregion
}
