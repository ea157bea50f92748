using UnityEngine;

public class AdBannerManager : MonoBehaviour
{
    public static AdBannerManager mSelf;

    // Blank placeholder where the ad banner shows (no ad network here).
    public GameObject m_Banner;

    // No interstitial ads without an ad network.
    public bool IntersistialSupported
    {
        get
        {
            return false;
        }
    }

    void Awake()
    {
        mSelf = this;
    }

    /// <summary>
    /// Answers whether the "Ad Free" add-in is owned, and when it is removes the banner for good.
    /// </summary>
    public static bool KillIfPurchased()
    {
        if (SharedCode.AddIns.GetPurchasedAddins(SharedCode.AddIns.AddInType.adfree_nyn2) <= 0)
            return false;

        if (mSelf != null)
        {
            HideBanner();
            Destroy(mSelf.gameObject);
            mSelf = null;
        }

        return true;
    }

    public static void ShowBanner()
    {
        if (mSelf != null && mSelf.m_Banner != null)
            mSelf.m_Banner.SetActive(true);
    }

    public static void HideBanner()
    {
        if (mSelf != null && mSelf.m_Banner != null)
            mSelf.m_Banner.SetActive(false);
    }

    // Interstitials are not supported (IntersistialSupported is false): nothing to request.
    public static void RequestAd()
    {
    }

    // Interstitials are not supported: the placeholder banner is the only ad there is.
    public static void ShowIntersistial(float seconds)
    {
        ShowBanner();
    }
}
