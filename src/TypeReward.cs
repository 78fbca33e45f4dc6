/*
 * The reward kind AdsService stores to pick the PianoController call after a video.
 */
namespace Evvezo.Utils
{
    public enum TypeReward
    {
        Rewind,
        DoubleReward
    }
}
