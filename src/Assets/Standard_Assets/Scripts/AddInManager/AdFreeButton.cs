/*
 * Starts the ad-free purchase when clicked and destroys its own object at Start if that add-in is
 * already owned. mSelf holds the most recently awakened one.
 */
using UnityEngine;

public class AdFreeButton : MonoBehaviour
{
    public static AdFreeButton mSelf;

    void Awake()
    {
        mSelf = this;
    }

    void Start()
    {
        // already ad free: nothing to buy
        if (AdBannerManager.KillIfPurchased())
            Destroy(gameObject);
    }

    void OnMouseUp()
    {
        if (AddInsManager.mSelf != null)
            AddInsManager.mSelf.StartBuy(SharedCode.AddIns.AddInType.adfree_nyn2);
    }
}
