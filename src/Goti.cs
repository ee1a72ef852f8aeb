/*
 * Drives one Ludo token. A click asks PlayerController which dice value applies to the token, then
 * either starts a move, does nothing, or opens a small panel listing the distinct dice values to
 * choose from. Moves run as coroutines that step the token cell by cell through LudoGame's static
 * cell lists, first along the shared 52-cell track and then up the colour's home column. Progress
 * is held in _trackCount and _winningTrackCount, which GetMapIndex and CanGoAhead read. After a
 * move the token is taken off PlayerController's map and put back, TryKill runs, and TurnCompleted
 * ends the turn. Kill resets the counters and slides the token back home.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Goti : MonoBehaviour
{
    /// <summary>
    /// Every token's Start overwrites this, so it refers to whichever token started last.
    /// </summary>
    public static Goti Instance = null;
    private LudoManager.Color _color;
    public LudoManager ludoManager;
    private bool _hasWon;
    private bool _isOnWinningTrack;
    /// <summary>
    /// Counts the steps taken on the main track since the start cell. GetMapIndex adds the colour's
    /// start offset to this modulo 52. The first 50 steps of a lap stay on the main track.
    /// </summary>
    private int _trackCount;
    /// <summary>
    /// Counts progress inside the home column, and reaching 7 finishes the token. The step that
    /// enters the column adds 2, so five more steps remain after entry.
    /// </summary>
    private int _winningTrackCount;
    private int _currentMapIndex;
    private bool _isActive;
    private int index;
    public float smoothTime = 0.07f;
    private Vector3 velocity = new Vector3(1, 1, 1);
    private Vector3 _initialPosition;
    private GameObject _currentPosition;
    private float _movementSpeed = 15f;
    private float _movementDelay;


    public Image _stackSelectionImage;
    public Image _stackSelectionPanel;
    public Text[] _stackSelectionNumbers;
    /// <summary>
    /// Holds the token whose stack panel was opened last. The next click on any token first hides
    /// that panel and turns off its highlighter.
    /// </summary>
    public static Goti lastSelected;
    
    public AudioClip AudioClip;
    /// <summary>
    /// Looks up the component on every access. Start adds the component, so a read before Start
    /// finds none.
    /// </summary>
    private AudioSource AudioSource { get { return GetComponent<AudioSource>(); } }
    private Image _image;
    private DiceManager _diceManager;
    public PlayerController PlayerController;
    private Highlighter _highlighter;

    public void SetColor(LudoManager.Color color)
    {
        this._color = color;
    }

    /// <summary>
    /// Order matters here. The AudioSource must be added before the AudioSource property is used to
    /// set its clip. The Button listener routes clicks to OnClick.
    /// </summary>
    void Start()
    {
        Init();
        Instance = this;
        Debug.Log("Goti Initialized");
        gameObject.GetComponent<Button>().onClick.AddListener(OnClick);
        // The position the token has at start becomes the home spot that
        // MovePlayerToInitialPosition returns it to.
        this._initialPosition = gameObject.transform.position;
        ludoManager = new LudoManager();
        gameObject.AddComponent<AudioSource>();
        AudioSource.clip = AudioClip;
        AudioSource.playOnAwake = false;
        _image = GetComponent<Image> ();
        _highlighter = GetComponent<Highlighter>();
    }

    void Init()
    {
        this._trackCount = 0;
        this._winningTrackCount = 0;
        this._isActive = false;
        this._isOnWinningTrack = false;
        // A fresh empty object stands for being off the board. It matches no cell in LudoGame's
        // lists or in sidesforStacks until the token enters.
        this._currentPosition = new GameObject();
    }

    /// <summary>
    /// GetSinglePlayableDice returns either a dice value or one of the CanNotMove and
    /// MultipleValuesAvailable markers. The token turns cyan whether or not it can move.
    /// </summary>
    void OnClick()
    {
        index = System.Array.IndexOf(PlayerController.Gotis, this);
        var dice = PlayerController.GetSinglePlayableDice(this);
        Debug.Log("On Click Goti :" + dice);
        _image.color = Color.cyan;
        if(lastSelected)
        {
            lastSelected._stackSelectionPanel.gameObject.SetActive(false);
            lastSelected._highlighter.TurnOff();
        }
        switch (dice)
        {
            case LudoManager.CanNotMove:
                break;
            case LudoManager.MultipleValuesAvailable:
                _highlighter.TurnOff();
                // Centres the panel on the token, and the next line lifts it 0.2 world units.
                _stackSelectionPanel.gameObject.transform.position = gameObject.transform.position;
                _stackSelectionPanel.gameObject.transform.position = new Vector3(_stackSelectionPanel.gameObject.transform.position.x, _stackSelectionPanel.gameObject.transform.position.y + 0.2f, _stackSelectionPanel.gameObject.transform.position.z);

                // LudoManager.values must have at most nine entries, because CopyTo throws if the
                // destination is too short. Any unused slots stay 0.
                var stackValues = new int[9];
                LudoManager.values.CopyTo(stackValues, 0);
                Debug.Log("VALUES " + LudoManager.values[0]);
                // GroupBy keeps keys in first-seen order, and the loop writes the distinct keys
                // over the front of the array. Example: values {6,6,3} give [6,6,3,0,...], the
                // groups are 6, 3 and 0, and the array then starts [6,3,0].
                var stacks = stackValues.GroupBy(v => v);
                var count = 0;
                foreach (var grp in stacks)
                {
                    stackValues[count] = grp.Key;
                    Debug.Log("Stack [" + count + "]" + stackValues[count]);
                    count++;
                }

                // A nonzero second distinct value means there is a real choice, and only the first
                // two distinct values are shown. With {6,6} the array starts [6,0], so the else
                // branch plays values[0] directly.
                if (stackValues[1] != 0)
                {
                    bool dec = false, inc = false;
                    // sidesforStacks marks three track cells on each board side. On side 1 the
                    // picker image shifts to x 15, on side 3 it shifts to x -15, and otherwise it
                    // is centred.
                    foreach(var sides in LudoGame.sidesforStacks) {
                        if(sides.Value == 1 && sides.Key == _currentPosition){
                            inc = true;
                        }
                        if(sides.Value == 3 && sides.Key == _currentPosition){
                            dec = true;
                        }
                    }
                    if(inc)
                        _stackSelectionImage.gameObject.transform.localPosition = new Vector3(15, _stackSelectionImage.gameObject.transform.localPosition.y, _stackSelectionImage.gameObject.transform.localPosition.z);
                    else if(dec)
                        _stackSelectionImage.gameObject.transform.localPosition = new Vector3(-15, _stackSelectionImage.gameObject.transform.localPosition.y, _stackSelectionImage.gameObject.transform.localPosition.z);
                    else
                        _stackSelectionImage.gameObject.transform.localPosition = new Vector3(0, _stackSelectionImage.gameObject.transform.localPosition.y, _stackSelectionImage.gameObject.transform.localPosition.z);
                    // Recorded so that the next click on any token can close this panel.
                    lastSelected = this;
                    _stackSelectionPanel.gameObject.SetActive(true);
                    _stackSelectionImage.gameObject.SetActive(true);
                    _stackSelectionNumbers[0].text = stackValues[0].ToString();
                    _stackSelectionNumbers[1].text = stackValues[1].ToString();

                    PlayerController.AskUserSelectionFromStack(this); 
                }
                else
                {
                    PlayerController.AskUserSelectionFromStack(this);
                    // With only one distinct value, the move is played without showing the panel.
                    LudoManager.Instance.PlayActiveGotiModel(LudoManager.values[0]);
                }
                break;
            default:
                // Any other result is the dice value itself.
                BeginMoving(dice);
                break;
        }
    }

    /// <summary>
    /// Hides the stack picker before the move coroutine starts. The move runs over several frames,
    /// so this method returns at once.
    /// </summary>
    public void BeginMoving(int dice)
    {
        Debug.Log("movement started " + dice);
        _stackSelectionImage.gameObject.SetActive(false);
        _stackSelectionPanel.gameObject.SetActive(false);
        StartCoroutine(MovePlayer(dice));
    }

    

    /// <summary>
    /// Does nothing while _trackCount is 0, which covers both a token at home and one still on its
    /// start cell. Otherwise the counters reset before the slide home, and CanGoAhead then requires
    /// a 6 for this token again.
    /// </summary>
    public void Kill()
    {
        if (_trackCount == 0) return;
        Init();
        StartCoroutine(MovePlayerToInitialPosition());
    }

    private void PlaySound()
    {
        AudioSource.PlayOneShot(AudioClip);
    }

    /// <summary>
    /// The checks run in order and the first match decides. A zero, a finished token, or a roll
    /// longer than the room left in the home column (7 - _winningTrackCount) fails. A token at home
    /// needs a 6, and an active token off the column passes for any value. Every passing case also
    /// needs the current player's colour to match. Example: with _winningTrackCount 4, rolls up to
    /// 3 pass.
    /// </summary>
    public bool CanGoAhead(int dice)
    {
        if (dice==0) return false;
        if (_hasWon) return false;
        if (this._isOnWinningTrack && dice > 7 - _winningTrackCount) return false;
        if (!_isActive && dice == 6 && LudoManager._PlayerModels[LudoManager._currentPlayerIndex].Color==_color) return true;
        if (_isActive && dice <= 6 && LudoManager._PlayerModels[LudoManager._currentPlayerIndex].Color == _color) return true;
        if (_isActive && !_isOnWinningTrack && LudoManager._PlayerModels[LudoManager._currentPlayerIndex].Color == _color) return true;
        if (_isOnWinningTrack && dice<=7-_winningTrackCount && LudoManager._PlayerModels[LudoManager._currentPlayerIndex].Color == _color) return true;
        return false;
    }

    /// <summary>
    /// Also stops the token from taking clicks. Activate skips won tokens, so this token is not
    /// made clickable again.
    /// </summary>
    private void Won()
    {
        _hasWon = true;
        _isActive = false;
        gameObject.GetComponent<Image>().raycastTarget = false;
    }


    #region PROPERTIES
    public bool IsActive
    {
        get { return _isActive; }
        set { _isActive = value; }
    }

    public bool HasWon()
    {
        return _hasWon;
    }

    #endregion

    #region ENUMERATORS

    /// <summary>
    /// Moves at 15 units per second, because the step is scaled by Time.deltaTime.
    /// </summary>
    IEnumerator MovePlayerToInitialPosition()
    {
        PlaySound();
        float stepOffset = .001f;
        while (Vector3.Distance(transform.position, _initialPosition) > stepOffset)
        {
            float step = _movementSpeed * Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, _initialPosition, step);
            
            yield return null;
        }
        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// Handles two cases. Leaving home on a 6 lands the token on its colour's start cell and
    /// activates it; otherwise the token steps forward dice cells. Each cell move loops per frame
    /// with MoveTowards, which does not overshoot, so each loop ends once the token is within 0.001
    /// of the cell.
    /// </summary>
    IEnumerator MovePlayer(int dice)
    {
        
        Debug.Log("Dice Number == " + dice + _isActive);
        Debug.Log("Current Player == " + LudoManager._currentPlayerIndex);
        Debug.Log("Clicked Color == " + _color);
        Debug.Log("Current Player name == " + LudoManager._PlayerModels[LudoManager._currentPlayerIndex].Name);
        Debug.Log("Current Player Color == " +  LudoManager._PlayerModels[LudoManager._currentPlayerIndex].Color);
        
        if (!_isActive && dice == 6 && LudoManager._PlayerModels[LudoManager._currentPlayerIndex].Color == _color)
        {
            var target = LudoGame.getStartLocation(_color);
            Debug.Log("Color == " + _color);
            PlaySound();
            float stepOffset = .001f;
            while (Vector3.Distance(transform.position, target.transform.position) > stepOffset)
            {
                // This step is a fixed 15 units per frame and is not scaled by frame time.
                float step = _movementSpeed;
                transform.position = Vector3.MoveTowards(transform.position, target.transform.position, step);
                yield return null;
            } 
            _currentPosition = target;
            yield return new WaitForSeconds(_movementDelay);
            _isActive = true;
            PlayerController.TurnCompleted();
            _image.color = Color.yellow;

        }
        else if((_isOnWinningTrack && dice <= 7 - _winningTrackCount) || (!_isOnWinningTrack && LudoManager._PlayerModels[LudoManager._currentPlayerIndex].Color == _color))
        {
            // The token is taken off the map before moving and added back afterwards, so the map
            // does not hold it at the cell it is leaving.
            PlayerController.RemovePlayerFromMap(this);
            Debug.Log("Dice if < 6 == " + dice);
            for (int i = 0; i < dice; i++)
            {
                // This is a post-increment, so the test sees the old value. Steps 1 to 50 stay on
                // the main track, and the 51st step reaches the else branch with _trackCount at
                // 51.
                if (_trackCount++ < 50)
                {
                    var target = LudoGame.getNextLocation(_currentPosition);
                    PlaySound();
                    float stepOffset = .001f;
                    while (Vector3.Distance(transform.position, target.transform.position) > stepOffset)
                    {
                        float step = _movementSpeed;
                        transform.position = Vector3.MoveTowards(transform.position, target.transform.position, step);
                        yield return null;
                    }
                    
                    _currentPosition = target;
                }
                else
                {
                    // _trackCount is at least 51 here, so the second test always holds and
                    // ShouldGoInWinTrack alone decides. Setting -1 keeps GetMapIndex consistent:
                    // for yellow (offset 8) it gives 7, the cell 51 steps past the start. The next
                    // step brings the count back to 0 for a new lap.
                    if(!PlayerController.ShouldGoInWinTrack() && _trackCount >= 49)
                    {
                        _winningTrackCount = 0;
                        _isOnWinningTrack = false;
                        _trackCount = -1;
                        var target = LudoGame.getNextLocation(_currentPosition);
                        PlaySound();
                        float stepOffset = .001f;
                        while (Vector3.Distance(transform.position, target.transform.position) > stepOffset)
                        {
                            float step = _movementSpeed;
                            transform.position = Vector3.MoveTowards(transform.position, target.transform.position, step);
                            yield return null;
                        }
                        _currentPosition = target;
                        yield return new WaitForSeconds(_movementDelay);
                    }
                    else
                    {
                        // Entering the column adds 1 here and 1 more below, so one entry step
                        // yields 2.
                        _winningTrackCount++;
                        if (!_isOnWinningTrack)
                        {
                            Debug.Log("Winning track");
                            _isOnWinningTrack = true;
                            // The first move into the column jumps to the colour's home-column
                            // cell from LudoGame instead of the next track cell.
                            var target = LudoGame.getWinningLocation(_color);
                            PlaySound();
                            float stepOffset = .001f;
                            while (Vector3.Distance(transform.position, target.transform.position) > stepOffset)
                            {
                                float step = _movementSpeed;
                                transform.position = Vector3.MoveTowards(transform.position, target.transform.position, step);
                                yield return null;
                            }
                            _currentPosition = target;
                            yield return new WaitForSeconds(_movementDelay);
                            _winningTrackCount++;
                        }
                        else
                        {
                            Debug.Log("On Winning track");
                            // Later steps follow the home-column list, and the loop stops once the
                            // count reaches 7.
                            var target = LudoGame.getNextWinningLocation(_currentPosition);
                            PlaySound();
                            float stepOffset = .001f;
                            while (Vector3.Distance(transform.position, target.transform.position) > stepOffset)
                            {
                                float step = _movementSpeed;
                                transform.position = Vector3.MoveTowards(transform.position, target.transform.position, step);
                                yield return null;
                            }
                            _currentPosition = target;
                            yield return new WaitForSeconds(_movementDelay);
                        }

                        bool finished = false;
                        Debug.Log("winning track count ? " + _winningTrackCount);
                        // Reaching exactly 7 finishes the token. GotiDone is reported, clicks are
                        // disabled, and the break drops any remaining steps of this roll.
                        if (_winningTrackCount == 7)
                        {
                            Complete();
                            finished = true;
                            Won();
                        }

                        if (finished) break;
                    }
                }
            }
            // Refreshed before TryKill and AddPlayerOnMap are called with this token. Tokens in
            // the home column skip both calls, so they neither capture nor get added to the map.
            _currentMapIndex = GetMapIndex();
            Debug.Log("currently at (before adding to map): " + _currentMapIndex);
            if (!_isOnWinningTrack){
                PlayerController.TryKill(this);
                PlayerController.AddPlayerOnMap(this);
            }
            // Runs once after the whole roll, including a roll that finishes the token.
            PlayerController.TurnCompleted();
            _image.color = Color.yellow;
        }
    }
    #endregion
    #region OTHERS

    /// <summary>
    /// Any unfinished token becomes clickable, but only one that PlayerController.IsPlayable
    /// accepts is highlighted and counted in LudoManager.activeGoties. activeGoti ends up as the
    /// last playable token activated.
    /// </summary>
    public void Activate()
    {
        if (!_hasWon)
        {
            gameObject.GetComponent<Image>().raycastTarget = true;
            if (PlayerController.IsPlayable(this))
            {
                _highlighter.TurnOn();
                Debug.Log("Goti is now active");
                LudoManager.activeGoti = this;
                LudoManager.activeGoties++;

            }
        }

    }

    /// <summary>
    /// Guarded by _image, which Start sets, so a call before Start does nothing.
    /// </summary>
    public void Deactivate()
    {
        if (_image!=null)
        {
            _highlighter.TurnOff();
            gameObject.GetComponent<Image>().raycastTarget = false;
        }
    }

    public bool IsInMyGroup(Goti goti)
    {
        return goti._color == this._color;
    }

    /// <summary>
    /// Converts the token's own step count into a shared board index. Example: blue's offset is 21,
    /// so _trackCount 40 gives (40 + 21) % 52 = 9.
    /// </summary>
    public  int GetMapIndex()
    {
        Debug.Log(_color + " Offset " + LudoGame.StartOffsets[_color]);
        Debug.Log(_color + " Track Count " + _trackCount);
        int ind = (this._trackCount + LudoGame.StartOffsets[this._color]) % 52;
        Debug.Log(_color + " MapIndex " + ind);
        return ind;
    }

    void Complete()
    {
        Debug.Log("Yes. Completed!");
        PlayerController.GotiDone();
    }

    #endregion



}
