// The start: does Unity's part for this game. It registers each scene's builder, runs the frame loop in real
// time from scene 0, and reads typed (or piped) commands from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Player
{
    public static void Setup()
    {
        // The order of registration gives the scene numbers used by LoadScene(0) and the scene
        // comments.
        SceneManager.AddScene("Login", MenuScenes.Login);
        SceneManager.AddScene("MainMenu", MenuScenes.MainMenu);
        SceneManager.AddScene("Game", LocalScene.Build);
        SceneManager.AddScene("Multiplayer", OnlineScene.Build);
        SceneManager.LoadScene(0);
        // One frame with zero elapsed time runs before any command is read.
        Engine.Frame(0);
    }

    public static void Main()
    {
        Setup();
        var commands = new BlockingCollection<string>();
        // The reader thread is a background thread, so it never keeps the process alive. When
        // input ends it queues "quit".
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.Add("quit");
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        double last = 0, waitUntil = 0;
        while (!Engine.quit)
        {
            double now = clock.Elapsed.TotalSeconds;
            // Each frame gets the real time since the previous one.
            Engine.Frame((float)(now - last));
            last = now;
            // Commands run only once the wait deadline has passed; frames keep running meanwhile.
            // "wait 2.5" read at now = 10 holds later commands until 12.5.
            while (!Engine.quit && now >= waitUntil && commands.TryTake(out var line))
            {
                Console.WriteLine("> " + line);
                var parts = line.Trim().Split(' ');
                // Invariant culture makes "0.5" parse in any locale. A wait without a valid number
                // goes to Commands.Run and prints the usage.
                if (parts[0] == "wait" && parts.Length > 1 && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
                    waitUntil = now + seconds;
                else
                {
                    var output = Commands.Run(line);
                    if (output != "") Console.WriteLine(output);
                }
            }
            // Sleeps about 15 ms between frames.
            Thread.Sleep(15);
        }
    }
}
