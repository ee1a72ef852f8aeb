/*
 * Every client runs its own copy of the turn state, and the server's lines keep the copies in
 * step. STURN reaches activeCurrentPlayer, which lets only the seat equal to myID roll. Roll
 * stacks the value in a DiceManager, sends CDICE and either activates gotis or hands on the turn.
 * Goti clicks take their value through GetAvailableDice. After a move, CheckTurn decides whether
 * NextTurn sends CTURN. The other seats' clients get SDICE through StackServerDice, and their
 * moves take the value off through the two-argument GetAvailableDice, so every stack matches.
 * GotiLocations maps board indices to the gotis standing there and is used for captures.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The online game's manager: the same dice, capture, home-path and winning rules as LudoManager, with the
// turn handed on through the server (CTURN, STURN) and the other seats' rolls and moves coming from it.
public class MultiplayerLudoManager : MonoBehaviour
{
    /// <summary>
    /// Kill and GotiDone find a controller's model by this colour, taking the first match.
    /// </summary>
    public enum Color
    {
        Yellow,
        Red,
        Blue,
        Green
    }
    public static MultiplayerLudoManager Instance;
    public static int myID;
    /// <summary>
    /// These fields are static, so Client and the gotis reach a model by seat index. There are
    /// always four models, even when only two seats are active.
    /// </summary>
    public static MultiplayerPlayerModel[] _PlayerModels = new MultiplayerPlayerModel[4];
    public static int PlayerCount = 2;
    public static int _currentPlayerIndex;
    public static float turnSwitched;
    /// <summary>
    /// ActivatePlayable resets activeGoties to 0, calls controller.ActiveGotis, then reads
    /// activeGoties as the number of gotis activated and activeGoti as the one to auto-play.
    /// </summary>
    public static MultiplayerGoti activeGoti;
    public static int activeGoties;
    public float DiceRollWaitTime = 0.5f;
    public GameObject[] Players = new GameObject[4];
    /// <summary>
    /// UpdateStack reads values[i] for each of the nine buttons, so GetValues must return at least
    /// nine entries, with 0 in empty slots.
    /// </summary>
    public Button[] StackButtons = new Button[9];
    public Sprite[] DiceSprites = new Sprite[6];
    public Text TableIdText;
    public GameObject WinningScreen;
    public GameObject[] WinnersOnWinningScreentext = new GameObject[4];
    /// <summary>
    /// The key is a board map index. Kill captures only when the list at an index holds exactly one
    /// goti.
    /// </summary>
    public Dictionary<int, List<MultiplayerGoti>> GotiLocations;
    [HideInInspector]
    public int PlayerLeft;
    /// <summary>
    /// These are the return codes of the one-argument GetAvailableDice. Any positive result is a
    /// die value already taken off the stack.
    /// </summary>
    public const int CanNotMove = -1;
    public const int MultipleValuesAvailable = 0;
    private DiceManager _diceManager;
    /// <summary>
    /// RepeatTurn sets this flag so that the next CheckTurn keeps the turn once. CheckTurn then
    /// clears it.
    /// </summary>
    private bool _repeatTurn;
    /// <summary>
    /// This counts consecutive sixes in the current turn. The third six ends the turn.
    /// </summary>
    private int sixCount = 0;
    private List<string> _shownNames;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Instance = this;
        // Any count other than 4, including when there is no GameSetup, gives a 2-player game.
        PlayerCount = GameSetup.instance && GameSetup.instance.getPlayersCount() == 4 ? 4 : 2;
        _diceManager = new DiceManager();
        GotiLocations = new Dictionary<int, List<MultiplayerGoti>>();
        PlayerLeft = PlayerCount;
        _currentPlayerIndex = 0;
        turnSwitched = 0;
        WinningScreen.SetActive(false);
        InitializeBoard();
    }

    // Seat i is Players[i]; with 2 players seat 1 is Players[2] (as LudoManager maps its players).
    void InitializeBoard()
    {
        // With 2 players, seat 0 is Players[0] and seat 1 is Players[2]. Players[1] and Players[3]
        // still become models 2 and 3, but they are hidden.
        int[] seats = PlayerCount == 2 ? new[] { 0, 2, 1, 3 } : new[] { 0, 1, 2, 3 };
        for (int i = 0; i < 4; i++)
        {
            MultiplayerController controller = Players[seats[i]].GetComponentInChildren<MultiplayerController>();
            // winSequence starts at PlayerCount, so a seat that never finishes sorts last. With 4
            // players, the finishers get 1, 2 and 3, and the last seat keeps 4.
            _PlayerModels[i] = new MultiplayerPlayerModel { controller = controller, name = "Player " + (i + 1), color = controller.Color, winSequence = PlayerCount };
            Players[seats[i]].SetActive(i < PlayerCount);
            controller.StopRolling();
            controller.DeactivateGotis();
        }
        if (GameSetup.instance)
            GameSetup.instance.NameTexts = _PlayerModels.Select(m => m.controller.NameText).ToArray();
        UpdateStack();
    }

    void Update()
    {
        Client client = FindObjectOfType<Client>();
        // The check is by reference, so new names are shown only when Client has stored a new
        // list.
        if (client && client.players != _shownNames)
        {
            _shownNames = client.players;
            // Names beyond PlayerCount are ignored, and seats without a name keep "Player n".
            for (int i = 0; i < PlayerCount && i < _shownNames.Count; i++)
            {
                _PlayerModels[i].name = _shownNames[i];
                _PlayerModels[i].controller.ShowName(_shownNames[i]);
            }
        }
        if (TableIdText && GameSetup.instance)
        {
            TableIdText.gameObject.SetActive(GameSetup.instance.isHostofTable);
            TableIdText.text = "Table ID: " + GameSetup.instance.gettableID();
        }
    }

    void Send(string line)
    {
        Client client = FindObjectOfType<Client>();
        if (client)
            client.send(line);
    }

    bool IsMyTurn()
    {
        return _currentPlayerIndex == myID;
    }

    public float GetDiceWaitTime()
    {
        return DiceRollWaitTime;
    }

    // STURN: only the seat equal to myID may roll.
    public void activeCurrentPlayer(int index)
    {
        _diceManager.Clear();
        UpdateStack();
        foreach (MultiplayerPlayerModel model in _PlayerModels)
        {
            model.controller.StopRolling();
            model.controller.DeactivateGotis();
        }
        _currentPlayerIndex = index;
        turnSwitched = 0;
        sixCount = 0;
        _repeatTurn = false;
        if (IsMyTurn())
            _PlayerModels[index].controller.AllowRolling();
    }

    // The mover hands the turn on to the next seat that has not finished.
    private void NextTurn()
    {
        // Only the mover's client sends CTURN. The other clients change turn only when STURN
        // arrives.
        if (!IsMyTurn())
            return;
        _diceManager.Clear();
        UpdateStack();
        _PlayerModels[_currentPlayerIndex].controller.StopRolling();
        _PlayerModels[_currentPlayerIndex].controller.DeactivateGotis();
        int next = _currentPlayerIndex;
        // Seats that have finished all four gotis are skipped. With 4 players, current seat 1 and
        // seat 2 finished, next is 3. If no other seat is left, the loop returns to the current
        // seat.
        for (int i = 0; i < PlayerCount; i++)
        {
            next = (next + 1) % PlayerCount;
            if (_PlayerModels[next].winCount < 4)
                break;
        }
        // This is set before STURN comes back, so IsMyTurn is already false and further clicks are
        // refused.
        _currentPlayerIndex = next;
        Send("CTURN|" + next);
    }

    public IEnumerator RollDice()
    {
        // The integer Random.Range excludes its maximum, so rolls are 1 to 6.
        return Roll(Random.Range(1, 7));
    }

    public IEnumerator RollCheatDice(int roll)
    {
        return Roll(roll);
    }

    /// <summary>
    /// The value is stacked and sent before any turn decision. On a six that is not the third in a
    /// row, neither branch runs: the turn stays with the mover and the six stays on the stack. For
    /// example, 6, 6, 6 passes the turn after 0.3 s, and NextTurn clears the stack.
    /// </summary>
    IEnumerator Roll(int value)
    {
        activeGoties = 0;
        _diceManager.AddToCheatList(value);
        Send("CDICE|" + value);
        ShowDice();
        sixCount = value == 6 ? sixCount + 1 : 0;
        if (sixCount == 3)
        {
            sixCount = 0;
            yield return new WaitForSeconds(0.3f);
            NextTurn();
        }
        else if (value != 6 && !ActivatePlayable())
        {
            yield return new WaitForSeconds(0.3f);
            NextTurn();
        }
    }

    // SDICE: the current seat's roll, to its stack here.
    public void StackServerDice(int value)
    {
        // Only the mover's client decides the turn, so this only stacks and shows the value.
        _diceManager.AddToCheatList(value);
        ShowDice();
    }

    void ShowDice()
    {
        UpdateStack();
        _PlayerModels[_currentPlayerIndex].controller.DiceButton.GetComponent<Image>().sprite = GetDiceSprite();
    }

    bool ActivatePlayable()
    {
        MultiplayerController controller = _PlayerModels[_currentPlayerIndex].controller;
        // Every stacked value is tried, not only this roll. After 6 and then 3, a goti that can
        // only play the 6 still makes the roll playable.
        if (!getStackValues().Any(value => controller.CanMoveAhead(value)))
            return false;
        activeGoties = 0;
        controller.ActiveGotis();
        if (activeGoties == 1)
            StartCoroutine(WaitForAutoPlay(activeGoti));
        return true;
    }

    // A lone playable goti moves by itself, through its own click.
    IEnumerator WaitForAutoPlay(MultiplayerGoti goti)
    {
        yield return new WaitForSeconds(0.7f);
        // The check is made again because, during the 0.7 s, the player may have clicked another
        // goti or the turn may have changed.
        if (IsMyTurn() && activeGoti == goti)
            goti.GetComponent<Button>().onClick.Invoke();
    }

    public int[] getStackValues()
    {
        return _diceManager.GetValues();
    }

    private void UpdateStack()
    {
        int[] values = getStackValues();
        for (int i = 0; i < StackButtons.Length; i++)
        {
            StackButtons[i].gameObject.SetActive(values[i] > 0);
            if (values[i] > 0)
                StackButtons[i].GetComponent<Image>().sprite = DiceSprites[(values[i] - 1) % DiceSprites.Length];
        }
    }

    public Sprite GetDiceSprite()
    {
        int last = _diceManager.GetLastValue();
        // An empty stack (last value 0) shows the face-1 sprite.
        return DiceSprites[last > 0 ? last - 1 : 0];
    }

    // A click on a goti: the one value it can play (taken from the stack), none, or several.
    public int GetAvailableDice(MultiplayerGoti goti)
    {
        // The scan stops at the first 0 slot. A goti that is not active stops at its first
        // playable value, so it never gets MultipleValuesAvailable. With stack [6, 3], an active
        // goti that can play both gives 0. An inactive goti that can play only the 6 gets 6, taken
        // off the stack.
        if (!IsMyTurn() || goti.MultiplayerController != _PlayerModels[myID].controller)
            return CanNotMove;
        int[] values = getStackValues();
        int availableValueCount = 0, index = 0;
        for (int i = 0; i < values.Length; i++)
        {
            if (values[i] == 0)
                break;
            if (!goti.CanGoAhead(values[i]))
                continue;
            index = i;
            availableValueCount++;
            if (!goti.IsActive)
                break;
        }
        if (availableValueCount == 0)
            return CanNotMove;
        if (availableValueCount > 1)
            return MultipleValuesAvailable;
        int poppedValue = _diceManager.PopValueFromIndex(index);
        UpdateStack();
        return poppedValue;
    }

    // A move of another seat is done here: its value leaves that seat's stack.
    public void GetAvailableDice(MultiplayerGoti goti, string dice)
    {
        if (IsMyTurn() || goti.MultiplayerController != _PlayerModels[_currentPlayerIndex].controller)
            return;
        // Array.IndexOf finds the first slot holding the moved value. If that value is not on this
        // client's stack, nothing is removed.
        int index = System.Array.IndexOf(getStackValues(), int.Parse(dice));
        if (index >= 0)
        {
            _diceManager.PopValueFromIndex(index);
            UpdateStack();
        }
    }

    // A stack-number button of the stack selection.
    public void PlayActivePlayerModel(Text textValue)
    {
        PlayActiveGotiModel(int.Parse(textValue.text));
    }

    // A stack button.
    public void PlayActivePlayerModel(int index)
    {
        // Peek does not remove the value. PlayActiveGotiModel removes it only if the active goti
        // really plays it.
        PlayActiveGotiModel(_diceManager.PeekValueFromIndex(index));
    }

    public void PlayActiveGotiModel(int value)
    {
        if (IsMyTurn() && _PlayerModels[myID].controller.TryPlayWithActiveGoti(value))
        {
            // The value is taken from its first slot on the stack.
            _diceManager.PopValueFromIndex(System.Array.IndexOf(getStackValues(), value));
            UpdateStack();
        }
    }

    public void CheckTurn()
    {
        activeGoties = 0;
        // Because of short-circuiting, ActivatePlayable runs only on a non-empty stack and
        // activates the playable gotis as it does so. The turn passes when the stack is empty or
        // nothing can move, unless a capture or finish has set _repeatTurn.
        if (IsMyTurn() && !_repeatTurn && (IsEmpty() || !ActivatePlayable()))
            NextTurn();
        _repeatTurn = false;
    }

    public bool IsEmpty()
    {
        // This relies on the stack being filled from slot 0 upward, as the scan in
        // GetAvailableDice also assumes.
        return getStackValues()[0] == 0;
    }

    public void RemovePlayerFromMap(int currentMapIndex, MultiplayerGoti goti)
    {
        if (GotiLocations.ContainsKey(currentMapIndex))
            GotiLocations[currentMapIndex].Remove(goti);
    }

    public void AddPlayerOnMap(int mapIndex, MultiplayerGoti goti)
    {
        if (!GotiLocations.ContainsKey(mapIndex))
            GotiLocations[mapIndex] = new List<MultiplayerGoti>();
        GotiLocations[mapIndex].Add(goti);
    }

    public bool Kill(MultiplayerController controller, MultiplayerGoti goti)
    {
        int locationFromMap = goti.GetMapIndex();
        // Safe squares and squares with no entry never capture.
        if (MultiplayerLudoGame.isSecureLocation(locationFromMap) || !GotiLocations.ContainsKey(locationFromMap))
            return false;
        List<MultiplayerGoti> gotis = GotiLocations[locationFromMap];
        // Two or more gotis on one square, or a goti of the mover's own group, are not captured.
        if (gotis.Count != 1 || gotis[0].IsInMyGroup(goti))
            return false;
        GetAlignedPlayerModel(controller).score += 1;
        gotis[0].Kill();
        gotis.RemoveAt(0);
        return true;
    }

    MultiplayerPlayerModel GetAlignedPlayerModel(MultiplayerController controller)
    {
        return _PlayerModels.FirstOrDefault(model => model.color == controller.Color);
    }

    public void GotiDone(MultiplayerController controller)
    {
        // Finishing a goti grants the mover another roll before the finish is counted.
        RepeatTurn(controller);
        MultiplayerPlayerModel player = GetAlignedPlayerModel(controller);
        player.winCount++;
        if (player.winCount == 4)
        {
            PlayerLeft--;
            // With 4 players, the first seat to finish gets 1, the second 2 and the third 3.
            // PlayerLeft then reaches 1 and the winning screen opens.
            player.winSequence = PlayerCount - PlayerLeft;
            if (PlayerLeft == 1)
                ShowWinningScreen();
        }
    }

    // Names in finishing order; the one left is last.
    void ShowWinningScreen()
    {
        // The first PlayerCount models are ordered by winSequence, so row i shows the seat that
        // finished in place i + 1.
        MultiplayerPlayerModel[] sorted = _PlayerModels.Take(PlayerCount).OrderBy(model => model.winSequence).ToArray();
        for (int i = 0; i < PlayerCount; i++)
        {
            foreach (Text t in WinnersOnWinningScreentext[i].GetComponentsInChildren<Text>())
            {
                if (t.gameObject.CompareTag("Name"))
                    t.text = sorted[i].name;
            }
            WinnersOnWinningScreentext[i].SetActive(true);
        }
        foreach (MultiplayerPlayerModel model in _PlayerModels)
        {
            model.controller.StopRolling();
            model.controller.DeactivateGotis();
        }
        WinningScreen.SetActive(true);
    }

    // Another roll, for the mover only: the other seats see its capture or finish without it.
    public void RepeatTurn(MultiplayerController controller)
    {
        // Every other client also calls this and returns here, so only the mover rolls again.
        if (!IsMyTurn() || controller != _PlayerModels[myID].controller)
            return;
        controller.DeactivateGotis();
        controller.AllowRolling();
        _repeatTurn = true;
    }

    public bool HasKilledAnyOne(MultiplayerController controller)
    {
        // Any capture made so far counts; the score only ever rises in Kill.
        return GetAlignedPlayerModel(controller).score > 0;
    }

    public bool IsPlayable(MultiplayerGoti goti)
    {
        return getStackValues().Any(value => goti.CanGoAhead(value));
    }
}

/// <summary>
/// Holds one seat's state: score counts captures, winCount counts finished gotis (4 ends the seat's
/// play), and winSequence is the finishing place.
/// </summary>
public class MultiplayerPlayerModel
{
    public MultiplayerController controller;
    public string name;
    public MultiplayerLudoManager.Color color;
    public int score;
    public int winCount;
    public int winSequence;
}
