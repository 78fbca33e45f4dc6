// Stand-in for the Facebook SDK (Facebook.Unity): a sign-in service, a plain stand-in written for
// this project from what the game calls. It signs in the account the device has (the host's
// --facebook ID:NAME, none by default: login is cancelled); "me" answers that id and name,
// "ID/friends" answers no friends, a picture query a blank texture.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public delegate void FacebookDelegate<T>(T result);

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        bool Cancelled { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    class Result : IGraphResult, ILoginResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public bool Cancelled { get; set; }
        public Texture2D Texture { get; set; }
    }

    public static class FB
    {
        // No Facebook API: the account the device is signed in with, "ID:NAME", set by the host.
        public static string DeviceAccount;

        static string[] account;

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            account = null;
            if (string.IsNullOrEmpty(DeviceAccount) || !DeviceAccount.Contains(":"))
            {
                Debug.Log("[Facebook] no account on this device: login cancelled");
                callback(new Result { Cancelled = true });
                return;
            }
            account = DeviceAccount.Split(new[] { ':' }, 2);
            Debug.Log("[Facebook] signed in as " + account[1]);
            callback(new Result());
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            var result = new Result();
            if (query.Contains("/picture")) result.Texture = new Texture2D(50, 50);
            else if (account == null) result.Error = "not logged in";
            else if (query == "me") result.ResultDictionary = new Dictionary<string, object> { { "id", account[0] }, { "name", account[1] } };
            else if (query.EndsWith("/friends")) result.ResultDictionary = new Dictionary<string, object> { { "data", new List<object>() } };
            else result.Error = "unknown query " + query;
            callback(result);
        }
    }
}
