/*
 * Forwards rewarded video and interstitial ad results, success or failure, to the matching handler
 * on the AdsManager singleton.
 */
using UnityEngine;
using Telretor.Application;
using Telretor;

public class OcMessage : MonoBehaviour
{
    void videoCallBack() {
        AdsManager.Instance.RewardedVideoCallBackSucc();
    }

    void videoCallBackFail()
    {
        AdsManager.Instance.RewardedVideoCallBackFail();
    }

    void interstitialAdCallBack() {
        AdsManager.Instance.InterstitialCallBackSucc();
    }

    void interstitialAdBackFail() {
        AdsManager.Instance.InterstitialCallBackFail();
    }
}
