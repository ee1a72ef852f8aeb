/*
 * Runs one seat of the online game, reaching the manager only through
 * MultiplayerLudoManager.Instance. A dice click disables the button, waits the manager's dice
 * delay, then rolls a random or cheat value. It enables the button again when this seat is still
 * current and the latest stacked value is a 6. Goti moves report back through here: leaving and
 * entering map squares, kills that earn a repeat turn, whether the win track is open, and finished
 * gotis. A goti is stored by setActivatedGotiForMultiSelection and used once by
 * TryPlayWithActiveGoti.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// A player of the online game, as PlayerController is one of the local game.
public class MultiplayerController : MonoBehaviour
{
    public MultiplayerLudoManager.Color Color;
    public MultiplayerGoti[] MultiplayerGoti = new MultiplayerGoti[4];
    public Button DiceButton;
    public Text NameText;
    private MultiplayerGoti _selectedGoti;

    /// <summary>
    /// Every call uses the singleton, not the manager reference wired into each goti.
    /// </summary>
    MultiplayerLudoManager Manager
    {
        get { return MultiplayerLudoManager.Instance; }
    }

    void Start()
    {
        foreach (MultiplayerGoti goti in MultiplayerGoti)
        {
            goti.SetColor(Color);
            goti.MultiplayerController = this;
        }
    }

    public void ShowName(string name)
    {
        NameText.text = name;
    }

    public void AllowRolling()
    {
        DiceButton.interactable = true;
    }

    public void StopRolling()
    {
        DiceButton.interactable = false;
    }

    // The dice button's click
    public void RollDice()
    {
        StopRolling();
        StartCoroutine(Roll());
    }

    IEnumerator Roll()
    {
        // The delay comes first, then the roll.
        yield return new WaitForSeconds(Manager.GetDiceWaitTime());
        if (PlayGame.cheatActive)
            yield return StartCoroutine(Manager.RollCheatDice(PlayGame.cheatValue));
        else
            yield return StartCoroutine(Manager.RollDice());
        // The latest value is the last positive one, which skips trailing zeros: [5, 6, 0, ...]
        // allows another roll, [6, 3, 0, ...] does not.
        if (IsCurrent() && Manager.getStackValues().LastOrDefault(v => v > 0) == 6)
            AllowRolling();
    }

    bool IsCurrent()
    {
        // The seat is current when the manager's current player model holds this controller.
        return MultiplayerLudoManager._PlayerModels[MultiplayerLudoManager._currentPlayerIndex].controller == this;
    }

    public void ActiveGotis()
    {
        foreach (MultiplayerGoti goti in MultiplayerGoti)
            goti.Activate();
    }

    public void DeactivateGotis()
    {
        foreach (MultiplayerGoti goti in MultiplayerGoti)
            goti.Deactivate();
    }

    public bool CanMoveAhead(int value)
    {
        // True if at least one of the four gotis can move by this value.
        return MultiplayerGoti.Any(goti => goti.CanGoAhead(value));
    }

    public bool IsPlayable(MultiplayerGoti goti)
    {
        return Manager.IsPlayable(goti);
    }

    public int GetSinglePlayableDice(MultiplayerGoti goti)
    {
        return Manager.GetAvailableDice(goti);
    }

    public void setActivatedGotiForMultiSelection(MultiplayerGoti goti)
    {
        _selectedGoti = goti;
    }

    /// <summary>
    /// Fails when no goti is stored or it cannot move by this value. The goti stays stored in that
    /// case.
    /// </summary>
    public bool TryPlayWithActiveGoti(int value)
    {
        if (_selectedGoti == null || !_selectedGoti.CanGoAhead(value))
            return false;
        MultiplayerGoti goti = _selectedGoti;
        // Cleared before the move starts, so the stored goti is used at most once.
        _selectedGoti = null;
        goti.BeginMoving(value);
        return true;
    }

    public void TurnCompleted()
    {
        Manager.CheckTurn();
    }

    public void RemovePlayerFromMap(MultiplayerGoti goti)
    {
        Manager.RemovePlayerFromMap(goti.GetMapIndex(), goti);
    }

    public void AddPlayerOnMap(MultiplayerGoti goti)
    {
        Manager.AddPlayerOnMap(goti.GetMapIndex(), goti);
    }

    public void TryKill(MultiplayerGoti goti)
    {
        // A successful kill hands this seat another turn.
        if (Manager.Kill(this, goti))
            Manager.RepeatTurn(this);
    }

    public bool ShouldGoInWinTrack()
    {
        // The win track opens only after this seat has killed.
        return Manager.HasKilledAnyOne(this);
    }

    public void GotiDone()
    {
        Manager.GotiDone(this);
    }
}
