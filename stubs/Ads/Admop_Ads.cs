// Stand-in for the scripts' ad wrapper (an ad service, not rebuilt): an interstitial only prints a line.
using UnityEngine;

public class Admop_Ads : MonoBehaviour
{
    public static Admop_Ads Instance;
    void Awake() { Instance = this; }
    public void ShowInterstitialAd() => System.Console.WriteLine("[Ads] Interstitial");
}
