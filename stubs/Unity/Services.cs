// Stand-in for Unity's device and network services (UnityEngine): PlayerPrefs in a file, Application, Input,
// Screen, SystemInfo, JsonUtility, WWW (real HTTP POST) and the legacy Network/MasterServer (records only).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.Json;

[assembly: InternalsVisibleTo("LudoPlayer")]
[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine
{
    static class Settings
    {
        public static string Get(string name, string fallback) { return Environment.GetEnvironmentVariable(name) ?? fallback; }
    }

    // Kept as key=value lines in the file that LUDO_PREFS names.
    public static class PlayerPrefs
    {
        internal static string file = Settings.Get("LUDO_PREFS", "ludo.prefs");
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> All()
        {
            if (prefs == null)
                prefs = File.Exists(file) ? File.ReadAllLines(file).Where(l => l.Contains('='))
                    .Select(l => l.Split('=', 2)).GroupBy(p => p[0]).ToDictionary(g => g.Key, g => g.Last()[1]) : new Dictionary<string, string>();
            return prefs;
        }

        internal static void Reload() { prefs = null; }
        public static string GetString(string key) { return All().TryGetValue(key, out var v) ? v : ""; }
        public static int GetInt(string key) { return int.TryParse(GetString(key), out var v) ? v : 0; }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static void SetString(string key, string value)
        {
            All()[key] = value;
            // Every SetString and SetInt rewrites the whole file at once, whereas Unity keeps
            // changes in memory until PlayerPrefs.Save or application quit.
            File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static bool runInBackground;
        public static NetworkReachability internetReachability = Settings.Get("LUDO_INTERNET", "on") == "off"
            ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void Quit() { Engine.quit = true; }
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
    }

    public enum KeyCode { None, Escape, Space, Return, Backspace }

    public static class Input
    {
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        /// <summary>
        /// Keys are cleared at the end of each Engine.Frame, so GetKey is true only during the
        /// frame in which a key was added, unlike Unity, where it stays true for every frame the
        /// key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }
    public static class Screen { public static int sleepTimeout; }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier = Settings.Get("LUDO_DEVICE_ID", "device-1");
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true
        };
        public static T FromJson<T>(string json)
        {
            return string.IsNullOrWhiteSpace(json) ? default(T) : JsonSerializer.Deserialize<T>(json, options);
        }
    }

    public class WWW
    {
        static readonly HttpClient http = new HttpClient();
        volatile bool done;
        public bool isDone { get { return done; } }
        public string text { get; private set; } = "";
        public string error { get; private set; }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var content = new ByteArrayContent(postData);
            if (headers.TryGetValue("Content-Type", out var type)) content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(type);
            http.PostAsync(url, content).ContinueWith(async t =>
            {
                try
                {
                    var response = t.Result;
                    text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e) { error = (e.InnerException ?? e).Message; }
                done = true;
            });
        }
    }

    public class HostData
    {
        public string gameName;
    }

    // Legacy networking: records what it was asked and logs it; nothing is served.
    public static class Network
    {
        static void Record(string call) { Debug.Log("Network: " + call); }
        public static void InitializeServer(int connections, int listenPort, bool useNat) { Record("InitializeServer " + connections + " " + listenPort); }
        public static void Connect(HostData host) { Record("Connect " + host.gameName); }
    }

    public static class MasterServer
    {
        public static void RegisterHost(string gameTypeName, string gameName, string comment) { Debug.Log("MasterServer: RegisterHost " + gameName); }
    }
}
