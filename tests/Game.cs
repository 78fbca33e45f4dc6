using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Facebook.Unity;
using Host;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One start of the game as host/ makes it: the same scene, a fresh data folder, the server
/// stand-in on a free loopback port, and the player's input through the host's commands.
/// </summary>
public class Game
{
    static Server server;
    public static string Url;
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "game-tests");
    public readonly string Data;
    readonly Commands input = new Commands { Paced = false };

    // GameSetting as the process starts; each start of the game begins from it.
    static readonly Dictionary<System.Reflection.FieldInfo, object> settings = typeof(GameSetting).GetFields().ToDictionary(f => f, f => f.GetValue(null));

    static Game()
    {
        if (Directory.Exists(Root)) Directory.Delete(Root, true);
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new Server(port, Path.Combine(AppContext.BaseDirectory, "www"));
        server.Start();
        Url = "http://127.0.0.1:" + port + "/";
    }

    public Game(string data = null, bool online = true, string facebook = null, Action<Game> before = null)
    {
        Data = data ?? Path.Combine(Root, Guid.NewGuid().ToString("N"));
        Engine.Reset();
        Engine.Log = TextWriter.Null;
        Engine.PersistentDataPath = Data;
        Engine.Reachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        foreach (var setting in settings) setting.Key.SetValue(null, setting.Value);
        FB.DeviceAccount = facebook;
        before?.Invoke(this);
        Host.Scene.Build(Url);
    }

    /// <summary>A returning player: saved data with the tutorial passed, changed as the test needs.</summary>
    public static Game Returning(Action<UserData> change = null, bool online = true, string facebook = null)
    {
        return new Game(online: online, facebook: facebook, before: g =>
        {
            var user = JsonConvert.DeserializeObject<UserData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Data/UserData.json")));
            user.passedtutorial = true;
            change?.Invoke(user);
            Directory.CreateDirectory(g.Data);
            File.WriteAllText(Path.Combine(g.Data, "UserData.json"), JsonConvert.SerializeObject(user));
        });
    }

    public Game Restart()
    {
        return new Game(Data, Engine.Reachability != NetworkReachability.NotReachable);
    }

    public void Do(params string[] lines)
    {
        foreach (string line in lines) input.Execute(line);
    }

    public void Wait(float seconds)
    {
        input.Wait(seconds);
    }

    /// <summary>Runs frames until the condition holds, giving background downloads real time.</summary>
    public void WaitUntil(Func<bool> done, float seconds = 30f)
    {
        for (float t = 0; t < seconds && !done(); t += Commands.FrameTime)
        {
            input.Wait(Commands.FrameTime);
            Thread.Sleep(1);
        }
        Assert.True(done());
    }

    public string Screen
    {
        get { return Commands.Show(); }
    }

    public SceneUI SceneUI
    {
        get { return GameController.Instance._SceneUI; }
    }

    public UserData Saved
    {
        get { return JsonConvert.DeserializeObject<UserData>(File.ReadAllText(Path.Combine(Data, "UserData.json"))); }
    }

    public ShopData SavedShop
    {
        get { return JsonConvert.DeserializeObject<ShopData>(File.ReadAllText(Path.Combine(Data, "ShopData.json"))); }
    }

    public string Analytics
    {
        get { return File.Exists(Path.Combine(Data, "analytics.log")) ? File.ReadAllText(Path.Combine(Data, "analytics.log")) : ""; }
    }

    public IEnumerable<GameObject> Shown(string name)
    {
        return Engine.All().Where(go => go.name == name && Commands.Shown(go.transform));
    }

    public static Vector3 Bar
    {
        get { return Engine.All().First(go => go.name == "BlockBar").transform.position; }
    }

    public static List<Vector3> Notes
    {
        get { return GameObject.FindGameObjectsWithTag("Node").Select(n => n.transform.position).ToList(); }
    }

    /// <summary>Drags the bar so that it stands at x, as a finger would.</summary>
    public void MoveBar(float x)
    {
        float s = GameSetting.Sensitivity;
        float cur = (x + 2.7f * s) / (1 + s);
        Do("drag 540 " + (540f + (cur - Bar.x) * Screen_PixelsPerUnit).ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    const float Screen_PixelsPerUnit = 192f;

    /// <summary>Plays for the given seconds, the bar under the next note (or away from it, to miss).</summary>
    public void Play(float seconds, bool miss = false)
    {
        for (float t = 0; t < seconds; t += Commands.FrameTime)
        {
            var next = Notes.Where(n => n.y > -2.7f && n.y < 4f).OrderBy(n => n.y).ToList();
            if (next.Count > 0)
            {
                float target = miss ? (next[0].x > Camera.main.transform.position.x ? next[0].x - 1.8f : next[0].x + 1.8f) : next[0].x;
                if (Math.Abs(target - Bar.x) > 0.05f) MoveBar(target);
            }
            input.Wait(Commands.FrameTime);
        }
    }

    /// <summary>Misses the next note and waits for the rewind panel.</summary>
    public void Miss()
    {
        for (int i = 0; i < 1200 && !PianoController.Instance.panelRewind.activeSelf; i++) Play(Commands.FrameTime, true);
        Assert.True(PianoController.Instance.panelRewind.activeSelf);
    }

    public static void PostScore(string name, int score, long id)
    {
        using (var http = new HttpClient())
            http.GetStringAsync(Url + "lb/code/add-pipe/" + name + "/" + score + "/" + id).Wait();
    }
}
