/*
 * Holds game-wide settings and session state as static fields: layout sizes and camera offsets,
 * timing values, sound and music toggles, score and perfect counters, heart limits, and reward and
 * banner flags. Any script can read or overwrite them, and they keep their values across scene
 * loads for as long as the app runs, because nothing here resets or saves them. The loading
 * screen, for example, clears ShowBanner when it starts.
 */
using Firebase.Analytics;
using UnityEngine;
public static class GameSetting
{
    public static float TimeWait = 3.5f;
    public static float AudioWait = 4.15f;
    public static float BarWidth = 1.9f;
    public static float GameWidth = 4f;
    public static float GameZoneHeight = 5.2f;
    public static float InstantWidth = 5.25f;
    public static float TutorialWidth = 2.625f;
    public static float PassTutorialWidth = 5.25f;
    public static float TutorialCameraX = 1.35f;
    public static float PassTutorialCameraX = 2.70f;
    public static float GameHeight = 6.7f;
    /// <summary>
    /// Static initializers run in the order they are written, so GameWidth must stay declared above
    /// this line or it would read 0 here. The value is computed once, 4 / 9 * 16 * 0.22561142 ≈
    /// 1.604, and later changes to GameWidth do not update it.
    /// </summary>
    public static float HeightTool = GameWidth / 9 * 16 * 0.22561142f;
    public static int FreeFallHeight = 4;
    public static int GameEnd = -3;
    public static bool Sound;
    public static bool Music;
    public static string BarName;
    public static string SongName;

    public static int RewindCashValue = 5;
    public static float RewindTimeCounter = 10.0f;

    public static float PosGenPrevious = 0;
    public static bool Gift = false;
    public static bool EndlessMode = false;
    public static int ScoreInNormalMode = 0;
    public static int PerfectInNornamMode = 0;
    public static int CurrentScore = 0;
    public static int CurrentPerfect = 0;
    public static bool GameWin = false;
    public static int TimesPlay = 0;
    public static int NodeMini = 10;
    public static int MaximumHeart = 15;
    public static int TimeWaitHeart = 180;
    public static int AddHearByTime = 1;
    public static string Background;
    public static int SongIndex;
    public static int RewardVideoIndex = 0;
    public static bool OpenRewardSetting = false;
    public static bool ShowBanner = false;

    public static float velo = 1.0f;
    public static float time = 0.7f;
    public static float VeloYMini = 700f;
    public static float VeloXMax = 160f;
    public static float Sensitivity;
    public static int perfectSpeed = 2;
    public static float particleSpeed = 0.7f;
    public static float particleNormalSpeed = 5.6f;
    public static string SongTypeUnlock;
    public static bool ShowDailyReward = false;
}
