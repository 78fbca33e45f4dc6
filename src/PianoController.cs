using UnityEngine;
using System;
using System.IO;
using System.Collections;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Facebook.Unity;
using Evvezo.Utils;

/// <summary>
/// Most gameplay state lives in private fields that SetupData and SetupPreGame reset at the start
/// of every round, including each endless round. A new field that must not carry over between
/// rounds needs a reset in one of those two methods.
/// </summary>
public class PianoController : Singleton<PianoController>
{
    [Header("AutoPlay")]
    public bool AutoPlayEnable;
    /// <summary>
    /// When TestBlockBar is true, SetupMusic and DeseriliazeData return at once, so neither a clip
    /// nor a note chart is loaded for the round.
    /// </summary>
    public bool TestBlockBar;

    #region STATE
    /// <summary>
    /// Accessor over the public gameState field. Both names read and write the same value, and
    /// Update picks its branch from it every frame.
    /// </summary>
    public GameState _gameState 
    { 
        get
        { 
            return gameState;
        } 
        set
        { 
            gameState = value; 
        }
    }
    /// <summary>
    /// Read-only view of gameTimer, which SetupPreGame sets back to 0 each round. The clock that
    /// GameUpdate compares with note times is the separate timer field.
    /// </summary>
    public float GameTimer
    {
        get
        {
            return gameTimer;
        }
    }

    [Header("Objects")]
    public GameObject BlockBarObj;
    public GameObject ControlZoneObj;
    public GameObject GameZoneObj;

    [Header("Block Bar")]
    public SpriteRenderer BlockBar;
    public Sprite[] BarTheme; // 0-classic,1-rainbow 2-girl

    [Header("Prefab")]
    public GameObject Node;
    public GameObject NodeGift;
    public GameObject NodeBig;
    public AudioSource audioSource;


    [Header("UI In-Game")]
    public GameObject UI;
    public Text txtScore;
    public Animator scoreText;
    public Image textTutorial;
    public Image HandTutorial;
    public Image imgCounter;
    public Text textStart;
    public Text textEndless;

    [Header("UI Rewind")]
    public GameObject panelRewind;
    public Text txtRewindCounter;
    public Text txtRewindScore;
    public Text txtRewindCash;
    public Text txtWaitingRewind;
    public Button btnRewindbyAds;
    public Button btnRewindbyCash;
    public Button btnCloseRewind;

    /// <summary>
    /// Set by PianoTimeRewind. HideRewindPanel checks it after its 10 s wait, so once a rewind is
    /// bought the timeout only restores the block bar's sorting order and does not end the run.
    /// </summary>
    bool rewindSuccess;
    /// <summary>
    /// Only feeds the number shown on the rewind panel; the panel's real timeout is the wait in
    /// HideRewindPanel.
    /// </summary>
    float rewindcounter; // in second
    /// <summary>
    /// Diamond price of the current rewind offer, recomputed by RewindPanel from rewindTime each
    /// time the panel opens.
    /// </summary>
    int rewindCashValue;
    /// <summary>
    /// Rewinds bought in the current run. SetupPreGame clears it only outside endless mode, so the
    /// rewind price keeps rising across endless rounds until Gamewin sets it back to 0.
    /// </summary>
    int rewindTime;
    /// <summary>
    /// Chosen in Update's End branch; it tells the close and timeout paths whether turning down the
    /// rewind leads to GameOver or to Gamewin.
    /// </summary>
    public RewindType rewindType;

    GameObject tmp;
    /// <summary>
    /// Number of nodes captured by FindAllNodes at the miss. The rewind handlers step index back by
    /// this many so those notes spawn again, then clear it.
    /// </summary>
    int nodeDeath;

    [Header("UI Gameover")]
    public GameObject panelGameover;
    public Text txtGameover;
    public Text txtTryAgain;
    public Text txtSongName;
    public Text txtEndgameScore;
    public Text txtPerfectRatio;
    public Text txtBestScore;
    public Button btnMenu;
    public Button btnReplay;
    public Button btnShare;

    [Header("UI GameWin")]
    public GameObject panelGamewin;
    public Text txtCongrat;
    public Text txtSongNamew;
    public Text txtEndgameTotalScorew;
    public Text txtPerfectRatiow;
    public Text txtTotalPerfecrRatiow;
    public Text txtBestScorew;
    public Button btnMenuw;
    public Button btnReplayw;
    public Button btnSharew;
    public GameObject[] stars;
    public GameObject DoubleReward;

    [Header("UI Gift")]
    public GameObject panelUnlockGift;
    public Button equipGiftBlockbar;
    public Animator animUnlockGift;

    [Header("UI Reward")]
    public GameObject panelReward;
    public Text txtReward;

    [Header("Sprite")]
    public Sprite[] sptImage;
    #endregion 

    #region  PARTICLES
    [Header("Particle")]
    public GameObject parNormal;
    public GameObject parPerfect;
    public GameObject[] explosionEffect;
    [Range(-2f,2f)]
    public float parCenterX;
    [Range(-2f,2f)]
    public float parCenterY;
    public float parCenterYoffset;
    GameObject parCenter;
    public GameObject perfectText;
    public GameObject[] parCollision;
    [Range(0f, 5f)]
    public float offsetX;
    /// <summary>
    /// offsetY raises particle spawn points above the hit position in ParticleNormal and
    /// ParticlePerfect.
    /// </summary>
    [Range(0f, 5f)]
    public float offsetY;
    #endregion

    #region VARIABLE

    #region color_pallete
    [Header("Color")]
    public Color32[] color;
    public Color32[] center;
    #endregion

    /// <summary>
    /// index is the next chart entry GameUpdate will spawn. OnCounter compares nodeCounting with
    /// nodeCount to detect the end of the song.
    /// </summary>
    [Header("Variable")]
    int index = 0, nodeCount = 0, nodeGift = -1, nodeCounting = 0, nodeChange = 0, endlessCounter = 0; // index of music , the song length , random setup for gift node , nodes have been counted , node size change...
    /// <summary>
    /// timer is the note clock compared with each timeAppear, and timeWait counts down the pre-game
    /// countdown that GameTutorial animates. tempTimeScale is the speed that PauseGame and the
    /// rewind handlers restore.
    /// </summary>
    float gameTimer, timeWait, tempTimeScale, timer;
    /// <summary>
    /// nodeToShow is the hit count, one third of the chart, at which OnCounter starts the
    /// background animation, and currentCounting counts those hits.
    /// </summary>
    int nodeToShow, currentPerfect, currentCounting;
    /// <summary>
    /// Parsed note chart, null until DeseriliazeData runs. SceneDisable clears it, while replay and
    /// endless restarts keep it, so SetupPreGame reuses the same chart on those paths.
    /// </summary>
    MusicDataJson datareader;
    /// <summary>
    /// SceneEnable sets Pause for the countdown and PlayGame sets Playing. An End value makes
    /// Update run its end-of-round branch once.
    /// </summary>
    public GameState gameState;
    


    //UI Score
    int score, perfect, star, counter, diamond, heart;
    /// <summary>
    /// rewardDiamond is the diamonds earned this round, and Update animates countDiamond up to it
    /// once countdiamond is on. The diamond and heart fields keep the last reward amounts so
    /// DoubleRewardFinishVideo can grant them a second time.
    /// </summary>
    float rewardDiamond, countDiamond;
    bool countdiamond ;

    // region
    bool callEnd, pause;

    #endregion

    #region BACKGROUND

    [Header("Background - Animation")]
    public bool isShowAnimation;
    public Transform BackgroundTransform;
    public GameObject[] BackgroundsAnim;
    GameObject BackgroundAnim;

    #endregion

    #region OBJECT VISIBLE
    /// <summary>
    /// Update does nothing until SetupData sets this, so the controller stays idle before the first
    /// SceneEnable.
    /// </summary>
    bool sceneEnable;
    #endregion

    #region BUTTON
    /// <summary>
    /// menuable and restartable gate the win and game-over buttons. The button handlers clear them,
    /// and SetupPreGame sets them back to true.
    /// </summary>
    bool shareable, restartable, menuable;
    #endregion

    #region PLAYER_INFO
    [Header("Info")]
    public Image playerAvatar;
    public Text playerScore;
    #endregion

    #region UserData
    [Header("Data")]
    UserData data;
    #endregion

    #region Notify
    [Header("Notify")]
    public GameObject Notify;
    #endregion

    #region PERFECT COMBO
    [Header("Combo Perfect")]
    public GameObject TxtCombo;
    /// <summary>
    /// Consecutive perfect Normal hits needed before the combo bonus and the X multiplier label
    /// start. OnPerfectChange and ShowStatusText both test perfectComboCount against
    /// CountToPerfectCombo − 1.
    /// </summary>
    [Range(1, 10)]
    public int CountToPerfectCombo ;
    /// <summary>
    /// perfectComboCount is the current run of consecutive perfect Normal hits. tempIndexP is the
    /// nodeOrder of the last such hit, used to tell whether the next perfect continues the run, and
    /// perfectComboStreak is the tier from GetPerfectComboStreak.
    /// </summary>
    int perfectComboStreak, perfectComboCount, tempPerfect = 0, tempIndexP = 0;
    float tempTime;
    #endregion

    #region TRAIL_COLOR
    [Header("Trail Define")]
    Gradient trailDefine;
    #endregion

    GameObject collisionObj;

    #region Object Pool
    [Header("Object Pool")]
    public int nodeIndexPool; //index node
    public int barPerfectIndexPool; // index perfect bar
    ObjectPooler objectPooler;
    #endregion

    #region Perfect Streak Image

    public Sprite[] spriteStreaks;

    #endregion

    #region Track Game Play time
    [Tooltip("Tracking Event")]
    DateTime p_start;
    [Tooltip("Tracking Event")]
    DateTime p_end;
    [Tooltip("Tracking Event")]
    DateTime p_faild;
    #endregion

    GameObject[] PerfectTextObj = new GameObject[4];
    /// <summary>
    /// Snapshot of the active nodes taken when the round ends. PianoTimeRewind moves these back and
    /// uses their count.
    /// </summary>
    List<GameObject> gameobj = new List<GameObject>();
    
    /// <summary>
    /// ShowStatusText destroys the first entry and adds the new label on each call, so one new
    /// label replaces the previous one.
    /// </summary>
    public List<GameObject> perfectT = new List<GameObject>(1);
    
    [Range(0f, 100f)]
    public int perfectToShow = 50;

    Vector3 pos;
    
    #region SCENE_ENABLE-DISABLE
    /// <summary>
    /// Starts or restarts a round and is called again by the replay buttons and by EndlessMode.
    /// Nothing happens beyond stamping p_start unless GameController reports the Game scene.
    /// gameState ends as Pause so Update runs the countdown and spawns nothing until PlayGame flips
    /// it.
    /// </summary>
    public void SceneEnable()
    {
        // Stamped before the scene check, so even a call outside the Game scene restarts the
        // play-time measurement.
        p_start = DateTime.Now;

        if (!Singleton<GameController>.Instance._SceneUI.Equals(SceneUI.Game))
        {
            return;
        }
            objectPooler = ObjectPooler.SharedInstance;
            // SetupData must come first. It takes the UserData and removes the old button
            // listeners, and SetupPreGame, SetupButton and ShowPlayerAvatar all rely on that.
            SetupData();
            DeleteNode();//Secure
            SetupPreGame();
            ShowPlayerAvatar();
            CheckEndlessMode();
            // PlayGame switches to Playing after GameSetting.TimeWait, and PlayAudio starts the
            // clip after 4.28 s. CheckEndlessMode has already changed Time.timeScale, and both
            // waits use scaled time, so in endless rounds they pass faster in real time.
            StartCoroutine(PlayGame());
            StartCoroutine(PlayAudio(4.28f));

           
            //pause before playgame
            gameState = GameState.Pause;
    }

    public void SetupObjectPool()
    {
    }

