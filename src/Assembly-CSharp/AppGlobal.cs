/*
 * Holds app-wide static state: version strings, billing and beta flags, GUI scaling and the
 * persisted install ID. Awake loads GameOptions if needed and creates the web interface from its
 * prefab when none exists. Start then computes the GUI scale and requests an install ID when none
 * is stored.
 */
using UnityEngine;
using static SharedCode;
using static SharedCode.AddIns;

public class AppGlobal : MonoBehaviour
{
	public static AppGlobal mSelf;

	public static Vector2 mCenterScreen;
	public static Vector2 mScale;
	private static bool mScaleSet = false;

	public static string mVersion = "1.0.4";
    public static string mMaxVersion = "0";
    public static string mAmazonUserID = string.Empty;
	public static Vector2 mDevelopmentScreenSize = new Vector2(998, 561);
	/// <summary>
	/// Computed once from the screen size when the type is initialized. A 1996x1122 screen gives
	/// (2, 2, 1) against the 998x561 layout.
	/// </summary>
	public static Vector3 mGUIOffsetScale = new Vector3(Screen.width / mDevelopmentScreenSize.x, Screen.height / mDevelopmentScreenSize.y, 1.0f);

    public static bool mIsPaidVersion = false;

    public static bool mIsBeta = false;

    public static BillingMethod mBillingMethod = BillingMethod.Android;

    public WebInterface m_WebInterfacePrefab;
    
    private static int mInstallID = 0;
    private const string ppInstallID = "Install";

	private static Matrix4x4 mDefaultMatrix;


	private void Awake()
	{
		mSelf = this;
        if (!GameOptions.IsLoaded)
        {
            GameOptions.Load();
        }

        if (WebInterface.mSelf == null && m_WebInterfacePrefab != null)
        {
            Instantiate(m_WebInterfacePrefab);
        }
	}

	public static void GUIMatrix_AdjustToScreen()
	{
		// Saves the current matrix; call GUIMatrix_RestoreDefault after the scaled drawing to put
		// it back.
		mDefaultMatrix = GUI.matrix;
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, mGUIOffsetScale);
	}

	public static void GUIMatrix_RestoreDefault()
	{
		GUI.matrix = mDefaultMatrix;
	}

    public static bool IsVersionOutDated
    {
        get
        {
            // mMaxVersion starts as "0", and the version counts as outdated only when
            // CompareVersion returns a positive value for it against mVersion.
            return SharedCode.CompareVersion(AppGlobal.mMaxVersion, AppGlobal.mVersion) > 0;
        }
    }

    public static string VersionMessage
    {
        get
        {
            if (IsVersionOutDated)
            {
                return "ver " + AppGlobal.mVersion + "\nThere is a newer version of this game\n \"version " + AppGlobal.mMaxVersion + "\" available for download!";
            }
            else
            {
                return "ver " + AppGlobal.mVersion;
            }
        }
    }

	private void Start ()
	{
		InitScale ();

        InitInstallID();
	}

	private static void InitScale ()
	{
		mCenterScreen = new Vector2(Screen.width / 2, Screen.height / 2);
		// Uses an 800x480 reference, so a 1600x960 screen gives (2, 2). The center uses integer
		// division, so a 1001-pixel width gives 500.
		mScale = new Vector2(Screen.width / 800f, Screen.height / 480f);
		mScaleSet = true;
	}

	public static void AdjustGUI ()
	{
		// The scale is computed on demand here, so GUI code that runs before Start still has one.
		if (!mScaleSet)
		{
			InitScale ();
		}

		GUIUtility.ScaleAroundPivot (mScale, mCenterScreen);
	}

    private void OnGUI()
    {
        if (AppGlobal.mIsBeta)
        {
            GUI.Label(new Rect(10f, 10f, 100, 200), "Beta\nVersion " + AppGlobal.mVersion);
        }
    }
	
	private void OnApplicationQuit()
    {
        if (LeaderBoardStats.WaitingToUpload)
        {
            LeaderBoardStats.SaveToDisk();
        }

        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }
        else
        {
            if (PhotonNetwork.insideLobby)
            {
                PhotonNetwork.LeaveLobby();
            }
        }
	}
		
	public static void InitInstallID ()
	{
		if (InstallID <= 0)
		{
			WebInterface.mSelf.StartCreateInstallID();
		}
	}

	public static int InstallID
	{
		set
		{
			mInstallID = value;
			// Only positive IDs are written to PlayerPrefs. The getter re-reads the stored value
			// while the cached one is zero or less, and returns 0 if nothing was saved.
			if (mInstallID > 0)
			{
				PlayerPrefs.SetInt(ppInstallID, mInstallID);
			}
		}
		get
		{
			if (mInstallID <= 0)
			{
				mInstallID = PlayerPrefs.GetInt(ppInstallID, 0);
			}
			return mInstallID;
		}
	}
}
