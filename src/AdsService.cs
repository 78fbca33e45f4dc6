/*
 * Gates ad requests to IronSourceAdsManager with two pending flags and an unscaled-time counter.
 * It also turns a finished rewarded video into the PianoController call picked by the stored
 * TypeReward. Each flag is set on a show and stays set until a reset or queue-error method clears
 * it, so requests made in between are dropped. The PlayerPrefs counters go up only through the
 * LogInc methods.
 */
using UnityEngine;

namespace Evvezo.Utils
{
    /// <summary>
    /// Front of the ads: starts IronSourceAdsManager, shows the banner, interstitials no more often
    /// than interstitialInterval seconds, and rewarded videos whose reward it pays out.
    /// </summary>
    public class AdsService : SingletonMono<AdsService>
    {
        public bool isCanShowLog;

        /// <summary>
        /// With 0 the interval check never blocks, since the timer is never negative, so only the
        /// pending flag then limits interstitials.
        /// </summary>
        [Range(0, 300)]
        public float interstitialInterval = 30f;

        /// <summary>
        /// Starts at 0, so the first interstitial also waits a full interval; unscaled time keeps
        /// it running while Time.timeScale is 0.
        /// </summary>
        float interstitialTimer;
        bool interstitialPending, videoPending;
        TypeReward typeReward;

        // PlayerPrefs keys counting the ads shown.
        const string FullAdsKey = "full_ads";
        const string VideoAdsKey = "video_ads";

        void Start()
        {
            IronSourceAdsManager.Instance.Initialize();
            IronSourceAdsManager.Instance.LoadInterstitial(true);
        }

        void Update()
        {
            interstitialTimer += Time.unscaledDeltaTime;
        }

        public void LoadBannerAds()
        {
            IronSourceAdsManager.Instance.LoadBanner();
        }

        public void ShowInterstitialAds()
        {
            // Example: with interval 30 and timer 12.5 the call returns at once; at 31 with
            // nothing pending the show goes ahead.
            if (interstitialPending || interstitialTimer < interstitialInterval)
            {
                return;
            }
            interstitialPending = true;
            IronSourceAdsManager.Instance.ShowInterstitial();
        }

        public void ResetRoutineAds()
        {
            interstitialTimer = 0;
            interstitialPending = false;
        }

        public void ResetDefaultInterstitialAds()
        {
            ResetRoutineAds();
        }

        public void AdsInterstitialQueueError()
        {
            interstitialPending = false;
        }

        public void ShowRewardedVideoAds(TypeReward type)
        {
            if (videoPending)
            {
                return;
            }
            typeReward = type;
            videoPending = true;
            IronSourceAdsManager.Instance.ShowRewardedVideo();
        }

        public TypeReward GetTypeReward()
        {
            return typeReward;
        }

        public void OnFinishRewardVideo(RewardVideoResult result)
        {
            // JUST_CLOSE pays nothing, and videoPending is not cleared here in either case.
            if (!result.Equals(RewardVideoResult.FINISH_REWARD_ADS))
            {
                return;
            }
            switch (typeReward)
            {
                case TypeReward.Rewind:
                    Singleton<PianoController>.Instance.RewindByAds();
                    break;
                case TypeReward.DoubleReward:
                    Singleton<PianoController>.Instance.DoubleRewardFinishVideo();
                    break;
            }
        }

        public void AdsVideoRewardQueueError()
        {
            videoPending = false;
            Singleton<UIManager>.Instance.ShowNotify("No video is ready, try again later", NotifyType.AutoHide);
        }

        public void ResetQueueVideoReward()
        {
            videoPending = false;
        }

        public void LogIncFullAds()
        {
            // GetInt gives 0 for a missing key, so the first call stores 1.
            PlayerPrefs.SetInt(FullAdsKey, PlayerPrefs.GetInt(FullAdsKey) + 1);
        }

        public void LogIncVideoAds()
        {
            PlayerPrefs.SetInt(VideoAdsKey, PlayerPrefs.GetInt(VideoAdsKey) + 1);
        }
    }
}
