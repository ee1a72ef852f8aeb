// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in service: signed out unless LUDO_FB_USER names the
// signed-in user ("id:name"); LUDO_FB_FRIENDS lists his friends ("id:name,id:name").
using System;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public enum HttpMethod { GET, POST, DELETE }

    public delegate void FacebookDelegate<T>(T result);

    public interface IGraphResult
    {
        string RawResult { get; }
        Texture2D Texture { get; }
        string Error { get; }
    }

    class GraphResult : IGraphResult
    {
        public string RawResult { get; set; } = "";
        public Texture2D Texture { get; set; }
        public string Error { get; set; }
        public override string ToString() { return Error ?? RawResult; }
    }

    public static class FB
    {
        internal static string user = Environment.GetEnvironmentVariable("LUDO_FB_USER") ?? "";
        internal static string friends = Environment.GetEnvironmentVariable("LUDO_FB_FRIENDS") ?? "";

        public static bool IsLoggedIn { get { return user != ""; } }
        public static void LogOut() { user = ""; }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            var result = new GraphResult();
            if (!IsLoggedIn) result.Error = "not signed in";
            else if (query.Contains("/picture")) result.Texture = new Texture2D();
            else if (query == "/me/friends")
            {
                var data = friends.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(f => f.Split(':', 2))
                    .Select(f => new { name = f.Length > 1 ? f[1] : f[0], id = f[0] });
                result.RawResult = JsonSerializer.Serialize(new { data });
            }
            else result.Error = "unknown query " + query;
            // The callback runs before API returns, whereas the real SDK answers a Graph request
            // asynchronously after a network round trip.
            callback(result);
        }
    }
}
