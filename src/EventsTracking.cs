/*
 * Logs named analytics events through Firebase Analytics and keeps a few user properties in
 * PlayerPrefs. Those properties are a session counter raised at Start, the last scene name saved
 * on focus loss or quit, and accumulated play and total minutes. Most Send_ methods forward their
 * arguments unchanged as event parameters. Send_user_properties and Send_Session read the stored
 * values instead. Total time grows on each focus loss, measured from t_start, which is stamped at
 * Start and again whenever focus returns.
 */
using UnityEngine;
using System;
using Firebase.Analytics;

public class EventsTracking : Singleton<EventsTracking>
{
    int UID;
    int Session;
    string Location;
    float PlayTime;
    float TotalTime;

    //Songs, Blockar, Background
    int SongBuy;
    int BlockBarBuy;
    int BackgroundBuy;


    /// <summary>
    /// t_start marks the beginning of the current focused stretch, and t_end is stamped when focus
    /// is lost.
    /// </summary>
    DateTime t_start, t_end;

    void Start()
    {
        SessionChecker();

        t_start = System.DateTime.Now;
    }

    public void Send_rad_impression(int session, string location, string reward)
    {
        // Callers supply only the values. The event name and parameter keys are fixed strings, so
        // reports group events by exactly these spellings.
        FirebaseAnalytics.LogEvent("rad_impression", new Parameter("Session", session),
                                                     new Parameter("Location", location),
                                                     new Parameter("Reward", reward));
    }

    public void Send_rad_click(int session, string location, string reward)
    {
        FirebaseAnalytics.LogEvent("rad_click", new Parameter("Session", session),
                                                new Parameter("Location", location),
                                                new Parameter("Reward", reward));
    }

    public void Send_fad_impression(int session, string location)
    {
        FirebaseAnalytics.LogEvent("fad_impression", new Parameter("Session", session),
                                                     new Parameter("Location", location));
    }

    public void Send_fad_click(int session, string location)
    {
        FirebaseAnalytics.LogEvent("fad_click", new Parameter("Session", session),
                                                new Parameter("Location", location));
    }

    public void Send_bad_impression(int session, string location)
    {
        FirebaseAnalytics.LogEvent("bad_impression", new Parameter("Session", session),
                                                     new Parameter("Location", location));
    }

    public void Send_bad_click(int session, string location)
    {
        FirebaseAnalytics.LogEvent("bad_click", new Parameter("Session", session),
                                                new Parameter("Location", location));
    }

    public void Send_iap_impression(int session)
    {
        FirebaseAnalytics.LogEvent("iap_impression", new Parameter("Session", session));
    }

    public void Send_iap_click(int session, string pack_name, string pack_id, string price)
    {
        FirebaseAnalytics.LogEvent("iap_click", new Parameter("Session", session),
                                                new Parameter("PackName", pack_name),
                                                new Parameter("PackID", pack_id),
                                                new Parameter("Price", price));
    }

    public void Send_song_start(int session, string location, string songname, int songid, string songtype)
    {
        FirebaseAnalytics.LogEvent("song_start", new Parameter("Session", session),
                                                 new Parameter("Location", location),
                                                 new Parameter("SongName", songname),
                                                 new Parameter("SongID", songid),
                                                 new Parameter("SongType", songtype));
    }

    public void Send_song_failed(int session, string song_name, int song_id, string song_type, float song_time)
    {
        // Logged under the event name "song_fail". SongTime is sent as a float in whatever unit
        // the caller passes.
        FirebaseAnalytics.LogEvent("song_fail", new Parameter("Session", session),
                                                new Parameter("SongName", song_name),
                                                new Parameter("SongID", song_id),
                                                new Parameter("SongType", song_type),
                                                new Parameter("SongTime", song_time));

    }

    public void Send_song_end(int session, string songname, int songid, string songtype)
    {
        FirebaseAnalytics.LogEvent("song_end", new Parameter("Session", session),
                                               new Parameter("SongName", songname),
                                               new Parameter("SongID", songid),
                                               new Parameter("SongType", songtype));
    }

    public void Send_share(int Session, string Location, string app, string songname, int songid, string songtype)
    {
        FirebaseAnalytics.LogEvent("share", new Parameter("Session", Session),
                                            new Parameter("Location", Location),
                                            new Parameter("App", app),
                                            new Parameter("SongName", songname),
                                            new Parameter("SongID", songid),
                                            new Parameter("SongType", songtype));
    }

    public void Send_item_buy(int session, string location, string type, string id)
    {
        FirebaseAnalytics.LogEvent("item_buy", new Parameter("Session", session),
                                               new Parameter("Location", location),
                                               new Parameter("Type", type),
                                               new Parameter("ID", id));
    }



    //Send user properties

    #region Send user properties
    public void Send_user_properties()
    {
        string uid = GetUserID();
        int session = GetSession();
        string location = GetLocation();

        float playtime = GetPlayTime();
        float totaltime = GetTotalTime();

        int song_ads = GetSongAds();
        int blockbar_ads = GetBlockbarAds();
        int background_ads = GetBackgroundAds();

        // The value stored under the uid key is sent as "Google Ads ID". Song, block bar and
        // background counts go out as SongsBuy, BlockbarsBuy and BackgroundsBuy.
        FirebaseAnalytics.LogEvent("user_properties",
                                   new Parameter("Google Ads ID", uid),
                                   new Parameter("Session", session),
                                   new Parameter("Location", location),
                                   new Parameter("PlayTime", playtime),
                                   new Parameter("TotalTime", totaltime),
                                   new Parameter("SongsBuy", song_ads),
                                   new Parameter("BlockbarsBuy", blockbar_ads),
                                   new Parameter("BackgroundsBuy", background_ads));
    }

