/*
 * Converts the attached camera's screen corners into world-space points and an inset bounds
 * rectangle, and records the scene's cameras for lookup by tag, all in static fields. Initialize
 * runs in Awake, so other scripts can query the bounds from their Start. It must run again for the
 * values to follow a new screen size.
 */
using System.Collections.Generic;
using UnityEngine;
using static SharedCode;

[RequireComponent (typeof (Camera))]
public class CameraHelper : MonoBehaviour
{
    #region variables

	public	static	Rectangle3D	mScreenBounds3D;
    
    public enum Corner
    {
        TopLeft = 0,
        BottomLeft = 1,
        TopRight = 2,
        BottomRight = 3
    }

    public static Vector3[] mCorners3D;

	private static Camera[] mAllCameras;

    public static CameraHelper mSelf;

    #endregion

    #region private methods

    public Vector2 m_Clipping = new Vector2();

    private void Awake()
    {
        mSelf = this;
        Initialize();
    }

    public static Camera[] AllCameras
    {
        get
        {
            return mAllCameras;
        }
    }

    private void Start ()
    {
	}
	
	public void Initialize ()
	{
		mCorners3D = new Vector3[4];
		Camera cam = GetComponent<Camera>();
		// Screen points at depth 0 lie on the camera's own plane, so the corners span the view as
		// an orthographic camera sees it.
		mCorners3D[(int)Corner.TopLeft] = cam.ScreenToWorldPoint(new Vector3(0, Screen.height, 0));//top left
		mCorners3D[(int)Corner.BottomLeft] = cam.ScreenToWorldPoint(new Vector3(0, 0, 0));//bottom left
		mCorners3D[(int)Corner.TopRight] = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));//top right
		mCorners3D[(int)Corner.BottomRight] = cam.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0));//bottom right

		// Each edge moves inward by m_Clipping. A top-left corner at (-5, 3) with clipping (0.5,
		// 0.2) gives a left edge of -4.5 and a top edge of 2.8.
		mScreenBounds3D = new Rectangle3D(mCorners3D[(int)Corner.TopLeft].x + m_Clipping.x, mCorners3D[(int)Corner.TopLeft].y - m_Clipping.y, mCorners3D[(int)Corner.BottomRight].x - m_Clipping.x, mCorners3D[(int)Corner.BottomRight].y + m_Clipping.y);

		List<Camera> allCameras = new List<Camera> ();

		// FindObjectsOfType returns only the active cameras present now, so cameras created later
		// are not in the list.
		Camera[] temp = FindObjectsOfType<Camera> ();
		for (int i = 0; i < temp.Length; i++)
		{
			allCameras.Add(temp[i]);
		}

		mAllCameras = allCameras.ToArray ();
	}

	public static bool IsInScreenBounds (Vector3 position3D)
	{
		return mScreenBounds3D.Contains (position3D);
	}

	public static bool NotInScreenBounds (Vector3 position3D)
	{
		return mScreenBounds3D.NotContains (position3D);
	}

    public static void ToggleCameraForTag (string tagName, bool enable)
    {
        Camera cam = GetCameraForTag(tagName);
        if (cam != null)
        {
            cam.enabled = enable;
        }
    }

	public static Camera GetCameraForTag (string tagName)
	{
		if (mAllCameras != null)
        {
			for (int i = 0; i < mAllCameras.Length; i++)
            {
				// Returns the first camera with the tag and skips destroyed entries. It returns
				// null when none matches or the list has been cleared.
				if (mAllCameras [i] != null && mAllCameras [i].tag == tagName)
                {
					return mAllCameras [i];
				}
			}
		}

		return null;
	}
	
	void OnDestroy ()
	{
		// Clears the shared list, so tag lookups return null after this helper is destroyed.
		mAllCameras = null;
	}
	
	private void Update ()
	{
		Debug.DrawLine (mScreenBounds3D.TopLeft, mScreenBounds3D.TopRight);
		Debug.DrawLine (mScreenBounds3D.TopLeft, mScreenBounds3D.BottomLeft);
		Debug.DrawLine (mScreenBounds3D.TopRight, mScreenBounds3D.BottomRight);
		Debug.DrawLine (mScreenBounds3D.BottomLeft, mScreenBounds3D.BottomRight);
        Debug.DrawLine(mCorners3D[(int)Corner.TopLeft], mCorners3D[(int)Corner.TopRight]);
        Debug.DrawLine(mCorners3D[(int)Corner.TopLeft], mCorners3D[(int)Corner.BottomLeft]);
        Debug.DrawLine(mCorners3D[(int)Corner.TopRight], mCorners3D[(int)Corner.BottomRight]);
        Debug.DrawLine(mCorners3D[(int)Corner.BottomLeft], mCorners3D[(int)Corner.BottomRight]);
    
    }

	#endregion
}
