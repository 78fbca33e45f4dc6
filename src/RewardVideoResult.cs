/*
 * Outcome of a rewarded video; AdsService pays out only on FINISH_REWARD_ADS.
 */
namespace Evvezo.Utils
{
    public enum RewardVideoResult
    {
        FINISH_REWARD_ADS,
        JUST_CLOSE
    }
}