    public string GetUserID()
    {
        // PlayerPrefs returns an empty string or 0 for a key that was never set, so a fresh
        // install reports an empty id until something stores one.
        return PlayerPrefs.GetString(UserProperties.uid);
    }

    public int GetSession()
    {
        return PlayerPrefs.GetInt(UserProperties.session);
    }

    public string GetLocation()
    {
        // Falls back to "MainMenu" when no scene name has been saved yet, for example on the first
        // run.
        return string.IsNullOrEmpty(PlayerPrefs.GetString(UserProperties.location)) ? "MainMenu" : PlayerPrefs.GetString(UserProperties.location);
    }

    public void SetPlayTime(float ptime)
    {
        // Adds the absolute value, so even a negative argument increases the total. Passing -2.5
        // to a stored 10 gives 12.5.
        PlayerPrefs.SetFloat(UserProperties.play_time, PlayerPrefs.GetFloat(UserProperties.play_time) + Mathf.Abs(ptime));
    }

    public float GetPlayTime()
    {
        return PlayerPrefs.GetFloat(UserProperties.play_time);
    }

    public void SetTotalTime(float ttime)
    {
        PlayerPrefs.SetFloat(UserProperties.total_time, PlayerPrefs.GetFloat(UserProperties.total_time) + Mathf.Abs(ttime));
    }

    public float GetTotalTime()
    {
        return PlayerPrefs.GetFloat(UserProperties.total_time);
    }

    /// <summary>
    /// Counts song entries that are both bought and have ads above zero. The block bar and
    /// background counters below apply the same test to the shop lists.
    /// </summary>
    public int GetSongAds()
    {
        int count = 0;
        var song_list = Singleton<DataManager>.Instance._UserData.songList;
        for (int i = 0; i < song_list.Count; i++)
        {
            if (song_list[i].ads > 0 && song_list[i].bought)
                count++;
        }

        return count;
    }

    public int GetBlockbarAds()
    {
        int count = 0;
        ShopData shopData = Singleton<DataManager>.Instance._ShopData;
        var blockbar_list = shopData.BlockBar;

        for (int i = 0; i < blockbar_list.Count; i++)
        {
            if (blockbar_list[i].ads > 0 && blockbar_list[i].bought)
                count++;
        }

        return count;
    }

    public int GetBackgroundAds()
    {
        int count = 0;
        ShopData shopData = Singleton<DataManager>.Instance._ShopData;
        var bg_list = shopData.Background;

        for (int i = 0; i < bg_list.Count; i++)
        {
            if (bg_list[i].ads > 0 && bg_list[i].bought)
                count++;
        }

        return count;
    }

    #endregion

    //Session
    public void Send_Session()
    {
        int session = GetSession();
        string session_name = "SessionInfo";
        // CurrentRegion comes from the device's region settings, not its position. ToString gives
        // the region's name code.
        string country = System.Globalization.RegionInfo.CurrentRegion.ToString();
        // Duration is the total minutes accumulated across every session so far, not the length of
        // this session.
        float duration = GetTotalTime();
        string start_time = DateTime.Now.ToLongDateString();
        float playtime = GetPlayTime();

        FirebaseAnalytics.LogEvent(session_name, new Parameter("Session", session),
                                                 new Parameter("Country", country),
                                                 new Parameter("StartTime", start_time),
                                                 new Parameter("Duration", duration),
                                                 new Parameter("PlayTime", playtime));
    }

    void OnApplicationQuit()
    {
        // Saves the scene enum's name so that GetLocation in a later session reports where the
        // user left.
        PlayerPrefs.SetString(UserProperties.location, Singleton<GameController>.Instance._SceneUI.ToString());
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // On focus loss, the location is saved and the focused stretch is added to total time. On
        // regaining focus, only the start stamp is reset.
        if (!hasFocus)
        {
            PlayerPrefs.SetString(UserProperties.location, Singleton<GameController>.Instance._SceneUI.ToString());
            t_end = System.DateTime.Now;
            // The whole span in minutes, hours included: 1 h 5 min adds 65, 30 s adds 0.5. t_start
            // restarts when focus comes back, so each focus loss counts only its own stretch.
            float duration = (float)(t_end - t_start).TotalMinutes;
            SetTotalTime(duration);
        }
        else
        {
            t_start = System.DateTime.Now;
        }
    }

    void OnApplicationPause()
    {

    }

    void OnActionPhase()
    {
        if (Singleton<GameController>.Instance._SceneUI.Equals(SceneUI.Game))
        {
            
        }
    }

    void OnQuitActionPhase()
    {
        if(!Singleton<GameController>.Instance._SceneUI.Equals(SceneUI.Game))
        {
            
        }
    }

    void SessionChecker()
    {
        int session = 0;
        // With the key string as declared, a first launch reads 0 and stores 1. Each later Start
        // adds one to the stored count.
        if (UserProperties.session != null)
            session = PlayerPrefs.GetInt(UserProperties.session);
        session++;
        PlayerPrefs.SetInt(UserProperties.session, session);
    }
}

/// <summary>
/// Holds the PlayerPrefs key names shared by the getters and setters above. Changing a value leaves
/// data saved under the old key unread.
/// </summary>
[Serializable]
public static class UserProperties
{
    public static string uid = "uid";
    public static string session = "session";
    public static string location = "location";
    public static string play_time = "play_time";
    public static string total_time = "total_time";
    public static string song_buy = "song_buy";
    public static string blockbar_buy = "blockbar_buy";
    public static string background_buy = "background_buy";
}
