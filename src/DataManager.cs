using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Loads and saves the user and shop data in persistentDataPath (defaults from Resources on the
/// first run), fetches the server catalogue when online, refills hearts over time and grants the
/// daily reward.
/// </summary>
public class DataManager : Singleton<DataManager>
{
    public UserData _UserData;
    public ShopData _ShopData;
    public SongListSrvs songListSrvs;
    public Scene _Scene;

    public string UserDataFile = "UserData.json";
    public string ShopDataFile = "ShopData.json";

    [Header("Daily Reward")]
    public int DailyRewardDiamond = 5;

    // PlayerPrefs keys: when the next heart is due, and the day of the last daily reward.
    const string HeartCounterKey = "HeartCounter";
    const string DailyRewardKey = "DailyReward";

    void Awake()
    {
        _UserData = LoadData<UserData>(UserDataFile, "Data/UserData");
        _ShopData = LoadData<ShopData>(ShopDataFile, "Data/ShopData");
    }

    void Start()
    {
        Singleton<UIManager>.Instance.ShowListBar(_ShopData.BlockBar);
        Singleton<UIManager>.Instance.ShowListBackground(_ShopData.Background);
        Singleton<UIManager>.Instance.RefreshUI(_UserData);
        songListSrvs = new SongListSrvs { SongList = new System.Collections.Generic.List<SongJsonSrv>() };
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // An unreachable server leaves the empty catalogue, so the menu shows the saved list.
            try
            {
                songListSrvs = Singleton<AWSController>.Instance.GetSongListSrv();
            }
            catch (Exception e)
            {
                Debug.LogWarning("song list: " + e.Message);
            }
        }
    }

    T LoadData<T>(string file, string defaults)
    {
        string path = Path.Combine(Application.persistentDataPath, file);
        string json = File.Exists(path) ? File.ReadAllText(path) : Resources.Load<TextAsset>(defaults).text;
        return JsonConvert.DeserializeObject<T>(json);
    }

    public void SaveData(object obj, string file)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(Path.Combine(Application.persistentDataPath, file), JsonConvert.SerializeObject(obj, Formatting.Indented));
    }

    public void SaveHeartCounter(string due)
    {
        PlayerPrefs.SetString(HeartCounterKey, due);
    }

    /// <summary>
    /// Below the cap, one refill of AddHearByTime falls due every TimeWaitHeart seconds; the time
    /// left is shown until the hearts are full.
    /// </summary>
    void Update()
    {
        if (_UserData.heart >= GameSetting.MaximumHeart)
        {
            Singleton<UIManager>.Instance.HideHeartTimer();
            return;
        }
        DateTime due;
        if (!DateTime.TryParse(PlayerPrefs.GetString(HeartCounterKey), out due))
        {
            due = DateTime.Now.AddSeconds(GameSetting.TimeWaitHeart);
            SaveHeartCounter(due.ToString());
        }
        if (DateTime.Now >= due)
        {
            _UserData.heart = Mathf.Min(_UserData.heart + GameSetting.AddHearByTime, GameSetting.MaximumHeart);
            SaveHeartCounter(due.AddSeconds(GameSetting.TimeWaitHeart).ToString());
            SaveData(_UserData, UserDataFile);
            Singleton<UIManager>.Instance.RefreshUI(_UserData);
        }
        else
        {
            TimeSpan left = due - DateTime.Now;
            Singleton<UIManager>.Instance.SetHeartTimer(string.Format("{0:00}:{1:00}", (int)left.TotalMinutes, left.Seconds));
        }
    }

    /// <summary>
    /// The first call of a calendar day grants the reward; from the settings button a second call
    /// that day only says it was taken.
    /// </summary>
    public void GetDailyRewardData()
    {
        string today = DateTime.Now.ToString("yyyy-MM-dd");
        if (!PlayerPrefs.GetString(DailyRewardKey).Equals(today))
        {
            PlayerPrefs.SetString(DailyRewardKey, today);
            _UserData.diamond += DailyRewardDiamond;
            SaveData(_UserData, UserDataFile);
            Singleton<UIManager>.Instance.RefreshUI(_UserData);
            Singleton<UIManager>.Instance.ShowNotify("Daily reward: +" + DailyRewardDiamond + " diamonds", NotifyType.TapToHide);
        }
        else if (GameSetting.OpenRewardSetting)
        {
            Singleton<UIManager>.Instance.ShowNotify("You have taken today's reward, come back tomorrow", NotifyType.AutoHide);
        }
        GameSetting.OpenRewardSetting = false;
    }

    public void ShowIAPShop()
    {
        Singleton<ShopIAPController>.Instance.ShowIAPShop(_UserData);
    }

    public void HandleEquipedClicked(int index)
    {
        for (int i = 0; i < _ShopData.BlockBar.Count; i++)
        {
            _ShopData.BlockBar[i].equiped = i == index;
        }
        SaveData(_ShopData, ShopDataFile);
        Singleton<UIManager>.Instance.ShowListBar(_ShopData.BlockBar);
    }
}
