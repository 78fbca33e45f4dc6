/*
 * Connects the IronSource Unity SDK's banner, interstitial and rewarded video ads to the game's
 * AdsService and EventsTracking singletons. OnEnable attaches one handler to each IronSourceEvents
 * callback and OnDisable detaches the same set, and Initialize has to start the SDK before any
 * load or show call can work. Each ad type follows its own cycle: a load or show request goes to
 * IronSource.Agent, and the SDK's callbacks later report results back to AdsService and send click
 * or impression events. Most diagnostic logging runs only when AdsService.Instance.isCanShowLog is
 * true.
 */
using System;
using System.Collections.Generic;
using Evvezo.Utils;
using UnityEngine;
public class IronSourceAdsManager : Singleton<IronSourceAdsManager>
{
    /// <summary>
    /// Set by LoadInterstitial. If it is true when a load fails, one retry is made with false, so
    /// the chain stops there: LoadInterstitial(true) fails, then LoadInterstitial(false) clears the
    /// flag, and a second failure is not retried.
    /// </summary>
    private bool isFirstTime;

    private const string eventBanner = "banner_ads";

    private const string eventInterstitial = "interstitial_ads";

    private const string eventRewardedVideo = "rewardedvideo_ads";

    /// <summary>
    /// Passed to IronSource.Agent.init in Initialize, so it must be set, for example in the
    /// inspector, before Initialize runs.
    /// </summary>
    public string ironSourceAppKey = string.Empty;

    /// <summary>
    /// Counts banner load failures. Only Start resets it, so the retry cap applies across every
    /// LoadBanner call for the life of this component, not to each request.
    /// </summary>
    private int loadBannerCount;

    /// <summary>
    /// Limits banner reload attempts after failures, from 0 to 10 in the inspector. With 3,
    /// failures seen at counts 0, 1 and 2 each trigger a reload, and the failure at count 3 does
    /// not: 3 retries, 4 loads in total. With 0, there are no retries.
    /// </summary>
    [Range(0, 10)] [SerializeField] private int maxTimeLoadBanners = 3;

    private Dictionary<string, string> paramData = new Dictionary<string, string>(5);

    private void Start()
    {
        loadBannerCount = 0;
    }

    private void OnEnable()
    {
        // Every += here has a matching -= in OnDisable. If the two lists fall out of step,
        // enabling the object again would make a handler run twice for one SDK callback.
        IronSourceEvents.onBannerAdLoadedEvent += BannerAdLoadedEvent;
        IronSourceEvents.onBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
        IronSourceEvents.onBannerAdClickedEvent += BannerAdClickedEvent;
        IronSourceEvents.onBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
        IronSourceEvents.onBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
        IronSourceEvents.onBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;
        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
        IronSourceEvents.onInterstitialAdRewardedEvent += InterstitialAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
        IronSourceEvents.onRewardedVideoAdClickedEvent += RewardedVideoAdClickedEvent;
    }

    private void OnDisable()
    {
        IronSourceEvents.onBannerAdLoadedEvent -= BannerAdLoadedEvent;
        IronSourceEvents.onBannerAdLoadFailedEvent -= BannerAdLoadFailedEvent;
        IronSourceEvents.onBannerAdClickedEvent -= BannerAdClickedEvent;
        IronSourceEvents.onBannerAdScreenPresentedEvent -= BannerAdScreenPresentedEvent;
        IronSourceEvents.onBannerAdScreenDismissedEvent -= BannerAdScreenDismissedEvent;
        IronSourceEvents.onBannerAdLeftApplicationEvent -= BannerAdLeftApplicationEvent;
        IronSourceEvents.onInterstitialAdReadyEvent -= InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent -= InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent -= InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent -= InterstitialAdShowFailEvent;
        IronSourceEvents.onInterstitialAdClickedEvent -= InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent -= InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent -= InterstitialAdClosedEvent;
        IronSourceEvents.onInterstitialAdRewardedEvent -= InterstitialAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent -= RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent -= RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent -= RewardedVideoAdShowFailedEvent;
        IronSourceEvents.onRewardedVideoAdClickedEvent -= RewardedVideoAdClickedEvent;
    }

