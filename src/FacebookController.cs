/*
 * Logs in with Facebook, reads the player's id and name through the Graph API, saves them in
 * UserData and starts the dreamlo score fetch. GetFriendlist builds the friends' board from the
 * world rows DreamloController already holds, so it shows only what that fetch has loaded. Each
 * callback prints its error and stops, leaving the saved data as it was.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Facebook login from the Ranking tab, and the board of the player's friends.
/// </summary>
public class FacebookController : Singleton<FacebookController>
{
    public GameObject btn;

    public void Login()
    {
        FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, result =>
        {
            // A cancelled dialog counts as a failure too, so no profile request is made.
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
            {
                print("facebook login failed " + result.Error);
                return;
            }
            FB.API("me", HttpMethod.GET, me =>
            {
                if (!string.IsNullOrEmpty(me.Error))
                {
                    print("facebook me error: " + me.Error);
                    return;
                }
                UserData data = Singleton<DataManager>.Instance._UserData;
                data.userID = me.ResultDictionary["id"].ToString();
                data.userName = me.ResultDictionary["name"].ToString();
                Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
                StartCoroutine(Singleton<DreamloController>.Instance.GetAllScores());
            });
        });
    }

    /// <summary>
    /// The friends' rows of the world board plus the player's, best first; a player with no row
    /// yet stands with the sum of the song bests.
    /// </summary>
    public void GetFriendlist(string id)
    {
        FB.API(id + "/friends", HttpMethod.GET, result =>
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                print("get friends error: " + result.Error);
                return;
            }
            var ids = new List<string> { id };
            // The Graph API lists friends under "data", each as a dictionary holding an "id".
            foreach (object friend in (IEnumerable<object>)result.ResultDictionary["data"])
            {
                ids.Add(((IDictionary<string, object>)friend)["id"].ToString());
            }
            // Score ids are compared as strings. Example: world ids 1, 2 and 3 with friend 2 and
            // player 9 keep only row 2, and the player's row is then added.
            List<Score> board = (Singleton<DreamloController>.Instance.WorldLB ?? new List<Score>()).Where(s => ids.Contains(s.id.ToString())).ToList();
            UserData data = Singleton<DataManager>.Instance._UserData;
            if (!board.Any(s => s.id.ToString().Equals(id)))
            {
                // Example: song bests of 100 and 250 give the added row a score of 350.
                board.Add(new Score { playerName = data.userName, score = data.songList.Sum(s => s.highScore), id = long.Parse(id) });
            }
            Singleton<UIManager>.Instance.ShowFriendLeaderboard(board.OrderByDescending(s => s.score).ToList());
        });
    }
}