    /// <summary>
    /// Besides showing or hiding the avatar badge, this sets up the playfield. Tutorial players get
    /// TutorialWidth and the tutorial camera X, with the block bar moved under the camera; everyone
    /// else gets the PassTutorial values.
    /// </summary>
    void ShowPlayerAvatar()
    {
        if (data.passedtutorial && !string.IsNullOrEmpty(data.userName))
        {
            playerAvatar.transform.parent.gameObject.SetActive(true);
            playerAvatar.enabled = true;
            playerScore.enabled = true;
            SetPlayerInfo();
        }
        else
        {
            playerAvatar.transform.parent.gameObject.SetActive(false);
            playerAvatar.enabled = false;
            playerScore.enabled = false;
        }

        //Analytics
        if (!data.passedtutorial)
        {
            // Sent every time a round starts while the tutorial flag is still false, so replaying
            // the tutorial sends it again.
            Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("tutorial_start");
        }
      
        if (!data.passedtutorial)
        {
            // InstantWidth is the width CalculateNodeX spreads nodes across, so it has to be set
            // before GameUpdate spawns the first node.
            GameSetting.InstantWidth = GameSetting.TutorialWidth;
            Camera.main.transform.position = new Vector3(GameSetting.TutorialCameraX,Camera.main.transform.position.y,Camera.main.transform.position.z);
            BlockBarObj.transform.position = new Vector3(Camera.main.transform.position.x, -2.75f, 0f);
        }
        else
        {
            GameSetting.InstantWidth = GameSetting.PassTutorialWidth;
            Camera.main.transform.position = new Vector3(GameSetting.PassTutorialCameraX, Camera.main.transform.position.y, Camera.main.transform.position.z);
        }
        ControlZoneObj.SetActive(true);
        GameZoneObj.SetActive(true);
        BlockBarObj.SetActive(true);
        // Endless rounds skip this sound, and each endless restart passes through here again.
        if(!GameSetting.EndlessMode)
        Singleton<AudioController>.Instance.PlaySound2();
    }

