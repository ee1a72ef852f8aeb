/*
 * Connects to a table server over TCP and exchanges '|'-separated text lines with it. A background
 * thread reads each line into a concurrent queue, and Update on the main thread empties that queue
 * and passes each split line to GameSetup, MultiplayerLudoManager or a MultiplayerGoti, chosen by
 * its first field. send writes one line and flushes it at once. Before connectToServer, or after
 * CloseSocket, send only logs. The first line sent after connecting is CWHO, with the name, the id
 * and the stored FBID.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class Client : MonoBehaviour
{
    public string clientName;
    public int id;
    public int game;
    public int bet;
    public List<string> players = new List<string>();

    private TcpClient socket;
    private StreamWriter writer;
    /// <summary>
    /// Only the reader thread fills this queue and only Update empties it, so every Unity call made
    /// from server data runs on the main thread.
    /// </summary>
    private ConcurrentQueue<string> incoming = new ConcurrentQueue<string>();

    public void connectToServer(string host, int port)
    {
        try
        {
            socket = new TcpClient(host, port);
            NetworkStream stream = socket.GetStream();
            writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
            StreamReader reader = new StreamReader(stream);
            // The thread is a background thread, so it does not keep the process alive. Its loop
            // ends when ReadLine returns null at the end of the stream, or throws once the socket
            // is closed.
            new Thread(() => Read(reader)) { IsBackground = true }.Start();
            Debug.Log("Connected to " + host + ":" + port);
            send("CWHO|" + clientName + "|" + id + "|" + PlayerPrefs.GetString("FBID"));
        }
        catch (Exception e)
        {
            Debug.Log("Connection to " + host + ":" + port + " failed: " + e.Message);
            // After logging, the exception is thrown again, so the caller of connectToServer has
            // to handle a failed connection.
            throw;
        }
    }

    void Read(StreamReader reader)
    {
        try
        {
            string line;
            // Any read error, such as CloseSocket closing the stream, ends the loop silently.
            // Lines already queued are still handled by Update.
            while ((line = reader.ReadLine()) != null)
                incoming.Enqueue(line);
        }
        catch (Exception)
        {
        }
    }

    public void send(string data)
    {
        if (writer == null)
        {
            Debug.Log("Not connected, not sent: " + data);
            return;
        }
        try
        {
            writer.WriteLine(data);
        }
        catch (Exception e)
        {
            Debug.Log("Send failed: " + e.Message);
        }
    }

    public void CloseSocket()
    {
        if (socket != null)
            socket.Close();
        socket = null;
        // With writer set to null, later send calls only log and return.
        writer = null;
    }

    void OnDestroy()
    {
        CloseSocket();
    }

    void Update()
    {
        string line;
        // A destroyed Unity object tests false, so if a handler destroys this Client the loop
        // stops and leaves the remaining lines in the queue.
        while (this && incoming.TryDequeue(out line))
        {
            Debug.Log("Server: " + line);
            // For example, "SDICE|4" becomes { "SDICE", "4" }, and the manager stacks a 4.
            OnIncomingData(line.Split('|'));
        }
    }

    void OnIncomingData(string[] data)
    {
        // A line whose first field matches no case is ignored. A missing field or a field that is
        // not a number throws inside Update.
        switch (data[0])
        {
            case "STABLE":
                GameSetup.instance.connectToSpawnServer(data[1]);
                GameSetup.instance.PrivateCreated(data[1], 3);
                break;
            case "SCHALLENGE":
                GameSetup.instance.notifyChallenge(data[1], data[2], data[3]);
                break;
            case "SID":
                GameSetup.instance.assignID(int.Parse(data[1]));
                break;
            case "SPLAYERS":
                // Each SPLAYERS line makes a new list. MultiplayerLudoManager.Update compares the
                // list by reference, so it refreshes the names once per message.
                players = data.Skip(1).ToList();
                break;
            case "SLEFT":
                GameSetup.instance.UpdatePlayerName(int.Parse(data[1]));
                break;
            case "SDICE":
                MultiplayerLudoManager.Instance.StackServerDice(int.Parse(data[1]));
                break;
            case "SGOTI":
                // For "SGOTI|a|s|b|g", seat s's goti number g is moved with MovePlayerServer(a,
                // "g", "b").
                MultiplayerGoti goti = MultiplayerLudoManager._PlayerModels[int.Parse(data[2])].controller.MultiplayerGoti[int.Parse(data[4])];
                goti.StartCoroutine(goti.MovePlayerServer(int.Parse(data[1]), data[4], data[3]));
                break;
            case "STURN":
                MultiplayerLudoManager.Instance.activeCurrentPlayer(int.Parse(data[1]));
                break;
        }
    }
}
