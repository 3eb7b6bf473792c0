// Stand-in for the sign-in service (Facebook.Unity): Init succeeds, login signs in one local user,
// and API answers the graph paths the game asks from the stand-in's own small list of users. The signed-in
// id is kept in a file beside the save until logout, as the service keeps its session between runs.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public interface IResult
    {
        string RawResult { get; }
        string Error { get; }
    }

    public interface IGraphResult : IResult { }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
        public override string ToString() { return "AccessToken for " + UserId; }
    }

    internal class Result : IGraphResult, ILoginResult
    {
        public string RawResult { get; internal set; }
        public string Error { get; internal set; }
        public AccessToken AccessToken { get; internal set; }
    }

    public static class FB
    {
        /// <summary> The user who signs in. </summary>
        public static string LocalUserId = "1001";
        /// <summary> The service's users, id to first name; a test may fill it. </summary>
        public static readonly Dictionary<string, string> Users = new Dictionary<string, string> { { "1001", "Alex" }, { "1002", "Maria" }, { "1003", "Ivan" } };
        /// <summary> The local user's friends' ids. </summary>
        public static readonly List<string> Friends = new List<string> { "1002", "1003" };

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }
        private static string SessionPath { get { return Path.Combine(Application.persistentDataPath, "fb_session.txt"); } }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            AccessToken.CurrentAccessToken = File.Exists(SessionPath) ? new AccessToken { UserId = File.ReadAllText(SessionPath) } : null;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() { Debug.Log("FB: app activated"); }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            AccessToken.CurrentAccessToken = new AccessToken { UserId = LocalUserId };
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(SessionPath, LocalUserId);
            Debug.Log("FB: logged in as " + LocalUserId);
            callback?.Invoke(new Result { RawResult = "{\"user_id\":\"" + LocalUserId + "\"}", AccessToken = AccessToken.CurrentAccessToken });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            File.Delete(SessionPath);
            Debug.Log("FB: logged out");
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            var q = query.Split('?');
            var path = q[0].Trim('/').Split('/');
            var args = (q.Length > 1 ? q[1] : string.Empty).Split('&').Select(a => a.Split('='))
                .Where(a => a.Length == 2).ToDictionary(a => a[0], a => a[1]);
            var id = path[0] == "me" ? LocalUserId : path[0];
            object answer;
            string error = null;
            if (path.Length > 1 && path[1] == "friends")
            {
                int offset = args.TryGetValue("offset", out var o) ? int.Parse(o) : 0;
                int limit = args.TryGetValue("limit", out var l) ? int.Parse(l) : 25;
                answer = new
                {
                    data = Friends.Skip(offset).Take(limit).Select(f => new { id = f, first_name = Users.TryGetValue(f, out var n) ? n : string.Empty }),
                    summary = new { total_count = Friends.Count }
                };
            }
            else if (path.Length > 1 && path[1] == "picture")
                answer = new { data = new { is_silhouette = true, width = 128, height = 128 } };
            else if (Users.TryGetValue(id, out var name))
                answer = new { id, first_name = name };
            else
            {
                error = "Unknown user " + id;
                answer = new { error = new { message = error } };
            }
            callback?.Invoke(new Result { RawResult = JsonSerializer.Serialize(answer), Error = error });
        }
    }
}
