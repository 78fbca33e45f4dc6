/*
 * Checks the rules behind the jobs by calling game methods directly, changing GameSetting statics
 * and singleton fields, or pointing requests at failing sources. InGame brings a returning player
 * into the game scene of song 2, and most tests start there. The download test holds a loopback
 * listener that never answers on its own, so requests stall until the test replies or they time
 * out; it is stopped in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the jobs rest on.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// The callback and online flag pass through to Game.Returning; the helper asserts that the
    /// game scene opened within 2.1 seconds of Play.
    /// </summary>
    static Game InGame(Action<UserData> change = null, bool online = true)
    {
        var game = Game.Returning(change, online);
        game.Wait(4f);
        game.Do("click Play 2");
        game.Wait(2.1f);
        Assert.Equal(SceneUI.Game, game.SceneUI);
        return game;
    }

    [Fact]
    public void PerfectsBuildACombo_AGapResetsIt_AGoodScoresOne()
    {
        var game = InGame();
        PianoController piano = PianoController.Instance;
        Vector3 at = new Vector3(2.7f, -2.7f);
        // Each entry holds the expected score, then the status text: the fourth perfect keeps 9
        // with an X1 tag, and the fifth jumps to 15 with X2.
        string[] expected = { "3 PERFECT", "6 PERFECT", "9 PERFECT", "9 PERFECT X1", "15 PERFECT X2" };
        for (int i = 1; i <= 5; i++)
        {
            piano.OnPerfectChange(NodeType.Normal, at, i, 1);
            game.Wait(0.02f);
            // The text before the first space is the score, and the rest is the status.
            Assert.Contains("Score: " + expected[i - 1].Split(' ')[0] + "\n", game.Screen);
            Assert.Contains("StatusText(Clone): " + expected[i - 1].Substring(expected[i - 1].IndexOf(' ') + 1) + "\n", game.Screen);
        }
        // Skipping from 5 to 7 leaves the score at 15, and 8 right after adds 3 to make 18.
        piano.OnPerfectChange(NodeType.Normal, at, 7, 1);
        Assert.Equal("15", piano.txtScore.text);
        piano.OnPerfectChange(NodeType.Normal, at, 8, 1);
        Assert.Equal("18", piano.txtScore.text);
        // OnScoreChange scores a GOOD worth 1 point.
        piano.OnScoreChange(NodeType.Normal, at, 1);
        game.Wait(0.02f);
        Assert.Equal("19", piano.txtScore.text);
        Assert.Contains("StatusText(Clone): GOOD\n", game.Screen);
    }

    [Fact]
    public void WinRewardsFollowTheTableAndARunWithoutStarsGetsTheSmallest()
    {
        var game = InGame();
        // Run by run: 20 perfects pay 45, none pay 5, 10 pay 15, and none with Gift set also pay
        // 15.
        int[] perfects = { 20, 0, 10, 0 };
        int[] rewards = { 45, 5, 15, 15 };
        for (int run = 0; run < 4; run++)
        {
            if (run > 0)
            {
                // Replaying from the win panel gives each later Gamewin call a new run.
                game.Do("click ReplayWin");
            }
            int before = DataManager.Instance._UserData.diamond;
            GameSetting.PerfectInNornamMode = perfects[run];
            GameSetting.Gift = run == 3;
            PianoController.Instance.Gamewin();
            Assert.Equal(before + rewards[run], game.Saved.diamond);
        }
    }

    [Fact]
    public void TooFewDiamondsForARewindEndTheRun()
    {
        var game = InGame();
        // A price of 100 is more than the player holds, so the rewind is refused with a notice,
        // and game over follows with the 5 diamonds untouched.
        GameSetting.RewindCashValue = 100;
        game.Wait(1.5f);
        game.Miss();
        game.Do("click RewindByDiamonds");
        Assert.Contains("GameNotifyText: You are not enough diamond", game.Screen);
        game.Wait(1.6f);
        Assert.Contains("GameoverTitle: Game Over", game.Screen);
        Assert.Equal(5, game.Saved.diamond);
    }

    [Fact]
    public void OfflineADownloadOrAVideoIsRefusedWithANotice()
    {
        // The added 8th saved song gives the offline menu a row 8 that is not downloaded.
        Action<UserData> saved = u => u.songList.Add(new SongJson { index = 7, song = "EnergyActionOpliftingPop", displayName = "Energy" });
        var game = Game.Returning(saved, online: false);
        game.Wait(4f);
        game.Do("click Notify", "click Play 8");
        // Offline, Play stays in the menu with a notice, and tapping the row writes no MP3.
        Assert.Contains("NotifyText: You need internet connection", game.Screen);
        Assert.Equal(SceneUI.Menu, game.SceneUI);
        game.Do("click Notify", "click SongCell(Clone) 8");
        Assert.Contains("NotifyText: Please Check Your Internet Connection", game.Screen);
        Assert.False(File.Exists(Path.Combine(game.Data, "Data/Songs/MP3/EnergyActionOpliftingPop.mp3")));

        game = InGame(online: false);
        game.Wait(1.5f);
        game.Miss();
        // A video rewind offline is refused and counts no video.
        game.Do("click RewindByAds");
        Assert.Contains("GameNotifyText: Please checking your internet connection", game.Screen);
        Assert.Equal(0, PlayerPrefs.GetInt("video_ads"));
    }

    [Fact]
    public void AFailedATimedOutOrAnInterruptedDownloadEndsInTheMenuWithTheSongUnmarked()
    {
        // The server holds no song of this name, so the default URL answers not found.
        Action<UserData> saved = u => u.songList.Add(new SongJson { index = 7, song = "Missing", displayName = "Missing" });
        var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        silent.Start();
        try
        {
            foreach (string failure in new[] { "not found", "network off", "time out" })
            {
                var game = Game.Returning(saved, online: false);
                game.Wait(4f);
                AWSController aws = AWSController.Instance;
                // The other two cases point the download at the silent listener, and time out also
                // cuts the limit to 2 seconds.
                if (failure != "not found") aws.AWSSongURL = "http://127.0.0.1:" + ((System.Net.IPEndPoint)silent.LocalEndpoint).Port + "/";
                if (failure == "time out") aws.timeOut = 2f;
                game.Do("click Notify", "network on", "click Play 8");
                Assert.Equal(SceneUI.Downloading, game.SceneUI);
                // Cutting the network mid-download must also return to the menu with the error
                // notice.
                if (failure == "network off") game.Do("network off");
                game.WaitUntil(() => game.SceneUI == SceneUI.Menu);
                Assert.Contains("NotifyText: Error, Try Again Later", game.Screen);
                if (failure == "network off")
                {
                    // The stalled requests are now answered with empty 200 responses; once both
                    // download flags clear, the late answers must not leave the menu.
                    byte[] empty = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\n\r\n");
                    while (silent.Pending())
                        using (var answer = silent.AcceptSocket()) answer.Send(empty, 0, empty.Length, System.Net.Sockets.SocketFlags.None, out _);
                    game.WaitUntil(() => !aws.downloadingMp3 && !aws.downloadingJson);
                    game.Wait(0.1f);
                    Assert.Equal(SceneUI.Menu, game.SceneUI);
                }
                Assert.False(game.Saved.songList[7].downloaded);
            }
        }
        finally
        {
            silent.Stop();
        }
    }

    [Fact]
    public void AShorterServerListDropsOldSongsAndAnEqualOneSavesNothing()
    {
        var game = Game.Returning(u =>
        {
            // Nine saved songs against the server's 8: OldSong must be dropped, and the 33 on
            // songList[2] kept.
            u.songList.Add(new SongJson { index = 7, song = "EnergyActionOpliftingPop", displayName = "Energy" });
            u.songList.Add(new SongJson { index = 8, song = "OldSong", displayName = "Old Song" });
            u.songList[2].highScore = 33;
        });
        game.Wait(4f);
        Assert.Equal(8, game.Saved.songList.Count);
        Assert.DoesNotContain(game.Saved.songList, s => s.song == "OldSong");
        Assert.Equal(33, game.Saved.songList[2].highScore);

        // After the relaunch the lists are equal, so UserData.json must stay byte-identical.
        string file = Path.Combine(game.Data, "UserData.json");
        string saved = File.ReadAllText(file);
        game = game.Restart();
        game.Wait(4f);
        Assert.Equal(saved, File.ReadAllText(file));
        Assert.Equal(8, game.Shown("SongCell(Clone)").Count());
    }

    [Fact]
    public void ANoteFallsToTheBarInTheSameTimeAtThirtyAndSixtyFramesASecond()
    {
        // Times a note's fall from FreeFallHeight to the bar at y -2.7 at 60 and at 30 steps a
        // second; the two times must agree within 0.05 seconds.
        float[] fall = new float[2];
        float[] steps = { 1f / 60f, 1f / 30f };
        for (int i = 0; i < 2; i++)
        {
            InGame();
            // The test steps until the first Node-tagged note appears and then until it drops
            // below FreeFallHeight.
            GameObject note;
            while ((note = GameObject.FindGameObjectsWithTag("Node").FirstOrDefault()) == null) Engine.Step(steps[i]);
            while (note.transform.position.y >= GameSetting.FreeFallHeight) Engine.Step(steps[i]);
            // From there it adds up time until the note is deactivated or reaches the bar.
            for (; note.activeSelf && note.transform.position.y > -2.7f; fall[i] += steps[i]) Engine.Step(steps[i]);
        }
        Assert.InRange(fall[1] - fall[0], -0.05f, 0.05f);
    }

    [Fact]
    public void ThePoolHandsOutItsOnlyFreeNoteWithoutGrowing()
    {
        var game = Game.Returning();
        game.Wait(4f);
        var notes = ObjectPooler.Instance.GetAllPooledObjects(0);
        int size = notes.Count;
        GameObject last = null;
        // Every pooled note is taken and activated; deactivating the last leaves it as the only
        // free one, so the next request must return it with the size unchanged.
        for (int i = 0; i < size; i++)
        {
            last = ObjectPooler.Instance.GetPooledObject(0);
            last.SetActive(true);
        }
        last.SetActive(false);
        Assert.Same(last, ObjectPooler.Instance.GetPooledObject(0));
        Assert.Equal(size, notes.Count);
    }

    [Fact]
    public void TheBoardIsParsedWithBadFieldsAsZeroAndSortedBestFirst()
    {
        string dir = Path.Combine(Game.Root, "board");
        Directory.CreateDirectory(Path.Combine(dir, "pipe"));
        // Rows are name|score|id: Bad has non-numeric fields and Cid has none, so both read as 0
        // and sort after Dee at 70 and Ann at 50.
        File.WriteAllText(Path.Combine(dir, "pipe", "20"), "Ann|50|111\nBad|x|y\nCid\nDee|70|555555\n");
        var game = Game.Returning(u => u.userID = "555555");
        // The board is read from this folder instead of the web service.
        DreamloController.Instance.dreamloWebserviceURL = "file://" + dir + "/";
        game.Wait(7f);
        var rows = DreamloController.Instance.WorldLB;
        Assert.Equal(new[] { "Dee", "Ann", "Bad", "Cid" }, rows.Select(r => r.playerName));
        Assert.Equal(new[] { 70, 50, 0, 0 }, rows.Select(r => r.score));
        Assert.Equal(0, rows[2].id);
        game.Do("click Notify", "click Ranking");
        // Dee carries the player's id and is first of 4 rows: 100 - 25 = 75.
        Assert.Contains("PlayerPositionText: You are 75% best of the world", game.Screen);
    }

    [Fact]
    public void EachLossOfFocusCountsOnlyItsOwnTime()
    {
        var game = Game.Returning();
        game.Wait(4f);
        FieldInfo start = typeof(EventsTracking).GetField("t_start", BindingFlags.Instance | BindingFlags.NonPublic);
        // Backdating the private start time by 2.5 minutes makes the first loss of focus count 2.5
        // minutes.
        start.SetValue(EventsTracking.Instance, DateTime.Now.AddMinutes(-2.5));
        game.Do("focus off");
        Assert.Equal(2.5, EventsTracking.Instance.GetTotalTime(), 2);
        // A loss right after regaining focus adds almost nothing, so the total stays 2.5.
        game.Do("focus on", "focus off");
        Assert.Equal(2.5, EventsTracking.Instance.GetTotalTime(), 2);
    }

    [Fact]
    public void InterstitialsWaitTheirInterval()
    {
        var game = Game.Returning();
        // At 10 seconds no interstitial counts; after 31 seconds one does, and an immediate second
        // call does not.
        game.Wait(10f);
        Evvezo.Utils.AdsService.Instance.ShowInterstitialAds();
        Assert.Equal(0, PlayerPrefs.GetInt("full_ads"));
        game.Wait(21f);
        Evvezo.Utils.AdsService.Instance.ShowInterstitialAds();
        Evvezo.Utils.AdsService.Instance.ShowInterstitialAds();
        Assert.Equal(1, PlayerPrefs.GetInt("full_ads"));
    }
}
