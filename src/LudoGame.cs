/*
 * Builds the board at start by cloning MapNode cell by cell inside MapContainer, and exposes the
 * result through static lists that Goti uses to step tokens. Each of the four sides, in yellow,
 * blue, red, green order, adds 13 cells to the 52-cell main track and seven cells to the shared
 * home-column list. Each side also adds two secure indexes, one start offset and three
 * sidesforStacks entries. The statics are rebuilt in Start, so the lookups work only after Start
 * has run, and Start opens and registers a network server before building.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LudoGame : MonoBehaviour {
    public GameObject MapContainer;
    public GameObject MapNode;
    public float MapNodeDifferenceY = 37.8f;
    public float MapNodeDifferenceX = 37.8f;
    /// <summary>
    /// Maps three track cells per side, at indexes 13j+5 to 13j+7, to that side's number j (0 to
    /// 3).
    /// </summary>
    public static Dictionary<GameObject, int> sidesforStacks;


    void Start () {
      StartServer();
      // The static collections are created before InitializeBoard, which fills them.
      _secureLocationIndexes = new List<int>();
      _startOffsets = new Dictionary<LudoManager.Color, int>();
      _locations = new List<GameObject>();
      _winningPathLocations = new List<GameObject>();
      sidesforStacks = new Dictionary<GameObject, int>();
      _specialLocations = new Dictionary<SpecialLocation, GameObject>();
      InitializeBoard();
      foreach(var sl in _secureLocationIndexes)
      {
            Debug.Log("Secure Location Index: " + sl);
      }
    }
    /// <summary>
    /// Creates a server for the game.
    /// </summary>
    void StartServer(){
      // Uses legacy Unity networking to open a server for two connections on port 25000 without
      // NAT punchthrough, then registers it with the master server under the game type Ludo.
      Network.InitializeServer(2, 25000, false);
      MasterServer.RegisterHost("Ludo", "Test game 2", "Welcome!");
      RPC_Network.instance.SetAsServer(true);
    }
    /// <summary>
    /// Joins the given host, loads GameScene and clears the server flag.
    /// </summary>
    void HostButton(HostData hostData){
      Debug.Log(hostData.gameName);
      Network.Connect(hostData);
      Application.LoadLevel("GameScene");
      RPC_Network.instance.SetAsServer(false);
    }
    public static GameObject getNextLocation(GameObject location)
    {
        // A cell that is not in the list gives IndexOf -1, which yields index 0. The last cell
        // wraps to the first.
        int index = _locations.IndexOf(location);
        index = (index + 1) % _locations.Count;
        return _locations[index];
    }

    public static GameObject getNextWinningLocation(GameObject location)
    {
        // Holds all four colours' seven-cell columns back to back, 28 entries in total.
        int index = _winningPathLocations.IndexOf(location);
        index = (index + 1) % _winningPathLocations.Count;
        return _winningPathLocations[index];
    }

    public static Dictionary<LudoManager.Color, int> StartOffsets
    {
        get { return LudoGame._startOffsets; }
    }

    /// <summary>
    /// Each saving CreatePlaceholder call stores the current cell and then clones the next one, so
    /// an index taken from _locations.Count is the index the current Last will get. For yellow (j =
    /// 0) the secure cells are 3 and 8 and the start offset is 8. With 13 cells per side, blue
    /// starts at 21, red at 34 and green at 47.
    /// </summary>
    private void InitializeBoard()
    {
        GameObject Last = MapNode;
        Direction[] Directions = new Direction[] { Direction.Down, Direction.Left, Direction.Up, Direction.Right };
        SpecialLocation[] SpecialStarts = new SpecialLocation[] { SpecialLocation.YellowStart, SpecialLocation.BlueStart, SpecialLocation.RedStart, SpecialLocation.GreenStart };
        SpecialLocation[] SpecialWinPaths = new SpecialLocation[] { SpecialLocation.YellowWinPath, SpecialLocation.BlueWinPath, SpecialLocation.RedWinPath, SpecialLocation.GreenWinPath };
        LudoManager.Color[] colorStarts = new LudoManager.Color[] { LudoManager.Color.Yellow, LudoManager.Color.Blue, LudoManager.Color.Red, LudoManager.Color.Green };
        for (int j = 0; j < 4; j++)
        {
            for (int i = 0; i < 2; i++)
            {
                CreatePlaceholder(Last, Directions[j], ref Last);
            }
            CreatePlaceholder(Last, Directions[j], ref Last);

            _secureLocationIndexes.Add(_locations.Count);
            for (int i = 0; i < 2; i++)
            {
                CreatePlaceholder(Last, Directions[j], ref Last);
            }
            // Recorded before the turn below saves it, so this entry is cell 13j+5.
            sidesforStacks.Add(Last, j);
            CreatePlaceholder(Last, Directions[(j + 1) % 4], ref Last);
            // The first entry saved is the cell the turn just created, and the one after it is
            // stored as the win-path cell that getWinningLocation returns.
            for (int i = 0; i < 7; i++)
            {
                CreatePlaceholder(Last, Directions[(j + 2) % 4], ref Last, 1, true, true);
                if (i == 0)
                {
                    _specialLocations.Add(SpecialWinPaths[j], Last);
                }
            }

            // Walks seven cells back in the opposite direction without saving and ends level with
            // where the column began, so the track resumes from there.
            for (int i = 0; i < 7; i++)
            {
                CreatePlaceholder(Last, Directions[j], ref Last, 1, false);
            }
            sidesforStacks.Add(Last, j);
            CreatePlaceholder(Last, Directions[(j + 1) % 4], ref Last);
            sidesforStacks.Add(Last, j);
            CreatePlaceholder(Last, Directions[(j + 2) % 4], ref Last);
            _specialLocations.Add(SpecialStarts[j], Last);

            // The start cell is both secure and the colour's offset, and the next call saves the
            // current Last at this index.
            _secureLocationIndexes.Add(_locations.Count);
            _startOffsets.Add(colorStarts[j], _locations.Count);
            for (int i = 0; i < 4; i++)
            {
                CreatePlaceholder(Last, Directions[(j + 2) % 4], ref Last);
            }
            CreatePlaceholder(Last, Directions[(j + 2) % 4], ref Last);
            // The closing turn is not saved. Its clone begins the next side, which saves it first.
            CreatePlaceholder(Last, Directions[(j + 1) % 4], ref Last, 1, false);
        }
        // The last side's closing clone belongs to no list and is removed.
        Destroy(Last);
        foreach (var color in colorStarts)
        {
            Debug.Log(color + ": " + _startOffsets[color]);
        }
    }

    public static void giveHighlights()
    {
      for(var i=0;i < _locations.Count;i++)
      {
        // Writes each cell's index into its first child Text, and throws if a cell has no Text
        // child.
        var textComponent = _locations[i].GetComponentsInChildren<Text>()[0];
        textComponent.text = i+string.Empty;
      }
    }

    public static bool isSecureLocation(int i)
    {
        return _secureLocationIndexes.Contains(i);
    }

    /// <summary>
    /// Returns null for any colour outside the four handled.
    /// </summary>
    public static GameObject getStartLocation(LudoManager.Color color)
    {
        switch (color)
        {
            case LudoManager.Color.Green:
                return _specialLocations[SpecialLocation.GreenStart];
            case LudoManager.Color.Yellow:
                return _specialLocations[SpecialLocation.YellowStart];
            case LudoManager.Color.Red:
                return _specialLocations[SpecialLocation.RedStart];
            case LudoManager.Color.Blue:
                return _specialLocations[SpecialLocation.BlueStart];
            default:
                return null;
        }
    }

    public static GameObject getWinningLocation(LudoManager.Color color)
    {
        switch (color)
        {
            case LudoManager.Color.Green:
                return _specialLocations[SpecialLocation.GreenWinPath];
            case LudoManager.Color.Yellow:
                return _specialLocations[SpecialLocation.YellowWinPath];
            case LudoManager.Color.Red:
                return _specialLocations[SpecialLocation.RedWinPath];
            case LudoManager.Color.Blue:
                return _specialLocations[SpecialLocation.BlueWinPath];
            default:
                return null;
        }
    }

    private void CreatePlaceholder(GameObject cloneOf, Direction direction, ref GameObject res, int n = 1, bool save = true, bool winningPath = false)
    {
        if (save)
        {
            if(winningPath)
            {
                _winningPathLocations.Add(cloneOf);
            }
            else
            {
                _locations.Add(cloneOf);
            }
        }
        // Only this overload saves cells, while the array overload only clones them.
        CreatePlaceholder(cloneOf, new Direction[] { direction }, ref res, n);
    }

    private void CreatePlaceholder(GameObject cloneOf, Direction[] directions, ref GameObject res, int n = 1)
    {
        if (n > 0)
        {
            GameObject g = CreatePlaceholder(cloneOf);
            RectTransform t = g.GetComponent<RectTransform>();
            foreach (Direction d in directions)
            {
                switch (d)
                {
                    case Direction.Left: MoveLeft(t); break;
                    case Direction.Right: MoveRight(t); break;
                    case Direction.Up: MoveUp(t); break;
                    case Direction.Down: MoveDown(t); break;
                }
            }

            res = g;
            // Recurses n times, shifting each clone from the previous one. The argument n = n - 1
            // passes the decremented count.
            CreatePlaceholder(res, directions, ref res, n = n - 1);
        }
    }

    private GameObject CreatePlaceholder(GameObject cloneOf)
    {
        // The clone is parented to MapContainer and then shifted one cell by the Move helpers.
        return Instantiate(cloneOf, MapContainer.transform);
    }

    #region MOVEMENT
    private void MoveDown(RectTransform rt)
    {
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

    /// <summary>
    /// Static so that Goti can look up cells without a reference to this component. Start rebuilds
    /// these collections.
    /// </summary>
    static List<GameObject> _locations;
    static List<GameObject> _winningPathLocations;

    static Dictionary<SpecialLocation, GameObject> _specialLocations;

    /// <summary>
    /// Holds indexes into _locations rather than the cells themselves, and isSecureLocation checks
    /// by index.
    /// </summary>
    static List<int> _secureLocationIndexes;

    static Dictionary<LudoManager.Color, int> _startOffsets;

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
}
