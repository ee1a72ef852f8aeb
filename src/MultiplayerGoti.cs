/*
 * Drives one Ludo token in a networked game. A click on its button asks the controller which dice
 * value it may use, then either opens a two-value picker or starts MovePlayer, which sends a CGOTI
 * message through Client and steps the token square by square. Moves announced from the network
 * are replayed through MovePlayerServer, which skips the current-player color check. Both paths
 * share _trackCount (steps taken on the main track) and _winningTrackCount (steps toward home),
 * which CanGoAhead and GetMapIndex read. Both end by updating the controller's board map and
 * trying captures, and Kill resets the counters and slides the token back to where it stood when
 * Start ran.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerGoti : MonoBehaviour
{
    /// <summary>
    /// The token whose stack picker was opened most recently, shared by all tokens so that the next
    /// click on any of them can close that picker and turn off its highlight.
    /// </summary>
    public static MultiplayerGoti lastSelected = null;
    private static readonly UnityEngine.Object myObj = new UnityEngine.Object();
    private MultiplayerLudoManager.Color _color;
    public MultiplayerLudoManager MultiplayerLudoManager;
    private float _movementSpeed = 15f;
    private bool _hasWon = false;
    private bool _isOnWinningTrack = false;
    private int _trackCount = 0;
    private int _winningTrackCount = 0;

    private int _currentMapIndex = 0;
    private bool _isActive = false;

    /// <summary>
    /// Every instance overwrites this in Start, so it refers to whichever token started last.
    /// </summary>
    public static MultiplayerGoti Instance;

    /// <summary>
    /// Looks the component up on every access; Start adds the AudioSource before this property is
    /// first used.
    /// </summary>
    private AudioSource AudioSource
    {
        get
        {
            return GetComponent<AudioSource>();
        }
    }

    /// <summary>
    /// Captured in Start; Kill slides the token back to this point.
    /// </summary>
    private Vector3 _initialPosition;
    /// <summary>
    /// The board square the token occupies, used as the key for getNextLocation and for the
    /// sidesforStacks lookup. Init replaces it with a fresh empty GameObject, which matches no
    /// board square.
    /// </summary>
    private GameObject _currentPosition;
    /// <summary>
    /// Pause after each step; with 0 the coroutine still yields once per step.
    /// </summary>
    private float _movementDelay = 0;

    public AudioClip AudioClip, gotiDOneAudio;
    public AudioSource gotiDonesound;
    private Image _image;
    public Image _stackSelectionImage;
    public Image _stackSelectionPanel;
    public Text[] _stackSelectionNumbers;

    public MultiplayerController MultiplayerController;
    /// <summary>
    /// Position of this token in the controller's MultiplayerGoti array, sent in the CGOTI message.
    /// OnClick assigns it, and IndexOf gives -1 when the token is absent from that array.
    /// </summary>
    private int index;
    private Highlighter _highlighter;
    private bool locked;
    public void SetColor(MultiplayerLudoManager.Color color)
    {
        this._color = color;
    }
    /// <summary>
    /// AddComponent must run before the AudioSource property is used, because the property only
    /// finds an existing component.
    /// </summary>
    void Start()
    {
        this.Init();
        Instance = this;
        this.gameObject.GetComponent<Button>().onClick.AddListener(OnClick);
        this._initialPosition = this.gameObject.transform.position;

        this.gameObject.AddComponent<AudioSource>();
        this.AudioSource.clip = this.AudioClip;
        this.AudioSource.playOnAwake = false;
        this._image = this.GetComponent<Image>();
        _highlighter = GetComponent<Highlighter>();
    }

    /// <summary>
    /// Resets the counters to the not-yet-entered state; Kill calls it before sending the token
    /// home.
    /// </summary>
    void Init()
    {
        this._trackCount = 0;
        this._winningTrackCount = 0;
        this._isActive = false;
        this._isOnWinningTrack = false;
        this._currentPosition = new GameObject();
    }

    /// <summary>
    /// GetSinglePlayableDice returns either a playable dice value or one of the sentinels
    /// CanNotMove or MultipleValuesAvailable, and each outcome takes a different branch.
    /// </summary>
    void OnClick()
    {
        index = System.Array.IndexOf(MultiplayerController.MultiplayerGoti, this);
        int dice = MultiplayerController.GetSinglePlayableDice(this);
        Debug.Log("On Click MultiplayerGoti :" + dice);
        // The tint is applied before the dice check, so it stays cyan even when the token cannot
        // move; MovePlayer sets it back to yellow when the move finishes.
        _image.color = Color.cyan;
        if (lastSelected != null)
        {
            lastSelected._stackSelectionPanel.gameObject.SetActive(false);
            lastSelected._highlighter.TurnOff();
        }
        if (dice == MultiplayerLudoManager.CanNotMove)
        {
            return;
        }
        else if (dice == MultiplayerLudoManager.MultipleValuesAvailable)
        {
            // Centres the picker on the token, then lifts it 0.2 world units.
            _stackSelectionPanel.gameObject.transform.position = this.transform.position;
            _stackSelectionPanel.gameObject.transform.position = new Vector3(_stackSelectionPanel.gameObject.transform.position.x, _stackSelectionPanel.gameObject.transform.position.y + 0.2f, _stackSelectionPanel.gameObject.transform.position.z);
            _highlighter.TurnOff();
            // Collapses the rolled stack to its distinct values in order of first appearance,
            // written over the front of the array. For example, 6,6,0,… gives 6,0,… and takes the
            // single-value path. A stack of 6,3,0,… gives 6,3,0,… and opens the picker.
            int[] stackValues = new int[9];
            MultiplayerLudoManager.getStackValues().CopyTo(stackValues, 0);
            var stacks = stackValues.GroupBy(v => v);
            int count = 0;
            foreach (IGrouping<int, int> group in stacks)
            {
                stackValues[count] = group.Key;
                count++;
            }
            // A nonzero second entry means at least two different values can be chosen.
            if (stackValues[1] != 0)
            {
                bool left = false, right = false;
                // Board squares tagged 1 push the picker image 15 units right, and squares tagged
                // 3 push it 15 units left; any other square leaves it centred.
                foreach (KeyValuePair<GameObject, int> item in MultiplayerLudoGame.sidesforStacks)
                {
                    if (item.Value == 1 && item.Key == _currentPosition)
                    {
                        right = true;
                    }
                    if (item.Value == 3 && item.Key == _currentPosition)
                    {
                        left = true;
                    }
                }
                if(right==true)
                {
                    _stackSelectionImage.gameObject.transform.localPosition=new Vector3(15f,
                        _stackSelectionImage.gameObject.transform.localPosition.y,_stackSelectionImage.gameObject.transform.localPosition.z);
                }
                else if (left == true)
                {
                    _stackSelectionImage.gameObject.transform.localPosition = new Vector3(-15f,
                        _stackSelectionImage.gameObject.transform.localPosition.y, _stackSelectionImage.gameObject.transform.localPosition.z);
                }
                else
                {
                    _stackSelectionImage.gameObject.transform.localPosition = new Vector3(0f,
                        _stackSelectionImage.gameObject.transform.localPosition.y, _stackSelectionImage.gameObject.transform.localPosition.z);
                }
                // Records this token so that the next click on any token closes this picker first.
                lastSelected = this;
                _stackSelectionPanel.gameObject.SetActive(true);
                _stackSelectionImage.gameObject.SetActive(true);
                _stackSelectionNumbers[0].text = stackValues[0].ToString();
                _stackSelectionNumbers[1].text = stackValues[1].ToString();
                // Registers this token with the controller for the pending choice between the two
                // shown values.
                MultiplayerController.setActivatedGotiForMultiSelection(this);
                return;
            }
            else
            {
                // Only one distinct value remains, so it is played at once instead of opening the
                // picker.
                MultiplayerController.setActivatedGotiForMultiSelection(this);
                MultiplayerLudoManager.PlayActiveGotiModel(stackValues[0]);
            }
        }
        else
        {
            BeginMoving(dice);
        }
    }
    /// <summary>
    /// Hides the picker before moving so that a second choice cannot be made while the coroutine
    /// runs.
    /// </summary>
    public void BeginMoving(int dice)
    {
        Debug.Log("movement started " + dice);
        this._stackSelectionImage.gameObject.SetActive(false);
        this._stackSelectionPanel.gameObject.SetActive(false);
        StartCoroutine(MovePlayer(dice));

    }

    /// <summary>
    /// A token with _trackCount 0 cannot be sent home. This covers tokens still at home and tokens
    /// that have just entered their start square, because entering with a 6 leaves the counter at
    /// 0.
    /// </summary>
    public void Kill()
    {
        if (this._trackCount == 0)
        {
            return;
        }

        this.Init();
        StartCoroutine(MovePlayerToInitialPosition());
    }

    private void PlaySound()
    {
        this.AudioSource.PlayOneShot(this.AudioClip);
    }
    private void PlayGotiDoneSound()
    {
        this.gotiDonesound.PlayOneShot(this.gotiDOneAudio);
    }

    /// <summary>
    /// Decides whether a token may use a dice value. On the winning track it needs an exact fit:
    /// with _winningTrackCount 3 only values up to 4 pass. At home, only a 6 passes. On the main
    /// track, values 1 to 6 pass.
    /// </summary>
    public bool CanGoAhead(int dice)
    {
        if (dice == 0)
        {
            return false;
        }

        if (_hasWon)
        {
            return false;
        }

        if (this._isOnWinningTrack && dice > 7 - _winningTrackCount)
        {
            return false;
        }

        if (this._isOnWinningTrack && dice <= 7 - _winningTrackCount)
        {
            return true;
        }

        if (!this._isActive && dice == 6)
        {
            return true;
        }

        if (this._isActive && dice <= 6)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Disabling raycastTarget stops the finished token from receiving further clicks.
    /// </summary>
    void Won()
    {
        this._hasWon = true;
        this._isActive = false;
        this.gameObject.GetComponent<Image>().raycastTarget = false;
    }

    public bool IsActive
    {
        get
        {
            return this._isActive;
        }
        set
        {
            this._isActive = value;
        }
    }

    public bool HasWon()
    {
        return this._hasWon;
    }

    /// <summary>
    /// Uses Time.deltaTime, so the token slides at 15 units per second, unlike the move coroutines,
    /// which step per frame.
    /// </summary>
    IEnumerator MovePlayerToInitialPosition()
    {
        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            PlaySound();
        }
        
        while (Vector3.Distance(transform.position, _initialPosition) > 0.001f)
        {
            var step = _movementSpeed * Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, _initialPosition, step);
            yield return null;
        }

        yield return new WaitForSeconds(0.2f);
    }
    /// <summary>
    /// Local move: it sends the move to the server first, then animates it, then hands the turn
    /// back to the controller after a 0.7 second pause.
    /// </summary>
    IEnumerator MovePlayer(int dice)
    {

        Client client = FindObjectOfType<Client>();
        // The message fields are separated by pipes, in this order: dice, current player index,
        // color name, and array index.
        client.send("CGOTI|"+dice+"|"+MultiplayerLudoManager._currentPlayerIndex+"|"+_color+"|"+index);


        // Entering the board needs a 6, a token still at home, and the current player's color
        // matching this token.
        if (!this._isActive && dice == 6 && MultiplayerLudoManager._PlayerModels[MultiplayerLudoManager._currentPlayerIndex].color == _color)
        {
            GameObject target = MultiplayerLudoGame.getStartLocation(this._color);
            Debug.Log("Color == " + this._color);
            if (PlayerPrefs.GetInt("Sound") == 1)
            {
                PlaySound();
            }

            while (Vector3.Distance(transform.position, target.transform.position) > 0.001f)
            {
                // The step is not scaled by time, so the token moves up to 15 units per frame.
                var step = _movementSpeed;
                transform.position = Vector3.MoveTowards(transform.position, target.transform.position, step);
                yield return null;
            }
            this._currentPosition = target;

            yield return new WaitForSeconds(_movementDelay);
            this._isActive = true;
        }
        else if ((this._isOnWinningTrack && dice <= 7 - _winningTrackCount) || (!_isOnWinningTrack && MultiplayerLudoManager._PlayerModels[MultiplayerLudoManager._currentPlayerIndex].color == _color))
        {
            // The token leaves the board map while it moves and is re-added at the end, so it does
            // not sit under its old index while passing other squares.
            this.MultiplayerController.RemovePlayerFromMap(this);

            Debug.Log("Dice if < 6 == " + dice);

            int i = 0;
            while (i < dice)
            {
                this._trackCount++;
                // Squares 1 to 50 of the main track are walked with getNextLocation.
                if (_trackCount <= 50)
                {
                    GameObject target = MultiplayerLudoGame.getNextLocation(_currentPosition);
                    if (PlayerPrefs.GetInt("Sound") == 1)
                    {
                        PlaySound();
                    }
                    // This loop has no yield, so the token reaches each main-track square within
                    // the same frame.
                    while (Vector3.Distance(transform.position, target.transform.position) > 0.001f)
                    {
                        var step = _movementSpeed;
                        transform.position = Vector3.MoveTowards(transform.position, target.transform.position, step);
                    }
                    this._currentPosition = target;

                    yield return new WaitForSeconds(_movementDelay);
                }
                else if (!MultiplayerController.ShouldGoInWinTrack() && _trackCount >= 49)
                {
                    this._winningTrackCount = 0;
                    this._isOnWinningTrack = false;
                    this._trackCount = -1;

                    GameObject target = MultiplayerLudoGame.getNextLocation(_currentPosition);
                    if (PlayerPrefs.GetInt("Sound") == 1)
                    {
                        PlaySound();
                    }
                    while (Vector3.Distance(transform.position, target.transform.position) > 0.001f)
                    {
                        var step = _movementSpeed;
                        transform.position = Vector3.MoveTowards(transform.position, target.transform.position, step);
                        yield return null;
                    }
                    this._currentPosition = target;

                    yield return new WaitForSeconds(_movementDelay);
                }
                else
                {
                    // Entering the winning track adds 2 to _winningTrackCount, here and again
                    // after the move, and each later step adds 1. The token finishes on reaching
                    // 7, which matches the 7 - _winningTrackCount limit in CanGoAhead.
                    _winningTrackCount++;
                    if (!this._isOnWinningTrack)
                    {
                        Debug.Log("Winning track");
                        this._isOnWinningTrack = true;

                        GameObject target = MultiplayerLudoGame.getWinningLocation(this._color);
                        if (PlayerPrefs.GetInt("Sound") == 1)
                        {
                            PlaySound();
                        }
                        while (Vector3.Distance(transform.position, target.transform.position) > 0.001f)
                        {
                            var step = _movementSpeed;
                            transform.position = Vector3.MoveTowards(transform.position, target.transform.position, step);
                            yield return null;
                        }
                        this._currentPosition = target;

                        yield return new WaitForSeconds(_movementDelay);
                        _winningTrackCount++;
                    }
                    else
                    {
                        Debug.Log("On Winning track");

                        GameObject target = MultiplayerLudoGame.getNextWinningLocation(this._currentPosition);
                        if (PlayerPrefs.GetInt("Sound") == 1)
                        {
                            PlaySound();
                        }
                        while (Vector3.Distance(transform.position, target.transform.position) > 0.001f)
                        {
                            var step = _movementSpeed;
                            transform.position = Vector3.MoveTowards(transform.position, target.transform.position, step);
                            yield return null;
                        }
                        this._currentPosition = target;

                        yield return new WaitForSeconds(_movementDelay);

                    }

                    bool finished = false;
                    Debug.Log("winning track count ? " + _winningTrackCount);
                    // Completion stops the loop even if dice steps remain.
                    if (this._winningTrackCount == 7)
                    {
                        this.Complete();
                        this._hasWon = true;

                        if (PlayerPrefs.GetInt("Sound") == 1)
                        {
                            PlayGotiDoneSound();
                        }

                        finished = true;
                    }
                    if (finished)
                    {
                        break;
                    }
                }
                i++;
            }
            // Recomputed after the walk so that TryKill and AddPlayerOnMap see the landing square.
            _currentMapIndex = GetMapIndex();
            Debug.Log("currently at (before adding to map): " + _currentMapIndex);
            // Only tokens still on the shared track can capture or be captured.
            if (!_isOnWinningTrack)
            {
                MultiplayerController.TryKill(this);
                MultiplayerController.AddPlayerOnMap(this);
            }
        }
        // Gives the last animation time to settle before the controller passes the turn.
        yield return new WaitForSeconds(.7f);
        this.MultiplayerController.TurnCompleted();
        this._image.color = Color.yellow;
    }
    /// <summary>
    /// Replays a move received from the network. It takes the color from the message instead of
    /// from SetColor, and it ends by asking the manager for the next dice instead of calling
    /// TurnCompleted.
    /// </summary>
    public IEnumerator MovePlayerServer(int dice, string gotiTag, string color)
    {
        // turnSwitched is shared and grows by 0.75 with each replay, so successive replays wait
        // longer and longer.
        MultiplayerLudoManager.turnSwitched += .75f;

        yield return new WaitForSeconds(MultiplayerLudoManager.turnSwitched);

        // Only these four names change the color; any other string keeps the previous _color.
        switch (color)
        {
            case "Yellow":
                _color = MultiplayerLudoManager.Color.Yellow;
                break;
            case "Red":
                _color = MultiplayerLudoManager.Color.Red;
                break;
            case "Green":
                _color = MultiplayerLudoManager.Color.Green;
                break;
            case "Blue":
                _color = MultiplayerLudoManager.Color.Blue;
                break;
        }

        GameObject newPosition=null;
        Debug.Log("Dice Number == " + dice + this._isActive);
        Debug.Log("Current Player == " + MultiplayerLudoManager._currentPlayerIndex);
        Debug.Log("Clicked Color == " + this._color);
        Debug.Log("Current Player name == " + MultiplayerLudoManager._PlayerModels[MultiplayerLudoManager._currentPlayerIndex].name);
        Debug.Log("Current Player Color == " + MultiplayerLudoManager._PlayerModels[MultiplayerLudoManager._currentPlayerIndex].color);
        // Unlike MovePlayer, this path does not compare the token's color with the current player.
        if (!this._isActive && dice == 6)
        {
            GameObject target = MultiplayerLudoGame.getStartLocation(this._color);
            newPosition = target;
            Debug.Log("Color == " + this._color);
            if (PlayerPrefs.GetInt("Sound") == 1)
            {
                PlaySound();
            }
            while (Vector3.Distance(transform.position, target.transform.position) > 0.001f)
            {
                var step = _movementSpeed;
                transform.position = Vector3.MoveTowards(transform.position, target.transform.position, step);
                yield return null;
            }
            this._currentPosition = target;

            yield return new WaitForSeconds(_movementDelay);
            this._isActive = true;
        }
        else if ((this._isOnWinningTrack && dice <= 7 - _winningTrackCount) || (!_isOnWinningTrack))
        {
            this.MultiplayerController.RemovePlayerFromMap(this);

            Debug.Log("Dice if < 6 == " + dice);

            int i = 0;
            while (i < dice)
            {
                Debug.LogWarning("Step " + i);
                this._trackCount++;
                if (_trackCount <= 50)
                {
                    Debug.LogWarning("Track Count " + _trackCount);
                    if (PlayerPrefs.GetInt("Sound") == 1)
                    {
                        PlaySound();
                    }
                    GameObject target = MultiplayerLudoGame.getNextLocation(_currentPosition);
                    newPosition = target;
                    var step = _movementSpeed;
                    // Each step makes a single MoveTowards call of at most 15 units, and
                    // _currentPosition is set to the target regardless of how far the token
                    // actually moved.
                    transform.position = Vector3.MoveTowards(transform.position, target.transform.position, step);
                    yield return null;

                    this._currentPosition = target;

                    yield return new WaitForSeconds(_movementDelay);
                }
                else if (!MultiplayerController.ShouldGoInWinTrack() && _trackCount >= 49)
                {
                    Debug.Log("Track Count " + _trackCount);
                    this._winningTrackCount = 0;
                    this._isOnWinningTrack = false;
                    this._trackCount = -1;

                    GameObject target = MultiplayerLudoGame.getNextLocation(_currentPosition);
                    newPosition = target;
                    if (PlayerPrefs.GetInt("Sound") == 1)
                    {
                        PlaySound();
                    }
                    var step = _movementSpeed;
                    transform.position = Vector3.MoveTowards(transform.position, target.transform.position, step);
                    yield return null;
                    this._currentPosition = target;

                    yield return new WaitForSeconds(_movementDelay);
                }
                else
                {
                    _winningTrackCount++;
                    if (!this._isOnWinningTrack)
                    {
                        Debug.Log("Winning track");
                        this._isOnWinningTrack = true;

                        GameObject target = MultiplayerLudoGame.getWinningLocation(this._color);
                        if (PlayerPrefs.GetInt("Sound") == 1)
                        {
                            PlaySound();
                        }
                        var step = _movementSpeed;
                        transform.position = Vector3.MoveTowards(transform.position, target.transform.position, step);
                        yield return null;
                        this._currentPosition = target;

                        yield return new WaitForSeconds(_movementDelay);
                        _winningTrackCount++;
                    }
                    else
                    {
                        Debug.Log("On Winning track");

                        GameObject target = MultiplayerLudoGame.getNextWinningLocation(this._currentPosition);
                        if (PlayerPrefs.GetInt("Sound") == 1)
                        {
                            PlaySound();
                        }
                        var step = _movementSpeed;
                        transform.position = Vector3.MoveTowards(transform.position, target.transform.position, step);
                        yield return null;
                        this._currentPosition = target;

                        yield return new WaitForSeconds(_movementDelay);

                    }

                    bool finished = false;
                    Debug.Log("winning track count ? " + _winningTrackCount);
                    if (this._winningTrackCount == 7)
                    {
                        this.Complete();
                        this._hasWon = true;

                        if (PlayerPrefs.GetInt("Sound") == 1)
                        {
                            PlayGotiDoneSound();
                        }
                        finished = true;
                    }
                    if (finished)
                    {
                        break;
                    }
                }
                i++;
            }
            _currentMapIndex = GetMapIndex();
            Debug.Log("currently at (before adding to map): " + _currentMapIndex);
            if (!_isOnWinningTrack)
            {

                MultiplayerController.TryKill(this);
                MultiplayerController.AddPlayerOnMap(this);
            }
            yield return null; 
        }
            // Passes the dice value as text to the manager, which continues the remote turn from
            // here.
            this.MultiplayerLudoManager.GetAvailableDice(this,dice.ToString());
        locked=true;
        
        
    }


    /// <summary>
    /// Finished tokens are never re-enabled. Clicks are enabled before the playability check, but
    /// only playable tokens are highlighted and counted in activeGoties, with the last of them
    /// stored as activeGoti.
    /// </summary>
    public void Activate()
    {
        if (_hasWon)
        {
            return;
        }
        this._image.raycastTarget = true;
        this.gameObject.GetComponentInChildren<Image>().raycastTarget = true;

        if (this.MultiplayerController.IsPlayable(this))
        {
            _highlighter.TurnOn();
            Debug.Log("Goti is now active");
            MultiplayerLudoManager.activeGoti = this;
            MultiplayerLudoManager.activeGoties++;
        }
    }

    /// <summary>
    /// _image is assigned in Start, so the null check skips tokens that have not started yet.
    /// </summary>
    public void Deactivate()
    {
        if (this._image != null)
        {
            _highlighter.TurnOff();
            this._image.raycastTarget = false;
            this.gameObject.GetComponentInChildren<Image>().raycastTarget = false;
        }
    }

    /// <summary>
    /// Tokens are grouped by color alone.
    /// </summary>
    public bool IsInMyGroup(MultiplayerGoti MultiplayerGoti)
    {
        return MultiplayerGoti._color == this._color;
    }

    /// <summary>
    /// Converts track progress to a position on the 52-square ring. With a start offset of 13 and
    /// _trackCount 45, (45 + 13) % 52 = 6.
    /// </summary>
    public int GetMapIndex()
    {
        return (this._trackCount + MultiplayerLudoGame.StartOffsets[this._color]) % 52;
    }

    /// <summary>
    /// Tells the controller that one more token has reached home; MovePlayer sets _hasWon right
    /// after this call.
    /// </summary>
    void Complete()
    {
        Debug.Log("Yes. Completed!");
        this.MultiplayerController.GotiDone();
    }
}
