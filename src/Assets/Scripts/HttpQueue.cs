/*
 * Sends form-encoded POST requests on background threads and hands each response back to a
 * callback on whichever thread pumps the queue. QueueRequest adds an HttpJob, and the job's
 * constructor encodes the body right away: a fixed set of device and build parameters, then the
 * caller's parameters. UpdateQueue is called repeatedly. It starts queued jobs on their own
 * threads up to a cap, delivers finished ones through SendResponse, and then drops them. A job's
 * Status is the only state its worker thread and the pumping thread share, and AbortAll stops
 * running threads and empties the list.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Text;
using System.Threading;

using UnityEngine;

public class HttpQueue
{
    /// <summary>
    /// Caps how many jobs may be in flight at once. Jobs started in the current pass and jobs
    /// already Started both count; Completed ones do not. The list is preallocated for twice this
    /// many entries.
    /// </summary>
    private const int mMaxSimultaneousJobs=50;
    /// <summary>
    /// Static, so every caller shares one queue. Only QueueRequest, UpdateQueue and AbortAll read
    /// or change it; worker threads touch only their own job.
    /// </summary>
    private static List<HttpJob> mHttpJobs = new List<HttpJob>(mMaxSimultaneousJobs *2);


    /// <summary>
    /// Device, build and install values are read fresh on each call, so every job carries the state
    /// and time of its own construction rather than of its send.
    /// </summary>
    private static UrlParam[] StandardParams()
    {
        // One timestamp string is both sent as timestamp and folded into the hash key, so within a
        // request the two always agree. The key has the form time-deviceModel-gameID.
        string TIMESTAMP = System.DateTime.Now.ToLongTimeString();
        string HASH_KEY = TIMESTAMP + "-" + SystemInfo.deviceModel + "-" + SharedCode.mGameID;

        return new UrlParam[]{ new UrlParam("did",  WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier)),
                               new UrlParam("gid", (SharedCode.mGameID).ToString()),
                               new UrlParam("dm",  WWW.EscapeURL(SystemInfo.deviceModel)),
                               new UrlParam("os",  WWW.EscapeURL(SystemInfo.operatingSystem)),
                               new UrlParam("pf",  WWW.EscapeURL(Application.platform.ToString())),
                               new UrlParam("ver", WWW.EscapeURL(AppGlobal.mVersion)),
                               new UrlParam("bm",  AppGlobal.mBillingMethod.ToString()),                                              
                               new UrlParam("installid", AppGlobal.InstallID.ToString()),
                               new UrlParam("timestamp", (TIMESTAMP)),
                               new UrlParam("newhash", WWW.EscapeURL(SharedCode.CreateSerial(HASH_KEY))),
                               new UrlParam("isDebugBuild", Debug.isDebugBuild.ToString()),
                               new UrlParam("genuine", Application.genuine.ToString()), new UrlParam("isPaidVersion", AppGlobal.mIsPaidVersion.ToString())};
    }

    /// <summary>
    /// Only enqueues, and nothing is sent until a later UpdateQueue pass. The body is encoded here,
    /// in the job constructor.
    /// </summary>
    public static void QueueRequest(string url, CallBack cb, params UrlParam[] queryParams)
    {        
        mHttpJobs.Add(new HttpJob(url, cb, queryParams));       
    }

    /// <summary>
    /// Must be called repeatedly from one thread, since callbacks run on it. Example with 60 fresh
    /// jobs: the first pass starts 50 and breaks, leaving 10 Queued. Once some of those 50 finish,
    /// a later pass delivers them and, as they no longer count, starts the waiting ones.
    /// </summary>
    public static void UpdateQueue()
    {
        if (mHttpJobs.Count > 0)
        {            
            int queueInProcess = 0;
            for(int i=0;i<mHttpJobs.Count;i++)
            {               
                // The break stops the whole scan, so Completed jobs further down the list wait for
                // a pass that reaches them.
                if (queueInProcess >= mMaxSimultaneousJobs )
                    break;
                
                switch(mHttpJobs[i].Status)
                {
                    case HttpJob.InterfaceStatus.Queued:                        
                        mHttpJobs[i].StartPost();
                        queueInProcess++;                           
                    break;
                    case HttpJob.InterfaceStatus.Started:
                        queueInProcess++;
                    break;
                    case HttpJob.InterfaceStatus.Completed:
                        // Runs the callback synchronously on this thread. The job is marked
                        // ResponseSent even if the callback throws, so it is removed below.
                        mHttpJobs[i].SendResponse();                         
                    break;
                }  
            }

            // Removal waits until after the loop so indexes stay valid while iterating.
            mHttpJobs.RemoveAll((HttpJob httpInterface) => httpInterface.Status == HttpJob.InterfaceStatus.ResponseSent);
        }
    }

    /// <summary>
    /// Jobs are dropped whatever their state, and their callbacks never run.
    /// </summary>
    public static void AbortAll()
    {
        foreach (HttpJob job in mHttpJobs)
            job.Abort();

        mHttpJobs.Clear();
    }    

    

    /// <summary>
    /// Value is stored as the argument's ToString text: 3 becomes "3", true becomes "True", and
    /// null becomes an empty string.
    /// </summary>
    public class UrlParam
    {
        public UrlParam(string key, object value)
        {
            Key = key;
            Value = value != null ? value.ToString() : string.Empty;
        }

        public string Key { get; set; }
        public string Value { get; set; }
    }

    public delegate void CallBack(string response);

    
    /// <summary>
    /// One request's lifecycle: Queued at construction, Started by StartPost, Completed when its
    /// worker thread finishes, and ResponseSent after SendResponse.
    /// </summary>
    internal class HttpJob
    {
        public enum InterfaceStatus
        {
            Queued,
            Started,
            Completed,
            ResponseSent
        }

        private string m_url;
        private Thread m_Thread;
        private CallBack m_CallBack;
        private string m_Response;
        private bool m_ErrorsOccured;
        /// <summary>
        /// Readable, unescaped copy of the parameters. It is built only in the editor and used only
        /// for the error log file.
        /// </summary>
        private StringBuilder m_sbParams;
        /// <summary>
        /// Request body, built once in the constructor. It stays null if encoding threw.
        /// </summary>
        private byte[] m_Data;

        internal HttpJob(string url, CallBack cb, params UrlParam[] queryParams)
        {
            m_url = url;
            m_CallBack = cb;
            Status = InterfaceStatus.Queued;
            CombineParams(queryParams);
        }

        public InterfaceStatus Status { get; set; }

        public void StartPost()
        {
            m_Thread = new Thread(new ThreadStart(Post));
            m_Thread.SetApartmentState(ApartmentState.STA);
            // Set before the thread starts, so a worker that fails fast cannot have its Completed
            // overwritten by Started, which would leave the job undelivered.
            Status = InterfaceStatus.Started;
            m_Thread.Start();
        }

        private void CombineParams(UrlParam[] queryParams)
        {
            try
            {
                UrlParam[] staticParams = StandardParams();

                byte[] amp = Encoding.UTF8.GetBytes("&");
                byte[] eq = Encoding.UTF8.GetBytes("=");
                using (MemoryStream ms = new MemoryStream())
                {
                    if (staticParams != null)
                    {
                        for (int i = 0; i < staticParams.Length; i++)
                        {
                            byte[] qk = Encoding.UTF8.GetBytes(WWW.EscapeURL(staticParams[i].Key));
                            byte[] qv = Encoding.UTF8.GetBytes(WWW.EscapeURL(staticParams[i].Value));
                            if (i > 0)
                                ms.Write(amp, 0, amp.Length);
                            ms.Write(qk, 0, qk.Length);
                            ms.Write(eq, 0, eq.Length);
                            ms.Write(qv, 0, qv.Length);
                        }
                    }

                    if (queryParams != null)
                    {
                        for (int i = 0; i < queryParams.Length; i++)
                        {
                            byte[] qk = Encoding.UTF8.GetBytes(WWW.EscapeURL(queryParams[i].Key));
                            byte[] qv = Encoding.UTF8.GetBytes(WWW.EscapeURL(queryParams[i].Value));
                            ms.Write(amp, 0, amp.Length);
                            ms.Write(qk, 0, qk.Length);
                            ms.Write(eq, 0, eq.Length);
                            ms.Write(qv, 0, qv.Length);
                        }
                    }
                    m_Data = ms.ToArray();
                }
                // This block only executed while debugging. during development
                if (Application.isEditor)
                {
                    m_sbParams = new StringBuilder();

                    if (staticParams != null)
                    {
                        for (int i = 0; i < staticParams.Length; i++)
                        {
                            if (m_sbParams.Length > 0)
                                m_sbParams.Append("&");
                            m_sbParams.Append(staticParams[i].Key);
                            m_sbParams.Append("=");
                            m_sbParams.Append(staticParams[i].Value);
                        }
                    }

                    if (queryParams != null)
                    {
                        for (int i = 0; i < queryParams.Length; i++)
                        {
                            if (m_sbParams.Length > 0)
                                m_sbParams.Append("&");
                            m_sbParams.Append(queryParams[i].Key);
                            m_sbParams.Append("=");
                            m_sbParams.Append(queryParams[i].Value);
                        }
                    }                    
                }
            }
            catch (Exception e)
            {
                // Failures are only logged. m_Data may then be null, and Post then sends an empty
                // body.
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Runs on the job's worker thread.
        /// </summary>
        private void Post()
        {
            Status = InterfaceStatus.Started;            
            m_Response = string.Empty;
            try
            {
                WebRequest wr = WebRequest.Create(m_url);
                wr.Method = "POST";
                wr.ContentType = "application/x-www-form-urlencoded";
                // Sixty seconds, applied by WebRequest to the request stream and response calls.
                wr.Timeout = 60000;
                using (Stream newStream = wr.GetRequestStream())
                {
                    if (m_Data != null)
                        newStream.Write(m_Data, 0, m_Data.Length);                                        
                }

                using (WebResponse response = wr.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    m_Response = reader.ReadToEnd();

            }
            catch (Exception ex)
            {
                // On failure the callback still runs and receives the empty string set above. This
                // flag only drives the editor error log.
                m_ErrorsOccured = true;
                Debug.LogException(ex);
            }
            finally { Status = InterfaceStatus.Completed; }
        }

        public void SendResponse()
        {            
            try
            {
                // With no callback, only the logging below happens.
                if (m_CallBack != null)                
                    m_CallBack(m_Response);                
                
                // This block only executed while debugging. during development
                if (m_ErrorsOccured && Application.isEditor && m_sbParams != null)
                {
                    Debug.Log("Check \"" + Application.dataPath + "/HttpErrorLog.txt\" for more detail.");
                    // The logged URL joins the endpoint with the unescaped editor copy of the
                    // parameters.
                    System.IO.File.AppendAllText(Application.dataPath + "/HttpErrorLog.txt", "Time: " + DateTime.Now.ToString() + "\n URL: \n" + m_url + "?" + m_sbParams.ToString() + "\n");
                }

                if (Application.isEditor)                
                    Debug.Log("time: "+Time.time+" response = "+m_Response);                

            }
            catch (Exception e)
            {
                Debug.LogException(e);                
            }
            finally { 
				// Always reached, so a throwing callback cannot keep the job in the queue.
				Status = InterfaceStatus.ResponseSent; 
			}
        }

        public void Abort()
        {            
            try
            {
                // Only a thread reporting Running is aborted, and any exception from Abort is
                // ignored.
                if (m_Thread != null && m_Thread.ThreadState == ThreadState.Running)
                    m_Thread.Abort();
            }
            catch (Exception)
            {
                //Error aborting thread.
            }
        }
    }
}
