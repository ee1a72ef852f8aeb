/*
 * Runs the turn flow of a Ludo board. Start seats the players and gives the first turn to model 0.
 * Each roll adds a value to the dice manager's list, shown on up to nine stack buttons, and then
 * either passes the turn, auto-plays the only movable goti, or waits for the player to pick a
 * value. Moves report back through GetAvailableDice, PlayActivePlayerModel and CheckTurn, which
 * decide whether the same player continues. Kill and the map helpers track the gotis on each board
 * index, and GotiDone ranks finished players and opens the winning screen when one remains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LudoManager : MonoBehaviour
{
    /// <summary>
    /// Seat colours; controllers are matched to their models by comparing these values.
    /// </summary>
    public enum Color
    {
        Yellow,
        Red,
        Blue,
        Green
    }
    /// <summary>
    /// InitializeBoard fills all four slots, but only the first PlayerCount take turns, because
    /// NextTurn wraps the index modulo PlayerCount.
    /// </summary>
    public static PlayerModel[] _PlayerModels = new PlayerModel[4];
    public static int PlayerCount = 2;
    /// <summary>
    /// Index into _PlayerModels of the player whose turn it is; -1 means no player has been enabled
    /// yet.
    /// </summary>
    public static int _currentPlayerIndex = 0;
    public float DiceRollWaitTime = 0.5f;
    public GameObject[] Players = new GameObject[4];
    public Button[] StackButtons = new Button[9];
    public Image[] HighlighterImages = new Image[9];
    public Sprite[] DiceSprites = new Sprite[6];
    private PlayerModel _activePlayerModel;
    private DiceManager _diceManager;
    /// <summary>
    /// Maps a board index to the gotis recorded on it; AddPlayerOnMap fills it and Kill reads it to
    /// decide captures.
    /// </summary>
    public Dictionary<int, List<Goti>> GotiLocations;
    [HideInInspector]
    public int PlayerLeft;
    /// <summary>
    /// Return codes of GetAvailableDice; they cannot clash with a popped die value, which is at
    /// least 1.
    /// </summary>
    public const int CanNotMove = -1;
    public const int MultipleValuesAvailable = 0;
    /// <summary>
    /// Static copy of the dice values taken at each roll; the first 0 is treated as the end of the
    /// stack by IsEmpty and GetAvailableDice.
    /// </summary>
    public static int[] values = new int[9];
    private bool _repeatTurn;
    public GameObject WinningScreen;
    public GameObject[] WinnersOnWinningScreentext = new GameObject[4];
    public GameObject[] WinnersOnWinningScreen = new GameObject[4];
    /// <summary>
    /// RollDice and CheckTurn reset the count to 0 before calling ActiveGotis and read it
    /// afterwards; a count of 1 makes activeGoti move on its own.
    /// </summary>
    public static Goti activeGoti;
    public static int activeGoties = 0;
    /// <summary>
    /// PeekValueFromIndex and PopValueFromIndex treat this as the index of the last filled slot of
    /// values.
    /// </summary>
    public int _arrayPointer = 0;
    private Client client;
    void Awake()
    {
    }
    void Start()
    {
        // Instance is assigned here rather than in Awake, so objects that read it before this
        // Start runs do not see this component.
        Instance = this;
        PlayerCount = GameSetup.Count;
        _diceManager = new DiceManager();
        GotiLocations = new Dictionary<int, List<Goti>>();
        // Counts players who have not finished; GotiDone lowers it and ends the game at 1.
        PlayerLeft = PlayerCount;
        WinningScreen.SetActive(false);
        _repeatTurn = false;
        client = FindObjectOfType<Client>();
        InitializeBoard();
    }

    /// <summary>
    /// Consecutive sixes seen by RollDice; the third one forfeits the turn and resets the count.
    /// </summary>
    private int sixCount = 0;

    public float GetDiceWaitTime()
    {
        return DiceRollWaitTime;
    }
    void InitializeBoard()
    {
        switch (PlayerCount)
        {
            // Two players sit on opposite seats: models 0 and 1 come from Players[0] and
            // Players[2], with names from the same seat indexes, so turns alternate between them.
            // Models 2 and 3 take the other seats with Active false and their objects hidden.
            case 2:
                _PlayerModels[0] = new PlayerModel(Players[0].GetComponentInChildren<PlayerController>(), GameSetup.Names[0], true, Players[0].GetComponentInChildren<PlayerController>().Color);
                _PlayerModels[1] = new PlayerModel(Players[2].GetComponentInChildren<PlayerController>(), GameSetup.Names[2], true, Players[2].GetComponentInChildren<PlayerController>().Color);
                _PlayerModels[2] = new PlayerModel(Players[1].GetComponentInChildren<PlayerController>(), GameSetup.Names[1], false, Players[1].GetComponentInChildren<PlayerController>().Color);
                _PlayerModels[3] = new PlayerModel(Players[3].GetComponentInChildren<PlayerController>(), GameSetup.Names[3], false, Players[3].GetComponentInChildren<PlayerController>().Color);
                Players[0].SetActive(true);
                Players[1].SetActive(false);
                Players[2].SetActive(true);
                Players[3].SetActive(false);
                break;

            default:
                // Every seat gets a model, so _PlayerModels has no null slot; only the first
                // PlayerCount seats are then shown.
                for (int i = 0; i < Players.Length; i++)
                {
                    _PlayerModels[i] = new PlayerModel(Players[i].GetComponentInChildren<PlayerController>(), GameSetup.Names[i], true, Players[i].GetComponentInChildren<PlayerController>().Color);
                }
                for (int i = 0; i < PlayerCount; i++)
                {
                    _PlayerModels[i].Active = true;
                    Players[i].SetActive(true);
                }
                for (int i = PlayerCount; i < 4; i++)
                {
                    Players[i].SetActive(false);
                }
                break;
        }
        // Steps _currentPlayerIndex over the playing seats to stop each one's rolling and
        // deactivate its gotis. It then parks the index at -1, so NextTurn's first advance lands
        // on 0.
        for (int i = 0; i < PlayerCount; i++)
        {
            _PlayerModels[i].PlayerController.ShowName(_PlayerModels[i].Name);
            SetCurrentPlayerModelActive(false);
            _currentPlayerIndex++;
        }
        _currentPlayerIndex = -1;
        _PlayerModels[0].PlayerController.SetActive(true);
        for (int i = 0; i < _PlayerModels.Length; i++)
            Debug.Log(_PlayerModels[i].Color + " - " + _PlayerModels[i].Name);
        NextTurn();
    }
    void SetCurrentPlayerModelActive(bool isEnabled)
    {
        // Skips the -1 start value, when no current player exists yet.
        if (_currentPlayerIndex > -1)
        {
            if (isEnabled)
                _PlayerModels[_currentPlayerIndex].PlayerController.AllowRolling();
            else
            {
                _PlayerModels[_currentPlayerIndex].PlayerController.StopRolling();
                _PlayerModels[_currentPlayerIndex].PlayerController.DeactivateGotis();
            }
        }
    }

    private void NextTurn()
    {
        _activePlayerModel = null;
        _diceManager.Clear();
        UpdateStack();
        SetCurrentPlayerModelActive(false);

        // Advances cyclically: with PlayerCount 4 and index 3, the next index is 0. A player whose
        // WinCount is 4 is skipped at most twice in a row; the game ends before a third player
        // finishes, so two skips are enough.
        _currentPlayerIndex = (_currentPlayerIndex + 1) % PlayerCount;
        if (_PlayerModels[_currentPlayerIndex].WinCount == 4)
        {
            _currentPlayerIndex = (_currentPlayerIndex + 1) % PlayerCount;
            if (_PlayerModels[_currentPlayerIndex].WinCount == 4)
                _currentPlayerIndex = (_currentPlayerIndex + 1) % PlayerCount;
        }
        Debug.LogError("Current Active Player index : " + _currentPlayerIndex);
        SetCurrentPlayerModelActive(true);
    }

    /// <summary>
    /// Sets the turn from an outside index without advancing. Only the client whose id equals that
    /// index enables its rolling; the others just record the turn.
    /// </summary>
    public void activeCurrentPlayer(int index)
    {
        _activePlayerModel = null;
        _diceManager.Clear();
        _currentPlayerIndex = index;
        if (client.id == _currentPlayerIndex)
        {
            SetCurrentPlayerModelActive(true);
        }
    }

    public IEnumerator RollDice()
    {
        activeGoties = 0;
        // Records the new roll, then refreshes the static copy and the stack buttons before any
        // decision is made.
        _diceManager.AddToList();
        values = _diceManager.GetValues();
        UpdateStack();
        if (_diceManager.GetLastValue() == 6)
        {
            sixCount++;
        }
        else
        {
            sixCount = 0;
        }
        // Three sixes in a row pass the turn after a short pause, and NextTurn clears the stacked
        // values.
        if (sixCount == 3)
        {
            sixCount = 0;
            Debug.Log("Should be Waiting");
            yield return new WaitForSeconds(0.3f);
            NextTurn();
        }
        else
        {
            // After a six nothing more happens here and the values stay stacked. Only a non-six
            // closes the series and is checked for possible moves.
            if (_diceManager.GetLastValue() != 6)
            {
                sixCount = 0;
                bool canMove = false;
                // The check covers every stacked value, so earlier sixes count as well as the last
                // roll.
                if (values.Any(value =>
                _PlayerModels[_currentPlayerIndex].PlayerController.CanMoveAhead(value)))
                {
                    _PlayerModels[_currentPlayerIndex].PlayerController.ActiveGotis();

                    Debug.Log(activeGoties);
                    // A single movable goti is moved automatically after WaitForAutoPlay's delay
                    // instead of waiting for a tap.
                    if (activeGoties == 1)
                    {
                        StartCoroutine(WaitForAutoPlay(activeGoti));
                    }

                    canMove = true;
                }

                if (!canMove)
                {
                    sixCount = 0;
                    Debug.Log("Should be Waiting");
                    yield return new WaitForSeconds(0.3f);
                    NextTurn();
                }
            }
        }
        yield return null;
    }
    /// <summary>
    /// Same flow as RollDice with a chosen value, except that HasAllSixes replaces the three-sixes
    /// rule and sixCount is neither read nor changed.
    /// </summary>
    public IEnumerator RollCheatDice(int roll)
    {
        activeGoties = 0;
        _diceManager.AddToCheatList(roll);
        values = _diceManager.GetValues();
        UpdateStack();
        if (_diceManager.HasAllSixes())
        {
            Debug.Log("Should be Waiting");
            yield return new WaitForSeconds(0.3f);
            NextTurn();
        }
        else
        {
            if (_diceManager.GetLastValue() != 6)
            {
                bool canMove = false;
                if (values.Any(value =>
                _PlayerModels[_currentPlayerIndex].PlayerController.CanMoveAhead(value)))
                {
                    _PlayerModels[_currentPlayerIndex].PlayerController.ActiveGotis();
                    Debug.Log(activeGoties);
                    if (activeGoties == 1)
                    {
                        StartCoroutine(WaitForAutoPlay(activeGoti));
                    }
                    canMove = true;
                }

                if (!canMove)
                {
                    Debug.Log("Should be Waiting");
                    yield return new WaitForSeconds(0.3f);
                    NextTurn();
                }
            }
        }
        yield return null;
    }


    public int[] GetValues()
    {
        Debug.Log("DICE MAN " + values);
        return values;
    }

    /// <summary>
    /// The 0.7 second delay lets the roll show before the lone goti moves.
    /// </summary>
    IEnumerator WaitForAutoPlay(Goti goti)
    {
        yield return new WaitForSeconds(0.7f);
        AutoPlay(goti);
    }

    /// <summary>
    /// Plays the first stacked value, so stack order decides which value the lone goti uses.
    /// </summary>
    private void AutoPlay(Goti goti)
    {
        goti.BeginMoving(_diceManager.PopValueFromIndex(0));
        UpdateStack();
    }

    /// <summary>
    /// Shows one button per stacked value and hides the rest. It reads StackButtons.Length entries,
    /// so the dice manager's array must be at least that long. A value of 6 picks DiceSprites[5],
    /// and the modulo keeps larger values inside the sprite array.
    /// </summary>
    private void UpdateStack()
    {
        int[] _values = _diceManager.GetValues();
        string stackText = string.Empty;
        foreach (int v in _values)
            stackText += v;
        Debug.Log(stackText);
        for (int i = 0; i < StackButtons.Length; i++)
        {
            if (_values[i] > 0)
            {
                StackButtons[i].gameObject.SetActive(true);
                HighlighterImages[i].gameObject.SetActive(true);
                StackButtons[i].gameObject.GetComponent<Image>().sprite = DiceSprites[(_values[i] - 1) % DiceSprites.Length];
            }
            else
            {
                StackButtons[i].gameObject.SetActive(false);
                HighlighterImages[i].gameObject.SetActive(false);
            }
        }
    }



    /// <summary>
    /// Face of the most recent roll; when the last value is 0 or less, it falls back to the first
    /// sprite.
    /// </summary>
    public Sprite GetDiceSprite()
    {
        return DiceSprites[_diceManager.GetLastValue() > 0 ? _diceManager.GetLastValue() - 1 : 0];
    }

    /// <summary>
    /// Decides how a tapped goti moves. The scan stops at the first 0 and counts the values the
    /// goti can use. A goti with IsActive false stops at its first usable value, so it never gets
    /// MultipleValuesAvailable. Example: stack {5, 3} and an active goti that can use both gives a
    /// count of 2, returns 0 and pops nothing; if only 3 fits, index 1 is popped and 3 is returned.
    /// </summary>
    public int GetAvailableDice(Goti goti)
    {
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

    /// <summary>
    /// Same decision as GetAvailableDice, but it reads the dice manager's current values instead of
    /// the static copy taken at the last roll.
    /// </summary>
    public int GetAvailableDiceServer(Goti goti)
    {
        Debug.Log("GetAvailableDiceServer");
        int[] _values = _diceManager.GetValues();
        int availableValueCount = 0, index = 0;
        for (int i = 0; i < _values.Length; i++)
        {
            if (_values[i] == 0)
                break;
            if (!goti.CanGoAhead(_values[i]))
                continue;
            index = i;
            availableValueCount++;
            if (!goti.IsActive)
                break;
        }
        Debug.Log("Available Dice Count :" + availableValueCount + " Index " + index);
        if (availableValueCount == 0)
            return CanNotMove;
        if (availableValueCount > 1)
            return MultipleValuesAvailable;
        int poppedValue = _diceManager.PopValueFromIndex(index);
        UpdateStack();
        return poppedValue;
    }


    /// <summary>
    /// Marks that the player must choose a stack value before the goti moves; PlayActiveGotiModel
    /// and PlayActivePlayerModel clear the mark.
    /// </summary>
    public void StackSelectionRequired(PlayerController playerController)
    {
        Debug.Log("StackSelectionRequired ");
        _activePlayerModel = GetAlignedPlayerModel(playerController);
    }

    /// <summary>
    /// Reads the die value from a button label; int.Parse throws if the text is not a number.
    /// </summary>
    public void PlayActivePlayerModel(Text textValue)
    {
        Debug.Log("Active Goti " + textValue.text);
        PlayActiveGotiModel(int.Parse(textValue.text));
    }

    /// <summary>
    /// On a successful move, the first stacked slot holding that value is popped: value 3 with
    /// stack {6, 3, 3} pops index 1. If no slot matches, index stays 0.
    /// </summary>
    public void PlayActiveGotiModel(int value)
    {
        if (_PlayerModels[_currentPlayerIndex].PlayerController.TryPlayWithActiveGoti(value))
        {
            int index = 0;
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] > 0)
                {
                    Debug.Log("Value at " + i + " " + values[i]);
                    if (values[i] == value)
                    {
                        index = i;
                        break;
                    }
                }
            }
            Debug.Log("Stack " + index);
            Debug.Log("Stack " + values[index]);
            Debug.Log("Stack " + _diceManager.ValuesCount());
            _diceManager.PopValueFromIndex(index);
            UpdateStack();
        }
        _activePlayerModel = null;
    }

    /// <summary>
    /// Plays the value in the given stack slot, pops it only if the move succeeds, and then lets
    /// CheckTurn decide who continues.
    /// </summary>
    public void PlayActivePlayerModel(int index)
    {
        int availableDice = _diceManager.PeekValueFromIndex(index);
        if (_PlayerModels[_currentPlayerIndex].PlayerController.TryPlayWithActiveGoti(availableDice))
        {
            _diceManager.PopValueFromIndex(index);
            UpdateStack();
        }

        _activePlayerModel = null;
        Debug.Log("DDD4");
        CheckTurn();
    }

    /// <summary>
    /// Works on the static values array and _arrayPointer, not on the dice manager. Slots past the
    /// pointer read as 0, and a negative index throws.
    /// </summary>
    public int PeekValueFromIndex(int index)
    {
        if (index > _arrayPointer)
            return 0;
        return values[index];
    }

    /// <summary>
    /// Runs after a move. With no repeat pending, an empty stack ends the turn. A non-empty stack
    /// either re-enables the movable gotis, auto-playing a lone one, or ends the turn when the
    /// static copy of values offers no move. A repeat set by RepeatTurn leaves the turn alone, and
    /// the flag is cleared in every case.
    /// </summary>
    public void CheckTurn()
    {
        activeGoties = 0;
        if (IsEmpty() && !_repeatTurn)
        {
            Debug.Log("DDD5");
            NextTurn();
        }
        else if (!IsEmpty() && !_repeatTurn)
        {
            if (values.Any(value =>
             _PlayerModels[_currentPlayerIndex].PlayerController.CanMoveAhead(value)))
            {
                _PlayerModels[_currentPlayerIndex].PlayerController.ActiveGotis();
                Debug.Log(activeGoties);
                if (activeGoties == 1)
                    StartCoroutine(WaitForAutoPlay(activeGoti));
            }
            else NextTurn();
        }
        _repeatTurn = false;
    }

    /// <summary>
    /// The stack counts as empty when its first slot is 0.
    /// </summary>
    public bool IsEmpty()
    {
        return _diceManager.GetValues()[0] == 0;
    }

    /// <summary>
    /// A missing index is only logged and changes nothing.
    /// </summary>
    public void RemovePlayerFromMap(int currentMapIndex, Goti goti)
    {
        Debug.Log("Going to remove from" + currentMapIndex);
        if (GotiLocations.ContainsKey(currentMapIndex))
        {
            GotiLocations[currentMapIndex].Remove(goti);
            Debug.Log("Removed");
        }
        else
            Debug.Log("Not removed");
    }

    /// <summary>
    /// Creates the list for an index on first use; adding the same goti twice stores it twice.
    /// </summary>
    public void AddPlayerOnMap(int mapIndex, Goti goti)
    {
        if (!GotiLocations.ContainsKey(mapIndex))
            GotiLocations[mapIndex] = new List<Goti>();
        GotiLocations[mapIndex].Add(goti);
        Debug.Log("Added at: " + mapIndex);
        foreach (Goti g in GotiLocations[mapIndex])
            Debug.Log(g.GetMapIndex());
    }

    /// <summary>
    /// Tries to capture at the goti's current index. Nothing is captured on a secure index, on an
    /// index with no entry, or where the list does not hold exactly one goti. A lone goti from
    /// another group is killed and removed from the map, and the mover earns one Score point, which
    /// HasKilledAnyOne reads.
    /// </summary>
    public bool Kill(PlayerController playerController, Goti goti)
    {
        int locationFromMap = goti.GetMapIndex();
        if (!LudoGame.isSecureLocation(locationFromMap))
        {
            if (GotiLocations.ContainsKey(locationFromMap))
            {
                List<Goti> gotis = GotiLocations[locationFromMap];
                if (gotis.Count == 1)
                {
                    if (!gotis[0].IsInMyGroup(goti))
                    {
                        GetAlignedPlayerModel(playerController).Score += 1;
                        gotis[0].Kill();
                        gotis.RemoveAt(0);
                        return true;
                    }
                }
                else Debug.Log("Count != 1");
            }
            else Debug.Log("Doesn't have anything here");
        }
        else Debug.Log("Secure Location. Can't kill!");
        return false;
    }

    /// <summary>
    /// Matches by colour across all four models and returns null when none has that colour.
    /// </summary>
    PlayerModel GetAlignedPlayerModel(PlayerController player)
    {
        Debug.Log("GetAlignedPlayerModel Length:" + _PlayerModels.Length);
        for (int i = 0; i < _PlayerModels.Length; i++)
        {
            if (player.Color == _PlayerModels[i].Color)
            {
                return _PlayerModels[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Runs when a goti finishes: the player always gets another roll, and the fourth finished goti
    /// ranks the player. WinSequence is the finishing place: with 4 players the first finisher gets
    /// 4 - 3 = 1, and the next gets 2. Players who never finish keep the constructor's value,
    /// PlayerCount, so they sort last.
    /// </summary>
    public void GotiDone(PlayerController playerController)
    {
        RepeatTurn();
        PlayerModel player = GetAlignedPlayerModel(playerController);
        player.WinCount++;
        if (player.WinCount == 4)
        {
            PlayerLeft--;
            Debug.Log(PlayerLeft);
            player.WinSequence = (PlayerCount - PlayerLeft);
            if (PlayerLeft == 1)
                GameOver();
        }
    }

    void GameOver()
    {
        ShowWinningScreen();
    }

    /// <summary>
    /// Writes names into the first PlayerCount rows in sorted order, using only child Text objects
    /// tagged Name.
    /// </summary>
    void ShowWinningScreen()
    {
        SortPlayerModels();
        for (int i = 0; i < PlayerCount; i++)
        {
            Text[] texts = WinnersOnWinningScreentext[i].GetComponentsInChildren<Text>();
            foreach (Text t in texts)
            {
                if (t.gameObject.CompareTag("Name"))
                    t.text = _PlayerModels[i].Name;
            }
            WinnersOnWinningScreentext[i].SetActive(true);
            WinnersOnWinningScreen[i].SetActive(true);
        }
        WinningScreen.SetActive(true);
    }

    /// <summary>
    /// Bubble sort by ascending WinSequence over all four models; equal values never swap, so ties
    /// keep their order. Example: in a 2-player game that model 1 wins, sequences {2, 1, 2, 2}
    /// become models 1, 0, 2, 3. The array is reordered in place, so afterwards its indexes no
    /// longer follow the seating.
    /// </summary>
    void SortPlayerModels()
    {
        PlayerModel _playerModel;
        for (int i = 0; i < _PlayerModels.Length; i++)
        {
            for (int j = 0; j < _PlayerModels.Length - 1; j++)
            {
                if (_PlayerModels[j].WinSequence > _PlayerModels[j + 1].WinSequence)
                {
                    _playerModel = _PlayerModels[j];
                    _PlayerModels[j] = _PlayerModels[j + 1];
                    _PlayerModels[j + 1] = _playerModel;
                }
            }
        }
    }

    /// <summary>
    /// n counts from 1, so n = 1 names model 0.
    /// </summary>
    public void SetName(int n, string name)
    {
        _PlayerModels[n - 1].Name = name;
    }

    /// <summary>
    /// Maps a colour to a model index through a fixed table that differs by player count, rather
    /// than through the models' Color fields. Colours without an entry fall back to model 0.
    /// </summary>
    public string GetName(Color color)
    {
        if (PlayerCount == 2)
        {
            switch (color)
            {
                case Color.Yellow:
                    return _PlayerModels[0].Name;
                case Color.Red:
                    return _PlayerModels[1].Name;
                default:
                    return _PlayerModels[0].Name;
            }
        }
        else
        {
            switch (color)
            {
                case Color.Yellow:
                    return _PlayerModels[0].Name;
                case Color.Green:
                    return _PlayerModels[1].Name;
                case Color.Red:
                    return _PlayerModels[2].Name;
                case Color.Blue:
                    return _PlayerModels[3].Name;
                default:
                    return _PlayerModels[0].Name;
            }
        }
    }



    /// <summary>
    /// Gives the current player another roll and sets _repeatTurn so that the next CheckTurn does
    /// not pass the turn.
    /// </summary>
    public void RepeatTurn()
    {
        Debug.Log("### Repeat Turn ###");
        _PlayerModels[_currentPlayerIndex].PlayerController.DeactivateGotis();
        _PlayerModels[_currentPlayerIndex].PlayerController.AllowRolling();
        _repeatTurn = true;
    }

    public bool HasKilledAnyOne(PlayerController playerController)
    {
        return GetAlignedPlayerModel(playerController).Score > 0;
    }

    /// <summary>
    /// True when any value in the dice manager's array lets this goti advance.
    /// </summary>
    public bool IsPlayable(Goti goti)
    {
        int[] _values = _diceManager.GetValues();
        foreach (int _value in _values)
        {
            if (goti.CanGoAhead(_value))
                return true;
        }
        return false;
    }

    public static LudoManager Instance;

    /// <summary>
    /// Removes a slot from the static values array by shifting later entries left. Example: {6, 6,
    /// 3} with pointer 2; popping index 0 returns 6, shifts to {6, 3, 3}, clears slot 2 to give {6,
    /// 3, 0} and lowers the pointer to 1. An out-of-range index returns 0 and changes nothing.
    /// </summary>
    public int PopValueFromIndex(int index)
    {
        if (index < 0 || index > _arrayPointer)
            return 0;
        int retNum = values[index];
        for (int i = index; i < _arrayPointer; i++)
            values[i] = values[i + 1];
        for (int i = _arrayPointer; i < 3; i++)
            values[i] = 0;
        _arrayPointer--;
        return retNum;
    }

}
