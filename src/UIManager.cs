/*
 * Drives the main-menu scene. It wires the menu buttons and sliders, copies the saved sound, music
 * and sensitivity settings into GameSetting, fills the song, bar, background and leaderboard
 * scroll lists, and starts either a song preview or the game scene. SceneEnable runs the setup in
 * a fixed order, and SceneDisable undoes it by removing every listener that SetupButton adds and
 * disabling the components on this object. When a network is reachable, the song list is merged
 * from the server list into the saved UserData list and saved before the cells are drawn; offline,
 * the saved list is drawn directly. One AudioSource plays both the menu track and the previews,
 * and delayed work is scheduled with coroutines and with Invoke by method name.
 */
using Evvezo.Utils;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Other scripts reach the single instance through Singleton&lt;UIManager&gt;.Instance, and this
/// class also calls itself that way when showing notices.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    [Header("Components")]
    public AudioVisualize visualize;

    public ParticleMainmenu parMainmenu;

    public ClickEffect effClicked;

    [Header("Audio")]
    public AudioSource source;

    public AudioClip background;

    private bool backfromgame = false;

    [Header("UI")]
    public GameObject SongScrollView;

    public GameObject BarScrollView;

    public GameObject BackgroundScrollView;

    public GameObject BackgroundCell;

    public GameObject SongCell;

    public GameObject BarCell;

    public GameObject ContinueCell;

    public GameObject Loading;

    public GameObject Unlock;

    public Text Heart;

    public Text Diamond;

    public Text HeartTimer;

    public GameObject NotEnoughHeart;

    public GameObject Notify;

    [Header("Leaderboard Friend & World")]
    public Transform WorldPlayerTransform;

    public GameObject WorldPlayerCell;

    public GameObject PlayerPosition;

    public Transform FriendPlayerTransform;

    public GameObject FriendPlayerCell;

    /// <summary>
    /// One-based rank of the local player in the last world list, or 0 while the player has not
    /// been found among the rows handled so far.
    /// </summary>
    private int playerNo;

    /// <summary>
    /// Percentage shown on the world leaderboard, worked out from playerNo and the length of the
    /// list.
    /// </summary>
    private int playerPos;

    [Header("Animator")]
    public Animator animator;

    [Header("Tabs")]
    public Tab tab;

    public GameObject[] Panels;

    private float playTime;

    public GameObject TabSelected;

    /// <summary>
    /// Anchored position that SelectTab gives the tab highlight; x steps by about 95 per tab, and y
    /// stays fixed at -48.
    /// </summary>
    public Vector2 target;

    /// <summary>
    /// Indexed by imgindex from 0 to 4, one sprite per tab from Music to Setting, so it needs at
    /// least five entries.
    /// </summary>
    public Sprite[] tabimg;

    private int imgindex;

    public bool isAnimating;

    [Header("Button")]
    public Button BtnRemoveAds;

    public Button BtnRemoveAds1;

    public Button BtnShopIAP;

    public Button BtnShopIAP1;

    public Button BtnMusic;

    public Button BtnBar;

    public Button BtnBackground;

    public Button BtnRanking;

    public Button BtnSetting;

    public Slider ToggleSound;

    public Slider ToggleMusic;

    public Text[] TextSound;

    public Text[] TextMusic;

    public GameObject[] SoundImage;

    public GameObject[] MusicImage;

    public GameObject[] RemoveAdsImage;

    public Text TxtSound;

    public Text TxtMusic;

    public Button BtnSettingShop;

    public Button BtnSettingReward;

    public Button BtnSettingRemoveAds;

    [Header("New-UI")]
    public GameObject[] LayersMenu;

    public Button nBtnRanking;

    public Button nBtnShopping;

    public Button nBtnSetting;

    public Button nBtnBlockbar;

    public Button nBtnBackground;

    public Button nBtnExitShop;

    public Button nBtnExitAll;

    public Button nBtnRating;

    public Slider nSliderSensitivity;

    public Text nSensitivityValue;

    [Header("Bar Equiped")]
    public Text BarName;

    public Image BarImage;

    [Header("Background Used")]
    public Text BackgroundName;

    public Image BackgroundImage;

    [Header("Background")]
    public Image MainBackground;

    [Header("LocalPriceAds")]
    public Text barRemoveAds;

    public Text backgroundRemoveAds;

    [Header("Path")]
    private string songSavePath = "/Data/Songs/MP3/";

    private string dataSavePath = "/Data/Songs/Json/";

    private string songExtent = ".mp3";

    private string dataExtent = ".json";

    /// <summary>
    /// User data cached by SceneEnable from DataManager. It is the same object other methods reach
    /// through DataManager, so changes made to it are written out by SaveData.
    /// </summary>
    private UserData data = null;

    /// <summary>
    /// Scratch lists for the server merge in ShowListSong. Each merge branch clears all four before
    /// use, so nothing carries over between calls.
    /// </summary>
    private List<SongJson> songToAdd = new List<SongJson>();

    private List<string> jsonSong = new List<string>();

    private List<string> songlstSong = new List<string>();

    private List<SongJson> songToAddSorted = new List<SongJson>();

    /// <summary>
    /// Type of the notice currently shown. It is kept so that HideNotify knows whether closing the
    /// notice should open the shop.
    /// </summary>
    private NotifyType notifyType;

    /// <summary>
    /// Escape closes the notice only while it is visible. It goes through HideNotify, so closing a
    /// ShowShopIAP notice this way still opens the shop.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && Notify.activeSelf)
        {
            HideNotify();
        }
    }

    /// <summary>
    /// Runs each time the menu becomes active. SetupButton adds button listeners without clearing
    /// them first, so SceneDisable has to run between two calls; otherwise each click fires its
    /// handler twice.
    /// </summary>
    public void SceneEnable()
    {
        // A banner is requested only when none is showing, the unlock step has been passed and ads
        // have not been bought off.
        if (!GameSetting.ShowBanner && Singleton<DataManager>.Instance._UserData.passedunlook && !Singleton<DataManager>.Instance._UserData.removeads)
        {
            Evvezo.Utils.SingletonMono<Evvezo.Utils.AdsService>.Instance.LoadBannerAds();
        }
        // The slider listeners are removed before SettingPanel sets the slider values. Setting
        // Slider.value fires onValueChanged, which would rewrite the prefs and pause or play the
        // music. SetupButton adds the listeners back afterwards.
        ToggleMusic.onValueChanged.RemoveAllListeners();
        ToggleSound.onValueChanged.RemoveAllListeners();
        data = Singleton<DataManager>.Instance._UserData;
        // Hearts above the cap are clamped and saved at once, e.g. 7 with a cap of 5 becomes 5.
        // Values at or under the cap are left alone and nothing is saved.
        if (data.heart > GameSetting.MaximumHeart)
        {
            data.heart = GameSetting.MaximumHeart;
            Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
        }
        // Re-enables the components that SceneDisable switched off and starts the menu track at
        // full volume. If music is off, the track is stopped again further down.
        GetComponent<AudioSource>().enabled = true;
        GetComponent<AudioVisualize>().enabled = true;
        GetComponent<ParticleMainmenu>().enabled = true;
        GetComponent<ClickEffect>().enabled = true;
        GetComponent<AudioSource>().Play();
        GetComponent<AudioSource>().volume = 1f;
        // Opens the Music tab and the Menu layer, so the menu always starts from the same screen.
        ChangeTabs(Tab.Music);
        NotEnoughHeart.SetActive(false);
        Loading.SetActive(false);
        Singleton<DataManager>.Instance._Scene = Scene.Menu;
        SetLayerMenu(Layer.Menu);
        ResetGameSettingValue();
        SettingPanel();
        SetupButton();
        // Online, the server list is merged into the saved list and may rewrite and save it.
        // Offline, the saved list is drawn as it is.
        if (CheckInternet())
        {
            ShowListSong(Singleton<DataManager>.Instance.songListSrvs.SongList);
        }
        else
        {
            ShowListSong(Singleton<DataManager>.Instance._UserData.songList);
        }
        Unlock.SetActive(false);
        // The unlock panel is shown only to a player who has finished the tutorial but not yet
        // passed the unlock step.
        if (data.passedtutorial && !data.passedunlook)
        {
            Unlock.SetActive(true);
        }
        if (!GameSetting.Music)
        {
            source.Stop();
        }
        // Schedules a single Replay call 15 seconds later.
        PlayShortLoop();
    }

    /// <summary>
    /// Clears every listener that SetupButton added, including the three slider listeners, so the
    /// next SceneEnable starts with none. StopAllCoroutines cancels any pending LoadClip or
    /// LoadGameSceneAsync. Calls scheduled with Invoke, such as Replay or HideNotify, are not
    /// coroutines and stay pending.
    /// </summary>
    public void SceneDisable()
    {
        BtnSettingShop.onClick.RemoveAllListeners();
        BtnSettingReward.onClick.RemoveAllListeners();
        BtnSettingRemoveAds.onClick.RemoveAllListeners();
        BtnRemoveAds.onClick.RemoveAllListeners();
        BtnRemoveAds1.onClick.RemoveAllListeners();
        BtnShopIAP.onClick.RemoveAllListeners();
        BtnShopIAP1.onClick.RemoveAllListeners();
        BtnMusic.onClick.RemoveAllListeners();
        BtnBar.onClick.RemoveAllListeners();
        BtnBackground.onClick.RemoveAllListeners();
        BtnRanking.onClick.RemoveAllListeners();
        BtnSetting.onClick.RemoveAllListeners();
        nBtnRating.onClick.RemoveAllListeners();
        nBtnBackground.onClick.RemoveAllListeners();
        nBtnBlockbar.onClick.RemoveAllListeners();
        nBtnExitAll.onClick.RemoveAllListeners();
        nBtnExitShop.onClick.RemoveAllListeners();
        nBtnRanking.onClick.RemoveAllListeners();
        nBtnSetting.onClick.RemoveAllListeners();
        nBtnShopping.onClick.RemoveAllListeners();
        ToggleMusic.onValueChanged.RemoveAllListeners();
        ToggleSound.onValueChanged.RemoveAllListeners();
        nSliderSensitivity.onValueChanged.RemoveAllListeners();
        GetComponent<AudioSource>().enabled = false;
        GetComponent<AudioVisualize>().enabled = false;
        GetComponent<ParticleMainmenu>().enabled = false;
        GetComponent<ClickEffect>().enabled = false;
        StopAllCoroutines();
    }

    /// <summary>
    /// Puts the menu track back on the shared source after a game and plays it only when music is
    /// on. Session tracking is sent only when a network is reachable. Any exception from tracking
    /// is swallowed, so the return to the menu continues.
    /// </summary>
    public void BackFromGame()
    {
        backfromgame = true;
        source.clip = background;
        if (GameSetting.Music)
        {
            source.Play();
        }
        if (CheckInternet())
        {
            try
            {
                Singleton<EventsTracking>.Instance.Send_user_properties();
                Singleton<EventsTracking>.Instance.Send_Session();
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Clears the previous run's win flag, score, perfect count and endless flag, so the next game
    /// starts from zero.
    /// </summary>
    private void ResetGameSettingValue()
    {
        GameSetting.GameWin = false;
        GameSetting.ScoreInNormalMode = 0;
        GameSetting.PerfectInNornamMode = 0;
        GameSetting.EndlessMode = false;
    }

    /// <summary>
    /// Every handler plays the click sound first. The old tab buttons only swap panels, while the
    /// new-UI buttons also switch the menu layer.
    /// </summary>
    private void SetupButton()
    {
        BtnSettingShop.onClick.AddListener(delegate
        {
            Singleton<AudioController>.Instance.PlaySound1();
            Singleton<ShopIAPController>.Instance.ShowIAPShop(Singleton<DataManager>.Instance._UserData);
        });
        BtnSettingReward.onClick.AddListener(delegate
        {
            Singleton<AudioController>.Instance.PlaySound1();
            GameSetting.OpenRewardSetting = true;
            Singleton<DataManager>.Instance.GetDailyRewardData();
        });
        // All three remove-ads buttons follow one rule. If ads are already removed, a notice
        // appears and hides itself after 2 seconds; otherwise the purchase flow starts.
        BtnSettingRemoveAds.onClick.AddListener(delegate
        {
            Singleton<AudioController>.Instance.PlaySound1();
            if (Singleton<DataManager>.Instance._UserData.removeads)
            {
                ShowNotify("Ads have been removed ", NotifyType.AutoHide);
            }
            else
            {
                Singleton<UnityPurchaser>.Instance.BuyRemoveAds();
            }
        });
        BtnRemoveAds.onClick.AddListener(delegate
        {
            Singleton<AudioController>.Instance.PlaySound1();
            if (Singleton<DataManager>.Instance._UserData.removeads)
            {
                ShowNotify("Ads have been removed ", NotifyType.AutoHide);
            }
            else
            {
                Singleton<UnityPurchaser>.Instance.BuyRemoveAds();
            }
        });
        BtnRemoveAds1.onClick.AddListener(delegate
        {
            Singleton<AudioController>.Instance.PlaySound1();
            if (Singleton<DataManager>.Instance._UserData.removeads)
            {
                ShowNotify("Ads have been removed ", NotifyType.AutoHide);
            }
            else
            {
                Singleton<UnityPurchaser>.Instance.BuyRemoveAds();
            }
        });
        BtnShopIAP.onClick.AddListener(delegate
        {
            Singleton<AudioController>.Instance.PlaySound1();
            Singleton<ShopIAPController>.Instance.ShowIAPShop(Singleton<DataManager>.Instance._UserData);
        });
        BtnShopIAP1.onClick.AddListener(delegate
        {
            Singleton<AudioController>.Instance.PlaySound1();
            Singleton<ShopIAPController>.Instance.ShowIAPShop(Singleton<DataManager>.Instance._UserData);
        });
        // Ranking and Setting open on the Exit layer. The shop entries open the Shop layer and
        // move the active look between the bar and background buttons.
        nBtnRanking.onClick.AddListener(delegate
        {
            Singleton<AudioController>.Instance.PlaySound1();
            ChangeTabs(Tab.Ranking);
            SetLayerMenu(Layer.Exit);
        });
        nBtnShopping.onClick.AddListener(delegate
        {
            Singleton<AudioController>.Instance.PlaySound1();
            ChangeTabs(Tab.Bar);
            SetLayerMenu(Layer.Shop);
            nBtnBackground.gameObject.GetComponent<SetActiveButton>().SetInActive();
            nBtnBlockbar.gameObject.GetComponent<SetActiveButton>().SetActive();
        });
        nBtnSetting.onClick.AddListener(delegate
        {
            Singleton<AudioController>.Instance.PlaySound1();
            ChangeTabs(Tab.Setting);
            SetLayerMenu(Layer.Exit);
        });
        nBtnBackground.onClick.AddListener(delegate
        {
            Singleton<AudioController>.Instance.PlaySound1();
            ChangeTabs(Tab.Background);
            SetLayerMenu(Layer.Shop);
            nBtnBackground.gameObject.GetComponent<SetActiveButton>().SetActive();
            nBtnBlockbar.gameObject.GetComponent<SetActiveButton>().SetInActive();
        });
        nBtnBlockbar.onClick.AddListener(delegate
        {
            Singleton<AudioController>.Instance.PlaySound1();
            ChangeTabs(Tab.Bar);
            SetLayerMenu(Layer.Shop);
            nBtnBackground.gameObject.GetComponent<SetActiveButton>().SetInActive();
            nBtnBlockbar.gameObject.GetComponent<SetActiveButton>().SetActive();
        });
        nBtnExitShop.onClick.AddListener(delegate
        {
            Singleton<AudioController>.Instance.PlaySound1();
            ChangeTabs(Tab.Music);
            SetLayerMenu(Layer.Menu);
        });
        nBtnRating.onClick.AddListener(delegate
        {
            Singleton<AudioController>.Instance.PlaySound1();
            // Opens the app's store page through the platform's URL handler.
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.musicblock");
        });
        nBtnExitAll.onClick.AddListener(delegate
        {
            Singleton<AudioController>.Instance.PlaySound1();
            ChangeTabs(Tab.Music);
            SetLayerMenu(Layer.Menu);
        });
        BtnMusic.onClick.AddListener(delegate
        {
            Singleton<AudioController>.Instance.PlaySound1();
            ChangeTabs(Tab.Music);
        });
        BtnBar.onClick.AddListener(delegate
        {
            Singleton<AudioController>.Instance.PlaySound1();
            ChangeTabs(Tab.Bar);
        });
        BtnBackground.onClick.AddListener(delegate
        {
            Singleton<AudioController>.Instance.PlaySound1();
            ChangeTabs(Tab.Background);
        });
        BtnRanking.onClick.AddListener(delegate
        {
            Singleton<AudioController>.Instance.PlaySound1();
            ChangeTabs(Tab.Ranking);
        });
        BtnSetting.onClick.AddListener(delegate
        {
            Singleton<AudioController>.Instance.PlaySound1();
            ChangeTabs(Tab.Setting);
        });
        // Sensitivity is saved as any float value, while music and sound count as on only at
        // exactly 1.
        nSliderSensitivity.onValueChanged.AddListener(delegate (float value)
        {
            SaveSensitivity(value);
        });
        ToggleMusic.onValueChanged.AddListener(delegate (float value)
        {
            SaveMusic(value);
        });
        ToggleSound.onValueChanged.AddListener(delegate (float value)
        {
            SaveSound(value);
        });
    }

    /// <summary>
    /// Matches on a substring of the object name, so Layer.Menu turns on every entry whose name
    /// contains "Menu" and turns off the rest. More than one layer object can be active at once.
    /// </summary>
    private void SetLayerMenu(Layer layer)
    {
        foreach (GameObject layerObject in LayersMenu)
        {
            if (layerObject.name.Contains(layer.ToString()))
            {
                layerObject.SetActive(true);
            }
            else
            {
                layerObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Pause keeps the play position, so TurnOnMusic can resume from the same point.
    /// </summary>
    private void TurnOffMusic()
    {
        source.Pause();
    }

    /// <summary>
    /// UnPause resumes a paused clip. If the source was stopped instead, isPlaying stays false and
    /// Play starts the clip from its beginning.
    /// </summary>
    private void TurnOnMusic()
    {
        source.UnPause();
        if (!source.isPlaying)
        {
            source.Play();
        }
    }

    /// <summary>
    /// Logs "Change Tab" plus the enum name with no space between them, e.g. "Change TabBar". It
    /// then shows every panel whose name contains the tab name and scales all the others to zero.
    /// The tab field and the highlight change only if at least one panel matches.
    /// </summary>
    private void ChangeTabs(Tab t)
    {
        Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("Change Tab" + t);
        Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent("Change Tab" + t);
        foreach (GameObject panel in Panels)
        {
            // Both names are lowered, so Tab.Music matches a panel named "MusicPanel" as well as
            // "music".
            if (panel.name.ToLower().Contains(t.ToString().ToLower()))
            {
                tab = t;
                SelectTab(t.ToString());
                ReleasePanel(panel, true);
            }
            else
            {
                ReleasePanel(panel, false);
            }
        }
    }

    /// <summary>
    /// The checks are separate ifs, so a name containing two keywords ends up with the later one.
    /// Positions run 5, 100, 195, 290 and 386 on x, all at y -48. The Bar and Background tabs also
    /// show the remove-ads price from localPrice[3]; any exception there, such as prices not yet
    /// loaded, shows dashes instead.
    /// </summary>
    private void SelectTab(string tabname)
    {
        if (tabname.Contains("Music"))
        {
            target = new Vector2(5f, -48f);
            imgindex = 0;
        }
        if (tabname.Contains("Bar"))
        {
            target = new Vector2(100f, -48f);
            imgindex = 1;
            try
            {
                barRemoveAds.text = "Remove Ads " + Singleton<UnityPurchaser>.Instance.localPrice[3];
            }
            catch
            {
                barRemoveAds.text = "Remove Ads  ---";
            }
        }
        if (tabname.Contains("Background"))
        {
            target = new Vector2(195f, -48f);
            imgindex = 2;
            try
            {
                backgroundRemoveAds.text = "Remove Ads " + Singleton<UnityPurchaser>.Instance.localPrice[3];
            }
            catch
            {
                backgroundRemoveAds.text = "Remove Ads ---";
            }
        }
        if (tabname.Contains("Ranking"))
        {
            target = new Vector2(290f, -48f);
            imgindex = 3;
        }
        if (tabname.Contains("Setting"))
        {
            target = new Vector2(386f, -48f);
            imgindex = 4;
        }
        // Applies whichever position and sprite were set last. A name that matches none of the
        // five keeps the previous position and sprite.
        TabSelected.GetComponent<RectTransform>().anchoredPosition = target;
        TabSelected.GetComponent<Image>().sprite = tabimg[imgindex];
    }

    /// <summary>
    /// Panels are hidden by scaling them to zero rather than by SetActive, so they stay active and
    /// keep their state. The switch needs exact names. Only Ranking hides the visualizer panel, the
    /// other four show it, and any other name leaves it as it was.
    /// </summary>
    private void ReleasePanel(GameObject go, bool show)
    {
        if (show)
        {
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            switch (go.name)
            {
                case "Music":
                    Singleton<AudioVisualize>.Instance.VisualPanel.localScale = new Vector3(1f, 1f, 1f);
                    break;
                case "Bar":
                    Singleton<AudioVisualize>.Instance.VisualPanel.localScale = new Vector3(1f, 1f, 1f);
                    break;
                case "Background":
                    Singleton<AudioVisualize>.Instance.VisualPanel.localScale = new Vector3(1f, 1f, 1f);
                    break;
                case "Ranking":
                    Singleton<AudioVisualize>.Instance.VisualPanel.localScale = new Vector3(0f, 0f, 0f);
                    break;
                case "Setting":
                    Singleton<AudioVisualize>.Instance.VisualPanel.localScale = new Vector3(1f, 1f, 1f);
                    break;
            }
        }
        else
        {
            go.transform.localScale = new Vector3(0f, 0f, 0f);
        }
    }

    /// <summary>
    /// Reads the saved values into GameSetting first, then makes the widgets match them. It must
    /// run while the slider listeners are removed, or setting the values would save them back and
    /// affect the music.
    /// </summary>
    public void SettingPanel()
    {
        GameSetting.Sensitivity = GetSensitivity(GameConstant.sensitivity);
        GameSetting.Sound = GetSetting(GameConstant.soundVolumn);
        GameSetting.Music = GetSetting(GameConstant.musicVolumn);
        nSliderSensitivity.value = GameSetting.Sensitivity;
        // Sensitivity is shown as a whole percent, e.g. 0.15 shows "15".
        nSensitivityValue.text = Mathf.RoundToInt(GameSetting.Sensitivity * 100f).ToString();
        if (GameSetting.Sound)
        {
            ToggleSound.value = 1f;
        }
        else
        {
            ToggleSound.value = 0f;
        }
        if (GameSetting.Music)
        {
            ToggleMusic.value = 1f;
        }
        else
        {
            ToggleMusic.value = 0f;
        }
        // Index 0 of each image array is the on-state image and index 1 the off-state one. When a
        // setting is off, its label drops to alpha 125 of 255 and the two text entries swap.
        if (GameSetting.Sound)
        {
            SoundImage[0].SetActive(true);
            SoundImage[1].SetActive(false);
            TxtSound.color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
            TextSound[0].enabled = false;
            TextSound[1].enabled = true;
        }
        else
        {
            SoundImage[0].SetActive(false);
            SoundImage[1].SetActive(true);
            TxtSound.color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 125);
            TextSound[0].enabled = true;
            TextSound[1].enabled = false;
        }
        if (GameSetting.Music)
        {
            MusicImage[0].SetActive(true);
            MusicImage[1].SetActive(false);
            TxtMusic.color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
            TextMusic[0].enabled = false;
            TextMusic[1].enabled = true;
        }
        else
        {
            MusicImage[0].SetActive(false);
            MusicImage[1].SetActive(true);
            TxtMusic.color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 125);
            TextMusic[0].enabled = true;
            TextMusic[1].enabled = false;
        }
    }

    /// <summary>
    /// Saves at once and updates both GameSetting and the percent label, e.g. 0.42 shows "42".
    /// </summary>
    public void SaveSensitivity(float value)
    {
        PlayerPrefs.SetFloat(GameConstant.sensitivity, value);
        GameSetting.Sensitivity = value;
        nSensitivityValue.text = Mathf.RoundToInt(value * 100f).ToString();
    }

    /// <summary>
    /// Only exactly 1 counts as on. Any other value, such as 0.5 from a slider that is not set to
    /// whole numbers, saves "0" and turns sound off.
    /// </summary>
    public void SaveSound(float value)
    {
        if (value == 1f)
        {
            PlayerPrefs.SetString(GameConstant.soundVolumn, "1");
            SoundImage[0].SetActive(true);
            SoundImage[1].SetActive(false);
            TxtSound.color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
            TextSound[0].enabled = false;
            TextSound[1].enabled = true;
            GameSetting.Sound = true;
        }
        else
        {
            PlayerPrefs.SetString(GameConstant.soundVolumn, "0");
            SoundImage[0].SetActive(false);
            SoundImage[1].SetActive(true);
            TxtSound.color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 125);
            TextSound[0].enabled = true;
            TextSound[1].enabled = false;
            GameSetting.Sound = false;
        }
    }

    /// <summary>
    /// Uses the same rule as SaveSound. It also pauses or resumes the shared source, so moving the
    /// slider takes effect immediately.
    /// </summary>
    public void SaveMusic(float value)
    {
        if (value == 1f)
        {
            PlayerPrefs.SetString(GameConstant.musicVolumn, "1");
            MusicImage[0].SetActive(true);
            MusicImage[1].SetActive(false);
            TxtMusic.color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
            TextMusic[0].enabled = false;
            TextMusic[1].enabled = true;
            GameSetting.Music = true;
            TurnOnMusic();
        }
        else
        {
            PlayerPrefs.SetString(GameConstant.musicVolumn, "0");
            MusicImage[0].SetActive(false);
            MusicImage[1].SetActive(true);
            TxtMusic.color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 125);
            TextMusic[0].enabled = true;
            TextMusic[1].enabled = false;
            GameSetting.Music = false;
            TurnOffMusic();
        }
    }

    /// <summary>
    /// PlayerPrefs.GetString returns an empty string for a key that was never saved, so sound and
    /// music default to on. Only a stored value other than "1", such as "0", gives false.
    /// </summary>
    private bool GetSetting(string key)
    {
        if (PlayerPrefs.GetString(key).Equals("1") || string.IsNullOrEmpty(PlayerPrefs.GetString(key)))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns 0.15 until a value has been saved with SaveSensitivity.
    /// </summary>
    private float GetSensitivity(string key)
    {
        if (string.IsNullOrEmpty(key) || !PlayerPrefs.HasKey(key))
        {
            return 0.15f;
        }
        return PlayerPrefs.GetFloat(key);
    }

    /// <summary>
    /// Writes the text into the first Text component under the notice. AutoHide schedules
    /// HideNotify by name 2 seconds later; that call is not cancelled when another notice replaces
    /// this one, so it closes whatever notice is showing at that moment. The other two types stay
    /// up until HideNotify runs.
    /// </summary>
    public void ShowNotify(string str, NotifyType nType)
    {
        Notify.SetActive(true);
        Notify.GetComponentInChildren<Text>().text = str;
        notifyType = nType;
        switch (nType)
        {
            case NotifyType.AutoHide:
                Invoke("HideNotify", 2f);
                break;
            case NotifyType.TapToHide:
                break;
            case NotifyType.ShowShopIAP:
                break;
        }
    }

    public void HideNotify()
    {
        Notify.SetActive(false);
        // notifyType is not reset here, so the stored type stays until the next ShowNotify call.
        if (notifyType.Equals(NotifyType.ShowShopIAP))
        {
            Singleton<DataManager>.Instance.ShowIAPShop();
        }
    }

    /// <summary>
    /// The scroll length gets 30 per bar, e.g. 12 bars give 360. Destroy takes effect at the end of
    /// the frame, after the new cells are made. The second pass puts the equipped bar in the
    /// header, loads its texture from Resources/Sprites/BlockBarTheme by name and sets
    /// GameSetting.BarName. If several bars are flagged as equipped, the last one wins.
    /// </summary>
    public void ShowListBar(List<BarJson> json)
    {
        BarScrollView.GetComponent<ScrollRect>().endRect = 30 * json.Count;
        foreach (Transform item in BarScrollView.transform)
        {
            UnityEngine.Object.Destroy(item.gameObject);
        }
        foreach (BarJson barData in json)
        {
            GameObject obj = UnityEngine.Object.Instantiate(BarCell, BarScrollView.transform);
            BarDefine component = obj.GetComponent<BarDefine>();
            component.Data = barData;
            component.SetUI();
        }
        foreach (BarJson barData in json)
        {
            if (barData.equiped)
            {
                BarName.text = barData.display;
                Texture2D texture2D = Resources.Load<Texture2D>("Sprites/BlockBarTheme/" + barData.name);
                // The sprite covers the whole texture, with its pivot at the bottom-left corner
                // (the default Vector2).
                BarImage.sprite = Sprite.Create(texture2D, new Rect(0f, 0f, texture2D.width, texture2D.height), default(Vector2));
                GameSetting.BarName = barData.name;
                if (CheckInternet())
                {
                    Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("Use Default Bar " + barData.display);
                    Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent("Use Default Bar " + barData.display);
                }
            }
        }
    }

    /// <summary>
    /// Follows the same steps as ShowListBar, for backgrounds: 30 per entry, the cells are rebuilt,
    /// and the last equipped entry sets the header, the image from
    /// Resources/Sprites/BackgroundTheme and GameSetting.Background.
    /// </summary>
    public void ShowListBackground(List<BackgroundJson> json)
    {
        BackgroundScrollView.GetComponent<ScrollRect>().endRect = 30 * json.Count;
        foreach (Transform item in BackgroundScrollView.transform)
        {
            UnityEngine.Object.Destroy(item.gameObject);
        }
        foreach (BackgroundJson backgroundData in json)
        {
            GameObject obj = UnityEngine.Object.Instantiate(BackgroundCell, BackgroundScrollView.transform);
            BackgroundDefine component = obj.GetComponent<BackgroundDefine>();
            component.Data = backgroundData;
            component.SetUI();
        }
        foreach (BackgroundJson backgroundData in json)
        {
            if (backgroundData.equiped)
            {
                BackgroundName.text = backgroundData.display;
                Texture2D texture2D = Resources.Load<Texture2D>("Sprites/BackgroundTheme/" + backgroundData.name);
                BackgroundImage.sprite = Sprite.Create(texture2D, new Rect(0f, 0f, texture2D.width, texture2D.height), default(Vector2));
                GameSetting.Background = backgroundData.name;
                if (CheckInternet())
                {
                    Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("Use Default Baackground " + backgroundData.display);
                    Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent("Use Default Background " + backgroundData.display);
                }
            }
        }
    }

    /// <summary>
    /// The scroll length is 80 per song. Children are destroyed from the last index down, and after
    /// the song cells one ContinueCell is added as the last row.
    /// </summary>
    public void ShowListSong(List<SongJson> json)
    {
        SongScrollView.GetComponent<ScrollRect>().endRect = 80 * json.Count;
        for (int i = SongScrollView.transform.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(SongScrollView.transform.GetChild(i).gameObject);
        }
        foreach (SongJson item in json)
        {
            GameObject obj = UnityEngine.Object.Instantiate(SongCell, SongScrollView.transform);
            CellDefine component = obj.GetComponent<CellDefine>();
            component.Data = item;
            component.SetUI();
        }
        for (int j = 0; j < 1; j++)
        {
            UnityEngine.Object.Instantiate(ContinueCell, SongScrollView.transform);
        }
    }

    /// <summary>
    /// The branch is picked by comparing counts only, not names: fewer server songs, more server
    /// songs, or equal counts. An empty server list falls back to the saved list. In both merge
    /// branches, for a name found on both sides, the server supplies index, display name, ads and
    /// price, while the saved entry keeps bought, high score and perfect percent.
    /// </summary>
    public void ShowListSong(List<SongJsonSrv> json)
    {
        SongScrollView.GetComponent<ScrollRect>().endRect = 80 * json.Count;
        for (int i = SongScrollView.transform.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(SongScrollView.transform.GetChild(i).gameObject);
        }
        UserData userData = Singleton<DataManager>.Instance._UserData;
        List<SongJson> songList = userData.songList;
        if (json.Count.Equals(0))
        {
            ShowListSong(songList);
            return;
        }
        // Example: a server list [A, B, C] against a saved list [A, B, C, D] gives [A, B, C], so D
        // and its scores are dropped from the saved file.
        if (json.Count < songList.Count)
        {
            print("Delete Old Song");
            songToAdd.Clear();
            jsonSong.Clear();
            songlstSong.Clear();
            songToAddSorted.Clear();
            for (int i = 0; i < json.Count; i++)
            {
                jsonSong.Add(json[i].song);
            }
            for (int j = 0; j < songList.Count; j++)
            {
                songlstSong.Add(songList[j].song);
            }
            // These are the names that are on the server but not yet local; they are added with
            // bought false and zero scores. Local songs missing from the server are dropped.
            List<string> newSongs = jsonSong.Except(songlstSong).ToList();
            for (int k = 0; k < json.Count; k++)
            {
                for (int l = 0; l < songList.Count; l++)
                {
                    if (json[k].song.Equals(songList[l].song))
                    {
                        SongJson keptSong = new SongJson
                        {
                            index = json[k].index,
                            displayName = json[k].displayName,
                            song = json[k].song,
                            ads = json[k].ads,
                            price = json[k].price,
                            bought = songList[l].bought,
                            highScore = songList[l].highScore,
                            perfectPercent = songList[l].perfectPercent
                        };
                        if (!songToAdd.Contains(keptSong))
                        {
                            songToAdd.Add(keptSong);
                        }
                    }
                }
            }
            for (int m = 0; m < json.Count; m++)
            {
                for (int n = 0; n < newSongs.Count; n++)
                {
                    if (json[m].song.Equals(newSongs[n]))
                    {
                        SongJson newSong = new SongJson
                        {
                            index = json[m].index,
                            song = json[m].song,
                            displayName = json[m].displayName,
                            bought = false,
                            ads = json[m].ads,
                            price = json[m].price,
                            highScore = 0,
                            perfectPercent = 0
                        };
                        if (!songToAdd.Contains(newSong))
                        {
                            songToAdd.Add(newSong);
                        }
                    }
                }
            }
            // The saved list is replaced in place, with kept songs in server order first and new
            // songs in server order after them, and then saved. The recursive call then normally
            // sees equal counts and draws the cells.
            userData.songList.Clear();
            int songIndex = 0;
            while (songIndex < songToAdd.Count)
            {
                userData.songList.Add(songToAdd[songIndex]);
                songIndex++;
            }
            Singleton<DataManager>.Instance.SaveData(userData, Singleton<DataManager>.Instance.UserDataFile);
            // Returning here leaves the trailing ContinueCell to the inner call, so only one is
            // added.
            ShowListSong(json);
            return;
        }
        else if (songList.Count < json.Count)
        {
            // Example: a server list [A, X, B] against a saved list [A, B] gives the saved list
            // [A, B, X], with X not bought and scored 0. The redraw then follows server order: A,
            // X, B.
            print(" Update songs from server to local ");
            songToAdd.Clear();
            jsonSong.Clear();
            songlstSong.Clear();
            songToAddSorted.Clear();
            for (int i = 0; i < json.Count; i++)
            {
                jsonSong.Add(json[i].song);
            }
            for (int j = 0; j < songList.Count; j++)
            {
                songlstSong.Add(songList[j].song);
            }
            List<string> newSongs = jsonSong.Except(songlstSong).ToList();
            for (int k = 0; k < json.Count; k++)
            {
                for (int l = 0; l < songList.Count; l++)
                {
                    if (!json[k].song.Equals(songList[l].song))
                    {
                        continue;
                    }
                    SongJson keptSong = new SongJson
                    {
                        index = json[k].index,
                        displayName = json[k].displayName,
                        song = json[k].song,
                        ads = json[k].ads,
                        price = json[k].price,
                        bought = songList[l].bought,
                        highScore = songList[l].highScore,
                        perfectPercent = songList[l].perfectPercent
                    };
                    if (!songToAdd.Contains(keptSong))
                    {
                        songToAdd.Add(keptSong);
                    }
                }
            }
            for (int m = 0; m < json.Count; m++)
            {
                for (int n = 0; n < newSongs.Count; n++)
                {
                    if (json[m].song.Equals(newSongs[n]))
                    {
                        SongJson newSong = new SongJson
                        {
                            index = json[m].index,
                            song = json[m].song,
                            displayName = json[m].displayName,
                            bought = false,
                            ads = json[m].ads,
                            price = json[m].price,
                            highScore = 0,
                            perfectPercent = 0
                        };
                        if (!songToAdd.Contains(newSong))
                        {
                            songToAdd.Add(newSong);
                        }
                    }
                }
            }
            userData.songList.Clear();
            int songIndex = 0;
            while (songIndex < songToAdd.Count)
            {
                userData.songList.Add(songToAdd[songIndex]);
                songIndex++;
            }
            Singleton<DataManager>.Instance.SaveData(userData, Singleton<DataManager>.Instance.UserDataFile);
            ShowListSong(json);
            return;
        }
        else
        {
            print(" Game & Data is UpToDate ");
            // This branch does not persist anything. A server song with no local name match gets
            // no cell at all.
            for (int i = 0; i < json.Count; i++)
            {
                for (int j = 0; j < songList.Count; j++)
                {
                    // Cells follow server order, with the server's price and ads but the saved
                    // bought flag and scores.
                    if (json[i].song.Equals(songList[j].song))
                    {
                        GameObject obj = UnityEngine.Object.Instantiate(SongCell, SongScrollView.transform);
                        CellDefine component = obj.GetComponent<CellDefine>();
                        SongJson data = new SongJson
                        {
                            index = json[i].index,
                            displayName = json[i].displayName,
                            song = json[i].song,
                            ads = json[i].ads,
                            price = json[i].price,
                            bought = songList[j].bought,
                            highScore = songList[j].highScore,
                            perfectPercent = songList[j].perfectPercent
                        };
                        component.Data = data;
                        component.SetUI();
                    }
                }
            }
        }
        // Reached only from the equal-count branch, because the other branches return. It adds one
        // ContinueCell after the songs.
        for (int j = 0; j < 1; j++)
        {
            UnityEngine.Object.Instantiate(ContinueCell, SongScrollView.transform);
        }
    }

    /// <summary>
    /// Appends the song and saves the whole user data file at once.
    /// </summary>
    private void AddSong(UserData data, SongJson sj)
    {
        data.songList.Add(sj);
        Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
    }

    /// <summary>
    /// Updates only the diamond count; RefreshUI updates hearts as well.
    /// </summary>
    public void ShowPlayerData(UserData data)
    {
        Diamond.text = data.diamond.ToString();
    }

    /// <summary>
    /// The only yield is on an empty list, so once started, all rows are built in the first step.
    /// Called without StartCoroutine or MoveNext, it does nothing. The scroll length gets 80 per
    /// row.
    /// </summary>
    public IEnumerator ShowWorldLeaderboard(List<Score> lstscore)
    {
        playerNo = 0;
        playerPos = 0;
        PlayerPosition.SetActive(false);
        UserData data = Singleton<DataManager>.Instance._UserData;
        WorldPlayerTransform.GetComponent<ScrollRect>().endRect = 80 * lstscore.Count;
        foreach (Transform item in WorldPlayerTransform)
        {
            UnityEngine.Object.Destroy(item.gameObject);
        }
        if (lstscore.Count <= 0)
        {
            yield break;
        }
        for (int i = 0; i < lstscore.Count; i++)
        {
            Score score = lstscore[i];
            // Score ids are compared as text against the stored user ID, so both must be formatted
            // the same way.
            if (score.id.ToString().Equals(data.userID))
            {
                PlayerPosition.SetActive(true);
                playerNo = i + 1;
                // Example: with 200 rows and the player at index 9, playerNo is 10. Since 10 <
                // 199, playerPos = 100 - (int)(10 / 200 * 100) = 95. The last two ranks show the
                // 5% line instead.
                if (playerNo < lstscore.Count - 1)
                {
                    playerPos = 100 - (int)((float)playerNo / (float)lstscore.Count * 100f);
                    PlayerPosition.GetComponentInChildren<Text>().text = "You are " + playerPos + "% best of the world";
                }
                else
                {
                    PlayerPosition.GetComponentInChildren<Text>().text = "You are 5% best of the world";
                }
            }
            else if (playerNo.Equals(0))
            {
                // Rows before the player's show the 5% text; the player's own line then stands.
                PlayerPosition.SetActive(true);
                PlayerPosition.GetComponentInChildren<Text>().text = "You are 5% best of the world";
            }
            GameObject obj = UnityEngine.Object.Instantiate(WorldPlayerCell, WorldPlayerTransform);
            WorldScoreDefine component = obj.GetComponent<WorldScoreDefine>();
            component.data = lstscore[i];
            component._no = i + 1;
            // An exception from one row's SetUI is swallowed, so the remaining rows are still
            // built.
            try
            {
                component.SetUI();
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Rebuilds the friend rows in list order, ranked from 1. Unlike the world list, it sets no
    /// scroll length and shows no position line, and an exception from SetUI ends the loop.
    /// </summary>
    public void ShowFriendLeaderboard(List<Score> lstscore)
    {
        foreach (Transform item in FriendPlayerTransform)
        {
            UnityEngine.Object.Destroy(item.gameObject);
        }
        if (lstscore.Count <= 0)
        {
            return;
        }
        for (int i = 0; i < lstscore.Count; i++)
        {
            GameObject obj = UnityEngine.Object.Instantiate(FriendPlayerCell, FriendPlayerTransform);
            FriendScoreDefine component = obj.GetComponent<FriendScoreDefine>();
            component.data = lstscore[i];
            component._no = i + 1;
            component.SetUI();
        }
    }

    /// <summary>
    /// Plays a preview only while music is on. A clip is loaded only when nothing is playing or the
    /// current clip has a different name, so tapping the song already playing does not restart it.
    /// </summary>
    public void HandlePlayShort(string songname)
    {
        Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("Play Demo: " + songname);
        Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent("Play Demo: " + songname);
        if (GameSetting.Music)
        {
            backfromgame = false;
            if (!source.isPlaying || !source.clip.name.Equals(songname))
            {
                StartCoroutine(LoadClip(songname));
            }
        }
    }

    /// <summary>
    /// Replay runs once after 15 seconds and does not reschedule itself.
    /// </summary>
    public void PlayShortLoop()
    {
        Invoke("Replay", 15f);
    }

    /// <summary>
    /// Restarts the current clip from the start at full volume, but only while music is on and the
    /// source is active and enabled.
    /// </summary>
    public void Replay()
    {
        source.volume = 1f;
        playTime = 1f;
        if (GameSetting.Music && source.isActiveAndEnabled)
        {
            source.Play();
        }
    }

    /// <summary>
    /// Built-in song names go straight to the game with unlock type Default. Any other song needs
    /// both its mp3 and its json under persistentDataPath. If either file is missing, the saved
    /// entry is not marked as downloaded, or the json is shorter than 10 characters, the song is
    /// downloaded again, which needs a network.
    /// </summary>
    public void HandlePLayClicked(string songname, int songindex)
    {
        Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("Play " + songname);
        Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent("Play" + songname);
        if (songname.Equals("JustBe") || songname.Equals("Accomplishments") || songname.Equals("Trap_To_The_Future") || songname.Equals("Chillwave") || songname.Equals("Sensational") || songname.Equals("Survivors") || songname.Equals("Fortheweekend"))
        {
            source.Stop();
            Singleton<AudioController>.Instance.PlaySound1();
            GameSetting.SongName = songname;
            GameSetting.SongIndex = songindex;
            GameSetting.SongTypeUnlock = "Default";
            Loading.SetActive(true);
            animator.enabled = true;
            StartCoroutine(LoadGameSceneAsync());
            if (CheckInternet())
            {
                Singleton<EventsTracking>.Instance.Send_song_start(Singleton<EventsTracking>.Instance.GetSession(), "MainMenu", songname, songindex, "Default");
            }
        }
        else if (!File.Exists(Application.persistentDataPath + songSavePath + songname + songExtent) || !File.Exists(Application.persistentDataPath + dataSavePath + songname + dataExtent))
        {
            // Offline, a tap-to-hide notice is shown and the Menu scene is reloaded 1 second
            // later.
            if (!CheckInternet())
            {
                Singleton<UIManager>.Instance.ShowNotify("You need internet connection to download data, pls try again", NotifyType.TapToHide);
                Invoke("ChangeSceneDelayed", 1f);
                return;
            }
            print("download song and/or data");
            Singleton<AudioController>.Instance.PlaySound1();
            // Switches to the Downloading scene and starts the download; SongName and SongIndex
            // are set immediately after.
            Singleton<GameController>.Instance.ChangeScene("Downloading");
            Singleton<AWSController>.Instance.DownloadSongnData(songname, songindex);
            GameSetting.SongName = songname;
            GameSetting.SongIndex = songindex;
        }
        else if (File.Exists(Application.persistentDataPath + songSavePath + songname + songExtent) && File.Exists(Application.persistentDataPath + dataSavePath + songname + dataExtent))
        {
            // The downloaded flag is read by position, so songindex must be a valid index into the
            // saved song list, in the same order the cells use.
            if (Singleton<DataManager>.Instance._UserData.songList[songindex].downloaded)
            {
                Singleton<AudioController>.Instance.PlaySound1();
                string text = File.ReadAllText(Application.persistentDataPath + dataSavePath + songname + dataExtent);
                // A file under 10 characters, such as an empty or "{}" file, is treated as missing
                // data.
                if (text.Length < 10)
                {
                    if (!CheckInternet())
                    {
                        Singleton<UIManager>.Instance.ShowNotify("You need internet connection to download data, pls try again ", NotifyType.TapToHide);
                        Invoke("ChangeSceneDelayed", 1f);
                        return;
                    }
                    Singleton<AudioController>.Instance.PlaySound1();
                    Singleton<GameController>.Instance.ChangeScene("Downloading");
                    Singleton<AWSController>.Instance.DownloadSongnData(songname, songindex);
                    GameSetting.SongName = songname;
                    GameSetting.SongIndex = songindex;
                    return;
                }
                Singleton<AudioController>.Instance.PlaySound1();
                // Mutes the menu source instead of stopping it, and shows the loading overlay
                // during the 2-second wait before the Game scene.
                source.volume = 0f;
                GameSetting.SongName = songname;
                GameSetting.SongIndex = songindex;
                Loading.SetActive(true);
                animator.enabled = true;
                StartCoroutine(LoadGameSceneAsync());
                // These GameSetting values are set before the coroutine's 2-second wait ends, so
                // they are in place when the Game scene loads.
                List<SongJson> songList = Singleton<DataManager>.Instance._UserData.songList;
                // SongTypeUnlock follows the chosen song: unlocked by ads, by diamonds, or free.
                if (songList[songindex].ads > 0)
                {
                    GameSetting.SongTypeUnlock = "UnlockbyAds";
                }
                else if (songList[songindex].price > 0)
                {
                    GameSetting.SongTypeUnlock = "UnloclbyDiamond";
                }
                else
                {
                    GameSetting.SongTypeUnlock = "Default";
                }
                if (CheckInternet())
                {
                    Singleton<EventsTracking>.Instance.Send_song_start(Singleton<EventsTracking>.Instance.GetSession(), "MainMenu", songname, songindex, GameSetting.SongTypeUnlock);
                }
            }
            else
            {
                if (!CheckInternet())
                {
                    Singleton<UIManager>.Instance.ShowNotify("You need internet connection to download data, pls try again", NotifyType.TapToHide);
                    Invoke("ChangeSceneDelayed", 1f);
                    return;
                }
                Singleton<AudioController>.Instance.PlaySound1();
                Singleton<GameController>.Instance.ChangeScene("Downloading");
                Singleton<AWSController>.Instance.DownloadSongnData(songname, songindex);
                GameSetting.SongName = songname;
                GameSetting.SongIndex = songindex;
            }
        }
    }

    /// <summary>
    /// This method, HideNotify and Replay are all called through Invoke by name, so renaming any of
    /// them stops the delayed call without a compile error.
    /// </summary>
    private void ChangeSceneDelayed()
    {
        Singleton<GameController>.Instance.ChangeScene("Menu");
    }

    private void HideHeartNotify()
    {
        NotEnoughHeart.SetActive(false);
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so the switch waits 2 seconds of game time. SceneDisable's
    /// StopAllCoroutines cancels it.
    /// </summary>
    private IEnumerator LoadGameSceneAsync()
    {
        yield return new WaitForSeconds(2f);
        Singleton<GameController>.Instance.ChangeScene("Game");
    }

    public void RefreshUI(UserData data)
    {
        // E.g. 3 hearts with a cap of 5 shows "3/5".
        Heart.text = data.heart + "/" + GameSetting.MaximumHeart;
        Diamond.text = data.diamond.ToString();
    }

    /// <summary>
    /// Shows the timer label and sets its text. HideHeartTimer only disables the label and keeps
    /// the text.
    /// </summary>
    public void SetHeartTimer(string text)
    {
        HeartTimer.enabled = true;
        HeartTimer.text = text;
    }

    public void HideHeartTimer()
    {
        HeartTimer.enabled = false;
    }

    private IEnumerator LoadClip(string songname)
    {
        if (songname.Equals("JustBe") || songname.Equals("Accomplishments") || songname.Equals("EnergyActionOpliftingPop") || songname.Equals("Trap_To_The_Future") || songname.Equals("Chillwave") || songname.Equals("Sensational") || songname.Equals("Survivors") || songname.Equals("Fortheweekend"))
        {
            source.clip = Resources.Load<AudioClip>("Music/" + songname);
            if (GameSetting.Music)
            {
                playTime = 1f;
                source.volume = 1f;
                source.Play();
            }
        }
        else
        {
            string path = "file://" + Application.persistentDataPath + songSavePath + songname + songExtent;
            WWW www = new WWW(path);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                print(www.error);
            }
            else
            {
                // HandlePlayShort later compares source.clip.name with the song name to decide
                // whether this clip needs to be loaded again.
                source.clip = www.GetAudioClipCompressed();
                if (GameSetting.Music)
                {
                    playTime = 1f;
                    source.volume = 1f;
                    source.Play();
                }
            }
        }
        Invoke("Replay", 15f);
    }

    /// <summary>
    /// Checks only the reachability that Unity reports, which says whether a LAN or carrier network
    /// is available. No request is sent, so it cannot tell whether a server answers.
    /// </summary>
    private bool CheckInternet()
    {
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            return true;
        }
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            return true;
        }
        return false;
    }
}
