/*
 * Builds a Ludo board at runtime by repeatedly cloning a template node under a UI container, one
 * grid step at a time, and records the main-track nodes and each color's home column in static
 * collections that other code uses to walk the board. InitializeBoard drives a walk around four
 * sides, and each CreatePlaceholder call may record the current node before cloning it one step
 * further. Start resets every static collection and then builds the board, so the static lookups
 * only work after Start has run. StartServer and HostButton host or join a game through Unity's
 * legacy Network and MasterServer API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class MultiplayerLudoGame : MonoBehaviour
{
    #region Private Enum
    private enum Direction
    {
        Left,
        Right,
        Up,
        Down
    }

    private enum SpecialLocation
    {
        GreenWinPath,
        RedWinPath,
        YellowWinPath,
        BlueWinPath,
        GreenStart,
        RedStart,
        YellowStart,
        BlueStart
    }
    #endregion

    public GameObject MapContainer;
    public GameObject MapNode;
    public float MapNodeDifferenceY = 37.8f;
    public float MapNodeDifferenceX = 37.8f;
    /// <summary>
    /// Main track in walk order, 13 nodes per side and 52 in all, where index i+1 follows i. The
    /// template MapNode itself is index 0.
    /// </summary>
    private static List<GameObject> _locations;
    /// <summary>
    /// Home columns, 7 nodes per side and 28 in all, appended side by side in the same order as the
    /// track.
    /// </summary>
    private static List<GameObject> _winningPathLocations;
    private static Dictionary<SpecialLocation, GameObject> _specialLocations;
    /// <summary>
    /// Maps three main-track nodes per side to that side's number, 0 to 3. These are the nodes at
    /// local positions 5, 6 and 7 of the side's 13.
    /// </summary>
    public static Dictionary<GameObject, int> sidesforStacks;

    /// <summary>
    /// Two per side, at local offsets 3 and 8, which gives 3, 8, 16, 21, 29, 34, 42 and 47.
    /// </summary>
    private static List<int> _secureLocationIndexes;
    /// <summary>
    /// Track index where each color enters: Yellow 8, Blue 21, Red 34 and Green 47, following
    /// colorStarts order.
    /// </summary>
    private static Dictionary<MultiplayerLudoManager.Color, int> _startOffsets;

    public static Dictionary<MultiplayerLudoManager.Color, int> StartOffsets
    {
        get { return _startOffsets; }
    }

    // Use this for initialization
    void Start()
    {
        _secureLocationIndexes = new List<int>();
        _startOffsets = new Dictionary<MultiplayerLudoManager.Color, int>();
        _locations = new List<GameObject>();
        _winningPathLocations = new List<GameObject>();
        _specialLocations = new Dictionary<SpecialLocation, GameObject>();
        sidesforStacks = new Dictionary<GameObject, int>();

        InitializeBoard();
    }

    void StartServer()
    {
        // Accepts at most 2 connections on port 25000, without NAT punchthrough.
        Network.InitializeServer(2, 25000, false);

        MasterServer.RegisterHost("Ludo", "Test game 2", "Welcome!");

        RPC_Network.instance.SetAsServer(true);
    }

    void HostButton(HostData hostData)
    {
        Debug.Log(hostData.gameName);

        Network.Connect(hostData);

        Application.LoadLevel("GameScene");

        RPC_Network.instance.SetAsServer(false);
    }

    public static GameObject getNextLocation(GameObject location)
    {
        int index = _locations.IndexOf(location);
        // Wraps at the end of the track, so index 51 yields node 0. A node not in the list gives
        // IndexOf -1, which maps to node 0.
        index = (index + 1) % _locations.Count;
        return _locations[index];
    }
    public static GameObject getNextWinningLocation(GameObject location)
    {
        int index = _winningPathLocations.IndexOf(location);
        // Uses modulo 28 over the whole list, so index 27 returns node 0, and a side's last column
        // node is followed by the next side's first.
        index = (index + 1) % _winningPathLocations.Count;
        return _winningPathLocations[index];
    }
    #region Initialize Board
    private void InitializeBoard()
    {
        // The first saved CreatePlaceholder call records this template as track node 0, and the
        // walk continues from its clones.
        GameObject currentObject = MapNode;

        // Side i advances along directions[i]. (i+1)%4 turns the corner and (i+2)%4 is the
        // opposite direction.
        var directions = new List<Direction>
        {
            Direction.Down, Direction.Left,
            Direction.Up, Direction.Right
        };

        var specialLocation = new SpecialLocation[]{
        SpecialLocation.YellowStart, SpecialLocation.BlueStart, SpecialLocation.RedStart, SpecialLocation.GreenStart};
        var specialLocationWin = new SpecialLocation[]{
        SpecialLocation.YellowWinPath, SpecialLocation.BlueWinPath, SpecialLocation.RedWinPath, SpecialLocation.GreenWinPath};

        MultiplayerLudoManager.Color[] colorStarts = new MultiplayerLudoManager.Color[]{
        MultiplayerLudoManager.Color.Yellow, MultiplayerLudoManager.Color.Blue, MultiplayerLudoManager.Color.Red, MultiplayerLudoManager.Color.Green,};

        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                CreatePlaceholder(currentObject, directions[i], out currentObject);
            }
            CreatePlaceholder(currentObject, directions[i], out currentObject);

            // Count equals the index the current node receives on the next saved call, so this
            // marks local offset 3.
            _secureLocationIndexes.Add(_locations.Count);
            for (int j = 0; j < 2; j++)
            {
                CreatePlaceholder(currentObject, directions[i], out currentObject, "2");
            }
            // This node is not recorded yet. The next call adds it at local offset 5.
            sidesforStacks.Add(currentObject, i);
            CreatePlaceholder(currentObject, directions[(i + 1) % 4], out currentObject, "2");
            for (int j = 0; j < 7; j++)
            {
                // Seven steps in the opposite direction, stored in the winning list. The first
                // node stored is the clone made at the turn above.
                CreatePlaceholder(currentObject, directions[(i + 2) % 4], out currentObject, "", 1, true, true);
                // The color's winning entry is therefore the second node of its column.
                if (j == 0) _specialLocations.Add(specialLocationWin[i], currentObject);
            }
            // Seven unrecorded steps back along directions[i] return to the column's first
            // position. A separate object there then continues the main track.
            for (int j = 0; j < 7; j++)
            {
                CreatePlaceholder(currentObject, directions[i], out currentObject, "", 1, false);
            }
            sidesforStacks.Add(currentObject, i);
            CreatePlaceholder(currentObject, directions[(i + 1) % 4], out currentObject, "2");
            sidesforStacks.Add(currentObject, i);
            CreatePlaceholder(currentObject, directions[(i + 2) % 4], out currentObject, "");
            _specialLocations.Add(specialLocation[i], currentObject);

            _secureLocationIndexes.Add(_locations.Count);
            // Equal to the second secure index of this side, so every start square is also a
            // secure square.
            _startOffsets.Add(colorStarts[i], _locations.Count);
            for (int j = 0; j < 4; j++)
            {
                CreatePlaceholder(currentObject, directions[(i + 2) % 4], out currentObject);
            }
            CreatePlaceholder(currentObject, directions[(i + 2) % 4], out currentObject);
            // Not recorded. The next side's first saved call records it, and after the last side
            // it is destroyed below.
            CreatePlaceholder(currentObject, directions[(i + 1) % 4], out currentObject, "", 1, false);
        }
        Destroy(currentObject);
    }

    public static void giveHighlights()
    {
        for (int i = 0; i < _locations.Count; i++)
        {
            // Throws if a node has no Text child, because the returned array is empty.
            _locations[i].GetComponentsInChildren<Text>()[0].text = i + "";
        }
    }
    #endregion

    public static bool isSecureLocation(int i)
    {
        return _secureLocationIndexes.Contains(i);
    }

    public static GameObject getStartLocation(MultiplayerLudoManager.Color color)
    {
        switch (color)
        {
            case MultiplayerLudoManager.Color.Green:
                return _specialLocations[SpecialLocation.GreenStart];
            case MultiplayerLudoManager.Color.Yellow:
                return _specialLocations[SpecialLocation.YellowStart];
            case MultiplayerLudoManager.Color.Red:
                return _specialLocations[SpecialLocation.RedStart];
            case MultiplayerLudoManager.Color.Blue:
                return _specialLocations[SpecialLocation.BlueStart];
        }
        // Any color other than these four yields null.
        return null;
    }

    public static GameObject getWinningLocation(MultiplayerLudoManager.Color color)
    {
        switch (color)
        {
            case MultiplayerLudoManager.Color.Green:
                return _specialLocations[SpecialLocation.GreenWinPath];
            case MultiplayerLudoManager.Color.Yellow:
                return _specialLocations[SpecialLocation.YellowWinPath];
            case MultiplayerLudoManager.Color.Red:
                return _specialLocations[SpecialLocation.RedWinPath];
            case MultiplayerLudoManager.Color.Blue:
                return _specialLocations[SpecialLocation.BlueWinPath];
        }
        return null;
    }

    private void CreatePlaceholder(GameObject cloneOf, Direction direction, out GameObject res, string text = "", int n = 1, bool save = true, bool winningPath = false)
    {
        // The source node is recorded, not the clone returned through res, so the recorded lists
        // always trail one node behind the walk.
        if (save)
        {
            if (winningPath) _winningPathLocations.Add(cloneOf);
            else _locations.Add(cloneOf);
        }
        CreatePlaceholder(cloneOf, new[] { direction }, out res, text, n);
    }

    private void CreatePlaceholder(GameObject cloneOf, Direction[] directions, out GameObject res, string text = "", int n = 1)
    {
        // Recurses n times, each time cloning the previous result and applying every direction.
        // With n = 1 it makes exactly one clone.
        if (n > 0)
        {
            var Clone = CreatePlaceholder(cloneOf, text);
            var rt = Clone.GetComponent<RectTransform>();
            foreach (var direction in directions)
                switch (direction)
                {
                    case Direction.Left:
                        MoveLeft(rt);
                        break;
                    case Direction.Right:
                        MoveRight(rt);
                        break;
                    case Direction.Up:
                        MoveUp(rt);
                        break;
                    case Direction.Down:
                        MoveDown(rt);
                        break;
                }

            res = Clone;
            CreatePlaceholder(res, directions, out res, text, --n);
        }
        else
        {
            res = cloneOf;
        }
    }

    private GameObject CreatePlaceholder(GameObject cloneOf, string text)
    {
        // The copy keeps the source's local position under MapContainer, so each move is an offset
        // from the previous node.
        return Instantiate(cloneOf, MapContainer.transform);
    }



    #region Direction Calculation Methods
    private void MoveDown(RectTransform rt)
    {
        // One step is one node spacing. Down subtracts MapNodeDifferenceY from local y.
        rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y - MapNodeDifferenceY, rt.localPosition.z);
    }

    private void MoveUp(RectTransform rt)
    {
        rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y + MapNodeDifferenceY, rt.localPosition.z);
    }

    private void MoveRight(RectTransform rt)
    {
        rt.localPosition = new Vector3(rt.localPosition.x + MapNodeDifferenceX, rt.localPosition.y, rt.localPosition.z);
    }

    private void MoveLeft(RectTransform rt)
    {
        rt.localPosition = new Vector3(rt.localPosition.x - MapNodeDifferenceX, rt.localPosition.y, rt.localPosition.z);
    }
    #endregion
}
