using UnityEngine.UI;

/// <summary>
/// The Downloading screen's percent and error text.
/// </summary>
public class PreGameDownloading : Singleton<PreGameDownloading>
{
    public Text txtProgress;
    public Text txtError;

    public void ShowProgress(int progress)
    {
        txtProgress.text = progress + " %";
    }

    public void ShowError(string error)
    {
        txtError.text = error;
    }
}
