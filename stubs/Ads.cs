// Stand-ins for the ad services (Google Mobile Ads and the game's ad managers): not rebuilt. No ad is
// fetched or shown; what a player would see of them is printed.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public string name;

        public static AdSize Banner => new AdSize { name = "Banner" };

        public static AdSize SmartBanner => new AdSize { name = "SmartBanner" };
    }

    public enum AdPosition { Top, Bottom }
}

public class AdmobManager : MonoBehaviour
{
    public static AdmobManager instance;
    public bool interstitialLoaded;

    void Awake()
    {
        instance = this;
    }

    public void RequestInterstitial(bool showWhenLoaded)
    {
        interstitialLoaded = true;
        Debug.Log("Ad: interstitial loaded");
    }

    public bool IsInterstitialReady() => interstitialLoaded;

    public void ShowInterstitial()
    {
        if (!interstitialLoaded) return;
        interstitialLoaded = false;
        Debug.Log("Ad: interstitial shown");
    }

    public void RequestBanner(GoogleMobileAds.Api.AdSize size, GoogleMobileAds.Api.AdPosition position)
    {
        Debug.Log("Ad: " + size.name + " shown at " + position);
    }

    public void HideBannerAd()
    {
        Debug.Log("Ad: banner hidden");
    }
}

public class IAS_Manager : MonoBehaviour
{
    public static IAS_Manager Instance;

    void Awake()
    {
        Instance = this;
    }

    public void ResetMainBanners()
    {
        Debug.Log("Ad: house banners reset");
    }
}
