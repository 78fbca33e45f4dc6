using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A song row: its play button starts the song; a tap on the row plays the preview, or downloads
/// the song first when it is neither built in nor on disk.
/// </summary>
public class CellDefine : MonoBehaviour
{
    public SongJson Data;
    public Text txtName;
    public Text txtPerfect;
    public Button btnPlay;
    public Button btnRow;

    public void SetUI()
    {
        txtName.text = Data.displayName;
        txtPerfect.text = Data.perfectPercent + "%";
        btnPlay.onClick.RemoveAllListeners();
        btnPlay.onClick.AddListener(() => Singleton<UIManager>.Instance.HandlePLayClicked(Data.song, Data.index));
        btnRow.onClick.RemoveAllListeners();
        btnRow.onClick.AddListener(OnRowClicked);
    }

    void OnRowClicked()
    {
        string path = Application.persistentDataPath + "/Data/Songs/";
        if (Resources.Load<AudioClip>("Music/" + Data.song) != null
            || (File.Exists(path + "MP3/" + Data.song + ".mp3") && File.Exists(path + "Json/" + Data.song + ".json")))
        {
            Singleton<UIManager>.Instance.HandlePlayShort(Data.song);
        }
        else
        {
            Singleton<AWSController>.Instance.DownloadSongnData(Data.song, transform);
        }
    }
}
