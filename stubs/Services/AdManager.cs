// Stand-in for the game's ad wrapper (AdManager): a rewarded video counts as watched after 2 s of game time; no ads without internet; interstitials print a line.
using System;
using System.Collections;
using UnityEngine;

public class AdManager : MonoSingleton<AdManager>
{
    public enum VideoAdResult
    {
        SUCCESS,
        TIMEOUT,
        NO_INTERNET,
        NO_CONNECTION,
        NOT_AVAILABLE
    }

    public float videoDuration = 2f;

    public bool CheckVideoAdsAvailable(string placement)
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public void ShowVideoAds(string placement, Action<VideoAdResult> callback)
    {
        if (!CheckVideoAdsAvailable(placement))
        {
            Debug.Log("[Ads] no rewarded video without internet: " + placement);
            if (callback != null)
            {
                callback(VideoAdResult.NO_INTERNET);
            }
            return;
        }
        Debug.Log("[Ads] rewarded video playing: " + placement);
        StartCoroutine(PlayVideo(placement, callback));
    }

    private IEnumerator PlayVideo(string placement, Action<VideoAdResult> callback)
    {
        yield return new WaitForSeconds(videoDuration);
        Debug.Log("[Ads] rewarded video watched: " + placement);
        if (callback != null)
        {
            callback(VideoAdResult.SUCCESS);
        }
    }

    public void ShowInterstitialWithChance()
    {
        Debug.Log("[Ads] interstitial shown");
    }

    public void ResetInterstitialChance()
    {
    }
}
