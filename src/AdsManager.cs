using System;
using Telretor;
using Telretor.Platform;
using UnityEngine;

/// <summary>
/// Asks the ad network for banners, interstitials and rewarded videos through the native bridge;
/// the bridge answers through OcMessage, which hands the result to the waiting action. Once ads
/// are removed (kept in storage), no banner or interstitial shows.
/// </summary>
public class AdsManager
{
    static AdsManager instance;

    public static AdsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AdsManager();
            }
            return instance;
        }
    }

    private Action<bool> rewardedVideoAction;
    private Action<bool> interstitialAction;

    private AndroidJavaObject bridge = new AndroidJavaObject("com.unity3d.player.z");

    public void ShowBanner()
    {
        if (!HasRemoveAd())
        {
            bridge.CallStatic("show_banner");
        }
    }

    public void HideBanner()
    {
        bridge.CallStatic("hide_banner");
    }

    public void ShowInterstitial(Action<bool> action)
    {
        if (HasRemoveAd())
        {
            action?.Invoke(false);
            return;
        }

        interstitialAction = action;
        bridge.CallStatic("show_interstitial");
    }

    public void ShowRewardedVideo(Action<bool> action)
    {
        rewardedVideoAction = action;
        bridge.CallStatic("show_video");
    }

    public bool IsReadyRewardedVideo()
    {
        return bridge.CallStatic<bool>("is_video_ready");
    }

    public void Rate()
    {
        Media.OpenApplication(null, Application.identifier);
    }

    public void ShowMoreGame()
    {
        Application.OpenURL("market://search?q=pub:" + Application.companyName);
    }

    public void BuyRemoveAd()
    {
        Storage.SetInt("ads.removed", 1);
        Storage.Save();

        HideBanner();
    }

    public bool HasRemoveAd()
    {
        return Storage.GetBool("ads.removed");
    }

    public void RewardedVideoCallBackSucc() => Answer(ref rewardedVideoAction, true);
    public void RewardedVideoCallBackFail() => Answer(ref rewardedVideoAction, false);
    public void InterstitialCallBackSucc() => Answer(ref interstitialAction, true);
    public void InterstitialCallBackFail() => Answer(ref interstitialAction, false);

    /// <summary>
    /// Each request is answered once.
    /// </summary>
    private static void Answer(ref Action<bool> waiting, bool state)
    {
        Action<bool> action = waiting;
        waiting = null;

        action?.Invoke(state);
    }
}