    public void Initialize()
    {
        // Client-side callbacks and the user id are configured before init, which is the last
        // call, so the SDK starts with these settings in place.
        IronSource.Agent.reportAppStarted();
        IronSourceConfig.Instance.setClientSideCallbacks(true);

        var advertiserId = IronSource.Agent.getAdvertiserId();
        Debug.Log("IronSource.Agent.getAdvertiserId : " + advertiserId);

        IronSource.Agent.validateIntegration();

        Debug.Log("<color=green> IronSource.Agent.init </color>");

        // The user id given to the SDK is the advertiser id read just above, not an id from the
        // game.
        IronSource.Agent.setUserId(advertiserId);

        if (AdsService.Instance.isCanShowLog)
        {
            // Adapter debug output and the app-key log are turned on only when ad logging is
            // enabled.
            IronSource.Agent.setAdaptersDebug(true);
            Debug.Log("<color=green> IronSource App Key |" + ironSourceAppKey + "| </color>");
        }

        IronSource.Agent.init(ironSourceAppKey);
    }

    public string GetAdvertiserId()
    {
        return IronSource.Agent.getAdvertiserId();
    }

    /// <summary>
    /// Passes Unity's pause and resume state to the SDK.
    /// </summary>
    private void OnApplicationPause(bool isPaused)
    {
        IronSource.Agent.onApplicationPause(isPaused);
    }


    /// <summary>
    /// Sets GameSetting.ShowBanner before the request. The banner is shown later, by
    /// BannerAdLoadedEvent, and not here.
    /// </summary>
    public void LoadBanner()
    {
        GameSetting.ShowBanner = true;
        IronSource.Agent.LoadBanner();
    }

    public void DisplayBanner()
    {
        IronSource.Agent.DisplayBanner();
    }

    private void BannerAdLoadedEvent()
    {
        if (AdsService.Instance.isCanShowLog) Debug.Log("IronSourceAdsManager->I got BannerAdLoadedEvent");

        // Shows the banner as soon as it loads, then records an impression tagged with the session
        // and the current scene UI name.
        IronSource.Agent.DisplayBanner();
        EventsTracking.Instance.Send_bad_impression(EventsTracking.Instance.GetSession(),GameController.Instance._SceneUI.ToString());
    }

    private void BannerAdLoadFailedEvent(IronSourceError error)
    {
        if (AdsService.Instance.isCanShowLog) Debug.Log(@"Error " + error);
        // Reloads only while the failure count is below the cap. The increment below runs on every
        // failure, including ones that make no retry.
        if (loadBannerCount < maxTimeLoadBanners)
            IronSource.Agent.LoadBanner();
        loadBannerCount++;
    }

    private void BannerAdClickedEvent()
    {
        // Sends a banner click event with the same session and scene tags as the impression.
        EventsTracking.Instance.Send_bad_click(EventsTracking.Instance.GetSession(),GameController.Instance._SceneUI.ToString());
    }

    private void BannerAdScreenPresentedEvent()
    {
        if (AdsService.Instance.isCanShowLog)
            Debug.Log("IronSourceAdsManager->I got BannerAdScreenPresentedEvent");
    }

    private void BannerAdScreenDismissedEvent()
    {
        if (AdsService.Instance.isCanShowLog)
            Debug.Log("IronSourceAdsManager->I got BannerAdScreenDismissedEvent");
    }

    private void BannerAdLeftApplicationEvent()
    {
        if (AdsService.Instance.isCanShowLog)
            Debug.Log("IronSourceAdsManager->I got BannerAdLeftApplicationEvent");
    }

