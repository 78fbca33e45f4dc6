using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A leaderboard row: rank, name and score.
/// </summary>
public class WorldScoreDefine : MonoBehaviour
{
    public Score data;
    public int _no;
    public Text txtNo;
    public Text txtName;
    public Text txtScore;

    public void SetUI()
    {
        txtNo.text = _no.ToString();
        txtName.text = data.playerName;
        txtScore.text = data.score.ToString();
    }
}
