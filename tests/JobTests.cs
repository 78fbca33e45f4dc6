/*
 * Runs each player-facing job end to end through the Game harness. A test starts as a first run
 * (new Game()) or a returning player (Game.Returning), whose saved user data a callback can edit
 * before launch. It then advances simulated time with Wait or autoplay with Play, and sends input
 * as text commands through Do. Results are read from the screen text, saved user and shop data,
 * the analytics log, PlayerPrefs and singletons such as PianoController. Two tests read the
 * controller's private index field by reflection to find a loop boundary.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job, each through the scene that host/ builds and the input a player gives.
/// </summary>
public class JobTests
{
    [Fact]
    public void SplashLeadsToTheTutorialOnTheFirstRunAndToTheMenuAfterwards()
    {
        // On a first run the loading screen is up at 3 seconds, and by 4 seconds the game scene
        // opens on the tutorial song JustBe.
        var game = new Game();
        game.Wait(3f);
        Assert.Equal(SceneUI.Loading, game.SceneUI);
        Assert.Contains("LoadingText: Checking Data", game.Screen);
        game.Wait(1f);
        Assert.Equal(SceneUI.Game, game.SceneUI);
        Assert.Equal("JustBe", GameSetting.SongName);

        // The same 4 seconds for a returning player end in the menu and log game_start.
        game = Game.Returning();
        game.Wait(4f);
        Assert.Equal(SceneUI.Menu, game.SceneUI);
        Assert.Contains("\"game_start\"", game.Analytics);
    }

    [Fact]
    public void TutorialPlayedToItsRewardSavesThatItPassed()
    {
        var game = new Game();
        game.Wait(4f);
        // Twenty-six seconds of autoplay carry the tutorial to its win panel, which must also have
        // saved the pass flag and granted diamonds.
        game.Play(26f);
        Assert.Contains("WinSong: JustBe", game.Screen);
        Assert.True(game.Saved.passedtutorial);
        Assert.True(game.Saved.diamond > 0);
        Assert.Contains("\"tutorial_finish\"", game.Analytics);
        game.Do("click MenuWin");
        Assert.Equal(SceneUI.Menu, game.SceneUI);
    }

    [Fact]
    public void MenuListsTheServerCatalogueMergedWithSavedProgress()
    {
        // The score of 77 set on songList[1] must survive the merge with the server catalogue of 8
        // songs.
        var game = Game.Returning(u => u.songList[1].highScore = 77);
        game.Wait(4f);
        Assert.Contains("SongName: Energy Action Uplifting Pop", game.Screen);
        Assert.Equal(8, game.Saved.songList.Count);
        Assert.Equal(77, game.Saved.songList[1].highScore);

        // Offline, only locally held songs are listed, so no server title appears.
        game = Game.Returning(online: false);
        game.Wait(4f);
        Assert.Contains("SongName: For The Weekend", game.Screen);
        Assert.DoesNotContain("Energy Action", game.Screen);
    }

    [Fact]
    public void TabsAndLayersSwitchWhatTheMenuShows()
    {
        var game = Game.Returning();
        game.Wait(4f);
        game.Do("click Shopping");
        Assert.Contains("BarName: Classic", game.Screen);
        // Shown returns the matching active objects; while the shop is open the Ranking tab is
        // hidden.
        Assert.Empty(game.Shown("Ranking"));
        game.Do("click ShopBackgrounds");
        Assert.Contains("BackgroundName: Night Sky", game.Screen);
        Assert.DoesNotContain("BarName: Classic", game.Screen);
        game.Do("click ExitShop", "click Settings");
        Assert.Contains("SoundLabel: Sound", game.Screen);
        Assert.Single(game.Shown("Exit"));
        game.Do("click Exit");
        Assert.Contains("SongName: Just Be", game.Screen);
        Assert.Single(game.Shown("Shopping"));
    }

    [Fact]
    public void SettingsAreSavedAndReadBack()
    {
        var game = Game.Returning();
        game.Wait(4f);
        // Do runs its commands in order; a sensitivity of 0.5 is shown as 50.
        game.Do("click Settings", "slide SoundSlider 0", "slide MusicSlider 0", "slide SensitivitySlider 0.5");
        Assert.Contains("SensitivityValue: 50", game.Screen);
        // Restart relaunches on the same stored data, so the asserts below prove that the values
        // were persisted and read back, and that menu music stays silent.
        game = game.Restart();
        game.Wait(4f);
        Assert.False(GameSetting.Sound);
        Assert.False(GameSetting.Music);
        Assert.Equal(0.5f, GameSetting.Sensitivity);
        Assert.False(UIManager.Instance.source.isPlaying);
    }

    [Fact]
    public void TappingASongRowPlaysItsPreview()
    {
        var game = Game.Returning();
        game.Wait(4f);
        // The trailing number picks a row by 1-based position, as row 8 mapping to songList[7] in
        // the download test bears out.
        game.Do("click SongCell(Clone) 2");
        Assert.Equal("Accomplishments", UIManager.Instance.source.clip.name);
        Assert.True(UIManager.Instance.source.isPlaying);
        Assert.Contains("Play Demo: Accomplishments", game.Analytics);
    }

    [Fact]
    public void PlayingABuiltInSongCountsDownDropsTheChartAndScoresCatches()
    {
        var game = Game.Returning();
        game.Wait(4f);
        // After Play, the game scene opens within 2.1 seconds. The controller then stays paused
        // with no notes for 3 seconds, and 1.6 seconds later it is playing one note at half of
        // PassTutorialWidth.
        game.Do("click Play 2");
        game.Wait(2.1f);
        Assert.Equal(SceneUI.Game, game.SceneUI);
        game.Wait(3f);
        Assert.Equal(GameState.Pause, PianoController.Instance._gameState);
        Assert.Empty(Game.Notes);
        game.Wait(1.6f);
        Assert.Equal(GameState.Playing, PianoController.Instance._gameState);
        Assert.Single(Game.Notes);
        Assert.Equal(GameSetting.PassTutorialWidth / 2, Game.Notes[0].x);
        game.MoveBar(1.5f);
        Assert.Equal(1.5f, Game.Bar.x, 2);
        // After 8 seconds of autoplay the score passes 10, a PERFECT has shown, and every
        // remaining note lies between x 0.9 and 4.7.
        game.Play(8f);
        Assert.True(int.Parse(PianoController.Instance.txtScore.text) > 10);
        Assert.Contains("PERFECT", game.Screen);
        Assert.All(Game.Notes, n => Assert.InRange(n.x, 0.9f, 4.7f));
        // P toggles pause, and pausing also sets Time.timeScale to 0.
        game.Do("key P");
        Assert.Equal(GameState.Pause, PianoController.Instance._gameState);
        Assert.Equal(0f, Time.timeScale);
        game.Do("key P");
        Assert.Equal(GameState.Playing, PianoController.Instance._gameState);
    }

    [Fact]
    public void AMissOffersARewindByDiamondsOrVideoThenEndsTheRunWithTheBestScore()
    {
        // Twenty diamonds cover the first rewind, and a stored best of 5000 is above what this
        // short run reaches, so game over must show 5000.
        var game = Game.Returning(u => { u.diamond = 20; u.songList[1].highScore = 5000; });
        game.Wait(4f);
        game.Do("click Play 2");
        game.Wait(7f);
        game.Miss();
        // The rewind price doubles per miss: x5 the first time, x10 the second.
        Assert.Contains("RewindCash: x5", game.Screen);
        int diamonds = game.Saved.diamond;
        game.Do("click RewindByDiamonds");
        Assert.Equal(diamonds - 5, game.Saved.diamond);
        game.Wait(1.2f);
        Assert.Equal(GameState.Playing, PianoController.Instance._gameState);
        game.Miss();
        Assert.Contains("RewindCash: x10", game.Screen);
        // Paying with a video counts one rewarded ad in video_ads.
        game.Do("click RewindByAds");
        game.Wait(1.2f);
        Assert.Equal(GameState.Playing, PianoController.Instance._gameState);
        Assert.Equal(1, PlayerPrefs.GetInt("video_ads"));
        game.Miss();
        // Declining the third rewind ends the run, and the game-over panel is up 0.6 seconds
        // later.
        game.Do("click CloseRewind");
        game.Wait(0.6f);
        Assert.Contains("GameoverTitle: Game Over", game.Screen);
        Assert.Contains("GameoverBest: Best Score:5000", game.Screen);
    }

    [Fact]
    public void TheSongEndsInFasterLoopsThenAWinWithStarsRewardAndBestScore()
    {
        // With passedunlook set, 34 seconds of autoplay bring the run to a time scale of 1.25.
        var game = Game.Returning(u => u.passedunlook = true);
        game.Wait(4f);
        int before = game.Saved.diamond;
        game.Do("click Play 2");
        game.Wait(2.1f);
        game.Play(34f);
        Assert.Equal(1.25f, Time.timeScale);
        // A miss once the loop's last (20th) note is out, when the next loop is already due.
        FieldInfo index = typeof(PianoController).GetField("index", BindingFlags.Instance | BindingFlags.NonPublic);
        while ((int)index.GetValue(PianoController.Instance) < 20) game.Play(Commands.FrameTime);
        // Declining the rewind offered here must lead to the win panel, not to game over.
        game.Miss();
        game.Wait(6f);
        game.Do("click CloseRewind");
        Assert.Contains("WinTotalPerfect: Total Perfect:", game.Screen);
        // Once the win screen has settled, no notes are left, and the best shown equals the saved
        // best of songList[1].
        game.Wait(10f);
        Assert.Empty(Game.Notes);
        int best = game.Saved.songList[1].highScore;
        Assert.Contains("WinBest: Best Score:" + best, game.Screen);
        Assert.True(best > 40);
        int ratio = int.Parse(Regex.Match(game.Screen, @"WinPerfect: Perfect:(\d+) %").Groups[1].Value);
        Assert.True(ratio <= 100);
        // Stars from the perfect percentage: 80 or more gives 3, above 30 gives 2, above 1 gives
        // 1, else 0. For example, 50 earns 2 and 1 earns 0.
        int earned = ratio >= 80 ? 3 : ratio > 30 ? 2 : ratio > 1 ? 1 : 0;
        // Star i is lit exactly when i is below the earned count: with 2 stars, the first two are
        // lit and the third is dark.
        Assert.Equal(new[] { 0, 1, 2 }.Select(i => i < earned), PianoController.Instance.stars.Select(s => s.activeSelf));
        int diamonds = game.Saved.diamond;
        int reward = diamonds - before;
        // The diamonds gained since before Play index the table by stars; 2 stars must have paid
        // 20.
        Assert.Equal(new[] { 5, 10, 20, 45 }[earned], reward);
        // Doubling needs the network: offline the click pays nothing even after 1.1 seconds, and
        // online it pays the reward once more and hides the button.
        game.Do("network off", "click DoubleReward");
        game.Wait(1.1f);
        Assert.Equal(diamonds, game.Saved.diamond);
        game.Do("network on", "click DoubleReward");
        Assert.Equal(diamonds + reward, game.Saved.diamond);
        Assert.Empty(game.Shown("DoubleReward"));
    }

    [Fact]
    public void ARevivalAfterALoopsLastNotePlaysItsNotesAgainThenTheNextLoop()
    {
        // This is the win test's setup plus 20 diamonds, so the miss at the loop's end can be
        // rewound.
        var game = Game.Returning(u => { u.passedunlook = true; u.diamond = 20; });
        game.Wait(4f);
        game.Do("click Play 2");
        game.Wait(2.1f);
        game.Play(34f);
        FieldInfo index = typeof(PianoController).GetField("index", BindingFlags.Instance | BindingFlags.NonPublic);
        while ((int)index.GetValue(PianoController.Instance) < 20) game.Play(Commands.FrameTime);
        game.Miss();
        game.Do("click RewindByDiamonds");
        // last follows the private index from frame to frame; a drop in it marks the start of a
        // new loop.
        int last = (int)index.GetValue(PianoController.Instance), reached = last, loops = 0;
        bool fell = false;
        // The loop watches at least 10 seconds, and up to 30 while no wrap has happened; the first
        // wrap resets t, so 10 more seconds are watched after it.
        for (float t = 0; t < 10f || loops == 0 && t < 30f; t += Commands.FrameTime)
        {
            game.Play(Commands.FrameTime);
            int now = (int)index.GetValue(PianoController.Instance);
            if (now < last)
            {
                if (++loops == 1) t = 0;
                Assert.Equal(1.5f, Time.timeScale);
            }
            // Until the wrap, reached keeps the latest index, so the revived loop must replay its
            // notes up to 20 rather than skip on.
            if (loops == 0) reached = now;
            // fell records that notes of the next loop really appear; the whole time the win panel
            // must stay closed, and exactly one wrap may occur.
            fell |= loops > 0 && Game.Notes.Count > 0;
            last = now;
            Assert.False(PianoController.Instance.panelGamewin.activeSelf);
        }
        Assert.Equal(20, reached);
        Assert.Equal(1, loops);
        Assert.True(fell);
    }

    [Fact]
    public void ASongIsDownloadedFromItsRowAndFromPlay()
    {
        var game = Game.Returning();
        game.Wait(4f);
        // Row 8 downloads only its own song: songList[7] is marked, songList[0] is not, the chart
        // JSON lands in the data folder and the loading mark goes away.
        game.Do("click SongCell(Clone) 8");
        game.WaitUntil(() => game.Saved.songList[7].downloaded);
        Assert.False(game.Saved.songList[0].downloaded);
        Assert.True(File.Exists(Path.Combine(game.Data, "Data/Songs/Json/EnergyActionOpliftingPop.json")));
        Assert.Empty(game.Shown("LoadingMark"));

        game = Game.Returning();
        game.Wait(4f);
        // Play on a song not yet downloaded passes through the Downloading scene first; the saved
        // heart count is then 14, and notes fall within 6 seconds.
        game.Do("click Play 8");
        Assert.Equal(SceneUI.Downloading, game.SceneUI);
        game.WaitUntil(() => game.SceneUI == SceneUI.Game);
        Assert.Equal(14, game.Saved.heart);
        game.Wait(6f);
        Assert.NotEmpty(Game.Notes);
    }

    [Fact]
    public void HeartsRefillOverTimeWithACountdown()
    {
        // Hearts start at 13 with a 2-second wait each, and the next refill is due 1 second from
        // now.
        var game = Game.Returning(u => u.heart = 13);
        GameSetting.TimeWaitHeart = 2;
        DataManager.Instance.SaveHeartCounter(DateTime.Now.AddSeconds(1).ToString());
        game.Wait(4f);
        Assert.Contains("HeartTimer: 00:0", game.Screen);
        // The due time is a wall-clock DateTime, so the test sleeps in real time and then runs one
        // short frame for the game to notice.
        Thread.Sleep(1100);
        game.Wait(0.1f);
        Assert.Equal(14, game.Saved.heart);
        Assert.Contains("HeartTimer: 00:0", game.Screen);
        Thread.Sleep(2100);
        game.Wait(0.1f);
        // The second refill reaches the 15 cap, and the countdown is hidden.
        Assert.Contains("Heart: 15/15", game.Screen);
        Assert.DoesNotContain("HeartTimer", game.Screen);
    }

    [Fact]
    public void TheDailyRewardIsGrantedOncePerDay()
    {
        var game = Game.Returning();
        game.Wait(4f);
        // The day's first start pays 5 diamonds; claiming again from settings is refused and pays
        // nothing.
        Assert.Contains("NotifyText: Daily reward: +5 diamonds", game.Screen);
        Assert.Equal(5, game.Saved.diamond);
        game.Do("click Notify", "click Settings", "click SettingReward");
        Assert.Contains("come back tomorrow", game.Screen);
        Assert.Equal(5, game.Saved.diamond);
    }

    [Fact]
    public void LoginShowsTheWorldBoardAndTheFriendsBoard()
    {
        // PostScore puts a row on the world board before launch; the facebook argument gives the
        // login's id and name.
        Game.PostScore("Zed", 100000, 9001);
        var game = Game.Returning(facebook: "12345678:Alice");
        game.Wait(4f);
        game.Do("click Ranking", "click FacebookLogin");
        Assert.Equal("12345678", game.Saved.userID);
        Assert.Equal("Alice", game.Saved.userName);
        game.Wait(7f);
        Assert.Empty(game.Shown("FacebookLogin"));
        Assert.Contains("WorldCellName: Zed", game.Screen);
        Assert.Contains("FriendCellName: Alice", game.Screen);

        game = Game.Returning();
        game.Wait(4f);
        game.Do("click Ranking", "click FacebookLogin");
        game.Wait(7f);
        // Without a facebook answer the login button stays and no world rows are listed.
        Assert.Single(game.Shown("FacebookLogin"));
        Assert.Empty(game.Shown("WorldCell(Clone)"));
    }

    [Fact]
    public void AWinPostsTheSumOfBestsAndTheBoardShowsThePlayersPercentile()
    {
        foreach (var row in new[] { ("Ann", 900000), ("Bob", 800000), ("Cid", 2), ("Dee", 1) }) Game.PostScore(row.Item1, row.Item2, row.Item2);
        // Clearing passedtutorial makes the tutorial play first, and its win posts Eve's sum of
        // bests, between Bob's and Cid's rows.
        var game = Game.Returning(u => { u.passedtutorial = false; u.userID = "555555"; u.userName = "Eve"; u.songList[3].highScore = 100; });
        game.Wait(4f);
        game.Play(26f);
        game.Do("click MenuWin");
        game.Wait(7f);
        game.Do("click Ranking");
        string screen = game.Screen;
        Assert.True(screen.IndexOf("WorldCellName: Bob") < screen.IndexOf("WorldCellName: Eve"));
        Assert.True(screen.IndexOf("WorldCellName: Eve") < screen.IndexOf("WorldCellName: Cid"));
        Assert.Contains("WorldCellName: Eve\n  WorldCellScore: " + game.Saved.songList.Sum(s => s.highScore) + "\n", screen);
        int rank = LeaderboardRank("Eve", out int rows);
        // The percentile is 100 minus the truncated share of rank over rows: rank 3 of 5 rows
        // gives 100 - 60 = 40.
        Assert.Contains("You are " + (100 - (int)((float)rank / rows * 100f)) + "% best of the world", screen);
    }

    /// <summary>
    /// Reads the rank and the row count from the active world cells; First throws if the name has
    /// no row, which fails the test.
    /// </summary>
    static int LeaderboardRank(string name, out int rows)
    {
        var cells = Engine.All().Where(go => go.name == "WorldCell(Clone)" && go.activeInHierarchy).Select(go => go.GetComponent<WorldScoreDefine>()).ToList();
        rows = cells.Count;
        return cells.First(c => c.data.playerName == name)._no;
    }

    [Fact]
    public void ShareWritesAScreenshotAndSharesIt()
    {
        var game = Game.Returning();
        game.Wait(4f);
        game.Do("click Play 2");
        game.Wait(7f);
        game.Miss();
        game.Do("click CloseRewind");
        game.Wait(0.6f);
        // Sharing from game over writes screenshot.png to the data folder and logs a share event
        // naming the song.
        game.Do("click Share");
        byte[] png = File.ReadAllBytes(Path.Combine(game.Data, "screenshot.png"));
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4).ToArray());
        Assert.Contains(game.Analytics.Split('\n'), line => line.Contains("\"event\":\"share\"") && line.Contains("\"SongName\":\"Accomplishments\""));
    }

    [Fact]
    public void AdsShowABannerAnInterstitialBetweenGamesAndRewardedVideos()
    {
        var game = Game.Returning(u => u.passedunlook = true);
        game.Wait(4f);
        // The menu logs a banner impression; after a game over and 20 seconds, returning to the
        // menu shows one interstitial.
        Assert.Contains("bad_impression", game.Analytics);
        game.Do("click Play 2");
        game.Wait(7f);
        game.Miss();
        game.Do("click CloseRewind");
        game.Wait(20f);
        game.Do("click Menu");
        Assert.Contains("fad_impression", game.Analytics);
        Assert.Equal(1, PlayerPrefs.GetInt("full_ads"));
    }

    [Fact]
    public void AnalyticsEventsAreLoggedAndSessionsCounted()
    {
        var game = Game.Returning();
        game.Wait(4f);
        Assert.Equal(1, PlayerPrefs.GetInt("session"));
        Assert.Contains("\"loading\"", game.Analytics);
        // Losing focus and quitting stores Menu as the location, and the restart counts session 2.
        game.Do("focus off", "quit");
        Assert.Equal("Menu", PlayerPrefs.GetString("location"));
        game = game.Restart();
        game.Wait(1f);
        Assert.Equal(2, PlayerPrefs.GetInt("session"));
    }

    [Fact]
    public void TheGiftBarUnlocksAfterTheFirstSongAndBarsAreEquipedFromTheShop()
    {
        var game = Game.Returning();
        game.Wait(4f);
        game.Do("click Play 2");
        game.Wait(2.1f);
        // After 32 seconds the gift bar is equipped from the win panel, which unequips
        // BlockBar[0].
        game.Play(32f);
        game.Do("click EquipGift");
        Assert.True(game.SavedShop.BlockBar[2].equiped);
        Assert.False(game.SavedShop.BlockBar[0].equiped);
        Assert.Equal(8, game.Saved.songList.Count);
        Assert.Contains("WinBest", game.Screen);
        // Picking shop bar 1 re-equips BlockBar[0] and sets BarName to classic.
        game.Do("click MenuWin", "click Shopping", "click BarCell(Clone) 1");
        Assert.True(game.SavedShop.BlockBar[0].equiped);
        Assert.Equal("classic", GameSetting.BarName);
    }

    [Fact]
    public void RemoveAdsAndTheShopAreAnsweredUnpaid()
    {
        var game = Game.Returning();
        game.Wait(4f);
        game.Do("click Notify", "click Shopping");
        // The unpaid store shows no price and fails Remove Ads without setting removeads; the IAP
        // button still opens its panel and logs iap_impression.
        Assert.Contains("BarRemoveAdsPrice: Remove Ads  ---", game.Screen);
        game.Do("click RemoveAds");
        Assert.Contains("Purchase failed", game.Screen);
        Assert.False(game.Saved.removeads);
        game.Do("click ShopIAP1");
        Assert.Single(game.Shown("ShopIAPPanel"));
        Assert.Contains("iap_impression", game.Analytics);

        // The store's static answer is set to paid for one purchase and is reset in finally, so
        // later tests still see an unpaid store.
        UnityEngine.Purchasing.Store.AnswerPaidForTests(true);
        try
        {
            game.Do("click RemoveAds");
            Assert.True(game.Saved.removeads);
        }
        finally
        {
            UnityEngine.Purchasing.Store.AnswerPaidForTests(false);
        }
    }

    [Fact]
    public void TheParticleEffectsRun()
    {
        var game = Game.Returning();
        game.Wait(5f);
        Assert.NotEmpty(game.Shown("MenuParticle(Clone)"));
        // A touch spawns one click particle, which is gone within 1.1 seconds.
        game.Do("touch began 500 900");
        Assert.Single(game.Shown("ParClicked(Clone)"));
        game.Wait(1.1f);
        Assert.Empty(game.Shown("ParClicked(Clone)"));
        game.Do("click Play 2");
        game.Wait(7f);
        // Key A makes a PERFECT catch with fragments; then 200 frames of 0.05 seconds (10 seconds)
        // must show each of the other three effects at least once.
        game.Do("key A");
        game.Wait(0.1f);
        Assert.NotEmpty(game.Shown("ParPerfectFragment(Clone)"));
        bool square = false, explosion = false, collision = false;
        for (int i = 0; i < 200; i++)
        {
            game.Play(0.05f);
            square |= game.Shown("Square(Clone)").Any();
            explosion |= game.Shown("Explosion1(Clone)").Any();
            collision |= game.Shown("Collision1(Clone)").Any();
        }
        Assert.True(square && explosion && collision);
    }
}
