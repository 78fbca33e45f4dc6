// Stand-in for the IronSource ads plug-in: an ad service, a plain stand-in written for this project
// from what the game calls. Every ad loads; a show completes at once and raises the events a real
// show raises, in order. It prints what it shows.
using System;
using UnityEngine;

public class IronSourceError
{
    readonly int code;
    readonly string description;

    public IronSourceError(int code, string description)
    {
        this.code = code;
        this.description = description;
    }

    public int getCode() { return code; }
    public string getDescription() { return description; }
}

public class IronSourcePlacement
{
    public string getRewardName() { return "Reward"; }
    public int getRewardAmount() { return 1; }
}

public class IronSourceConfig
{
    public static readonly IronSourceConfig Instance = new IronSourceConfig();

    public void setClientSideCallbacks(bool status)
    {
    }
}

public static class IronSourceEvents
{
    public static event Action onBannerAdLoadedEvent;
    public static event Action<IronSourceError> onBannerAdLoadFailedEvent;
    public static event Action onBannerAdClickedEvent;
    public static event Action onBannerAdScreenPresentedEvent;
    public static event Action onBannerAdScreenDismissedEvent;
    public static event Action onBannerAdLeftApplicationEvent;
    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdClickedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdClosedEvent;
    public static event Action onInterstitialAdRewardedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdClickedEvent;

    internal static void BannerLoaded() { onBannerAdLoadedEvent?.Invoke(); }
    internal static void InterstitialReady() { onInterstitialAdReadyEvent?.Invoke(); }

    internal static void InterstitialShown()
    {
        onInterstitialAdOpenedEvent?.Invoke();
        onInterstitialAdShowSucceededEvent?.Invoke();
        onInterstitialAdClosedEvent?.Invoke();
    }

    internal static void RewardedAvailable() { onRewardedVideoAvailabilityChangedEvent?.Invoke(true); }

    internal static void RewardedShown()
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onRewardedVideoAdStartedEvent?.Invoke();
        onRewardedVideoAdEndedEvent?.Invoke();
        onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement());
        onRewardedVideoAdClosedEvent?.Invoke();
    }
}

public class IronSourceAgent
{
    bool interstitialReady, initialized;

    public void reportAppStarted() { }
    public string getAdvertiserId() { return "00000000-0000-0000-0000-000000000000"; }
    public void validateIntegration() { }
    public void setUserId(string id) { }
    public void setAdaptersDebug(bool enabled) { }
    public void onApplicationPause(bool paused) { }

    public void init(string appKey)
    {
        initialized = true;
        IronSourceEvents.RewardedAvailable();
    }

    public void LoadBanner()
    {
        IronSourceEvents.BannerLoaded();
    }

    public void DisplayBanner()
    {
        Debug.Log("[Ads] banner shown");
    }

    public void loadInterstitial()
    {
        interstitialReady = true;
        IronSourceEvents.InterstitialReady();
    }

    public bool isInterstitialReady() { return interstitialReady; }

    /// <summary>
    /// Shows and raises the opened, succeeded and closed events even when no interstitial is
    /// loaded, where the real plug-in raises onInterstitialAdShowFailedEvent instead.
    /// </summary>
    public void showInterstitial()
    {
        interstitialReady = false;
        Debug.Log("[Ads] interstitial shown");
        IronSourceEvents.InterstitialShown();
    }

    public bool isRewardedVideoAvailable() { return initialized; }

    public void showRewardedVideo()
    {
        Debug.Log("[Ads] rewarded video shown");
        IronSourceEvents.RewardedShown();
    }
}

public static class IronSource
{
    public static readonly IronSourceAgent Agent = new IronSourceAgent();
}