    public void LoadInterstitial(bool isFirstTime = false)
    {
        if (AdsService.Instance.isCanShowLog) Debug.Log("IronSourceAdsManager->LoadInterstitial");
        // Stores the flag that InterstitialAdLoadFailedEvent reads, so the most recent load
        // request decides whether a failure is retried.
        this.isFirstTime = isFirstTime;
        IronSource.Agent.loadInterstitial();
    }

    public void ShowInterstitial()
    {
        if (AdsService.Instance.isCanShowLog) Debug.Log("IronSourceAdsManager->ShowInterstitial");

        // The SDK's readiness check decides the path. A ready ad is shown and an impression is
        // sent right away, without waiting for a show callback.
        if (IronSource.Agent.isInterstitialReady())
        {
            // Resets AdsService's ad routine before the interstitial is shown.
            AdsService.Instance.ResetRoutineAds();
            IronSource.Agent.showInterstitial();
            EventsTracking.Instance.Send_fad_impression(EventsTracking.Instance.GetSession(), GameController.Instance._SceneUI.ToString());
        }
        else
        {
            // When no ad is ready, a new load starts and AdsService is told the queued
            // interstitial failed. The log line below is not gated by isCanShowLog.
            IronSource.Agent.loadInterstitial();
            AdsService.Instance.AdsInterstitialQueueError();
            Debug.Log("IronSource.Agent.isInterstitialReady - False");
        }
    }

    private void InterstitialAdReadyEvent()
    {
        if (AdsService.Instance.isCanShowLog)
            Debug.Log("IronSourceAdsManager->I got InterstitialAdReadyEvent");
    }


