using System;
using UnityEngine;

/// <summary>
/// Switches between the Loading, Menu, Game and Downloading screens by showing one root and hiding
/// the others. Entering the menu starts UIManager, leaving it stops it; entering the game starts a
/// run. "Tutorial" is the game screen on the first song of the list.
/// </summary>
public class GameController : Singleton<GameController>
{
    public SceneUI sceneUI;

    [Header("Screens")]
    public GameObject LoadingScreen;
    public GameObject MenuScreen;
    public GameObject GameScreen;
    public GameObject DownloadingScreen;

    public SceneUI _SceneUI
    {
        get
        {
            return sceneUI;
        }
        set
        {
            sceneUI = value;
        }
    }

    public void ChangeScene(string name)
    {
        if (name.Equals("Tutorial"))
        {
            GameSetting.SongName = Singleton<DataManager>.Instance._UserData.songList[0].song;
            GameSetting.SongIndex = 0;
            name = "Game";
        }
        if (sceneUI == SceneUI.Menu)
        {
            Singleton<UIManager>.Instance.SceneDisable();
        }
        sceneUI = (SceneUI)Enum.Parse(typeof(SceneUI), name);
        LoadingScreen.SetActive(sceneUI == SceneUI.Loading);
        MenuScreen.SetActive(sceneUI == SceneUI.Menu);
        GameScreen.SetActive(sceneUI == SceneUI.Game);
        DownloadingScreen.SetActive(sceneUI == SceneUI.Downloading);
        if (sceneUI == SceneUI.Menu)
        {
            Singleton<UIManager>.Instance.SceneEnable();
        }
        else if (sceneUI == SceneUI.Game)
        {
            Singleton<PianoController>.Instance.SceneEnable();
        }
    }
}