    /// <summary>
    /// At the start of a normal round score is 0. A song whose stored high score is 0 therefore
    /// hides both the score label and its container, while any positive best shows them with that
    /// best as text.
    /// </summary>
    void SetPlayerInfo()
    {
        if (data.songList[GameSetting.SongIndex].highScore > score)
        {
            playerAvatar.transform.parent.transform.parent.gameObject.SetActive(true);
        }
        playerScore.gameObject.SetActive(true);
        playerScore.text = data.songList[GameSetting.SongIndex].highScore.ToString();
        if (data.songList[GameSetting.SongIndex].highScore.Equals(score))
        {
            playerScore.gameObject.SetActive(false);
            playerAvatar.transform.parent.transform.parent.gameObject.SetActive(false);
        }
        if (!string.IsNullOrEmpty(data.userID))
        {
            // The request asks for a 50×50 square picture of the user's profile. The callback runs
            // later; on error it only logs and leaves the current sprite in place.
            string fbPhotoUrl = data.userID + "/picture?type=square&width=50&height=50";
            FB.API(fbPhotoUrl, HttpMethod.GET, result =>
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    print("get player avatar error: " + result.Error);
                    return;
                }
                var texture = result.Texture;
                // new Vector2() is a (0,0) pivot, the bottom-left corner of the texture.
                playerAvatar.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2());
            });
        }
        
    }

    /// <summary>
    /// Ends a session. It reports time since the last SceneEnable, hides the play zones, drops
    /// datareader so the next SceneEnable reads the chart again, and refreshes the menu UI when
    /// user data exists.
    /// </summary>
    public void SceneDisable()
    {
        p_end = DateTime.Now;

        TimeSpan playtime = p_end - p_start;
        // The whole span is sent in minutes. A 90 s session is reported as 1.5.
        float time = (float)playtime.TotalMinutes;
        Singleton<EventsTracking>.Instance.SetPlayTime(time);

        BlockBarObj.SetActive(false);
        ControlZoneObj.SetActive(false);
        GameZoneObj.SetActive(false);
        // DeleteNode only deactivates nodes, so they stay in the pool. StopAllCoroutines cancels
        // countdown, audio, particle and rewind coroutines started on this component, but calls
        // scheduled with Invoke keep running.
        DeleteNode();
        StopAllCoroutines();
        datareader = null;
        if(Singleton<DataManager>.Instance._UserData != null)
            Singleton<UIManager>.Instance.RefreshUI(Singleton<DataManager>.Instance._UserData);
    }

    #endregion

    #region  MODE CHECK : NORMAL OR ENDLESS
    /// <summary>
    /// Endless rounds stack speed: each one adds 0.25 to Time.timeScale and sets the audio pitch to
    /// match. Coming from a normal round at 1, the first endless round runs at 1.25 and the second
    /// at 1.5. Normal mode resets score, perfect, speed and endlessCounter, so only endless rounds
    /// carry the score forward.
    /// </summary>
    void CheckEndlessMode()
    {
        if (GameSetting.EndlessMode)
        {
            Time.timeScale += 0.25f;
            audioSource.pitch = Time.timeScale;
            // tempTimeScale keeps this round's speed for PauseGame and the rewind handlers to
            // restore after they change Time.timeScale.
            tempTimeScale = Time.timeScale;
            // Counts endless rounds; Gamewin multiplies the chart length by one plus this count
            // for the total-perfect ratio.
            endlessCounter++;
        }
        else
        {
            tempTimeScale = 1;
            score = 0;
            perfect = 0;
            txtScore.text = score.ToString();
            Time.timeScale = 1f;
            endlessCounter = 0;
        }
    }

    #endregion

    #region SETUP
    /// <summary>
    /// Goes through BackgroundsAnim and instantiates entry i whenever GameSetting.Background
    /// contains the text of i + 1. Each match destroys the previous instance first, so only the
    /// last match survives. With at least 12 entries, a value containing 12 also contains 1 and 2,
    /// and index 11 wins.
    /// </summary>
    void SetupBackground()
    {
        for (int i = 0; i < BackgroundsAnim.Count(); i++)
        {
            if (GameSetting.Background.Contains((i + 1).ToString()))
            {
                Destroy(BackgroundAnim);
                BackgroundAnim = Instantiate(BackgroundsAnim[i], BackgroundTransform);
            }
        }
    }

    /// <summary>
    /// Picks the BarTheme sprite whose name equals GameSetting.BarName and loads the matching
    /// effect prefab from Resources.
    /// </summary>
    void SetupBlockBar()
    {
        foreach (Sprite theme in BarTheme)
        {
            if (theme.name.Equals(GameSetting.BarName))
            {
                BlockBar.sprite = theme;
                // parCenter is the effect ParticlePerfect instantiates under the block bar on
                // every perfect hit. When no theme name matches, it and the sprite keep their
                // previous values.
                parCenter = Resources.Load<GameObject>("Prefabs/BlockBarsEffect/" + GameSetting.BarName);
            }
        }
    }

    /// <summary>
    /// Adds one handler per button each round. SetupData has already removed every listener, so the
    /// handlers do not pile up across replays.
    /// </summary>
    void SetupButton()
    {
        btnReplay.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlaySound1();
            if (restartable)
            {
                // Interstitials are skipped for the first song in songList and for players with
                // removeads.
                if (!GameSetting.SongName.Equals(data.songList[0].song) && !data.removeads)
                {
                    #region Admod
                    // For replay they are also skipped while the current song is songList[1] and
                    // that entry's high score is still 0. Replaying the second song before ever
                    // scoring on it therefore shows no ad.
                    if (!data.songList[1].highScore.Equals(0) || !data.songList[1].song.Equals(GameSetting.SongName))
                    {
                        SingletonMono<AdsService>.Instance.ShowInterstitialAds();
                    }
                    #endregion
                }
                restartable = false;
                StopAllCoroutines();
                // SceneEnable starts the new round first. The tagged nodes are then destroyed, the
                // inactive objects of pool 0 are destroyed, and InitObjectPool builds the pool
                // again.
                SceneEnable();
                RealDeleteNode();
                ResetObjectPool();
                Singleton<ObjectPooler>.Instance.InitObjectPool();
            }
        });
        btnMenu.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlaySound1();
            if (menuable)
            {
                // Reads UserData afresh from DataManager into a local that hides the data field.
                UserData data = Singleton<DataManager>.Instance._UserData;
                    if (!GameSetting.SongName.Equals(data.songList[0].song) && !data.removeads)
                    {
                        SingletonMono<AdsService>.Instance.ShowInterstitialAds();
                    }
                    SceneDisable();
                    menuable = false;
                    // Leaving to the menu marks the tutorial as passed and saves it, so a player
                    // who quits the tutorial does not get it again.
                    if (!data.passedtutorial)
                    {
                        data.passedtutorial = true;
                        Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
                    }
                Singleton<GameController>.Instance.ChangeScene("Menu");
                Singleton<UIManager>.Instance.BackFromGame();
                RealDeleteNode();
                ResetObjectPool();
                Singleton<ObjectPooler>.Instance.InitObjectPool();
            }
        });
        btnShare.onClick.AddListener(() =>
        {
            ButtonShare();
        });
        btnReplayw.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlaySound1();
            if (restartable)
            {
                if (!GameSetting.SongName.Equals(data.songList[0].song) && !data.removeads)
                {
                    SingletonMono<AdsService>.Instance.ShowInterstitialAds();
                }
                restartable = false;
                SceneEnable();
                RealDeleteNode();
                ResetObjectPool();
                Singleton<ObjectPooler>.Instance.InitObjectPool();
            }
        });
        btnMenuw.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlaySound1();
            if (menuable)
            {
                UserData data = Singleton<DataManager>.Instance._UserData;
                if (!GameSetting.SongName.Equals(data.songList[0].song) && !data.removeads)
                {
                    SingletonMono<AdsService>.Instance.ShowInterstitialAds();
                }
                SceneDisable();
                menuable = false;
                if (!data.passedtutorial)
                {
                    data.passedtutorial = true;
                    Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
                }

                Singleton<GameController>.Instance.ChangeScene("Menu");
                Singleton<UIManager>.Instance.BackFromGame();
                // The leaderboard fetch runs only when a user name is set.
                if(data.userName != null)
                    StartCoroutine(Singleton<DreamloController>.Instance.GetAllScores());
            }
            RealDeleteNode();
            ResetObjectPool();
            Singleton<ObjectPooler>.Instance.InitObjectPool();
        });
        btnSharew.onClick.AddListener(() =>
        {
            ButtonShare();
        });
        btnRewindbyAds.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlaySound1();
            // A rewarded video is requested only when the device reports carrier or local-area
            // reachability. Otherwise the notice is shown, and its HideNotify follow-up closes the
            // offer a second later.
            if (CheckInternet())
            {
                SingletonMono<AdsService>.Instance.ShowRewardedVideoAds(TypeReward.Rewind);
            }
            else
            {
                ShowNotify("Please checking your internet connection and try again");
            }
        });
        btnRewindbyCash.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlaySound1();
            RewindByCash();
        });
        btnCloseRewind.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlaySound1();
            // Declining ends the round according to rewindType, which the End branch of Update
            // chose.
            StartCoroutine(CloseRewindPanel(rewindType));
        });
        equipGiftBlockbar.onClick.AddListener(() =>
        {
            EquipGiftBlockbar();
        });
    }

    /// <summary>
    /// Resets combo tracking, starts loading the song clip, takes the current UserData and switches
    /// Update on. It also clears all button listeners so the AddListener calls in SetupButton,
    /// which runs later in SetupPreGame, do not stack.
    /// </summary>
    void SetupData()
    {
        perfectComboStreak = 0;
        tempIndexP = 0;
        nodeCounting = 0;
        perfectComboCount = 0;
        // Zeroed here; CheckEndlessMode sets it again later in SceneEnable.
        tempTimeScale = 0;
        SetupMusic(GameSetting.SongName);
        data = Singleton<DataManager>.Instance._UserData;
        sceneEnable = true;
        count = true;
        Singleton<DataManager>.Instance._Scene = Scene.Game;
        //Remove All Listeners
        btnReplay.onClick.RemoveAllListeners();
        btnMenu.onClick.RemoveAllListeners();
        btnShare.onClick.RemoveAllListeners();
        btnReplayw.onClick.RemoveAllListeners();
        btnMenuw.onClick.RemoveAllListeners();
        btnSharew.onClick.RemoveAllListeners();
        btnRewindbyAds.onClick.RemoveAllListeners();
        btnRewindbyCash.onClick.RemoveAllListeners();
        btnCloseRewind.onClick.RemoveAllListeners();
        equipGiftBlockbar.onClick.RemoveAllListeners();

        //UI Control
        panelGameover.SetActive(false);
        panelGamewin.SetActive(false);
        // RewindPanel pushes the block bar behind the panel with sorting order -1, so a new round
        // puts it back to 0.
        BlockBarObj.GetComponent<SpriteRenderer>().sortingOrder = 0;
        textStart.gameObject.SetActive(false);
    }
    /// <summary>
    /// Resets per-round counters, button gates and UI, chooses the block bar, background and
    /// buttons, and makes sure a note chart is loaded. It derives nodeChange and nodeToShow from
    /// the chart length.
    /// </summary>
    void SetupPreGame()
    {
        timer = 0; gameTimer = 0; timeWait = 0; rewardDiamond = 0; countDiamond = 0;countdiamond = false;
        index = 0; nodeCount = 0; nodeGift = -1; callEnd = false; GameSetting.CurrentPerfect = 0;nodeChange = 0; nodeToShow = 0; currentPerfect = 0; currentCounting = 0;
        counter = 0; shareable = true; menuable = true; restartable = true; star = 0;
        txtScore.enabled = true;
        rewindSuccess = false;

        //UI
        if (!GameSetting.EndlessMode)
        {
            // Only normal rounds reset the rewind price and count, so the rewind price keeps
            // growing through a chain of endless rounds.
            rewindCashValue = GameSetting.RewindCashValue;
            rewindTime = 0;
            imgCounter.enabled = true;
            imgCounter.transform.gameObject.SetActive(true);
            imgCounter.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            textTutorial.gameObject.SetActive(true);
            textTutorial.enabled = true;
            HandTutorial.enabled = true;
            // Starting point for the tutorial hand, which GameTutorial then slides right and back
            // during the countdown.
            HandTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector2(-144, -330);
        }
        else
        {
            imgCounter.enabled = false;          
            textTutorial.enabled = false;
            HandTutorial.enabled = false;
        }
        imgCounter.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        // Starts the counter on sptImage[2]; GameTutorial later switches it to sptImage[1] and
        // then sptImage[0].
        imgCounter.GetComponent<Image>().sprite = sptImage[2];

        DeleteNode();

        SetupBlockBar();
        SetupBackground();
        SetupButton();


        stars[0].SetActive(false);
        stars[1].SetActive(false);
        stars[2].SetActive(false);


        // StartCoroutine runs the coroutine body up to its first yield at once. DeseriliazeData
        // has no yield before parsing, so datareader, nodeCount, nodeChange and nodeToShow are
        // filled before this method continues.
        if (datareader == null)
        {
            StartCoroutine(DeseriliazeData(GameSetting.SongName));
        }
        else
        {
            nodeCount = datareader.MusicData.Count;
            // A reused chart with no notes sends the player back to the menu with a notice instead
            // of starting the round.
            if (nodeCount.Equals(0))
            {
                Singleton<GameController>.Instance.ChangeScene("Menu");
                Singleton<UIManager>.Instance.ShowNotify("Song error", NotifyType.AutoHide);
                return;
            }
            // The integer division runs before RoundToInt. A 31-note chart gives 62 / 3 = 20 for
            // nodeChange and 31 / 3 = 10 for nodeToShow.
            nodeChange = Mathf.RoundToInt((2 * nodeCount) / 3);
            nodeToShow = Mathf.RoundToInt(nodeCount / 3);
        }

        // timeWait counts down from here in Update, and GameTutorial times its counter and hand
        // animations against it.
        timeWait = GameSetting.TimeWait;
        GameSetting.VeloYMini = 700;

        menuable = true; restartable = true;

    }

    /// <summary>
    /// Returns nodes to the pool by deactivating them. FindGameObjectsWithTag returns only active
    /// objects, so nodes already inactive are not touched.
    /// </summary>
    void DeleteNode()
    {

        GameObject[] nodeObject = GameObject.FindGameObjectsWithTag("Node");
        foreach (GameObject gnode in nodeObject)
        {
            gnode.SetActive(false);
        }
    }
    /// <summary>
    /// Destroys every active tagged node instead of deactivating it; the replay and menu buttons
    /// call it before the pool is rebuilt.
    /// </summary>
    void RealDeleteNode()
    {
        GameObject[] nodeObject = GameObject.FindGameObjectsWithTag("Node");
        foreach (GameObject gnode in nodeObject)
        {
            Destroy(gnode);
        }
    }
    /// <summary>
    /// Seven bundled songs load their clip from Resources/Music. Any other name is read from
    /// persistent storage by LoadClip, which finishes on a later frame. The name list must match
    /// the one in DeseriliazeData.
    /// </summary>
    void SetupMusic(string songname)
    {
        if (TestBlockBar) return;
        if (songname.Equals("JustBe") || songname.Equals("Accomplishments") ||
            songname.Equals("Trap_To_The_Future") || songname.Equals("Chillwave") ||
            songname.Equals("Sensational") || songname.Equals("Survivors") ||
            songname.Equals("Fortheweekend"))
        {
            audioSource.clip = Resources.Load("Music/" + songname) as AudioClip;
            audioSource.time = 0;
        }
        else
        {
            StartCoroutine(LoadClip(songname));
        }

    }
    /// <summary>
    /// Reads the note chart for the song: bundled names come from Resources/MusicData, and others
    /// come from Data/Songs/Json under persistentDataPath. Newtonsoft then parses the text into
    /// MusicDataJson.
    /// </summary>
    IEnumerator DeseriliazeData(string songname)
    {
        if (TestBlockBar) yield break;
        string jsondata = string.Empty;
        if (songname.Equals("JustBe") || songname.Equals("Accomplishments") ||
            songname.Equals("Trap_To_The_Future") || songname.Equals("Chillwave") ||
            songname.Equals("Sensational") || songname.Equals("Survivors") ||
            songname.Equals("Fortheweekend"))
        {
            jsondata = Resources.Load<TextAsset>("MusicData/" + songname).ToString();
        }
        else
        {
            jsondata = File.ReadAllText(Application.persistentDataPath + "/Data/Songs/Json/" + songname + ".json");
        }

        if (jsondata != null)
        {
            datareader = JsonConvert.DeserializeObject<MusicDataJson>(jsondata);
            nodeCount = datareader.MusicData.Count;
            nodeChange = Mathf.RoundToInt((2 * nodeCount) / 3);
            nodeToShow = Mathf.RoundToInt(nodeCount / 3);
        }
        else
        {
            Debug.Log("data null");
        }
        yield return null;
    }

    /// <summary>
    /// After the countdown this hides the tutorial overlays, shows the score, flashes the start
    /// text in normal mode and sets Playing. From then on Update advances timer and spawns notes.
    /// </summary>
    IEnumerator PlayGame()
    {
        yield return new WaitForSeconds(GameSetting.TimeWait);
        imgCounter.enabled = false;
        textTutorial.enabled = false;
        textTutorial.gameObject.SetActive(false);
        HandTutorial.enabled = false;
        Singleton<AudioController>.Instance.PlaySound3();
        txtScore.enabled = true;
        scoreText.gameObject.SetActive(true);
        if(!GameSetting.EndlessMode)
            textStart.gameObject.SetActive(true);
        // The start text stays up for one second of scaled time.
        StartCoroutine(DisableTextStart(1f));
        gameState = GameState.Playing;
    }
    IEnumerator DisableTextStart(float timer)
    {
        yield return new WaitForSeconds(timer);
        textStart.gameObject.SetActive(false);
    }
    /// <summary>
    /// Starts the clip at full volume after the delay, using the clip that SetupMusic or LoadClip
    /// assigned.
    /// </summary>
    IEnumerator PlayAudio(float timer)
    {
        yield return new WaitForSeconds(timer);
        audioSource.volume = 1f;
        audioSource.Play();
    }
    #endregion

    #region SCENE : GAMEPLAY
    // Update is called once per frame
    void Update()
    {
        // Runs every frame once SetupData has enabled the scene.
        if (!sceneEnable)
            return;
        
        // timeWait keeps dropping during the pre-game Pause, which lets GameTutorial animate the
        // countdown while nothing spawns.
        timeWait -= Time.deltaTime;
        GameTutorial();
        if (gameState.Equals(GameState.Playing))
        {  
            // Time.deltaTime is scaled, and in endless mode the audio pitch equals Time.timeScale.
            // The note clock and the sped-up song therefore advance at the same rate.
            timer += Time.deltaTime;
            GameUpdate();
             pause = false;
        }
        else if (gameState.Equals(GameState.Pause))
        {
            pause = true;
            if(panelRewind.activeSelf)
            {
                // The countdown is only for display. RoundToInt shows 10 for 9.6, and values below
                // zero are shown if the panel stays open longer.
                rewindcounter -= Time.deltaTime;
                txtRewindCounter.text = (Mathf.RoundToInt(rewindcounter)).ToString();
            }
        }
        else if (gameState.Equals(GameState.End) && !callEnd)
        {
            // Speed goes back to 1 so the 0.5 s and 10 s rewind waits run in real time.
            // StopAllCoroutines drops pending countdown, audio and particle coroutines, and
            // CancelInvoke removes a scheduled EndlessMode restart.
            Time.timeScale = 1f;
            rewindcounter = 10;
            StopAllCoroutines();
            CancelInvoke("EndlessMode");
            if (!GameSetting.EndlessMode)
            {
                tempTime = audioSource.time;
                callEnd = true;
                // A player still in the tutorial gets no rewind offer and goes straight to
                // GameOver after 0.5 s.
                if (!Singleton<DataManager>.Instance._UserData.passedtutorial)
                {
                    Invoke("GameOver", 0.5f);
                    return;
                }
                else
                {
                    
                    // Past the tutorial, a miss pauses the music, records the nodes on screen for
                    // a possible rewind, and opens the rewind offer. Refusing it leads to
                    // GameOver.
                    rewindType = RewindType.Gameover;
                    audioSource.Pause();
                    FindAllNodes();
                    Singleton<AudioController>.Instance.PlaySound5();
                    StartCoroutine(RewindPanel(rewindType)); //10 seconds for rewind
                }
            }
            else if (GameSetting.EndlessMode && Singleton<DataManager>.Instance._UserData.passedtutorial)
            {
                // In endless mode the normal song was already finished, so refusing the rewind
                // shows the win screen instead of game over.
                rewindType = RewindType.Gamewin;
                callEnd = true;
                audioSource.Pause();
                FindAllNodes();
                Singleton<AudioController>.Instance.PlaySound5();
                StartCoroutine(RewindPanel(rewindType)); // 10 seconds for rewind
            }
        }
        // Counts the shown reward up at 15 per second; a 45-diamond reward takes three seconds to
        // reach its total.
        if(panelGamewin.activeSelf && countdiamond && countDiamond < rewardDiamond)
        {
            countDiamond += 15f * Time.deltaTime;
            txtReward.text = (Mathf.RoundToInt(countDiamond)).ToString();
        }

        
        // The P key toggles pause through PauseGame.
        if (Input.GetKeyDown(KeyCode.P))
        {
            PauseGame();
        }

      
    }

    /// <summary>
    /// Spawns at most one node per frame: when timer passes the timeAppear of the entry at index,
    /// that note is placed and index advances. Several notes due in the same frame come out on
    /// consecutive frames, and nothing happens once index passes the last entry.
    /// </summary>
    void GameUpdate()
    {
        if (gameState.Equals(GameState.Pause)) return;
        if (index > nodeCount - 1) return;
        if (timer >= datareader.MusicData[index].timeAppear)
        {
            // The first note passes the 1000 gap marker to CalculateNodeX, which centres it at
            // half of InstantWidth and seeds GameSetting.PosGenPrevious for the notes after it.
            if (index.Equals(0))
            {
                var obj = objectPooler.GetPooledObject(nodeIndexPool); //Call Object Pool
                obj.transform.position = new Vector3(CalculateNodeX(1000f), GameSetting.GameHeight, -1f);
                NodeController no = obj.GetComponent<NodeController>();
                no.nodeOrder = index;
                no.NodeStart();
                obj.SetActive(true);
                obj.GetComponent<TimeBody>().TimeBodyStart();
            }

            if (index >= 1)
            {
                var obj = objectPooler.GetPooledObject(nodeIndexPool); //Call Object Pool
                // The gap to the previous note selects the spacing band in CalculateNodeX. For
                // example, notes at 3.40 s and 3.65 s give 0.25, which falls in the
                // one-eighth-of-width band.
                float x = datareader.MusicData[index].timeAppear - datareader.MusicData[index - 1].timeAppear; // calculate timeappear = current timeAppear - previous timeAppear
                obj.transform.position = new Vector3(Mathf.Clamp(CalculateNodeX(x), 0.9f, 4.7f), GameSetting.GameHeight, -1f); // low edge is 0.9f so if speed is high, the width between two nodes is big so the left node had to go over the left edge of the game scene. High edge is 4.7f!!!
                NodeController no = obj.GetComponent<NodeController>();
                no.nodeOrder = index;
                no.nodeChange = nodeChange;
                no.NodeStart();
                obj.SetActive(true);
                obj.GetComponent<TimeBody>().TimeBodyStart();
                // After the last note of an endless round, the clip is stopped 4 s later and
                // EndlessMode runs 5 s later, a second apart. Both delays use scaled time.
                if (index.Equals(nodeCount - 1) && GameSetting.EndlessMode)
                {
                    Invoke("EndlessMode", 5f);
                    Invoke("StopAudioInEndlessMode", 4f);

                }
            }
            index++;
        }
    }
    /// <summary>
    /// Returns false when the point lies within 1 unit horizontally and less than 0.5 vertically of
    /// the block bar, and true otherwise. With the bar at (2, -2.75), the point (2.8, -2.5) gives
    /// false and (3.2, -2.5) gives true.
    /// </summary>
    bool checkclosetnode(Vector3 trns)
    {
        if (Singleton<BlockBarMovement>.Instance.BlockBarPos.x >= (trns.x - 1f))
        {
            if (Singleton<BlockBarMovement>.Instance.BlockBarPos.x <= (trns.x + 1f))
            {
                if (Mathf.Abs(trns.y - Singleton<BlockBarMovement>.Instance.BlockBarPos.y) < 0.5f)
                {
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Moves the block bar to the given position after 2.3 s of scaled time.
    /// </summary>
    IEnumerator blockbarMove(Vector3 pos)
    {
        yield return new WaitForSeconds(2.3f);
        BlockBar.transform.position = pos;
    }

    /// <summary>
    /// Scheduled by GameUpdate so the song stops a second before EndlessMode restarts the round.
    /// </summary>
    void StopAudioInEndlessMode()
    {
        audioSource.Stop();
    }

    #region REWIND_RELATE
    /// <summary>
    /// After 0.5 s this pauses the game, shows the offer, words the message by comparing score with
    /// the stored best, prices the rewind and starts the 10 s timeout.
    /// </summary>
    IEnumerator RewindPanel(RewindType type)
    {
        int hscore = 0;
        rewindSuccess = false;
        yield return new WaitForSeconds(0.5f);
        // Sorting order -1 draws the block bar behind the panel; HideRewindPanel and newstartagain
        // put it back to 0.
        BlockBarObj.GetComponent<SpriteRenderer>().sortingOrder = -1;
        gameState = GameState.Pause;
        panelRewind.SetActive(true);
        var songlist = Singleton<DataManager>.Instance._UserData.songList;
        foreach(SongJson song in songlist)
        {
            if(song.song.Equals(GameSetting.SongName))
            {
                hscore = song.highScore;
            }
        }

        // hscore comes from the matching song entry and stays 0 when none matches, so any positive
        // score then reads as a new record.
        if (score > hscore)
        {
            txtRewindScore.text = "You have hit a new record " + score;
        }
        else
        {
            txtRewindScore.text = "Wanna get more score than " + score; ;
        }

        /*
        * when watch ads or used diamond on panel rewind,
        * the cash cost of the next rewind grows:
        * it is RewindCashValue multiplied by (1 + rewindTime).
        */

        if (rewindTime.Equals(0))
        {
            rewindCashValue = GameSetting.RewindCashValue;
        }
        else
        {
            // With a base price of 10 and two rewinds already bought, the third offer costs 10 × 3
            // = 30.
            int newValue = GameSetting.RewindCashValue * (1 + rewindTime);
            rewindCashValue =  newValue;
        }
        txtRewindCash.text = "x" + rewindCashValue;

        StartCoroutine(HideRewindPanel(type));
        yield return null;
    }

    /// <summary>
    /// The 10 s wait starts with Time.timeScale at 1, set by Update, so it is ten real seconds. If
    /// rewindSuccess is true by then, it only restores the block bar's sorting order and leaves the
    /// round running.
    /// </summary>
    public IEnumerator HideRewindPanel(RewindType type) // hide panel after a time (10sc)
    {
        yield return new WaitForSeconds(10f); //wait 10 seconds
        BlockBarObj.GetComponent<SpriteRenderer>().sortingOrder = 0;
        if (rewindSuccess)
        {
            yield break;
        }
        panelRewind.SetActive(false);

        switch(type)
        {
            case RewindType.Gameover:
                Invoke("GameOver", 0.5f);
                break;
            case RewindType.Gamewin:
                Gamewin();
                break;
        }
    }

    /// <summary>
    /// Ends the offer at once. The HideRewindPanel timeout is still waiting, but GameOver and
    /// Gamewin both call StopAllCoroutines, which cancels it before it can end the round a second
    /// time.
    /// </summary>
    IEnumerator CloseRewindPanel(RewindType type) // user want to close panel
    {
        panelRewind.SetActive(false);
	    switch(type)
        {
            case RewindType.Gameover:
                Invoke("GameOver", 0.5f);
            break;
            case RewindType.Gamewin:
                Gamewin();
            break;
        }
        yield return null; // without yield return null, we can't use IEnumerator method ^^  
    }
    
    /// <summary>
    /// Collects the nodes that are active at the miss, replacing any earlier snapshot.
    /// </summary>
    void FindAllNodes() 
    {
        gameobj.Clear();
        GameObject[] nodeObject = GameObject.FindGameObjectsWithTag("Node");
        foreach (GameObject gnode in nodeObject)
        {
            gameobj.Add(gnode);
        }
    }

    /// <summary>
    /// Clears the field and hides the score and block bar, then shows the unlock panel by scaling
    /// it to 1 and starting its animator. EquipGiftBlockbar hides it again by scaling it to zero,
    /// not by deactivating it.
    /// </summary>
    void RewardUnlockGift()
    {
        DeleteNode();
        txtScore.transform.parent.gameObject.SetActive(false);
        BlockBarObj.SetActive(false);
        panelUnlockGift.transform.localScale = new Vector3(1f,1f,1f);
        animUnlockGift.enabled = true;
    }

    /// <summary>
    /// Whatever the slot's state, the panel is shrunk away and Gamewin runs, so the gift path ends
    /// like a normal win.
    /// </summary>
    public void EquipGiftBlockbar()
    {
        ShopData shopdata = Singleton<DataManager>.Instance._ShopData;
        List<BarJson> barjson = shopdata.BlockBar;
        // Unlocks bar slot 2 once.
        if (!barjson[2].bought)
        {
            barjson[2].bought = true;
            barjson[2].equiped = true;
            Singleton<DataManager>.Instance.SaveData(shopdata, Singleton<DataManager>.Instance.ShopDataFile);
            Singleton<DataManager>.Instance.HandleEquipedClicked(2);
        }
        if (panelUnlockGift.transform.localScale.Equals(new Vector3(1f, 1f, 1f)))
        {
            panelUnlockGift.transform.localScale = new Vector3(0, 0, 0f);
        }

        Gamewin();
    }

    /// <summary>
    /// Preconditions: gameobj holds at least one node, since its first entry is read. Each node
    /// still below y 5 gets the Move coroutine started on its transform with its TimeBody.tempV and
    /// a 1 s argument, and all of them are deactivated one second later.
    /// </summary>
    public void PianoTimeRewind()
    {
        rewindTime++;
        rewindSuccess = true;
        int nodeReivive = gameobj[0].GetComponent<NodeController>().nodeOrder;
        // The count is what the callers subtract from index so these notes are spawned again.
        nodeDeath = gameobj.Count; // number of node death

        foreach (GameObject node in gameobj)
        {
            if (node.transform.position.y < 5f)
            {
                StartCoroutine(node.transform.Move(node.GetComponent<TimeBody>().tempV, 1f));
            }
        }
        Invoke("DeleteNode", 1f);
        
    }
    #endregion

    /// <summary>
    /// The panel is hidden before the balance check. With too few diamonds the method stops after
    /// showing the notice, and HideNotify then ends the offer a second later. The rewind is only
    /// applied and saved when the price is paid.
    /// </summary>
    void RewindByCash()
    {
        panelRewind.SetActive(false);
        //decrease cash value.
        UserData data = Singleton<DataManager>.Instance._UserData;
        if(data.diamond >= rewindCashValue)
        {
            data.diamond -= rewindCashValue;
            PianoTimeRewind();
            Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
        }
        else
        {
            ShowNotify("You are not enough diamond");
            return;
        }
        Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("Revive By Cash " + rewindCashValue);
        Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent("Revive By Cash " + rewindCashValue);
        timer -= 4f; // when you rewind, timer is time 4 seconds before.
        // Stepping index back by the nodes that were on screen makes them spawn again as timer
        // passes their times once more. Index 40 with 3 nodes becomes 37.
        index -= nodeDeath;
        txtScore.enabled = true;
        Time.timeScale = tempTimeScale; // this line is back speed when play egain. Because endless Mode we will speed game play.
        // Play resumes at 1.1 s and the music at 5.1 s. That 4 s gap equals the 4 s taken off
        // timer, so the note clock is back at the paused audio position when the clip unpauses.
        Invoke("newstartagain", 1.1f);
        Invoke("hiderewindwiating", 4f);
        float delayPlayingAudio = 5.1f;
        Invoke("rewindaudio", delayPlayingAudio);
        nodeDeath = 0;
    }

   /// <summary>
   /// Runs the same rewind sequence as RewindByCash without the diamond check or save, and sends
   /// analytics first.
   /// </summary>
   public void RewindByAds()
    {
        Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("Revive By Ads");
        Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent("Revive By Ads");
        panelRewind.SetActive(false);
        PianoTimeRewind();
        timer -= 4f; // when you rewind, timer is time 4 seconds before.
        index -= nodeDeath;
        txtScore.enabled = true;
        Time.timeScale = tempTimeScale; // this line is back speed when play egain. Because endless Mode we will speed game play.
        Invoke("newstartagain", 1.1f);
        Invoke("hiderewindwiating", 4f);
        float delayPlayingAudio = 5.1f;
        Invoke("rewindaudio", delayPlayingAudio);
        nodeDeath = 0;

    }

    /// <summary>
    /// Resumes play one second after PianoTimeRewind starts, once the rewound nodes have been
    /// deactivated, and shows the waiting text.
    /// </summary>
    void newstartagain()
    {
        BlockBarObj.GetComponent<SpriteRenderer>().sortingOrder = 0;
        txtWaitingRewind.gameObject.SetActive(true);
        panelRewind.SetActive(false);
        gameState = GameState.Playing;
        txtScore.enabled = true;
    }
    /// <summary>
    /// Hides the waiting text once the 4 s catch-up before the music is almost over.
    /// </summary>
    void hiderewindwiating()
    {
        txtWaitingRewind.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unpauses the clip and re-arms the End branch of Update for later misses.
    /// </summary>
    void rewindaudio()
    {
        callEnd = false;
        audioSource.UnPause();
    }
    #region PAUSE-GAME
    /// <summary>
    /// Toggles pause by flipping the pause flag, which Update rewrites each frame from gameState.
    /// Time.timeScale 0 freezes Time.deltaTime, so timer and timeWait stop. Resuming restores
    /// tempTimeScale, which is 1 in normal rounds and the raised endless speed otherwise.
    /// </summary>
    void PauseGame()
    {
        pause = !pause;
        if (pause)
        {
            gameState = GameState.Pause;
            audioSource.Pause();
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = tempTimeScale;
            gameState = GameState.Playing;
            audioSource.UnPause();
        }
    }
    #endregion

    #region Endless Mode Setup
    /// <summary>
    /// Called one second after the last normal-mode note is counted by a player past the tutorial.
    /// It switches on endless mode and drops a big node from a random x between 1.6 and 4, two
    /// units above the game height. The restart through EndlessMode follows 9.5 s later and a sound
    /// after 1 s.
    /// </summary>
    void InstanceNodeBig()
    {
        GameSetting.EndlessMode = true;
        count = true;

        GameObject obj = Instantiate(NodeBig);
        float x = UnityEngine.Random.Range(1.6f, 4f);
        obj.transform.position = new Vector3(x, GameSetting.GameHeight + 2f, 0f);

        Invoke("EndlessMode", 9.5f);
        Invoke("PlayHandShake", 1f);
    }

   /// <summary>
   /// With the gift not yet unlocked, this shows the unlock panel, whose button leads to Gamewin.
   /// Otherwise it starts the next round through SceneEnable, which adds another 0.25 to the speed.
   /// </summary>
   void EndlessMode()
    {
        if(!data.passedunlook)
        {
            RewardUnlockGift();
            // Time.timeScale is still exactly 1 only on the step out of the normal round, so the
            // normal-mode score and perfect count are stored once. Gamewin later uses them for the
            // per-round ratio.
            if (Time.timeScale.Equals(1f))
            {        
                GameSetting.PerfectInNornamMode = perfect;
                GameSetting.ScoreInNormalMode = score; 
            }
        }
        else
        {
            if (Time.timeScale.Equals(1))
            {
                GameSetting.PerfectInNornamMode = perfect;
                GameSetting.ScoreInNormalMode = score;
            }
            StopAllCoroutines();
            SceneEnable();
        }
    }
    #endregion

    #region CALCULATE_NODE_RESPONS_POS

    /// <summary>
    /// Chooses the next node's x from the time gap to the previous note and stores the result in
    /// GameSetting.PosGenPrevious for the next call. Longer gaps put the node farther from the
    /// previous one, so the bar travels more when there is more time.
    /// </summary>
    float CalculateNodeX(float timeSub)
    {
        float pos = 0; // pos is x position of node body;
        float posOffset = 0; // posOffset is offset that is used to set distance btw two nodes that appear in game scene. This value depends on the timeSub below.

        /* timeSub is the result of the time to appear now minus the time to appear of the previous node.
         * it very important in this defining program bellow.
         * with big timeSub, distance btw two nodes will be large.
         * and small distance when the timeSub is small.
        */
        if (timeSub > 0.5f)
        {
            // Bands by gap. With InstantWidth 4, the offset is 1.5 above 0.5 s, 1.2 up to 0.5 s,
            // 0.5 up to 0.3 s, 0.2 up to 0.2 s and about 0.13 at 0.1 s or less. A zero or negative
            // gap falls into the last band.
            posOffset = ((3f / 8f) * GameSetting.InstantWidth);
        }
        else if (timeSub > 0.3f && timeSub <= 0.5f)
        {
            posOffset = ((3f / 10f) * GameSetting.InstantWidth);
        }
        else if (timeSub <= 0.3f && timeSub > 0.2f)
        {
            posOffset = ((1f / 8f) * GameSetting.InstantWidth);
        }
        else if (timeSub <= 0.2f && timeSub > 0.1f)
        {
            posOffset = ((1f / 20f) * GameSetting.InstantWidth);
        }
        else if (timeSub <= 0.1f)
        {
            posOffset = ((1f / 30f) * GameSetting.InstantWidth);
        }
        if (GameSetting.PosGenPrevious.Equals(0f))
        {
            pos = 0f;
        }
        if (GameSetting.PosGenPrevious != 0)
        {
            /**
             * posPrevious is pos of previous node. 
             * it is a gobal variable. it is value store pos(x) of a node when it was destroy. with this value, next node (index+1) will pop up 
             * with pos based on posPrevious.
             * posPrevious = posPrevious + posOffset(it depend on timeSub).
             */
            pos = GameSetting.PosGenPrevious + posOffset;
        }

        float posSign = UnityEngine.Random.Range(0f, 1f); // personality of posSign is random with (0f,1f). We should be able to make it different than before (this line).
        float which = UnityEngine.Random.Range(0f, 1f); // random which side to take pos (left or right).

        // timeSub == 1000 via call this function in GameUpdate.
        if (timeSub == 1000)
        {
            posOffset = GameSetting.InstantWidth / 2;
            posSign = 1f;
            GameSetting.PosGenPrevious = posOffset;
            return posOffset;
        }

        /*
         * with posSign <= 0.5, we will add offset to left. posOffset = (-1) * posOffset
         */
        if (posSign <= 0.5f)
        {
            posOffset = (-1) * posOffset;
        }
        else if (posSign > 0.5f)
        {
            posOffset = posOffset;
        }

        /*
         * find pos of node based on posOffset and posPrevious.
         * posOffset = (-1) * posOffset ---> when we add posOffset to posPrevious, result will be less than posPrevious.
         * if we not add (-1) to posOffset, reuslt will be more than posPrevious.
         */
        if (which <= 0.5f)
        {
            // Jitter adds or subtracts a whole number of units up to GameWidth / 120, rounded
            // down. If GameWidth were 240 the jitter would be 0 or 1 unit, and 2 only when the
            // random value is exactly 1.
            pos = (-1.0f) * Mathf.Floor(UnityEngine.Random.Range(0f, 1f) * (GameSetting.GameWidth / 120f)) + GameSetting.PosGenPrevious + posOffset;
        }
        if (which > 0.5f)
        {
            pos = Mathf.Floor(UnityEngine.Random.Range(0f, 1f) * (GameSetting.GameWidth / 120f)) + GameSetting.PosGenPrevious + posOffset;
        }

        /* 
         *re-calculate pos (x of node) if pos is over the edge left or right.
         * if we don't use these lines, a node maybe appear with pos < 0 (over the left edge) or pos > InstanceWidth  (over the right edge). 
         */
        if (pos <= GameSetting.BarWidth/2)
        {
            // Near the left edge the node is pushed right by twice its band's offset fraction,
            // which mirrors a left step to the right. Example with InstantWidth 4 and BarWidth 1:
            // previous 0.8, gap 0.6 and a left step give 0.8 − 1.5 = −0.7, which is at most 0.5,
            // so the result is −0.7 + 3 = 2.3.
            if (timeSub > 0.5f)
            {
                pos += (6f / 8f) * GameSetting.InstantWidth;
                GameSetting.PosGenPrevious = pos;
                return pos;
            }
            else if (timeSub > 0.3f && timeSub <= 0.5f)
            {
                pos += (3f / 5f) * GameSetting.InstantWidth;
                GameSetting.PosGenPrevious = pos;
                return pos;
            }
            else if (timeSub <= 0.3f && timeSub > 0.2f)
            {
                pos += (1f / 4f) * GameSetting.InstantWidth;
                GameSetting.PosGenPrevious = pos;
                return pos;
            }
            else if (timeSub <= 0.2f && timeSub > 0.1f)
            {
                pos += (1f / 10f) * GameSetting.InstantWidth;
                GameSetting.PosGenPrevious = pos;
                return pos;
            }
            else if (timeSub <= 0.1)
            {
                pos += (1f / 15f) * GameSetting.InstantWidth;
                GameSetting.PosGenPrevious = pos;
                return pos;
            }
            
        }
        if (pos >= GameSetting.InstantWidth - GameSetting.BarWidth/2)
        {
            // The right edge mirrors this. With InstantWidth 4 and BarWidth 1 the limit is 3.5:
            // previous 3.2, gap 0.4 and a right step give 4.4, and subtracting 2.4 returns 2.0.
            if (timeSub > 0.5f)
            {
                pos -= (6f / 8f) * GameSetting.InstantWidth;
                GameSetting.PosGenPrevious = pos;
                return pos;
            }
            else if (timeSub > 0.3f && timeSub <= 0.5f)
            {
                pos -= (3f / 5f) * GameSetting.InstantWidth;
                GameSetting.PosGenPrevious = pos;
                return pos;
            }
            else if (timeSub <= 0.3f && timeSub > 0.2f)
            {
                pos -= (1f / 4f) * GameSetting.InstantWidth;
                GameSetting.PosGenPrevious = pos;
                return pos;
            }
            else if (timeSub <= 0.2f && timeSub > 0.1f)
            {
                pos -= (1f / 10f) * GameSetting.InstantWidth;
                GameSetting.PosGenPrevious = pos;
                return pos;
            }
            else if (timeSub <= 0.1f)
            {
                pos -= (1f / 15f) * GameSetting.InstantWidth;
                GameSetting.PosGenPrevious = pos;
                return pos;
            }

        }
        // The stored value is the unclamped position; the Clamp in GameUpdate only changes where
        // the node is drawn.
        GameSetting.PosGenPrevious = pos;

        return pos;
    }
    #endregion
    #endregion
    #region SCORE_AND_COUNT_RECORDS
    /// <summary>
    /// Entry point for every node that reaches the bar. It plays the collision effect for the given
    /// streak tier and advances the counters. In normal mode it detects the last note, and after
    /// one third of the chart it starts the background animation.
    /// </summary>
    public void OnCounter(int comboStreak)
    {
        nodeCounting++; // count every node appear
        currentCounting++; //for background animation

        #region collision setup
        collisionObj = ObjectCollisionDefine(comboStreak); ;
        Instantiate(collisionObj, BlockBarObj.transform);
        #endregion

        if (!GameSetting.EndlessMode)
        {
            counter++; //count every node through the blockbar

            // After the last note, players past the tutorial move on to the endless bonus through
            // InstanceNodeBig, while tutorial players get RewardTutorial; both happen one second
            // later.
            if (nodeCounting.Equals(nodeCount) && data.passedtutorial)
            {
                Invoke("InstanceNodeBig", 1f);
            }
            else if(nodeCounting.Equals(nodeCount) && !data.passedtutorial)
            {
                Invoke("RewardTutorial", 1f);
            }

        }

        // With a 31-note chart, nodeToShow is 10, so the tenth counted node starts the animation.
        if (currentCounting.Equals(nodeToShow))
        {
            Animator anim = BackgroundAnim.GetComponent<Animator>();
            BAnimationTimeline bAnim = BackgroundAnim.GetComponent<BAnimationTimeline>();
            if (anim != null && bAnim != null)
            {
                anim.enabled = true;
                if (anim.parameterCount > 0)
                {
                    anim.SetTrigger("IsShow");
                }
                // A BAnimationTimeline time of exactly 1000 skips scheduling the hide, so the
                // animation stays on; any other value hides it after that many seconds.
                if (bAnim.time.Equals(1000f)) return;
                Invoke("HideBackgroundAnimation", bAnim.time);
            }
        }
    }
    /// <summary>
    /// Stops the background animator scheduled from OnCounter.
    /// </summary>
    void HideBackgroundAnimation()
    {
        Animator anim = BackgroundAnim.GetComponent<Animator>();
        anim.enabled = false;
    }
    /// <summary>
    /// Handles a non-perfect hit. The combo run is reset, so GetPerfectComboStreak(0) gives tier 1
    /// and every active node is recoloured to it before particles and points are added.
    /// </summary>
    public void OnScoreChange(NodeType type, Vector3 v3, int perfectCS)
    {
        // score when hit a common node
        perfectComboCount = 0;
        perfectComboStreak = GetPerfectComboStreak(perfectComboCount);
        ChangeNodeFollowCombo(perfectComboStreak);
        StartCoroutine(ParticleNormal(v3, perfectCS));

        // Mini nodes give 2 points and Normal, Big and unknown types give 1. A Gift node gives no
        // points but sets GameSetting.Gift, which GameWinReward turns into 10 extra diamonds.
        switch (type)
        {
            case NodeType.Mini:
                score += 2;
                break;
            case NodeType.Normal:
                score += 1;
                break;
            case NodeType.Big:
                score += 1;
                GameSetting.Gift = true;
                break;
            case NodeType.Gift:
                GameSetting.Gift = true;
                break;
            default:
                score += 1;
                break;
        }
        txtScore.text = score.ToString();
        ShowStatusText("GOOD", 0);
        // The live best-score label follows the score once it reaches the stored best, but only
        // for players past the tutorial with the label enabled.
        if(data.passedtutorial)
        {
            if (score >= data.songList[GameSetting.SongIndex].highScore && playerScore.enabled)
            {
                playerScore.text = score.ToString();
            }
        }
       
    }

    
    /// <summary>
    /// Handles a perfect hit. Only Normal nodes take part in combos, and index is the hit node's
    /// nodeOrder, compared with tempIndexP to see whether the hit continues the run.
    /// </summary>
    public void OnPerfectChange(NodeType type, Vector3 v3, int index, int perfectCS)
    {
        //score when hit a perfect node
        switch (type)
        {
            case NodeType.Mini:
                score += 3;
                perfect += 1;
                break;
            case NodeType.Normal:
                perfect += 1;
                currentPerfect++;
                // Each consecutive Normal perfect extends the run. When the count reaches
                // CountToPerfectCombo − 1 it jumps by one more, and past that every hit adds
                // (count − CountToPerfectCombo + 1) × 3. With CountToPerfectCombo 3, counts 4 and
                // 5 add 6 and 9 points.
                if (index - tempIndexP == 1)// this if - else - if check combo in each node
                {
                    perfectComboCount++;
                    tempIndexP = index;
                    if (perfectComboCount.Equals(CountToPerfectCombo - 1))
                    {
                        perfectComboCount++;
                    }
                    else if ( perfectComboCount > CountToPerfectCombo - 1 )
                    {
                        perfectComboStreak = GetPerfectComboStreak(perfectComboCount);
                        //on color for objects
                        ChangeNodeFollowCombo(perfectComboStreak);
                        score += (perfectComboCount - CountToPerfectCombo + 1) * 3;
                    }
                    else
                    {
                        score += 3;
                    }
                }
                else if (index - tempIndexP > 1)
                {
                    // A gap of more than one node starts a new run from this hit.
                    tempIndexP = index;
                    perfectComboCount = 0;
                }
                else
                {
                    // A repeated or earlier nodeOrder, as when a rewind respawns notes, scores a
                    // flat 3 and leaves the run unchanged.
                    score += 3;
                }
                break;
            case NodeType.Big:
                score += 3;
                perfect += 1;
                GameSetting.Gift = true;
                break;
            case NodeType.Gift:
                GameSetting.Gift = true;
                score += 3;
                perfect += 1;
                break;
            default:
                score += 3;
                perfect += 1;
                break;
        }
        // Global count of perfects that RewardTutorial and GameOver divide by counter for the
        // shown percentage.
        GameSetting.CurrentPerfect++;
        StartCoroutine(ParticlePerfect(v3, perfectCS));
        Singleton<ParGamePlay>.Instance.CreateStart();
        scoreText.SetTrigger("perfect");
        ShowStatusText("PERFECT", perfectCS);
        txtScore.text = score.ToString();
        
        if (data.passedtutorial)
        {
            if (score >= data.songList[GameSetting.SongIndex].highScore && playerScore.enabled)
            {
                playerScore.text = score.ToString();
            }
        }
    }

    /// <summary>
    /// Pushes the combo tier to every active object in pool 0, which recolours the node body, its
    /// trail and its ghost sprites.
    /// </summary>
    void ChangeNodeFollowCombo(int val)
    {
        List<GameObject> gameobjs = objectPooler.GetActiveGameObject(0);
        for(int i = 0; i < gameobjs.Count; i++)
        {
            NodeController nCtrl = gameobjs[i].GetComponent<NodeController>();
            nCtrl.perfectComboStreak = val; // change node color based on perfect combo streak
            StartCoroutine(nCtrl.SmoothChange());
            nCtrl.SetUpTrailGradient();
            nCtrl._GhostSprites.GhostColor();
        }
    }
    /// <summary>
    /// Destroys only the inactive objects of pool 0; active ones are handled by DeleteNode and
    /// RealDeleteNode.
    /// </summary>
    void ResetObjectPool()
    {
        List<GameObject> gameobjs = objectPooler.GetInActiveGameObject(0);
        for (int i = 0; i < gameobjs.Count; i++)
        {
            Destroy(gameobjs[i].gameObject);
        }
    }

    /// <summary>
    /// Replaces the previous status label with a new one coloured by the combo tier.
    /// </summary>
    void ShowStatusText(string text, int perfectCS)
    {
        if(perfectT.Count.Equals(0))
        {
            GameObject obj = Instantiate(perfectText, UI.transform);
            // Past the combo threshold the label gets a multiplier. With CountToPerfectCombo 3 and
            // a run count of 4 it reads PERFECT X2.
            obj.GetComponent<Text>().text = perfectComboCount > CountToPerfectCombo - 1 ? text + " X" + (perfectComboCount - CountToPerfectCombo + 1).ToString() : text;
            obj.GetComponent<Text>().color = GetColorPerfectText(perfectCS);
            perfectT.Add(obj);
        }
        else
        {
            Destroy(perfectT[0].gameObject);
            perfectT.RemoveAt(0);
            GameObject obj = Instantiate(perfectText, UI.transform);
            obj.GetComponent<Text>().text = perfectComboCount > CountToPerfectCombo - 1 ? text + " X" + (perfectComboCount - CountToPerfectCombo + 1).ToString() : text;
            obj.GetComponent<Text>().color = GetColorPerfectText(perfectCS);
            perfectT.Add(obj);
        }
    }

    /// <summary>
    /// Tiers by run length: 0–5 → 1, 6–10 → 2, 11–20 → 3, 21–40 → 4, 41 and above → 5. Negative
    /// input falls to 1.
    /// </summary>
    int GetPerfectComboStreak(int val)//combo streak : if you had 5 combo, you should have 10 more combo for next streak
    {
        if(val < 6)
        {
            return 1;
        }
        else if(val >= 6 && val < 6+5)
        {
            return 2;
        }
        else if(val >= 11 && val < 11+10)
        {
            return 3;
        }
        else if (val >= 21 && val < 21 + 20)
        {
            return 4;
        }
        else if (val >= 41)
        {
            return 5;
        }
        else
        {
            return 1;
        }
    }
   
    /// <summary>
    /// The integer form of Random.Range excludes its upper bound, so each hit spawns 3 or 4
    /// particles, 0.02 s apart. Each particle has a random scale and is parented to this object,
    /// and parNormal is overwritten with the prefab chosen for the tier.
    /// </summary>
    IEnumerator ParticleNormal(Vector3 trns, int perfectCS)
    {
        int numPar = UnityEngine.Random.Range(3, 5);
	    for(int i = 0; i < numPar; i++)
        {
           
            yield return new WaitForSeconds(0.02f);
            parNormal = GetParExplosion(perfectCS);
            GameObject obj = Instantiate(parNormal, new Vector3(trns.x, trns.y + offsetY, trns.z), Quaternion.identity);
            float rndS = UnityEngine.Random.Range(0.2f, 0.4f);
            obj.transform.localScale = new Vector3(rndS, rndS, 1); 
            obj.transform.parent = this.transform;
        }
    }
    /// <summary>
    /// Like ParticleNormal with slightly larger particles, plus one instance of the bar effect
    /// loaded by SetupBlockBar, parented to the block bar.
    /// </summary>
    IEnumerator ParticlePerfect(Vector3 trns, int perfectCS)
    {
        int numPar = UnityEngine.Random.Range(3, 5);
        Vector3 barPos = Singleton<BlockBarMovement>.Instance.BlockBarPos;
        Instantiate(parCenter, BlockBarObj.transform);
        for (int i = 0; i < numPar; i++)
        {
            yield return new WaitForSeconds(0.02f);
            parPerfect = GetParExplosion(perfectCS);
            GameObject obj =Instantiate(parPerfect, new Vector3(trns.x, trns.y + offsetY, trns.z), Quaternion.identity);
            float rndS = UnityEngine.Random.Range(0.3f, 0.5f);
            obj.transform.localScale = new Vector3(rndS, rndS, 1);
            obj.transform.parent = this.transform;
        }
    }

    /// <summary>
    /// Colour of the status label for tiers 1–5; any other value uses the tier 1 colour.
    /// </summary>
    Color GetColorPerfectText(int val)
    {
        switch(val)
        {
            case 1:
                return new Color(0.6f, 0.99f, 0.22f); // green
            case 2:
                return new Color(0f, 0.87f, 0.368f);
            case 3:
                return new Color(0.89f, 0.231f, 1f); // purple
            case 4:
                return new Color(1f, 0.75f, 0.58f); //orange
            case 5:
                return new Color(1f, 0.3f, 0.3f);
            default:
                return new Color(0.6f, 0.99f, 0.22f);
        }
    }

    /// <summary>
    /// Needs at least five explosionEffect entries; values outside 1–5 use the first.
    /// </summary>
    GameObject GetParExplosion(int val)
    {
        switch (val)
        {
            case 1:
                return explosionEffect[0];
            case 2:
                return explosionEffect[1];
            case 3:
                return explosionEffect[2];
            case 4:
                return explosionEffect[3];
            case 5:
                return explosionEffect[4];
            default:
                return explosionEffect[0];
        }
    }

    /// <summary>
    /// Needs at least five spriteStreaks entries; values outside 1–5 use the first.
    /// </summary>
    Sprite GetSpriteStreak(int val)
    {
        switch (val)
        {
            case 1:
                return spriteStreaks[0];
            case 2:
                return spriteStreaks[1];
            case 3:
                return spriteStreaks[2];
            case 4:
                return spriteStreaks[3];
            case 5:
                return spriteStreaks[4];
            default:
                return spriteStreaks[0];
        }
    }

    /// <summary>
    /// Animates the pre-game countdown from timeWait. Once timeWait reaches 0 it only keeps the
    /// endless label hidden.
    /// </summary>
    void GameTutorial()
    {
        if (timeWait <= 0)
        {
            textEndless.enabled = false;
            return;
        }
        if (!GameSetting.EndlessMode)
        {
            textEndless.enabled = false;
            #region animation of image counter
            // Three windows shrink the counter image at 0.7 per second. Near the 2.2 and 1.2
            // boundaries the scale snaps back to 1 and the sprite changes.
            if(timeWait <= 3f && timeWait > 2.2f)
            {

                imgCounter.GetComponent<Image>().sprite = sptImage[2];
                RectTransform tmp = imgCounter.GetComponent<RectTransform>();

                tmp.localScale -= new Vector3(1, 1, 1) * 0.7f * Time.deltaTime;
                RectTransform tuttest = textTutorial.GetComponent<RectTransform>();
                tuttest.localScale -= new Vector3(1, 1, 1) * 0.1f * Time.deltaTime;
            }
            else if(Mathf.Abs(timeWait - 2.2f) < 0.1f)
            {
                // This check is reached only when timeWait is at most 2.2, because larger values
                // take the previous branch. The snap-back therefore holds from just above 2.1 down
                // to 2.2 before shrinking resumes.
                imgCounter.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                imgCounter.GetComponent<Image>().sprite = sptImage[1];
                textTutorial.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            }
            else if(timeWait < 2.2f && timeWait > 1.2f)
            {
                RectTransform tmp = imgCounter.GetComponent<RectTransform>();
                tmp.localScale -= new Vector3(1, 1, 1) * 0.7f * Time.deltaTime;
                RectTransform tuttest = textTutorial.GetComponent<RectTransform>();
                tuttest.localScale -= new Vector3(1, 1, 1) * 0.15f * Time.deltaTime;
            }
            else if(Mathf.Abs(timeWait - 1.2f) < 0.1f)
            {
                imgCounter.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                imgCounter.GetComponent<Image>().sprite = sptImage[0];
                textTutorial.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            }
            else if (timeWait < 1.2f && timeWait > 0f)
            {
                RectTransform tmp = imgCounter.GetComponent<RectTransform>();
                tmp.localScale -= new Vector3(1, 1, 1) * 0.7f * Time.deltaTime;
                RectTransform tuttest = textTutorial.GetComponent<RectTransform>();
                tuttest.localScale -= new Vector3(1, 1, 1) * 0.2f * Time.deltaTime;
            }
            #endregion
            #region HandTurorial animation
            // The hand slides right at 170 units per second until 1.5 s remain, then back left at
            // 250 per second.
            if (timeWait <= GameSetting.TimeWait && timeWait > 1.5f)
            {
                RectTransform htut = HandTutorial.GetComponent<RectTransform>();
                htut.anchoredPosition = htut.anchoredPosition + (new Vector2(170, 0) * Time.deltaTime);
            }
            else if (timeWait <= 1.5f && timeWait > 0)
            {
                RectTransform htut = HandTutorial.GetComponent<RectTransform>();
                htut.anchoredPosition = htut.anchoredPosition - (new Vector2(250, 0) * Time.deltaTime);

            }
            #endregion
        }
        else
        {
            // Endless rounds hide the tutorial pieces by scaling them to zero.
            try
            {
                imgCounter.transform.localScale = new Vector3(0, 0, 0);
                textTutorial.transform.localScale = new Vector3(0, 0, 0);
                HandTutorial.transform.localScale = new Vector3(0, 0, 0);
            }
            catch
            {

            }
            // The endless label shows during the countdown only below speed 1.5, which is the
            // first endless round at 1.25.
            if (timeWait > 0 && Time.timeScale < 1.5f)
            {
                textEndless.enabled = true;
            }
            else
            {
                textEndless.enabled = false;
            }
        }
    }

    /// <summary>
    /// Ends the tutorial song. It saves the passed flag, shows a reduced win panel without replay,
    /// share or best score, scores stars from the perfect ratio, pays any gift and the win reward,
    /// and saves the score.
    /// </summary>
    void RewardTutorial()
    {
        UserData data = Singleton<DataManager>.Instance._UserData;
        data.passedtutorial = true;
        Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
        panelGamewin.SetActive(true);
        Singleton<AudioController>.Instance.PlaySound4();
        txtSongNamew.text = data.songList[0].song;
        txtEndgameTotalScorew.enabled = true;
        txtEndgameTotalScorew.text = "Score : " + score.ToString();
        #region DISABLE_BLOCKBAR
        txtScore.enabled = false;
        txtScore.text = score.ToString();
        #endregion
        // For example, 17 perfects out of 20 counted nodes is 85 %, which gives three stars.
        int perfectpercent = Mathf.RoundToInt(Mathf.Floor((float)GameSetting.CurrentPerfect / (float)counter * 100f));
        txtPerfectRatiow.text = "Perfect:" + perfectpercent + " %";
        foreach (GameObject star in stars)
        {
            star.transform.parent.gameObject.SetActive(true);
        }
        // Stars: 80 % or more gives three, 31–79 gives two, 2–30 gives one, and 0 or 1 % gives
        // none. The star count feeds GameWinReward.
        if (perfectpercent >= 80)
        {
            StartCoroutine(SetStar(3));
            star = 3;
        }
        else if (perfectpercent < 80 && perfectpercent > 30)
        {
            StartCoroutine(SetStar(2));
            star = 2;
        }
        else if (perfectpercent <= 30 && perfectpercent > 1)
        {
            StartCoroutine(SetStar(1));
            star = 1;
        }
        txtScore.transform.parent.gameObject.SetActive(false);
        txtTotalPerfecrRatiow.enabled = false;
        btnReplayw.gameObject.SetActive(false);
        btnSharew.gameObject.SetActive(false);
        txtBestScorew.gameObject.SetActive(false);
        txtBestScorew.transform.parent.gameObject.SetActive(false);
        txtBestScorew.transform.parent.transform.parent.GetComponent<Image>().enabled = false;
        BlockBarObj.SetActive(false);
        BlockBarObj.transform.position = new Vector3(2.7f, -2.75f, 0f);
        if(GameSetting.Gift)
        {
            panelReward.SetActive(true);
            int val = UnityEngine.Random.Range(0,1);
            if(val.Equals(0))
            {
                txtReward.text = " + " + 1;
                data.heart += 1;
            }
            else if(val.Equals(1))
            {
                txtReward.text = " + " + 5;
                data.diamond += 5 ;
            }
            GameSetting.Gift = false;
        }
        GameWinReward(data);
        SaveScore(score, perfectpercent);

        #region Analytics
        Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("tutorial_finish");
        #endregion
    }

    /// <summary>
    /// Ends a round as a win after endless play or after the gift panel. It clears nodes and
    /// coroutines, resets the rewind count and price, and shows the full win panel with per-round
    /// and total perfect ratios before paying and saving.
    /// </summary>
    public void Gamewin()
    {
        print("Game win");
        playerScore.gameObject.SetActive(false);
        playerAvatar.transform.parent.transform.parent.gameObject.SetActive(false);
        rewindTime = 0;
        DeleteNode();
        BlockBarObj.SetActive(false);
        BlockBarObj.transform.position = new Vector3(2.7f, -2.75f, 0f);
        StopAllCoroutines();
        rewindCashValue = GameSetting.RewindCashValue;
        panelGamewin.SetActive(true);
        DoubleReward.SetActive(true);
        panelReward.SetActive(false);
        txtCongrat.enabled = false;
        foreach (GameObject star in stars)
        {
            star.transform.parent.gameObject.SetActive(true);
        }
        #region DISABLE_BLOCKBAR
        txtScore.enabled = false;
        txtScore.transform.parent.gameObject.SetActive(true);
        txtTotalPerfecrRatiow.enabled = true;
        txtEndgameTotalScorew.enabled = true;
        btnReplayw.gameObject.SetActive(true);
        btnSharew.gameObject.SetActive(true);
        txtBestScorew.gameObject.SetActive(true);
        txtBestScorew.transform.parent.transform.parent.GetComponent<Image>().enabled = true;
        txtBestScorew.transform.parent.gameObject.SetActive(true);
        #endregion
        GameSetting.GameWin = true;
        GameSetting.EndlessMode = false;
        #region Score Definition : highscore, song name , perfectratio
        int hscore = 0;
        string songname = string.Empty;
        foreach (SongJson song in data.songList)
        {
            if (song.song.Equals(GameSetting.SongName))
            {
                hscore = song.highScore;
                songname = song.displayName;
            }
        }
        #endregion
        callEnd = true;
        audioSource.Stop();
        txtSongNamew.text = songname;
        txtEndgameTotalScorew.text = "Score:" + score.ToString();
        // The per-round ratio uses the normal-mode perfects stored by EndlessMode. A 100-note
        // chart with 85 of them perfect shows 85 %.
        int perfectpercentPerRound = Mathf.RoundToInt(Mathf.Floor((float)GameSetting.PerfectInNornamMode / (float)nodeCount * 100f));
        txtPerfectRatiow.text = "Perfect:" + perfectpercentPerRound + " %";
        // The total ratio spreads all perfects over the chart length times one plus
        // endlessCounter. 250 perfects after two endless rounds of a 100-note chart show 250 / 300
        // = 83 %.
        int totalperfectpercent = Mathf.RoundToInt(Mathf.Floor((float)perfect / (float)(nodeCount + endlessCounter * nodeCount) * 100f));
        txtTotalPerfecrRatiow.text = "Total Perfect:" + totalperfectpercent + " %";
        txtEndgameTotalScorew.text = "Total Score:" + score.ToString();
        // Speed and pitch go back to normal, and countdiamond starts the reward count-up in
        // Update.
        Time.timeScale = 1f;
        countdiamond = true;
        audioSource.pitch = Time.timeScale;
        if (score > hscore)
        {
            txtBestScorew.text = "Best Score:" + score.ToString();
        }
        else
        {
            txtBestScorew.text = "Best Score:" + hscore;
        }

        SaveScore(score, perfectpercentPerRound);
        if (perfectpercentPerRound >= 80)
        {
            StartCoroutine(SetStar(3));
            star = 3;
        }
        else if (perfectpercentPerRound < 80 && perfectpercentPerRound > 30)
        {
            StartCoroutine(SetStar(2));
            star = 2;
        }
        else if (perfectpercentPerRound <= 30 && perfectpercentPerRound > 1)
        {
            StartCoroutine(SetStar(1));
            star = 1;
        }
        // The flag is false during GameWinReward only when this is the first song, which hides the
        // double-reward offer there. It is set true again afterwards.
        if(data.songList[0].song.Equals(GameSetting.SongName))
        {
            data.passedtutorial = false;
        }
        else
        {
            data.passedtutorial = true;
        }
        GameWinReward(data);
        #region Destroy vfx in ui
        GameObject[] vfx = GameObject.FindGameObjectsWithTag("VFXUI");
        foreach (GameObject v in vfx)
        {
            v.SetActive(false);
        }
        #endregion
        if(!data.passedtutorial)
        {
            data.passedtutorial = true;
        }

        
        #region Analytics
        Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("GameWin " + score+ " / Perfect" + perfectpercentPerRound + " / Total Perfect " + totalperfectpercent);
        Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent("GameWin ", new Dictionary<string, object>
        {
            {"Score", score },
            {"Perfect", perfect },
            {"Total perfect", totalperfectpercent }
        });
        // Reports the end of the song to EventsTracking with its name, index and unlock type.
        Singleton<EventsTracking>.Instance.Send_song_end(Singleton<EventsTracking>.Instance.GetSession(), GameSetting.SongName, GameSetting.SongIndex, GameSetting.SongTypeUnlock);

        #endregion
    }

    /// <summary>
    /// Turns on one star every 0.5 s. count must not exceed the length of stars.
    /// </summary>
    IEnumerator SetStar(int count)
    {
        for (int i = 0; i < count; i++)
        {
            yield return new WaitForSeconds(0.5f);
            stars[i].SetActive(true);
        }
    }
    /// <summary>
    /// Shows the game-over panel. Tutorial players get a compact layout with a try-again title and
    /// no share button, and everyone else gets the full layout. The method also stops play, resets
    /// speed and pitch, and reports the score.
    /// </summary>
    public void GameOver()
    {
        playerScore.gameObject.SetActive(false);
        playerAvatar.transform.parent.transform.parent.gameObject.SetActive(false);
        DeleteNode();
        BlockBarObj.SetActive(false);
        // The bar goes back under the camera; the tutorial case then moves it to a fixed position.
        BlockBarObj.transform.position = new Vector3(Camera.main.transform.position.x, -2.75f, 0f);
        StopAllCoroutines();
        GameSetting.EndlessMode = false;
        #region Define gameover panel
        txtScore.enabled = false;
        panelGameover.SetActive(true);
        UserData data = Singleton<DataManager>.Instance._UserData;
        int hscore = 0;
        string songname = string.Empty;
        if (!data.passedtutorial)
        {
            // Requires the panel's fourth child to carry a HorizontalLayoutGroup; only its spacing
            // differs between the two layouts.
            panelGameover.transform.GetChild(3).GetComponent<HorizontalLayoutGroup>().spacing = -210;
            btnShare.gameObject.SetActive(false);
            txtGameover.enabled = false;
            txtTryAgain.enabled = true;
            BlockBarObj.transform.position = new Vector3(2.7f, -2.75f, 0f);
            try
            {
                Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("tutorial_finish");
            }
            catch { }
        }
        else
        {
            panelGameover.transform.GetChild(3).GetComponent<HorizontalLayoutGroup>().spacing = -100;
            btnShare.gameObject.SetActive(true);
            txtGameover.enabled = true;
            txtTryAgain.enabled = false;
        }

        audioSource.Stop();
        Time.timeScale = 1f;
        countdiamond = true;
        audioSource.pitch = Time.timeScale;
        foreach (SongJson song in data.songList)
        {
            if (song.song.Equals(GameSetting.SongName))
            {
                hscore = song.highScore;
                songname = song.displayName;
            }
        }
        callEnd = true;
        txtScore.enabled = false;
        txtSongName.text = songname;
        txtEndgameScore.text = "Score:" + score.ToString();
        // A round that ended before any node was counted shows 0 % instead of dividing by zero.
        if (counter.Equals(0))
        {
            txtPerfectRatio.text = "0 %";
        }
        else
        {
            int perfectpercent = Mathf.RoundToInt(Mathf.Floor((float)GameSetting.CurrentPerfect / (float)counter * 100f));
            txtPerfectRatio.text = "Perfect:" + perfectpercent + " %";
        }
        txtBestScore.text = "Best Score:" + hscore;
        #region Destroy vfx in ui
        GameObject[] vfx = GameObject.FindGameObjectsWithTag("VFXUI");
        foreach (GameObject v in vfx)
        {
            v.SetActive(false);
        }
        #endregion
        #endregion
        // Failing any song other than the first sets passedunlook. EndlessMode shows the gift
        // panel only while it is false.
        if (!GameSetting.SongName.Equals(data.songList[0].song) && !data.passedunlook)
        {
            data.passedunlook = true; // gift after pass song
            Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
        }
        #region Analytics
        Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("GameOver " + score);
        Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent("GameOver " + score);
        #endregion
    }

    /// <summary>
    /// Rewards depend on the rolling TimesPlay count and the stars. A 3-star first play gives 45
    /// and resets the count. Any play that matches no rule gets 5. A collected gift adds 10 on top.
    /// </summary>
    void GameWinReward(UserData data)
    {
        // The same rule as in GameOver: finishing a song other than the first marks the gift as
        // unlocked.
        if (!data.passedunlook && !data.songList[0].song.Equals(GameSetting.SongName))
        {
            data.passedunlook = true;
        }
        // diamond and heart are cleared so they hold only this round's reward for
        // DoubleRewardFinishVideo.
        diamond = 0;
        heart = 0;
        if (data.passedtutorial)
        {
            DoubleReward.SetActive(true);
        }
        else
        {
            DoubleReward.SetActive(false);
        }
        panelReward.SetActive(true);
        GameSetting.TimesPlay += 1;
        // A 2-star win then two 3-star wins pay 20, 20 and 20, with the count reset after the
        // third. A 3-star first win pays 45 and resets, so repeated 3-star wins each pay 45.
        if (GameSetting.TimesPlay.Equals(1) && star.Equals(3))
        {
            diamond = 45;
            data.diamond += 45;
            txtReward.text = "+ " + 45;
            GameSetting.TimesPlay = 0;
            rewardDiamond = 45;
        }
        if (GameSetting.TimesPlay.Equals(1) && star.Equals(1))
        {
            diamond = 10;
            data.diamond += 10;
            txtReward.text = "+ " + 10;
            rewardDiamond = 10;
        }
        if (GameSetting.TimesPlay.Equals(1) && star.Equals(2))
        {
            diamond = 20;
            data.diamond += 20;
            txtReward.text = "+ " + 20;
            rewardDiamond = 20;
        }
        if (GameSetting.TimesPlay.Equals(2) && star.Equals(2))
        {
            diamond = 15;
            data.diamond += 15; ;
            txtReward.text = "+ " + 15;
            rewardDiamond = 15;
        }
        if (GameSetting.TimesPlay.Equals(2) && star.Equals(3))
        {
            diamond = 20;
            data.diamond += 20;
            txtReward.text = "+ " + 20;
            rewardDiamond = 20;
        }
        if (GameSetting.TimesPlay.Equals(3) && star.Equals(3))
        {
            diamond = 20;
            data.diamond += 20;
            txtReward.text = "+ " + 20;
            GameSetting.TimesPlay = 0;
            rewardDiamond = 20f;
        }
        // The 5-diamond fallback relies on rewardDiamond, which SetupPreGame sets to 0 each round,
        // so it applies whenever no rule above matched.
        if (rewardDiamond == 0)
        {
            diamond = 5;
            rewardDiamond = 5;
            txtReward.text = "+ " + 5;
            data.diamond += 5;
        }
        if (GameSetting.Gift)
        {
            // The choice is fixed to 1, so the diamond branch is always taken: 10 extra diamonds.
            int val = 1;
            if (val.Equals(0))
            {
                heart = 2;
                txtReward.text = " + " + heart;
                data.heart += heart;
            }
            else if (val.Equals(1))
            {
                // diamond includes the gift bonus, so a 20-diamond win with a gift stores 30, and
                // doubling later grants 30 more.
                diamond += 10;
                rewardDiamond += 10;
                txtReward.text = " + " + diamond;
                data.diamond += 10;
            }
            GameSetting.Gift = false;
        }
        Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
        Singleton<UIManager>.Instance.RefreshUI(Singleton<DataManager>.Instance._UserData);
    }

    /// <summary>
    /// Takes one heart from the saved user data.
    /// </summary>
    void ReplayGame()
    {
        UserData data = Singleton<DataManager>.Instance._UserData;
        data.heart -= 1;
        Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
    }


    /// <summary>
    /// Requests the double-reward video only when the device reports network reachability;
    /// otherwise it shows the notice. The win panel is active then, so HideNotify does not touch
    /// the rewind panel.
    /// </summary>
    public void DoubleRewardPanel()
    {
        if (CheckInternet())
        {
            SingletonMono<AdsService>.Instance.ShowRewardedVideoAds(TypeReward.DoubleReward);
        }
        else
        {
            ShowNotify("Please checking your internet connection and try again");
        }
    }

    /// <summary>
    /// Grants the stored diamond and heart amounts a second time and saves. It then clears them, so
    /// a second call adds nothing.
    /// </summary>
    public void DoubleRewardFinishVideo()
    {
        UserData data = Singleton<DataManager>.Instance._UserData;

        data.heart += heart;
        data.diamond += diamond;
        // Raising rewardDiamond lets the count-up in Update continue, for example from 20 up to
        // 40.
        rewardDiamond += diamond;
        heart = 0; diamond = 0;
        DoubleReward.SetActive(false);
        Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
    }
    #endregion
    #region SAVE PLAYER DATA
    /// <summary>
    /// Updates the entry for the current song when score is at least its stored best; an equal
    /// score also replaces perfectPercent. A lower score returns without saving or submitting.
    /// </summary>
    void SaveScore(int score, int perfect)
    {
        foreach (SongJson song in data.songList)
        {
            if (song.song.Equals(GameSetting.SongName))
            {
                if (score >= song.highScore)
                {
                    song.highScore = score;
                    song.perfectPercent = perfect;
                }
                else
                {
                    // Returning here also skips the leaderboard submission.
                    return; //nothing change , return to void
                }
            }
        }
        Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
        // The leaderboard receives the sum of every song's high score from CalculateHighScore,
        // sent with the user's name and ID.
        if (data.userName != null)
        {
            int hscr = CalculateHighScore();
            StartCoroutine(Singleton<DreamloController>.Instance.AddScore(data.userName, hscr, data.userID));
        }
    }

    /// <summary>
    /// Sums every song's high score; bests of 120 and 80 give 200.
    /// </summary>
    public int CalculateHighScore()
    {
        int scr = 0;
        for(int i = 0; i < data.songList.Count; i++)
        {
            scr = scr + data.songList[i].highScore;
        }
        return scr;
    }
    public string ScreenshotName = "screenshot.png";
    bool count = true;
    public void ButtonShare()
    {
        string screenShotPath = Application.persistentDataPath + "/" + ScreenshotName;
        // An old screenshot is deleted first, so the wait loop in delayedShare passes only once
        // the new file has been written.
        if (File.Exists(screenShotPath)) File.Delete(screenShotPath);

        StartCoroutine(delayedShare(screenShotPath, "Awesome game !!!"));
    }

    /// <summary>
    /// The screen is captured at the end of the frame, once it is rendered. The file is written
    /// synchronously, so the wait loop normally ends at once.
    /// </summary>
    IEnumerator delayedShare(string screenShotPath, string text)
    {
        yield return new WaitForEndOfFrame();
        // The texture matches the screen size and reads the rendered frame from the bottom-left
        // corner.
        var screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();

        byte[] dataToSave = screenTexture.EncodeToPNG();
        string destination = System.IO.Path.Combine(Application.persistentDataPath, ScreenshotName);
        File.WriteAllBytes(destination, dataToSave);

        while (!File.Exists(screenShotPath))
        {
            yield return new WaitForSeconds(0.5f);
        }
        // Share through other app
        NativeShare.Share(text, destination, "https://play.google.com/store/apps/details?id=com.example.musicgame", "Come and play with me !!!", "image/png", true, "");
        // Reports the share to EventsTracking with the current song details.
        Singleton<EventsTracking>.Instance.Send_share(Singleton<EventsTracking>.Instance.GetSession(), "Result", "Facebook", GameSetting.SongName, GameSetting.SongIndex, GameSetting.SongTypeUnlock);
    }

    /// <summary>
    /// Maps the speed to a tier: exactly 1 → 1, 1.25 → 2, 1.5 → 3, 1.75 → 4, 2 → 5, 2.25 or more →
    /// 6. Each check only bounds the speed from above, so any speed above 1 up to 1.35 also gives
    /// 2.
    /// </summary>
    int GhostDefine()
    {
        print("call");
        if (Time.timeScale.Equals(1))
        {
            return 1;
        }
        else if (Time.timeScale - 1.25f <= 0.1f)
        {
            return 2;
        }
        else if (Time.timeScale - 1.5f <= 0.1f)
        {
            return 3;
        }
        else if (Time.timeScale - 1.75f < 0.1f)
        {
            return 4;
        }
        else if (Time.timeScale - 2f < 0.1f)
        {
            return 5;
        }
        else if (Time.timeScale >= 2.25f)
        {
            return 6;
        }
        return 1;
    }
    /// <summary>
    /// Uses the same speed tiers as GhostDefine and returns a new Gradient for each call: white at
    /// normal speed, a tier colour in the first key for the middle tiers, and red from 2.25 upward.
    /// </summary>
    Gradient TrailDefine()
    {
        Gradient trail = new Gradient();
        if (Time.timeScale.Equals(1))
        {
            trail.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
            new GradientAlphaKey[] { new GradientAlphaKey(0.5f, 0f), new GradientAlphaKey(0f, 0f) }
            );
            return trail;
        }
        else if (Time.timeScale - 1.25f <= 0.1f)
        {

            trail.SetKeys(new GradientColorKey[] { new GradientColorKey(new Color(0.5647f, 1f, 0.333f), 0f), new GradientColorKey(Color.white, 0f) },
                new GradientAlphaKey[] { new GradientAlphaKey(0.5f, 0f), new GradientAlphaKey(0f, 0f) }
                );
            return trail;
        }
        else if (Time.timeScale - 1.5f <= 0.1f)
        {

            trail.SetKeys(new GradientColorKey[] { new GradientColorKey(new Color(.0f, 0.87f, 1f), 0f), new GradientColorKey(Color.white, 0f) },
                new GradientAlphaKey[] { new GradientAlphaKey(0.5f, 0f), new GradientAlphaKey(0f, 0f) }
                );
            return trail;
        }
        else if (Time.timeScale - 1.75f < 0.1f)
        {
            trail.SetKeys(new GradientColorKey[] { new GradientColorKey(new Color(1f, 0.517f, .0f), 0f), new GradientColorKey(Color.white, 0f) },
                new GradientAlphaKey[] { new GradientAlphaKey(0.5f, 0f), new GradientAlphaKey(0f, 0f) }
                );
            return trail;
        }
        else if (Time.timeScale - 2f < 0.1f)
        {
            trail.SetKeys(new GradientColorKey[] { new GradientColorKey(new Color(0.705f, .0f, 1f), 0f), new GradientColorKey(Color.white, 0f) },
                new GradientAlphaKey[] { new GradientAlphaKey(0.5f, 0f), new GradientAlphaKey(0f, 0f) }
                );
            return trail;
        }
        else if (Time.timeScale >= 2.25f)
        {
            trail.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.red, 0f), new GradientColorKey(Color.white, 1f) },
               new GradientAlphaKey[] { new GradientAlphaKey(0.5f, 0f), new GradientAlphaKey(0f, 0f) }
               );
            return trail;
        }
        return trail;
    }

    /// <summary>
    /// Picks the collision effect for streak tiers 1–5; parCollision needs five entries, and other
    /// values use the first.
    /// </summary>
    GameObject ObjectCollisionDefine(int streak)
    {
        if (streak.Equals(1))
        {
            return parCollision[0];
        }
        else if (streak.Equals(2))
        {
            return parCollision[1];
        }
        else if (streak.Equals(3))
        {
            return parCollision[2];
        }
        else if (streak.Equals(4))
        {
            return parCollision[3];
        }
        else if (streak.Equals(5))
        {
            return parCollision[4];
        }
        return parCollision[0];
    }

   /// <summary>
   /// True only when the device reports carrier data or local-area reachability; NotReachable gives
   /// false.
   /// </summary>
   bool CheckInternet()
    {
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            return true;
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows the text for one second of scaled time. Every call schedules HideNotify, so a notice
    /// shown while the rewind panel is up also ends that offer.
    /// </summary>
    public void ShowNotify(string str)
    {
        Notify.SetActive(true);
        Notify.GetComponentInChildren<Text>().text = str;
        Invoke("HideNotify", 1f);
    }
    /// <summary>
    /// Closing the notice also closes the rewind panel and ends the run with the current
    /// rewindType, unless the run has already ended in a win.
    /// </summary>
    void HideNotify()
    {
        Notify.SetActive(false);
        if (!panelGamewin.activeSelf)
            StartCoroutine(CloseRewindPanel(rewindType));
    }

    /// <summary>
    /// Loads an MP3 from Data/Songs/MP3 under persistentDataPath. On error it logs and leaves the
    /// previous clip assigned, and the playback position is reset to 0 in both cases.
    /// </summary>
    IEnumerator LoadClip(string songname)
    {
        string path = "file://" + Application.persistentDataPath + "/Data/Songs/MP3/" + songname + ".mp3";
        WWW www = new WWW(path);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
            print(www.error);
        else
            audioSource.clip = www.GetAudioClipCompressed();
        audioSource.time = 0;
    }

    /// <summary>
    /// Plays a sound one second after InstanceNodeBig drops the big node.
    /// </summary>
    void PlayHandShake()
    {
       Singleton<AudioController>.Instance.PlaySound4();
    }
    #endregion
}


/// <summary>
/// Chooses what HideRewindPanel and CloseRewindPanel do when no rewind is bought: Gameover calls
/// GameOver after 0.5 s, and Gamewin calls Gamewin at once.
/// </summary>
public enum RewindType
{
    Gameover,
    Gamewin
}