    private void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
        if (AdsService.Instance.isCanShowLog)
            Debug.Log("IronSourceAdsManager->I got InterstitialAdLoadFailedEvent, code: " + error.getCode() +
                      ", description : " + error.getDescription());
        // Retries once, and only when the failed load asked for it.
        if (isFirstTime) LoadInterstitial(false);
    }

    private void InterstitialAdShowSucceededEvent()
    {
        // A successful show resets the default interstitial state and increments AdsService's
        // full-screen ad count.
        AdsService.Instance.ResetDefaultInterstitialAds();
        AdsService.instance.LogIncFullAds ();
    }

    private void InterstitialAdShowFailEvent(IronSourceError error)
    {
        if (AdsService.Instance.isCanShowLog)
            Debug.Log("I got InterstitialAdShowFailEvent, code :  " + error.getCode() + ", description : " +
                      error.getDescription());

        // A failed show goes back to AdsService as a queue error, the same result as calling
        // ShowInterstitial when no ad is ready.
        AdsService.Instance.AdsInterstitialQueueError();
    }


    private void InterstitialAdClickedEvent()
    {
        // Resets the default interstitial state on a click as well as on show, close and reward.
        AdsService.Instance.ResetDefaultInterstitialAds();
        if (AdsService.Instance.isCanShowLog)
            Debug.Log("I got InterstitialAdClickedEvent");
        EventsTracking.Instance.Send_fad_click(EventsTracking.Instance.GetSession(), GameController.Instance._SceneUI.ToString());
    }

    private void InterstitialAdOpenedEvent()
    {
    }

    private void InterstitialAdClosedEvent()
    {
        if (AdsService.Instance.isCanShowLog) Debug.Log("I got InterstitialAdClosedEvent");
        // After a close, the next interstitial is preloaded with isFirstTime false, so a failure
        // of that preload is not retried.
        AdsService.Instance.ResetDefaultInterstitialAds();
        LoadInterstitial();
    }

    private void InterstitialAdRewardedEvent()
    {
        if (AdsService.Instance.isCanShowLog) Debug.Log("I got InterstitialAdRewardedEvent");
        // An interstitial reward only resets the default interstitial state. No reward result is
        // reported to AdsService.
        AdsService.Instance.ResetDefaultInterstitialAds();
    }

    public void ShowRewardedVideo()
    {
        if (AdsService.Instance.isCanShowLog) Debug.Log("ShowRewardedVideo");

        // Availability is checked when a show is requested. The availability-changed callback
        // below only logs.
        if (IronSource.Agent.isRewardedVideoAvailable())
        {
            IronSource.Agent.showRewardedVideo();
            // The reward queue is reset right after the show call, and the impression event
            // carries AdsService's current reward type.
            AdsService.Instance.ResetQueueVideoReward();

            EventsTracking.Instance.Send_rad_impression(EventsTracking.Instance.GetSession(), GameController.Instance._SceneUI.ToString(), AdsService.Instance.GetTypeReward().ToString());
        }
        else
        {
            if (AdsService.Instance.isCanShowLog) Debug.Log("IronSource.Agent.isRewardedVideoAvailable - False");
            // When no video is available, AdsService receives a reward-queue error instead of a
            // finish result.
            AdsService.Instance.AdsVideoRewardQueueError();

            paramData.Clear();
        }
    }

    /// <summary>
    /// Only logs the SDK's availability flag. Nothing here stores it.
    /// </summary>
    private void RewardedVideoAvailabilityChangedEvent(bool canShowAd)
    {
        if (AdsService.Instance.isCanShowLog)
            Debug.Log("I got RewardedVideoAvailabilityChangedEvent, value = " + canShowAd);
    }

    private void RewardedVideoAdOpenedEvent()
    {
        if (AdsService.Instance.isCanShowLog) Debug.Log("I got RewardedVideoAdOpenedEvent");
        // Opening a rewarded video increments AdsService's video ad count.
        AdsService.instance.LogIncVideoAds ();
    }

    private void RewardedVideoAdRewardedEvent(IronSourcePlacement ssp)
    {
        if (AdsService.Instance.isCanShowLog)
            Debug.Log("I got RewardedVideoAdRewardedEvent, amount = " + ssp.getRewardAmount() + " name = " +
                      ssp.getRewardName());
        // A granted reward reports FINISH_REWARD_ADS. If the close callback arrives after it,
        // AdsService also receives JUST_CLOSE, in the order the callbacks arrive.
        AdsService.Instance.OnFinishRewardVideo(RewardVideoResult.FINISH_REWARD_ADS);
        AdsService.Instance.ResetQueueVideoReward();
    }

    private void RewardedVideoAdClosedEvent()
    {
        if (AdsService.Instance.isCanShowLog) Debug.Log("I got RewardedVideoAdClosedEvent");
        // A close always reports JUST_CLOSE, whether or not a reward was granted before it.
        AdsService.Instance.OnFinishRewardVideo(RewardVideoResult.JUST_CLOSE);
        AdsService.Instance.ResetQueueVideoReward();
    }

    private void RewardedVideoAdStartedEvent()
    {
        if (AdsService.Instance.isCanShowLog) Debug.Log("I got RewardedVideoAdStartedEvent");
    }

    private void RewardedVideoAdEndedEvent()
    {
        if (AdsService.Instance.isCanShowLog) Debug.Log("I got RewardedVideoAdEndedEvent");
    }

    private void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        if (AdsService.Instance.isCanShowLog)
            Debug.Log("I got RewardedVideoAdShowFailedEvent, code :  " + error.getCode() + ", description : " +
                      error.getDescription());
        // A rewarded show failure reaches AdsService as the same queue error as an unavailable
        // video.
        AdsService.Instance.AdsVideoRewardQueueError();
    }

    private void RewardedVideoAdClickedEvent(IronSourcePlacement placements)
    {
        // The click event is tagged with the reward type from AdsService, not with data from the
        // placement argument.
        EventsTracking.Instance.Send_rad_click(EventsTracking.Instance.GetSession(), GameController.Instance._SceneUI.ToString(), 
            AdsService.Instance.GetTypeReward().ToString());
    }
}
