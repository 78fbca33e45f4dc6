/*
 * Posts player scores to a pipe-delimited web leaderboard and reads back a top list, using WWW
 * coroutines. When the world leaderboard is enabled, Start runs GetAllScores. That coroutine
 * waits, gives up during gameplay, and parses the reply into Score entries sorted from high to
 * low. It hands the entries to the UI only when the saved user id is longer than four characters.
 * AddScore strips separator characters from the name before building its request URL.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class DreamloController : Singleton<DreamloController>
{
    public bool WorldLeaderboardEnable;

    public string dreamloWebserviceURL = "http://dreamlo.com/lb/";
    public string privateCode = string.Empty;
    public string publicCode = string.Empty;

    [Range(10, 100)]
    public int maxPlayer = 20;
    [Range(0, 10)]
    public float waitToLoadWolrdLB = 6.5f;

    //Do NOT change
    private int _requestTotal = 0;
    private System.DateTime _lastRequest = System.DateTime.Now;

    public List<Score> WorldLB;

    private void Start()
    {
        Singleton<UIManager>.Instance.PlayerPosition.SetActive(false);
        if (WorldLeaderboardEnable)
            StartCoroutine(GetAllScores());
    }

    public System.Collections.IEnumerator AddScore(string playerName, int totalScore, string id)
    {
        playerName = Clean(playerName);

        if (string.IsNullOrEmpty(playerName))
            yield break;

        // The request path is the base URL, the private code, "/add-pipe/", the escaped name, the
        // score and the id. Cleaning the name first keeps it from adding path segments or field
        // separators.
        var www = new WWW(dreamloWebserviceURL + this.privateCode + "/add-pipe/" + WWW.EscapeURL(playerName) + "/" + totalScore.ToString() + "/" + id);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            print(www.error);
            yield break;
        }
        else
        {
            print("post score success " + playerName + " - " + totalScore);
        }
    }

    public System.Collections.IEnumerator GetAllScores()
    {
        yield return new WaitForSeconds(waitToLoadWolrdLB);

        if (Singleton<GameController>.Instance._SceneUI.Equals(SceneUI.Game))
            yield break;

        // maxPlayer caps how many rows the pipe listing returns.
        var www = new WWW(dreamloWebserviceURL + this.publicCode + "/pipe/" + maxPlayer);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            print("get all score error: " + www.error);
            yield break;
        }
        else
        {
            WorldLB = ToListHighToLow(www.text);
            // The list is shown and the friend list requested only for a saved user id longer than
            // four characters. Otherwise WorldLB is stored but nothing is displayed.
            if (Singleton<DataManager>.Instance._UserData.userID.Length > 4)
            {
                Singleton<FacebookController>.Instance.btn.SetActive(false);
                StartCoroutine(Singleton<UIManager>.Instance.ShowWorldLeaderboard(WorldLB));

                UserData userData = Singleton<DataManager>.Instance._UserData;
                if (!string.IsNullOrEmpty(userData.userID))
                    Singleton<FacebookController>.Instance.GetFriendlist(userData.userID);
            }
        }
    }

    public System.Collections.IEnumerator GetSingleScore(string playerName)
    {
        var www = new WWW(dreamloWebserviceURL + this.publicCode + "/pipe-get/" + WWW.EscapeURL(playerName));
        yield return www;
    }

    /// <summary>
    /// Each newline-separated row is split on '|': field 0 is the name, field 1 the score, and
    /// field 2 the id. Missing or unparsable numbers become 0. For example, "ann|120|7\nbob|300"
    /// yields bob 300 first, then ann 120 with id 7. Null or empty text returns null.
    /// </summary>
    List<Score> ToListHighToLow(string data)
    {
        if (data == null) return null;
        if (data == string.Empty) return null;
        string[] entries = data.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        if (entries == null) return null;
        int entryCount = entries.Length;
        if (entryCount <= 0) return null;
        var scoreArray = new Score[entryCount];

        for (int i = 0; i < entryCount; i++)
        {
            var entryValues = entries[i].Split(new char[] { '|' });
            var score = new Score
            {
                playerName = entryValues[0],
                score = 0,
                id = 0
            };

            if (entryValues.Length > 1)
                score.score = CheckInt(entryValues[1]);

            if (entryValues.Length > 2)
                score.id = CheckLong(entryValues[2]);

            scoreArray[i] = score;
        }
        if (scoreArray == null)
            return new List<Score>();
        var list = new List<Score>(scoreArray);
        // Sorts by score in descending order. List.Sort is not stable, so players with equal
        // scores may come out in any order.
        list.Sort((x, y) => y.score.CompareTo(x.score));
        return list;
    }

    private static double DateDiffInSeconds(System.DateTime now, System.DateTime olderdate)
    {
        var d = now.Subtract(olderdate);
        return d.TotalSeconds;
    }

    private bool TooManyRequests()
    {
        var now = System.DateTime.Now;
        // Each call within two seconds of the previous one raises the count. The fourth such call
        // in a row pushes it past three, logs an error and returns true. A gap longer than two
        // seconds resets the count to zero.
        if (DateDiffInSeconds(now, this._lastRequest) <= 2)
        {
            this._lastRequest = now;
            this._requestTotal++;
            if (this._requestTotal > 3)
            {
                Debug.LogError("DREAMLO Too Many Requests. Am I inside an update loop?");
                return true;
            }
        }
        else
        {
            this._lastRequest = now;
            this._requestTotal = 0;
        }
        return false;
    }

    private string Clean(string s)
    {
        s = s.Replace("/", string.Empty);
        s = s.Replace("|", string.Empty);
        return s;
    }

    //yet another fix to get rid of crashes when input is not an int.
    private int CheckInt(string s)
    {
        // TryParse leaves 0 on failure, so a malformed field becomes a zero value instead of an
        // exception. CheckLong below works the same way for ids.
        int result = 0;
        int.TryParse(s, out result);
        return result;
    }

    //long
    private long CheckLong(string s)
    {
        long result = 0;
        long.TryParse(s, out result);
        return result;
    }
}
