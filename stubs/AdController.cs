// Stand-in for the ad service, not the service: no ad is shown; each call prints what it does.
using UnityEngine;

public class AdController
{
    public static readonly AdController Instance = new AdController();

    bool videoLoaded;

    public void RequestBanner() => Debug.Log("Ads: banner requested");

    public void DestroyBanner() => Debug.Log("Ads: banner destroyed");

    public void RequestRewardBasedVideo()
    {
        videoLoaded = true;
        Debug.Log("Ads: rewarded video requested");
    }

    /// <summary>A video shows only when one was requested since the last one shown.</summary>
    public void ShowRewardBasedVideo()
    {
        Debug.Log(videoLoaded ? "Ads: rewarded video shown" : "Ads: no rewarded video loaded");
        videoLoaded = false;
    }
}
