// The start: builds what Unity's scene would hold - the managers on always-active objects, the
// Loading, Menu, Game and Downloading screens, every field the scripts read, the button listeners
// the scene holds, and the prefabs under an inactive root. Art and audio are blank placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;
using Evvezo.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Scene
    {
        /// <summary>
        /// Parent of every object made through Prefab. Build switches it off right after creating
        /// it, so each prefab is active itself but inactive in hierarchy, and Commands.Shown never
        /// finds one.
        /// </summary>
        static Transform prefabs;

        /// <summary>
        /// Builds the scene; the server URL (ending in '/') feeds AWSController and DreamloController.
        /// </summary>
        public static void Build(string serverUrl)
        {
            // Every object and component in the scene is created between BeginScene and EndScene.
            Engine.BeginScene();
            // Prefabs is created first because Prefab parents each new object to this field, and
            // the Build* helpers call Prefab.
            prefabs = Obj("Prefabs", null).transform;
            prefabs.gameObject.SetActive(false);

            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            // Only the camera's x comes from GameSetting; y and z are fixed here.
            camera.transform.position = new Vector3(GameSetting.PassTutorialCameraX, 1f, -10f);

            // Managers: always active. DataManager first, so its Awake loads the data before the rest start.
            GameObject managers = new GameObject("Managers");
            DataManager data = managers.AddComponent<DataManager>();
            GameController game = managers.AddComponent<GameController>();
            AWSController aws = managers.AddComponent<AWSController>();
            PianoController piano = managers.AddComponent<PianoController>();
            DreamloController dreamlo = managers.AddComponent<DreamloController>();
            managers.AddComponent<EventsTracking>();
            managers.AddComponent<FirebaseController>();
            managers.AddComponent<UnityAnalyticsController>();
            AppsFlyerController appsFlyer = managers.AddComponent<AppsFlyerController>();
            managers.AddComponent<IronSourceAdsManager>();
            managers.AddComponent<AdsService>();
            AudioController audio = managers.AddComponent<AudioController>();
            FacebookController facebook = managers.AddComponent<FacebookController>();
            ShopIAPController shop = managers.AddComponent<ShopIAPController>();
            managers.AddComponent<UnityPurchaser>();
            PreGameDownloading downloading = managers.AddComponent<PreGameDownloading>();
            // AudioController gets its own AudioSource on Managers, separate from the Canvas one.
            // Its six clips keep the order listed.
            audio.source = managers.AddComponent<AudioSource>();
            audio.clips = new[] { Clip("mini"), Clip("button"), Clip("countdown"), Clip("start"), Clip("win"), Clip("lose") };
            // delayInitAppsFlyer is set through Set by name, so it can be a non-public serialized
            // field.
            Set(appsFlyer, "delayInitAppsFlyer", 4f);

            // Every server address is built from the one base URL B, which ends in "/". The song
            // list is B + "Test/SongListSrv.json", songs are under B + "Songs/" and the
            // leaderboard under B + "lb/".
            aws.CloudfontUUL = serverUrl;
            aws.MetaCollectionURL = serverUrl + "Test/MetaCollection.json";
            aws.SongListSrvURL = serverUrl + "Test/SongListSrv.json";
            aws.AWSSongURL = serverUrl + "Songs/";
            aws.timeOut = 60f;
            dreamlo.dreamloWebserviceURL = serverUrl + "lb/";
            dreamlo.WorldLeaderboardEnable = true;

            GameObject pool = new GameObject("ObjectPool");
            ObjectPooler pooler = pool.AddComponent<ObjectPooler>();
            // The pooler's start delay is set the same way as the AppsFlyer one.
            Set(pooler, "delayInitObjectPool", 0.5f);

            // Canvas: UIManager with the menu's audio, visualizer, particles and click effect.
            GameObject canvas = Obj("Canvas", null);
            UIManager ui = canvas.AddComponent<UIManager>();
            ui.source = canvas.AddComponent<AudioSource>();
            ui.background = Clip("menu");
            ui.source.clip = ui.background;
            // AWSController and UIManager share the Canvas AudioSource, which starts with the menu
            // clip loaded.
            aws.audioSource = ui.source;
            ui.visualize = canvas.AddComponent<AudioVisualize>();
            ui.parMainmenu = canvas.AddComponent<ParticleMainmenu>();
            ui.effClicked = canvas.AddComponent<ClickEffect>();

            // Notify starts inactive. Clicking it calls ui.HideNotify, and UIManager and
            // AWSController both hold this same object.
            GameObject notify = Obj("Notify", canvas.transform, false);
            Txt("NotifyText", notify.transform);
            Comp<Button>(notify).onClick.AddListener(ui.HideNotify);
            ui.Notify = notify;
            aws.Notify = notify;
            shop.ShopPanel = Obj("ShopIAPPanel", canvas.transform, false);
            Txt("ShopTitle", shop.ShopPanel.transform, "Diamond Shop");
            // CloseShop hides the panel directly rather than going through ShopIAPController.
            Btn("CloseShop", shop.ShopPanel.transform, () => shop.ShopPanel.SetActive(false));

            // Menu and Game are built active and switched off only after all four screens exist,
            // while Downloading is built inactive. Loading is therefore the only screen left on,
            // matching the sceneUI value set below.
            game.LoadingScreen = BuildLoading(canvas.transform);
            game.MenuScreen = BuildMenu(canvas.transform, ui, facebook);
            game.GameScreen = BuildGame(canvas.transform, piano, pooler);
            game.DownloadingScreen = Obj("DownloadingScreen", canvas.transform, false);
            // PreGameDownloading writes into Progress and Error, and AWSController gets the same
            // DownloadingScreen as its Loading object.
            downloading.txtProgress = Txt("Progress", game.DownloadingScreen.transform, "0 %");
            downloading.txtError = Txt("Error", game.DownloadingScreen.transform);
            aws.Loading = game.DownloadingScreen;
            game.MenuScreen.SetActive(false);
            game.GameScreen.SetActive(false);
            game.sceneUI = SceneUI.Loading;
            // EndScene runs only after every screen, field and listener is in place.
            Engine.EndScene();
        }

        static GameObject BuildLoading(Transform canvas)
        {
            GameObject screen = Obj("LoadingScreen", canvas);
            LoadingController loading = screen.AddComponent<LoadingController>();
            // The order of Image matters: index 2 is LoadingBar, whose transform is also handed to
            // loading.loading below.
            loading.Image = new[] { Img("Splash", screen.transform), Img("Logo", screen.transform), Img("LoadingBar", screen.transform), Img("LoadingBarFill", screen.transform) };
            loading.HeadphoneIcon = Img("HeadphoneIcon", screen.transform);
            loading.Instruction = Txt("Instruction", screen.transform, "Use headphones for the best experience");
            loading.Loading = Txt("LoadingText", screen.transform);
            loading.animator = Comp<Animator>(screen);
            loading.loading = loading.Image[2].transform;
            return screen;
        }

        /// <summary>
        /// Fills UIManager's menu fields. It dereferences ui.visualize, ui.parMainmenu and
        /// ui.effClicked, so Build must add those components before calling it.
        /// </summary>
        static GameObject BuildMenu(Transform canvas, UIManager ui, FacebookController facebook)
        {
            GameObject screen = Obj("MenuScreen", canvas);
            Transform t = screen.transform;
            ui.animator = Comp<Animator>(screen);
            ui.Heart = Txt("Heart", t);
            ui.Diamond = Txt("Diamond", t);
            ui.HeartTimer = Txt("HeartTimer", t);
            // LoadingSong, Unlock and NotEnoughHeart start inactive, each with its message text
            // under it.
            ui.Loading = Obj("LoadingSong", t, false);
            Txt("LoadingSongText", ui.Loading.transform, "Loading ...");
            ui.Unlock = Obj("Unlock", t, false);
            Txt("UnlockText", ui.Unlock.transform, "Finish a song to unlock a gift");
            ui.NotEnoughHeart = Obj("NotEnoughHeart", t, false);
            ui.MainBackground = Img("MainBackground", t);
            ui.visualize.VisualPanel = Obj("VisualPanel", t).transform;
            ui.parMainmenu.particles = Obj("MenuParticles", t).transform;
            ui.parMainmenu.par = MenuParticle();
            // ParClicked comes from Prefab, so it waits inactive under the Prefabs root. Its
            // SpriteRenderer and ParMouseClicked are added after Prefab returns.
            ui.effClicked.parClicked = Prefab("ParClicked");
            ui.effClicked.parClicked.AddComponent<SpriteRenderer>();
            ui.effClicked.parClicked.AddComponent<ParMouseClicked>();

            // Tabs: the panels are named after them.
            ui.TabSelected = Img("TabSelected", t).gameObject;
            // Five tab sprites, tab1 to tab5, one for each tab button.
            ui.tabimg = Sprites("tab", 5);
            ui.BtnMusic = Btn("TabMusic", t);
            ui.BtnBar = Btn("TabBar", t);
            ui.BtnBackground = Btn("TabBackground", t);
            ui.BtnRanking = Btn("TabRanking", t);
            ui.BtnSetting = Btn("TabSetting", t);
            GameObject music = Obj("Music", t), bar = Obj("Bar", t), background = Obj("Background", t), ranking = Obj("Ranking", t), setting = Obj("Setting", t);
            // Panels follow the same order as the tab buttons above: Music, Bar, Background,
            // Ranking, Setting.
            ui.Panels = new[] { music, bar, background, ranking, setting };

            // Each list is an object carrying only a ScrollRect. The cell prefabs are built
            // separately under the Prefabs root.
            ui.SongScrollView = Obj("SongList", music.transform);
            Comp<ScrollRect>(ui.SongScrollView);
            ui.SongCell = SongCell();
            ui.ContinueCell = Prefab("ContinueCell");
            Txt("ContinueText", ui.ContinueCell.transform, "More songs soon");

            ui.BarScrollView = Obj("BarList", bar.transform);
            Comp<ScrollRect>(ui.BarScrollView);
            ui.BarCell = Prefab("BarCell");
            // BarDefine sits on the cell root. btnEquip is a Button on that root too, so clicking
            // anywhere on the cell reaches it.
            BarDefine barDefine = Comp<BarDefine>(ui.BarCell);
            barDefine.txtName = Txt("BarName", ui.BarCell.transform);
            barDefine.txtStatus = Txt("BarStatus", ui.BarCell.transform);
            barDefine.btnEquip = Comp<Button>(ui.BarCell);
            ui.BarName = Txt("EquipedBar", bar.transform);
            ui.BarImage = Img("EquipedBarImage", bar.transform);
            ui.barRemoveAds = Txt("BarRemoveAdsPrice", bar.transform);
            ui.BtnRemoveAds = Btn("RemoveAds", bar.transform);

            ui.BackgroundScrollView = Obj("BackgroundList", background.transform);
            Comp<ScrollRect>(ui.BackgroundScrollView);
            ui.BackgroundCell = Prefab("BackgroundCell");
            BackgroundDefine backgroundDefine = Comp<BackgroundDefine>(ui.BackgroundCell);
            backgroundDefine.txtName = Txt("BackgroundName", ui.BackgroundCell.transform);
            backgroundDefine.txtStatus = Txt("BackgroundStatus", ui.BackgroundCell.transform);
            ui.BackgroundName = Txt("UsedBackground", background.transform);
            ui.BackgroundImage = Img("UsedBackgroundImage", background.transform);
            ui.backgroundRemoveAds = Txt("BackgroundRemoveAdsPrice", background.transform);
            ui.BtnRemoveAds1 = Btn("RemoveAds1", background.transform);

            // The login button's listener calls facebook.Login. facebook.btn keeps the button's
            // GameObject, not the Button.
            facebook.btn = Btn("FacebookLogin", ranking.transform, facebook.Login).gameObject;
            ui.PlayerPosition = Obj("PlayerPosition", ranking.transform);
            Txt("PlayerPositionText", ui.PlayerPosition.transform);
            ui.WorldPlayerTransform = Obj("WorldBoard", ranking.transform).transform;
            Comp<ScrollRect>(ui.WorldPlayerTransform.gameObject);
            // ScoreCell serves both boards. FriendScoreDefine is accepted because the constraint
            // makes T derive from WorldScoreDefine.
            ui.WorldPlayerCell = ScoreCell<WorldScoreDefine>("WorldCell");
            ui.FriendPlayerTransform = Obj("FriendBoard", ranking.transform).transform;
            ui.FriendPlayerCell = ScoreCell<FriendScoreDefine>("FriendCell");

            // The sound and music controls are bare Sliders on their own objects, reachable by
            // name, as in "slide MusicSlider 0".
            ui.ToggleSound = Comp<Slider>(Obj("SoundSlider", setting.transform));
            ui.ToggleMusic = Comp<Slider>(Obj("MusicSlider", setting.transform));
            ui.TxtSound = Txt("SoundLabel", setting.transform, "Sound");
            ui.TxtMusic = Txt("MusicLabel", setting.transform, "Music");
            // TextSound and TextMusic run Off then On, while SoundImage and MusicImage below run
            // On then Off.
            ui.TextSound = new[] { Txt("SoundOff", setting.transform, "Off"), Txt("SoundOn", setting.transform, "On") };
            ui.TextMusic = new[] { Txt("MusicOff", setting.transform, "Off"), Txt("MusicOn", setting.transform, "On") };
            ui.SoundImage = new[] { Img("SoundOnImage", setting.transform).gameObject, Img("SoundOffImage", setting.transform).gameObject };
            ui.MusicImage = new[] { Img("MusicOnImage", setting.transform).gameObject, Img("MusicOffImage", setting.transform).gameObject };
            ui.RemoveAdsImage = new[] { Img("RemoveAdsImage", setting.transform).gameObject };
            ui.nSliderSensitivity = Comp<Slider>(Obj("SensitivitySlider", setting.transform));
            ui.nSensitivityValue = Txt("SensitivityValue", setting.transform);
            ui.BtnSettingShop = Btn("SettingShop", setting.transform);
            ui.BtnSettingReward = Btn("SettingReward", setting.transform);
            ui.BtnSettingRemoveAds = Btn("SettingRemoveAds", setting.transform);
            ui.BtnShopIAP = Btn("ShopIAP", t);
            ui.BtnShopIAP1 = Btn("ShopIAP1", bar.transform);

            // Layers: the one whose name holds the Layer is shown.
            GameObject layerMenu = Obj("LayerMenu", t), layerExit = Obj("LayerExit", t), layerShop = Obj("LayerShop", t);
            // LayersMenu keeps the order menu, exit, shop, and each layer's buttons are parented
            // under it.
            ui.LayersMenu = new[] { layerMenu, layerExit, layerShop };
            ui.nBtnRanking = Btn("Ranking", layerMenu.transform);
            ui.nBtnShopping = Btn("Shopping", layerMenu.transform);
            ui.nBtnSetting = Btn("Settings", layerMenu.transform);
            ui.nBtnRating = Btn("Rating", layerMenu.transform);
            ui.nBtnExitAll = Btn("Exit", layerExit.transform);
            ui.nBtnBlockbar = Btn("ShopBars", layerShop.transform);
            ui.nBtnBackground = Btn("ShopBackgrounds", layerShop.transform);
            ui.nBtnExitShop = Btn("ExitShop", layerShop.transform);
            // Only the two shop buttons get a SetActiveButton.
            Comp<SetActiveButton>(ui.nBtnBlockbar.gameObject);
            Comp<SetActiveButton>(ui.nBtnBackground.gameObject);
            return screen;
        }

        /// <summary>
        /// Builds the game screen and fills PianoController's fields. It also hands the Node prefab
        /// to the ObjectPooler created in Build.
        /// </summary>
        static GameObject BuildGame(Transform canvas, PianoController piano, ObjectPooler pooler)
        {
            GameObject screen = Obj("GameScreen", canvas);
            Transform t = screen.transform;

            // ControlZone, GameZone and BlockBar are made with plain GameObject constructors, so
            // they get a Transform rather than a RectTransform. Each is parented to the screen and
            // switched off once wired.
            piano.ControlZoneObj = new GameObject("ControlZone");
            piano.ControlZoneObj.transform.SetParent(t);
            piano.GameZoneObj = new GameObject("GameZone");
            piano.GameZoneObj.transform.SetParent(t);
            piano.BlockBarObj = new GameObject("BlockBar");
            piano.BlockBarObj.transform.SetParent(t);
            piano.BlockBarObj.transform.position = new Vector3(2.7f, -2.75f, 0f);
            piano.BlockBar = piano.BlockBarObj.AddComponent<SpriteRenderer>();
            // BlockBarMovement lives on ControlZone but is given the BlockBar object to move.
            BlockBarMovement movement = piano.ControlZoneObj.AddComponent<BlockBarMovement>();
            movement.BlockBar = piano.BlockBarObj;
            piano.ControlZoneObj.SetActive(false);
            piano.GameZoneObj.SetActive(false);
            piano.BlockBarObj.SetActive(false);
            // Three bar themes in the order classic, rainbow, girl.
            piano.BarTheme = new[] { Spr("classic"), Spr("rainbow"), Spr("girl") };
            piano.audioSource = piano.GameZoneObj.AddComponent<AudioSource>();
            piano.BackgroundTransform = piano.GameZoneObj.transform;
            // Each background animation gets an Animator with one parameter and a
            // BAnimationTimeline carrying the time passed in.
            piano.BackgroundsAnim = new[] { BackgroundAnim("BackgroundAnim1", 6f), BackgroundAnim("BackgroundAnim2", 1000f) };
            ParticlesController burst = piano.GameZoneObj.AddComponent<ParticlesController>();
            // The burst effect uses a fragment prefab and its own fresh copy of the colour array.
            burst.par = Fragment<parperfectcontrol>("ParPerfectFragment");
            burst.color = Colors();

            // Notes: pooled from the Node prefab.
            GameObject node = Prefab("Node");
            // The Node tag is what Commands.Show looks for when listing notes.
            node.tag = "Node";
            NodeController controller = Comp<NodeController>(node);
            controller.spriteRenderer = Comp<SpriteRenderer>(node);
            controller.NodeSpritesPerfectCombo = Sprites("note", 5);
            // NodeSpritesPerfectCombo holds note1 to note5, and the renderer starts on note1.
            controller.spriteRenderer.sprite = controller.NodeSpritesPerfectCombo[0];
            controller.childrenSpriteRenderer = Comp<SpriteRenderer>(Obj("NodeChild", node.transform));
            controller._TrailRenderer = Comp<TrailRenderer>(node);
            // The trail and ghost sprites start disabled on the prefab.
            controller._TrailRenderer.enabled = false;
            controller._TimeBody = Comp<TimeBody>(node);
            controller._GhostSprites = Comp<GhostSprites>(node);
            controller._GhostSprites.spriteRenderer = controller.spriteRenderer;
            controller._GhostSprites.enabled = false;
            piano.Node = node;
            piano.NodeGift = Prefab("NodeGift");
            piano.NodeBig = Prefab("NodeBig");
            // The pool has a single item, Node with count 10, at index 0, which nodeIndexPool
            // points at.
            pooler.itemsToPool = new List<ObjectPoolItem> { new ObjectPoolItem(node, 10) };
            piano.nodeIndexPool = 0;
            piano.barPerfectIndexPool = 1;

            // In-game UI.
            piano.UI = Obj("GameUI", t);
            Transform ui = piano.UI.transform;
            // Score sits inside ScorePanel and starts at "0".
            piano.txtScore = Txt("Score", Obj("ScorePanel", ui).transform, "0");
            piano.scoreText = Comp<Animator>(Obj("ScoreAnimator", ui));
            piano.textTutorial = Img("TutorialText", ui);
            piano.HandTutorial = Img("HandTutorial", ui);
            piano.imgCounter = Img("Counter", ui);
            // Three counter sprites, count1 to count3.
            piano.sptImage = Sprites("count", 3);
            piano.textStart = Txt("Start", ui, "Start!");
            piano.textEndless = Txt("Endless", ui, "Endless mode: faster!");
            piano.perfectText = Prefab("StatusText");
            Comp<Text>(piano.perfectText);
            piano.TxtCombo = Obj("Combo", ui);
            piano.CountToPerfectCombo = 5;
            piano.Notify = Obj("GameNotify", ui, false);
            Txt("GameNotifyText", piano.Notify.transform);
            piano.spriteStreaks = Sprites("streak", 5);
            GameObject avatar = Obj("RivalBadge", ui);
            piano.playerAvatar = Img("Avatar", Obj("AvatarFrame", avatar.transform).transform);
            piano.playerScore = Txt("RivalScore", ui);

            // The rewind panel starts inactive. Its counter, score, cash text and three buttons
            // are children of it.
            piano.panelRewind = Obj("RewindPanel", ui, false);
            Transform rw = piano.panelRewind.transform;
            piano.txtRewindCounter = Txt("RewindCounter", rw);
            piano.txtRewindScore = Txt("RewindScore", rw);
            piano.txtRewindCash = Txt("RewindCash", rw);
            piano.btnRewindbyAds = Btn("RewindByAds", rw);
            piano.btnRewindbyCash = Btn("RewindByDiamonds", rw);
            piano.btnCloseRewind = Btn("CloseRewind", rw);
            piano.txtWaitingRewind = Txt("WaitingRewind", ui, "Get ready ...");
            // WaitingRewind is created active and then switched off, so it starts hidden.
            piano.txtWaitingRewind.gameObject.SetActive(false);

            // The game-over panel starts inactive, with its three buttons laid out in a row by a
            // HorizontalLayoutGroup.
            piano.panelGameover = Obj("GameoverPanel", ui, false);
            Transform go = piano.panelGameover.transform;
            piano.txtGameover = Txt("GameoverTitle", go, "Game Over");
            piano.txtTryAgain = Txt("TryAgain", go, "Try again");
            piano.txtSongName = Txt("GameoverSong", go);
            Transform buttons = Obj("GameoverButtons", go).transform;
            Comp<HorizontalLayoutGroup>(buttons.gameObject);
            piano.btnMenu = Btn("Menu", buttons);
            piano.btnReplay = Btn("Replay", buttons);
            piano.btnShare = Btn("Share", buttons);
            piano.txtEndgameScore = Txt("GameoverScore", go);
            piano.txtPerfectRatio = Txt("GameoverPerfect", go);
            piano.txtBestScore = Txt("GameoverBest", go);

            piano.panelGamewin = Obj("WinPanel", ui, false);
            Transform win = piano.panelGamewin.transform;
            piano.txtCongrat = Txt("Congrat", win, "Congratulations!");
            piano.txtSongNamew = Txt("WinSong", win);
            piano.txtEndgameTotalScorew = Txt("WinScore", win);
            piano.txtPerfectRatiow = Txt("WinPerfect", win);
            piano.txtTotalPerfecrRatiow = Txt("WinTotalPerfect", win);
            Transform bestFrame = Img("BestFrame", win).transform;
            piano.txtBestScorew = Txt("WinBest", Obj("BestPanel", bestFrame).transform);
            piano.btnMenuw = Btn("MenuWin", win);
            piano.btnReplayw = Btn("ReplayWin", win);
            piano.btnSharew = Btn("ShareWin", win);
            Transform starFrame = Obj("Stars", win).transform;
            // The three stars start inactive inside an active Stars frame.
            piano.stars = new[] { Obj("Star1", starFrame, false), Obj("Star2", starFrame, false), Obj("Star3", starFrame, false) };
            // DoubleReward's listener calls piano.DoubleRewardPanel, and the field keeps the
            // GameObject.
            piano.DoubleReward = Btn("DoubleReward", win, piano.DoubleRewardPanel).gameObject;
            piano.panelReward = Obj("RewardPanel", win);
            piano.txtReward = Txt("Reward", piano.panelReward.transform);

            piano.panelUnlockGift = Obj("UnlockGiftPanel", ui);
            // The panel stays active but is scaled to zero, which Commands.Shown counts as hidden
            // for it and all its children. For example, EquipGift cannot be clicked until the
            // scale grows.
            piano.panelUnlockGift.transform.localScale = new Vector3(0f, 0f, 0f);
            Txt("UnlockGiftText", piano.panelUnlockGift.transform, "You unlocked the Girl bar!");
            piano.equipGiftBlockbar = Btn("EquipGift", piano.panelUnlockGift.transform);
            piano.animUnlockGift = Comp<Animator>(piano.panelUnlockGift);

            // Effects carrying the particle scripts.
            piano.explosionEffect = new GameObject[5];
            piano.parCollision = new GameObject[5];
            for (int i = 0; i < 5; i++)
            {
                piano.explosionEffect[i] = Fragment<parcontrol>("Explosion" + (i + 1));
                piano.parCollision[i] = Prefab("Collision" + (i + 1));
                Comp<SpriteRenderer>(piano.parCollision[i]);
                Comp<parperfectcentercontrol>(piano.parCollision[i]);
            }
            piano.parNormal = piano.explosionEffect[0];
            piano.parPerfect = piano.explosionEffect[0];
            // color and center each get their own new array from Colors.
            piano.color = Colors();
            piano.center = Colors();

            GameObject effects = Obj("GameEffects", t);
            ParGamePlay parGamePlay = effects.AddComponent<ParGamePlay>();
            parGamePlay.parent = effects.transform;
            parGamePlay.square = Prefab("Square");
            // The square's ParGamePlayControl is pointed at the Image on the same prefab.
            Comp<ParGamePlayControl>(parGamePlay.square).img = Comp<Image>(parGamePlay.square);
            parGamePlay.star = Prefab("StarEffect");
            Comp<Image>(parGamePlay.star);
            Comp<StarEffectController>(parGamePlay.star);
            return screen;
        }

        /// <summary>
        /// The song-row prefab: the cell root is the row Button, Play is a separate child button,
        /// and LoadingMark starts hidden.
        /// </summary>
        static GameObject SongCell()
        {
            GameObject cell = Prefab("SongCell");
            Comp<Image>(cell);
            CellDefine define = Comp<CellDefine>(cell);
            define.btnRow = Comp<Button>(cell);
            define.txtName = Txt("SongName", cell.transform);
            Img("LoadingMark", cell.transform).gameObject.SetActive(false);
            define.txtPerfect = Txt("SongPerfect", cell.transform);
            define.btnPlay = Btn("Play", cell.transform);
            return cell;
        }

        /// <summary>
        /// Child text names come from the cell name, so "WorldCell" gets WorldCellNo, WorldCellName
        /// and WorldCellScore.
        /// </summary>
        static GameObject ScoreCell<T>(string name) where T : WorldScoreDefine, new()
        {
            GameObject cell = Prefab(name);
            T define = Comp<T>(cell);
            define.txtNo = Txt(name + "No", cell.transform);
            define.txtName = Txt(name + "Name", cell.transform);
            define.txtScore = Txt(name + "Score", cell.transform);
            return cell;
        }

        static GameObject MenuParticle()
        {
            GameObject par = Prefab("MenuParticle");
            // control.par points at the prefab's own transform, and img at the Image on the same
            // object.
            parMainmenuControl control = Comp<parMainmenuControl>(par);
            control.img = Comp<Image>(par);
            control.par = par.transform;
            control.rotRange = 90f;
            control.sizeRange = 16f;
            control.opacityRange = 200f;
            control.rangeX = 0.5f;
            control.rangeY = 1.5f;
            return par;
        }

        /// <summary>
        /// Adds a SpriteRenderer, a Rigidbody2D and T, then sets T's fields named spriteRenderer
        /// and rb through Set. Any T used here must have fields with exactly those names.
        /// </summary>
        static GameObject Fragment<T>(string name) where T : Component, new()
        {
            GameObject par = Prefab(name);
            SpriteRenderer renderer = Comp<SpriteRenderer>(par);
            Rigidbody2D rb = Comp<Rigidbody2D>(par);
            T control = Comp<T>(par);
            Set(control, "spriteRenderer", renderer);
            Set(control, "rb", rb);
            return par;
        }

        static GameObject BackgroundAnim(string name, float time)
        {
            GameObject anim = Prefab(name);
            Comp<Animator>(anim).parameterCount = 1;
            Comp<BAnimationTimeline>(anim).time = time;
            return anim;
        }

        /// <summary>
        /// A new array on every call, so no two callers share one.
        /// </summary>
        static Color32[] Colors()
        {
            return new Color32[] { new Color32(255, 255, 255, 255), new Color32(0, 222, 94, 255), new Color32(227, 59, 255, 255) };
        }

        // Helpers: UI objects carry a RectTransform; prefabs wait under the inactive root.
        static GameObject Obj(string name, Transform parent, bool active = true)
        {
            // Passing typeof(RectTransform) gives the object a RectTransform in place of a plain
            // Transform.
            var go = new GameObject(name, typeof(RectTransform));
            // A null parent leaves the object at the scene root, as for Prefabs and Canvas.
            if (parent != null) go.transform.SetParent(parent);
            // SetActive runs after SetParent. Active true under an inactive parent still leaves
            // the object inactive in hierarchy.
            go.SetActive(active);
            return go;
        }

        static GameObject Prefab(string name)
        {
            // Parents to the prefabs field, so it works only after Build has set that field.
            return Obj(name, prefabs);
        }

        static T Comp<T>(GameObject go) where T : Component, new()
        {
            return go.AddComponent<T>();
        }

        static Text Txt(string name, Transform parent, string text = "")
        {
            Text t = Comp<Text>(Obj(name, parent));
            // The default text is empty, and Commands.Show skips empty texts.
            t.text = text;
            return t;
        }

        static Image Img(string name, Transform parent)
        {
            return Comp<Image>(Obj(name, parent));
        }

        static Button Btn(string name, Transform parent, UnityEngine.Events.UnityAction onClick = null)
        {
            GameObject go = Obj(name, parent);
            // The Image is added before the Button on the same object.
            Comp<Image>(go);
            Button b = Comp<Button>(go);
            // With no onClick given, the button gets no listener here.
            if (onClick != null) b.onClick.AddListener(onClick);
            return b;
        }

        static Sprite Spr(string name)
        {
            // A one-pixel texture carrying the sprite's name. The sprite covers that pixel, with
            // its pivot at (0, 0).
            return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0f, 0f, 1f, 1f), new Vector2());
        }

        static Sprite[] Sprites(string name, int count)
        {
            var sprites = new Sprite[count];
            // Names count from 1, so Sprites("note", 5) gives note1 to note5.
            for (int i = 0; i < count; i++) sprites[i] = Spr(name + (i + 1));
            return sprites;
        }

        static AudioClip Clip(string name)
        {
            return new AudioClip { name = name };
        }

        // Private [SerializeField] fields, as the inspector sets them.
        static void Set(object target, string field, object value)
        {
            // The field is looked up on target's runtime type, public or not, instance only. A
            // private field declared in a base class is not found this way.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
