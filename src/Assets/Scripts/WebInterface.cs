/*
 * A single persistent component that pumps HttpQueue every frame and wraps server calls as Start
 * methods. Each request method queues a POST to SharedCode.TELLEREN_Data with an act parameter
 * naming the operation. Its callback runs later on the main thread from Update and stores the
 * reply in global state, raises an event or triggers follow-up work. Avatar images are fetched
 * separately with a WWW coroutine, and leaderboard scores are submitted through PlayGameServices.
 * The AppendStandardParams overloads fill a WWWForm with a subset of the standard parameters that
 * HttpQueue sends.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class WebInterface : MonoBehaviour
{
    public delegate void GetMemberDevicesComplete_EventHandler(string response);
    public delegate void OnCheckMemberDeviceIDComplete_EventHandler(int memberDeviceID);
    public delegate void OnDownloadLeaderBoardComplete_EventHandler(string response);
    public delegate void OnImageDownloadComplete_EventHandler(Texture2D texture, string playerID, string cachedLocalPath);
    public delegate void OnRegisterDeviceComplete_EventHandler(string response);
    public delegate void UploadStatsComplete_EventHandler(string response);

    public event UploadStatsComplete_EventHandler UploadLeaderboardScoresComplete;
    public event GetMemberDevicesComplete_EventHandler OnGetMemberDevicesComplete;
    public event OnRegisterDeviceComplete_EventHandler OnRegisterDeviceComplete;
    public event OnDownloadLeaderBoardComplete_EventHandler OnDownloadLeaderBoard;
    public event OnCheckMemberDeviceIDComplete_EventHandler OnCheckMemberDeviceIDComplete;
    public event OnImageDownloadComplete_EventHandler OnImageDownloadComplete;

    /// <summary>
    /// Set in Awake. The static StartUploadError checks it before queueing.
    /// </summary>
    public static WebInterface mSelf;

    #region MainCode

    private void Awake()
    {
        mSelf = this;
		// Kept across scene loads, so the queue keeps being pumped and pending callbacks still
		// fire.
		DontDestroyOnLoad(mSelf.gameObject);
    }

	// Update is called once per frame
	void Update () 
    {
        // HttpQueue jobs start and their callbacks run here, so callbacks queued from this class
        // execute on the main thread.
        HttpQueue.UpdateQueue();
	}

    private void OnApplicationQuit()
    {
        // Stops running request threads on exit, and their callbacks never run.
        HttpQueue.AbortAll();
    }    

    /// <summary>
    /// Uses one timestamp for both the hash key and the timestamp field. The key has the same
    /// time-deviceModel-gameID form as in HttpQueue.
    /// </summary>
    public static void AppendStandardParams(ref WWWForm frm)
    {
        string TIMESTAMP = System.DateTime.Now.ToLongTimeString();        
        AppendStandardParams(ref frm, TIMESTAMP + "-" + SystemInfo.deviceModel + "-" + SharedCode.mGameID, TIMESTAMP);
    }

    private void AppendStandardParams(ref WWWForm frm, string hashKey)
    {
        AppendStandardParams(ref frm, hashKey, System.DateTime.Now.ToLongTimeString());
    }

    /// <summary>
    /// Unlike HttpQueue's standard list, bm is always the literal Android here, and the debug,
    /// genuine and paid flags are not added.
    /// </summary>
    public static void AppendStandardParams(ref WWWForm frm, string hashKey,string timestamp)
    {
        frm.AddField("did", WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier));
        frm.AddField("gid", SharedCode.mGameID);
        frm.AddField("dm", WWW.EscapeURL(SystemInfo.deviceModel));
        frm.AddField("os", WWW.EscapeURL(SystemInfo.operatingSystem));
        frm.AddField("pf", WWW.EscapeURL(Application.platform.ToString()));
        frm.AddField("ver", WWW.EscapeURL(AppGlobal.mVersion));
        frm.AddField("bm", "Android");		
        frm.AddField("installid", AppGlobal.InstallID.ToString());
        frm.AddField("timestamp", timestamp);
        frm.AddField("newhash", WWW.EscapeURL(SharedCode.CreateSerial(hashKey)));        
    }

    public void StartDownloadAppVersion()
    {
        // An empty reply, as after a failed request, leaves AppGlobal.mMaxVersion unchanged.
        HttpQueue.QueueRequest(SharedCode.TELLEREN_Data, delegate (string response)
        {
            if (!string.IsNullOrEmpty(response))
                AppGlobal.mMaxVersion = WWW.UnEscapeURL(response);
        }, new HttpQueue.UrlParam("act", "GetAppVersion"));
    }    

    public void StartUploadIABEvent(string data)
    {
        HttpQueue.QueueRequest(SharedCode.TELLEREN_Data, delegate (string response) {
            // The event log is cleared whatever the response text is.
            SharedCode.AddIns.ClearEventLog();
        }, new HttpQueue.UrlParam("act", "LogIABEvent"), new HttpQueue.UrlParam("data", WWW.EscapeURL(data)));
    }

    public void StartUploadAddIns(string data,bool used)
    { 
        HttpQueue.QueueRequest(SharedCode.TELLEREN_Data, delegate (string response) {
            Debug.Log(response);
        }, new HttpQueue.UrlParam("act", "SaveAddInsLog"),new HttpQueue.UrlParam("used",used), new HttpQueue.UrlParam("data", WWW.EscapeURL(data)));
    }
    
    /// <summary>
    /// forced only changes the act value sent. A non-empty reply is unescaped and replaces the
    /// stored add-ins data.
    /// </summary>
    public void StartDownloadAddIns(bool forced)
    { 
        HttpQueue.QueueRequest(SharedCode.TELLEREN_Data, delegate (string response) {
            if (!string.IsNullOrEmpty(response))
                SharedCode.AddIns.Overwrite_Permanent(WWW.UnEscapeURL(response));
        }, new HttpQueue.UrlParam("act", forced ? "GetAddInsLog_Forced" : "GetAddInsLog"));
    }

    public void StartSaveSKTrans(string productID, string receipt, int quantity, bool resendingFailedTrans)
    {      
        string mode= string.Empty;
        // Each billing method maps to its own act value. Any other method leaves mode empty, and
        // the request is still queued.
        switch(AppGlobal.mBillingMethod)
        {        
            case SharedCode.AddIns.BillingMethod.Amazon :
                mode = "SaveAZTrans";
                break;
            case SharedCode.AddIns.BillingMethod.StoreKit:
                mode = "SaveSKTrans";
                break;
            case SharedCode.AddIns.BillingMethod.Android:
                mode = "SaveADTrans";
                break;
            case SharedCode.AddIns.BillingMethod.WindowsMetro:
                mode = "SaveWMTrans";
                break;
        }        

        HttpQueue.QueueRequest(SharedCode.TELLEREN_Data, delegate(string response)
        {
            // On a first send, a true reply starts receipt validation, and any other reply stores
            // the transaction through AddInsManager. On a resend, only a true reply deletes the
            // stored copy; otherwise it is left in place.
            if (!resendingFailedTrans)
            {
                if (SharedCode.ParseBool(response))                
                    StoreKitValidationDialog.StartValidation();                
                else
                    AddInsManager.SaveTransaction(productID, receipt, quantity);
            }
            else if (SharedCode.ParseBool(response))            
                AddInsManager.DeleteTransaction(productID, receipt, quantity);           
            
        }, new HttpQueue.UrlParam("act",mode), new HttpQueue.UrlParam("pid", WWW.EscapeURL(productID)), new HttpQueue.UrlParam("rc", WWW.EscapeURL(receipt)), new HttpQueue.UrlParam("qty", quantity), new HttpQueue.UrlParam("uid", WWW.EscapeURL(AppGlobal.mAmazonUserID)));
    }
    
    public void StartValidateReceipts() 
    {
        string mode = string.Empty;        
        switch (AppGlobal.mBillingMethod)
        {
            case SharedCode.AddIns.BillingMethod.Amazon:
                mode = "ValidateAmazonReceipts";
                break;
            case SharedCode.AddIns.BillingMethod.StoreKit:
                mode = "ValidateStoreKitReceipts";
                break;
            case SharedCode.AddIns.BillingMethod.Android:
                mode = "ValidateAndroidReceipts";
                break;
            case SharedCode.AddIns.BillingMethod.WindowsMetro:
                mode = "ValidateWindowsMetroReceipts";
                break;
        }

        HttpQueue.QueueRequest(SharedCode.TELLEREN_Data, delegate(string response)
        {
            StoreKitValidationDialog.HandleValdationResponse(response);
        }, new HttpQueue.UrlParam("act", mode));
    }

    /// <summary>
    /// Bypasses HttpQueue and submits through PlayGameServices. Returns false without doing
    /// anything when not signed in.
    /// </summary>
    public bool StartUploadLeaderboardScores()
    {
        if (PlayGameServices.isSignedIn())
        {
            foreach (SharedCode.LeaderBoardStats.StatsType stats in Enum.GetValues(typeof(SharedCode.LeaderBoardStats.StatsType)))
            {
                if (SharedCode.LeaderBoardStats.GetValue(stats) >0)
                {                    
                    // The leaderboard key is built from the lower-cased stat name, so
                    // Jokers_Played looks up leaderboard_jokers_played.
                    PlayGameServices.submitScore(GPGSSignInManager.GetGPGSAchievmentDefinitionCode("leaderboard_" + stats.ToString().ToLower()), SharedCode.LeaderBoardStats.GetValue(stats,true), string.Empty);                    
                    if (stats == SharedCode.LeaderBoardStats.StatsType.Jokers_Played)
                    {
                        // The thresholds are independent: 150 jokers completes Nukeking only, and
                        // 1200 completes both.
                        if (SharedCode.LeaderBoardStats.GetValue(stats) >= 100)                        
                            ProfileScreen.SetAwardsCompleted(Globals.CardPosition.Player_Bottom, ProfileScreen.Awards.Nukeking);
                        
                        if (SharedCode.LeaderBoardStats.GetValue(stats) >= 1000)
                            ProfileScreen.SetAwardsCompleted(Globals.CardPosition.Player_Bottom, ProfileScreen.Awards.Nuketacular);
                    } 
                }
            }
            return true;
        }
        return false;
    }

    public void StartDownloadLeaderBoard(int userAccountID)
    {
        HttpQueue.QueueRequest(SharedCode.TELLEREN_Data, delegate (string respose)
        {
            // The event is raised even for an empty response.
            if (OnDownloadLeaderBoard != null)
                OnDownloadLeaderBoard(respose);
        }, new HttpQueue.UrlParam("act", "GetLB"), new HttpQueue.UrlParam("uid", userAccountID));
    }

    public void StartCreateInstallID()
    {        
        HttpQueue.QueueRequest(SharedCode.TELLEREN_Data, delegate (string response)
        {
            // The reply is parsed with SharedCode.ParseInt and stored as the install id that later
            // requests send as installid.
            AppGlobal.InstallID = SharedCode.ParseInt(response);
        }, new HttpQueue.UrlParam("act", "CreateInstallID"));        
    }


    public void StartDownloadImageFromUri(string uri,string playerID,bool cacheLocally)
    {
        // Skips blank player ids and players already present in PlayerAvatarList.mIconPaths.
        if (playerID.Trim() != string.Empty && !PlayerAvatarList.mIconPaths.ContainsKey(playerID))
            StartCoroutine(DownloadImageFromUri(uri, playerID, cacheLocally));
    }
    
    private IEnumerator DownloadImageFromUri(string uri,string playerID, bool cacheLocally)
    {
        WWW w = new WWW(uri);
        yield return w;
        // On any WWW error the coroutine ends silently, and no listener is notified.
        if (!string.IsNullOrEmpty(w.error))
        {
            w.Dispose();
            yield break;
        }
            
        // A 4x4 placeholder. LoadImageIntoTexture replaces its contents and size with the
        // downloaded image.
        Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);
        w.LoadImageIntoTexture(tex);        
        string fileName=string.Empty;

        if (cacheLocally)
        {
            // The time suffix separates repeat downloads for one player, for example
            // avatar_42_03.15.27.1234.png. The hh part uses the 12-hour clock.
            fileName = Application.persistentDataPath + "/avatar_" + playerID +"_"+ System.DateTime.Now.ToString("hh.mm.ss.ffff") + ".png";
            System.IO.File.WriteAllBytes(fileName,w.bytes);            
        }        
        // fileName stays empty when nothing was cached, and both listeners below receive it that
        // way.
        w.Dispose();
        
        if(OnImageDownloadComplete != null)
            OnImageDownloadComplete(tex, playerID, fileName);
        PlayerAvatarList.OnImageDownloadComplete(tex, playerID, fileName);
    }    

    public static void StartUploadError(Exception ex)
    {
        StartUploadError(ex, string.Empty);
    }

    public static void StartUploadError(Exception ex,string additional)
    {
        // Errors are queued only while an instance exists, and the reply is ignored.
        if (mSelf != null)
        {
            HttpQueue.QueueRequest(SharedCode.TELLEREN_Data, delegate (string response) {
            }, new HttpQueue.UrlParam("act", "SaveGameError"), new HttpQueue.UrlParam("error", WWW.EscapeURL("Message=" + ex.Message + "\nStackTrace=" + ex.StackTrace + "\nAdditional=" + additional)));
        }
    }
    #endregion
}
