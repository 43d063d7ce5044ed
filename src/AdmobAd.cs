/*
 * Inspector-set holder for an Apple and an Android application ID and a services Settings object.
 */
using UnityEngine;
using Bc.Ads;
using Bc.Services;

public class AdmobAd : MonoBehaviour
{
    [Header("Application ID")]
    [SerializeField]
    public string applicationIDApple;
    [SerializeField]
    public string applicationIDAndroid;

    [Header("Services settings")]
    [SerializeField]
    public Settings services;
}
