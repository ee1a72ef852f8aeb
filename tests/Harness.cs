// Runs the player in-process: the scenes it builds, typed commands, and frames in game time.
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
    static bool ready;
    public static StringWriter Log;

    public static void Server()
    {
        // GameServer.Start runs only once per process, so each test may call this again.
        GameServer.Start(18080, 4569);
        Environment.SetEnvironmentVariable("LUDO_SERVER_URL", "http://127.0.0.1:18080/ludo_supreme");
    }

    // A fresh start in scene 0, from the given saved prefs ("Key=Value" lines) and device id.
    public static void Start(string prefs = "", string deviceId = "test-device", string fbUser = "", string fbFriends = "")
    {
        Server();
        Log = new StringWriter();
        // Log collects console output for the tests that search it.
        Console.SetOut(TextWriter.Synchronized(Log));
        Facebook.Unity.FB.user = fbUser;
        Facebook.Unity.FB.friends = fbFriends;
        // A new temporary prefs file on each start, so saved values do not carry over between
        // tests.
        PlayerPrefs.file = Path.GetTempFileName();
        File.WriteAllText(PlayerPrefs.file, prefs);
        PlayerPrefs.Reload();
        SystemInfo.deviceUniqueIdentifier = deviceId;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // The first start sets up the player; later ones reset the engine and load scene 0 again.
        if (!ready) { ready = true; Player.Setup(); }
        else
        {
            Engine.Reset();
            SceneManager.LoadScene(0);
            Engine.Frame(0);
        }
        Frames(0.05f);
    }

    // From a fresh start through the guest login to the main menu, its Start run.
    public static void Login(string prefs = "", string deviceId = "test-device", string fbUser = "", string fbFriends = "")
    {
        Start(prefs, deviceId, fbUser, fbFriends);
        Do("click GuestButton");
        Assert.True(Until(() => Scene == "MainMenu"));
        Frames(0.1f);
    }

    public static string Scene { get { return SceneManager.GetActiveScene().name; } }
    public static string Do(string command) { return Commands.Run(command); }
    public static string Show() { return Commands.Run("show"); }

    // Game time only: frames of 50 ms.
    public static void Frames(float seconds)
    {
        for (float t = 0; t < seconds; t += 0.05f) Engine.Frame(0.05f);
    }

    // Real time too, for the network: frames until the condition holds.
    public static bool Until(Func<bool> condition, float seconds = 10)
    {
        // Wall-clock timeout; false instead of an exception, so the caller asserts on it.
        var end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.Now > end) return false;
            Engine.Frame(0.05f);
            // The pause gives the network threads time to deliver lines between frames.
            Thread.Sleep(5);
        }
        return true;
    }
}
