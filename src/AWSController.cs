/*
 * Fetches a song's audio file and its JSON data into persistent storage, plays a downloaded song
 * as a preview, and reads catalogue JSON from fixed URLs. Either DownloadSongnData overload starts
 * two WebClient transfers. Their callbacks only set the shared flags, the progress value, and the
 * timer when a transfer errors. Update polls that state each frame outside the Game scene and
 * picks the done, in-progress or failure handler. callDone and callFailed are raised at each start
 * so that each handler fires once per attempt. When both files already exist, the first overload
 * plays the preview instead of downloading.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Net;
using System.Net.Security;
using System.IO;
using System.ComponentModel;
using Newtonsoft.Json;
using System;
using Facebook.Unity;

public class AWSController : Singleton<AWSController>
{
    [Header("AWS Url")]
    public string CloudfontUUL = "https://songs-cdn.example/";

    public string MetaCollectionURL = "https://songs-cdn.example/Test/MetaCollection.json";
    public string SongListSrvURL = "https://songs-cdn.example/Test/SongListSrv.json";


    public string AWSSongURL = "https://songs-cdn.example/Songs/";

    /// <summary>
    /// Seconds a download may run before Update treats it as failed. timer grows by Time.deltaTime
    /// while either flag is set, and a transfer error jumps it straight to this value.
    /// </summary>
    [Range(0, 10000)]
    public float timeOut;

    [Header("UI")]
    public GameObject Notify;
    public GameObject Loading;

    [Header("Audio Source")]
    public AudioSource audioSource;

    /// <summary>
    /// timer is set to -1 at each start, so the first counted frame of an attempt begins just below
    /// zero.
    /// </summary>
    float timer, timeRefresh;


    /// <summary>
    /// Both folders are appended to Application.persistentDataPath, followed by the song name and
    /// extension. For song "abc", the audio lands in &lt;persistent&gt;/Data/Songs/MP3/abc.mp3.
    /// LoadClip builds its path from literals, not from these fields, so the two must stay in
    /// agreement.
    /// </summary>
    public string songSavePath = "/Data/Songs/MP3/";
    public string dataSavePath = "/Data/Songs/Json/";
    public string songExtent = ".mp3";
    public string dataExtent = ".json";

    WebClient webClient;
    WebClient webClient1;
    /// <summary>
    /// The start methods raise these flags and the completed callbacks clear them. Update reads
    /// them every frame to decide whether the attempt is still running.
    /// </summary>
    public bool downloadingMp3, downloadingJson;

    Transform tmpTransform;
    /// <summary>
    /// One-shot guards that are raised at each download start. DownloadDoneHandle clears callDone,
    /// and DownloadFailedHandle clears both, so neither handler runs twice for one attempt.
    /// </summary>
    bool callDone, callFailed;

    /// <summary>
    /// index is the position in the user's song list whose downloaded flag gets written. progress
    /// is the audio transfer's percentage, from 0 to 100.
    /// </summary>
    int index, progress;

    /// <summary>
    /// Kept in fields so that the failure handler, which runs frames later from Update, can delete
    /// these exact files.
    /// </summary>
    string mp3SavePath, jsonSavePath;

    void Start()
    {
        InitCertificate();
    }

    /// <summary>
    /// Installs a process-wide ServicePointManager callback that accepts a server certificate only
    /// when SslPolicyErrors is None. It applies to every WebClient request made in the app.
    /// </summary>
    void InitCertificate()
    {
        System.Net.ServicePointManager.ServerCertificateValidationCallback =
        delegate (object sender, System.Security.Cryptography.X509Certificates.X509Certificate
            certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
        { return sslPolicyErrors == SslPolicyErrors.None; };
    }

    //============ Start download =================================

    public void DownloadSongnData(string songname, Transform trans)
    {
        // Without reachability, the user gets a notice and no state changes: no flags are set and
        // no paths are recorded.
        if (!CheckInternet())
        {
            ShowNotify("Please Check Your Internet Connection ");
            return;
        }

        mp3SavePath = Application.persistentDataPath + songSavePath + songname + songExtent;
        jsonSavePath = Application.persistentDataPath + dataSavePath + songname + dataExtent;

        // A song counts as downloaded only when both the audio and the JSON file exist. If only
        // one is present, both are fetched again.
        if (File.Exists(Application.persistentDataPath + songSavePath + songname + songExtent) &&
            File.Exists(Application.persistentDataPath + dataSavePath + songname + dataExtent))
        {
            // With music turned off, an already downloaded song is neither previewed nor
            // downloaded again.
            if (!GameSetting.Music)
                return;
            StartCoroutine(LoadClip(songname));
        }
        else
        {
            // A call made while either transfer is still running is ignored, so this overload
            // handles one song at a time.
            if (!downloadingMp3 && !downloadingJson)
            {
                // The flags are raised in the same step as callDone. Otherwise a frame with both
                // flags false and callDone true would run the done handler at once.
                timer = -1;
                progress = 0;
                downloadingMp3 = true;
                downloadingJson = true;

                callDone = true;
                callFailed = true;

                // This overload records the list row to dim while loading, and the index of the
                // song that the done and failed handlers mark.
                tmpTransform = trans;
                // Matches the song by exact, case-sensitive string equality on the song field.
                index = Singleton<DataManager>.Instance._UserData.songList.FindIndex(s => s.song.Equals(songname));

                webClient = new WebClient();
                // CreateDirectory leaves an existing folder alone and also builds any missing
                // parent folders, so DownloadFileAsync has a target directory.
                if (!File.Exists(Application.persistentDataPath + songSavePath))
                    Directory.CreateDirectory(Application.persistentDataPath + songSavePath);
                // The remote name mirrors the local one: song "abc" is fetched from AWSSongURL +
                // "abc.mp3" into the MP3 folder.
                webClient.DownloadFileAsync(new System.Uri(AWSSongURL + songname + songExtent),
                                            Application.persistentDataPath + songSavePath + songname + songExtent);
                webClient.DownloadProgressChanged += ProgressChanged;
                webClient.DownloadFileCompleted += Completed;

                webClient1 = new WebClient();
                if (!File.Exists(Application.persistentDataPath + dataSavePath))
                    Directory.CreateDirectory(Application.persistentDataPath + dataSavePath);
                webClient1.DownloadFileAsync(new System.Uri(AWSSongURL + songname + dataExtent),
                                              Application.persistentDataPath + dataSavePath + songname + dataExtent);
                webClient1.DownloadProgressChanged += ProgressChanged1;
                webClient1.DownloadFileCompleted += Completed1;


            }
        }
    }

    /// <summary>
    /// Works like the first overload but starts unconditionally. It skips the existing-file and
    /// already-downloading checks, takes the list index from the caller, and leaves tmpTransform as
    /// an earlier call set it.
    /// </summary>
    public void DownloadSongnData(string songname, int songindex)
    {
        if (!CheckInternet())
        {
            ShowNotify("Please Check Your Internet Connection ");
            return;
        }

        mp3SavePath = Application.persistentDataPath + songSavePath + songname + songExtent;
        jsonSavePath = Application.persistentDataPath + dataSavePath + songname + dataExtent;

        timer = -1;
        progress = 0;
        downloadingMp3 = true;
        downloadingJson = true;

        callDone = true;
        callFailed = true;

        index = songindex;

        webClient = new WebClient();
        if (!File.Exists(Application.persistentDataPath + songSavePath))
            Directory.CreateDirectory(Application.persistentDataPath + songSavePath);
        webClient.DownloadFileAsync(new System.Uri(AWSSongURL + songname + songExtent),
                                    Application.persistentDataPath + songSavePath + songname + songExtent);
        webClient.DownloadProgressChanged += ProgressChanged;
        webClient.DownloadFileCompleted += Completed;

        webClient1 = new WebClient();
        if (!File.Exists(Application.persistentDataPath + dataSavePath))
            Directory.CreateDirectory(Application.persistentDataPath + dataSavePath);
        webClient1.DownloadFileAsync(new System.Uri(AWSSongURL + songname + dataExtent),
                                      Application.persistentDataPath + dataSavePath + songname + dataExtent);
        webClient1.DownloadProgressChanged += ProgressChanged1;
        webClient1.DownloadFileCompleted += Completed1;

    }

    //=============== Get Json data ==========================
    public MetaCollection GetMetaCollection()
    {
        // Blocks the calling thread until the whole JSON has arrived. A network failure reaches
        // the caller as a WebException from DownloadString.
        WebClient wc = new WebClient();
        string data = wc.DownloadString(MetaCollectionURL);
        return JsonConvert.DeserializeObject<MetaCollection>(data);
    }

    //Call back
    void DownloadMetaDone(object sender, DownloadStringCompletedEventArgs args)
    {
    }

    public SongListSrvs GetSongListSrv()
    {
        WebClient wc = new WebClient();
        string data = wc.DownloadString(SongListSrvURL);
        return JsonConvert.DeserializeObject<SongListSrvs>(data);
    }

    //Call back
    void DownloadSongListDone(object sender, DownloadStringCompletedEventArgs args)
    {
    }

    //async download
    public void GetStringAsync(string url, Action<string> action)
    {
        // The completion handler reads e.Result, which throws when the request failed or was
        // cancelled. SetString is appended to the caller's action, so the text is also logged
        // after the caller's own handling.
        WebClient wc = new WebClient();
        wc.DownloadStringAsync(new Uri(url));

        wc.DownloadStringCompleted += (sender, e) =>
        {
            action += SetString;
            action(e.Result);
        };
    }
    void SetString(string val)
    {
        print("download async completed " + val);
    }

    //========================= end action download ==========================
    public void ProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs args)
    {
        // Only the audio transfer reports a percentage. The JSON transfer just keeps its flag
        // raised, so the bar reflects the audio file alone.
        downloadingMp3 = true;
        progress = args.ProgressPercentage;
    }

    public void Completed(object sender, System.ComponentModel.AsyncCompletedEventArgs args)
    {
        // A failed or cancelled transfer ends the wait as a timeout does, so Update runs the
        // failure handler instead of the done handler.
        downloadingMp3 = false;
        if (args.Error != null)
            timer = timeOut;
    }

    public void ProgressChanged1(object sender, System.Net.DownloadProgressChangedEventArgs args)
    {
        downloadingJson = true;
    }

    public void Completed1(object sender, System.ComponentModel.AsyncCompletedEventArgs args)
    {
        downloadingJson = false;
        if (args.Error != null)
            timer = timeOut;
    }

    void Update()
    {
        // Nothing is polled during gameplay: while the Game scene is up, timer does not advance
        // and no handler runs.
        if (!Singleton<GameController>.Instance._SceneUI.Equals(SceneUI.Game))
        {
            if (downloadingMp3 || downloadingJson)
                timer += Time.deltaTime;

            // Success requires both flags to be cleared before the timer reaches timeOut; callDone
            // keeps DownloadDoneHandle from running again on later frames. Reaching timeOut, or a
            // failed transfer, runs the failure handler as a lost connection does.
            if (timer < timeOut && callDone && !downloadingMp3 && !downloadingJson)
            {
                timer = 0;
                DownloadDoneHandle();
            }

            else if (downloadingMp3 || downloadingJson || timer >= timeOut)
            {
                // Losing reachability mid-transfer fails the attempt on that frame, even when
                // timer is still below timeOut.
                if (!CheckInternet() || timer >= timeOut)
                {
                    if (callFailed)
                    {
                        PreGameDownloading.Instance.ShowError("Please Check Your Network Connection");
                        DownloadFailedHandle();
                    }
                }
                else
                {
                    // Holds the bar at 95 while the JSON file is still pending, so audio reaching
                    // 100 does not look finished before both files are in. For example, progress
                    // 100 with the JSON still running shows 95.
                    if (progress >= 95)
                    {
                        if (downloadingJson)
                        {
                            PreGameDownloading.Instance.ShowProgress(95);
                        }
                        else PreGameDownloading.Instance.ShowProgress(progress);
                    }
                    else
                        PreGameDownloading.Instance.ShowProgress(progress);

                    // Runs on every in-progress frame and reapplies the dimmed look to the
                    // recorded row.
                    DownloadingHandle();
                }
            }
        }

    }

    void DownloadDoneHandle()
    {
        callDone = false;

        UserData userData = Singleton<DataManager>.Instance._UserData;

        // From the menu, the row returns to full opacity and its child 1 is hidden. From the
        // download screen, the Game scene opens, one heart is spent, and the refill time is saved
        // as now plus GameSetting.TimeWaitHeart seconds.
        if (Singleton<GameController>.Instance._SceneUI == SceneUI.Menu)
        {
            if (tmpTransform != null)
            {
                tmpTransform.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
                tmpTransform.GetChild(1).gameObject.SetActive(false);
            }
        }
        else if (Singleton<GameController>.Instance._SceneUI == SceneUI.Downloading)
        {
            Singleton<GameController>.Instance.ChangeScene("Game");
            userData.heart--;
            Singleton<DataManager>.Instance.SaveHeartCounter(DateTime.Now.AddSeconds(GameSetting.TimeWaitHeart).ToString());
        }

        //save data
        userData.songList[index].downloaded = true;
        // The downloaded flag is written into the in-memory list first, and then the whole
        // UserData is persisted.
        Singleton<DataManager>.Instance.SaveData(userData, Singleton<DataManager>.Instance.UserDataFile);
    }

    void DownloadingHandle()
    {
        //show a loading in song list
        if (tmpTransform != null)
        {
            // Alpha 50 out of 255 dims the row to about a fifth of its opacity while child 1 is
            // shown.
            tmpTransform.GetComponent<Image>().color = new Color32(255, 255, 255, 50);
            tmpTransform.GetChild(1).gameObject.SetActive(true);
        }
    }

    void DownloadFailedHandle()
    {
        // One-shot: later frames with no connection will not show the error or repeat the cleanup.
        // The transfers still running are cancelled, and the done handler cannot run after this.
        callFailed = false;
        callDone = false;
        // Cancelling makes each client raise its completed callback, which clears its flag, so
        // Update stops counting once both transfers have stopped.
        webClient.CancelAsync();
        webClient1.CancelAsync();

        //reload
        if (tmpTransform != null)
        {
            tmpTransform.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
            tmpTransform.GetChild(1).gameObject.SetActive(false);
        }
        // The scene changes to Menu wherever the download was started from.
        Singleton<GameController>.Instance.ChangeScene("Menu");


        ShowNotify("Error, Try Again Later");

        UserData userData = Singleton<DataManager>.Instance._UserData;

        try
        {
            //remove the file we downloaded wrong
            if (File.Exists(mp3SavePath) || File.Exists(jsonSavePath))
            {
                File.Delete(mp3SavePath);
                File.Delete(jsonSavePath);
            }
        }
        catch
        {

        }

        //save data
        userData.songList[index].downloaded = false;
        Singleton<DataManager>.Instance.SaveData(userData, Singleton<DataManager>.Instance.UserDataFile);
    }

    //======================== Preview ===============================
    IEnumerator LoadClip(string songname)
    {
        string path = "file://" + Application.persistentDataPath + "/Data/Songs/MP3/" + songname + ".mp3";

        WWW www = new WWW(path);

        yield return www;

        if (!string.IsNullOrEmpty(www.error))
            print(www.error);
        else
        {
            audioSource.clip = www.GetAudioClipCompressed();
            audioSource.Play();
        }

        // StopAllCoroutines halts every coroutine on this component, including a pending Replay,
        // so only one delayed replay is queued at a time. The following line still runs.
        StopAllCoroutines();
        StartCoroutine(Replay());
    }

    public IEnumerator Replay()
    {
        // After 15 seconds, the clip restarts one second in at full volume, but only if music is
        // still enabled at that moment.
        yield return new WaitForSeconds(15f);
        audioSource.volume = 1f;
        audioSource.time = 1;
        if (GameSetting.Music)
            audioSource.Play();
    }

    //========================send notify================================
    public void ShowNotify(string str)
    {
        Notify.SetActive(true);
        Notify.GetComponentInChildren<Text>().text = str;
        // Invoke finds HideNotify by its name string. The text clears and the panel hides one
        // second after the latest call.
        Invoke("HideNotify", 1f);
    }

    void HideNotify()
    {
        Notify.GetComponentInChildren<Text>().text = string.Empty;
        Notify.SetActive(false);
    }

    /// <summary>
    /// Reachability only reports that a route exists, through a local network or carrier data. It
    /// does not confirm that the download server answers.
    /// </summary>
    bool CheckInternet()
    {
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            return true;
        else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            return true;
        return false;
    }
}
