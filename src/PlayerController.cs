/*
 * Runs one seat of the local game through LudoManager.Instance. A dice click disables the button,
 * waits the manager's dice delay, and starts a random or cheat roll. It shows the new face, then
 * waits for the roll to finish, and enables the button again when this seat is still current and
 * the last positive value in LudoManager.values is a 6. Goti moves report back here for map
 * squares, kills, the win track and finished gotis. AskUserSelectionFromStack stores a goti, which
 * TryPlayWithActiveGoti uses once.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    public LudoManager.Color Color;
    public Goti[] Gotis = new Goti[4];
    public Button DiceButton;
    public Text NameText;
    private Goti _selectedGoti;

    void Start()
    {
        foreach (Goti goti in Gotis)
        {
            goti.SetColor(Color);
            goti.PlayerController = this;
        }
    }

    public void ShowName(string name)
    {
        NameText.text = name;
    }

    /// <summary>
    /// Shows or hides the player's whole object, dice, name and gotis with it.
    /// </summary>
    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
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
        yield return new WaitForSeconds(LudoManager.Instance.GetDiceWaitTime());
        // The roll itself happens before the coroutine's first wait: show its face before the turn may pass.
        Coroutine roll = StartCoroutine(PlayGame.cheatActive
            ? LudoManager.Instance.RollCheatDice(PlayGame.cheatValue) : LudoManager.Instance.RollDice());
        // Read right after the roll coroutine starts, before its first wait.
        DiceButton.GetComponent<Image>().sprite = LudoManager.Instance.GetDiceSprite();
        yield return roll;
        // LudoManager.values is static and shared; trailing zeros are skipped, so [5, 6, 0, ...]
        // allows another roll.
        if (IsCurrent() && LudoManager.values.LastOrDefault(v => v > 0) == 6)
            AllowRolling();
    }

    bool IsCurrent()
    {
        // The seat is current when the manager's current player model holds this controller.
        return LudoManager._PlayerModels[LudoManager._currentPlayerIndex].PlayerController == this;
    }

    public void ActiveGotis()
    {
        foreach (Goti goti in Gotis)
            goti.Activate();
    }

    public void DeactivateGotis()
    {
        foreach (Goti goti in Gotis)
            goti.Deactivate();
    }

    public bool CanMoveAhead(int value)
    {
        return Gotis.Any(goti => goti.CanGoAhead(value));
    }

    public bool IsPlayable(Goti goti)
    {
        return LudoManager.Instance.IsPlayable(goti);
    }

    public int GetSinglePlayableDice(Goti goti)
    {
        return LudoManager.Instance.GetAvailableDice(goti);
    }

    /// <summary>
    /// The goti must be stored before the manager shows the stack choice, because the chosen value
    /// comes back through TryPlayWithActiveGoti.
    /// </summary>
    public void AskUserSelectionFromStack(Goti goti)
    {
        _selectedGoti = goti;
        LudoManager.Instance.StackSelectionRequired(this);
    }

    public bool TryPlayWithActiveGoti(int value)
    {
        // Fails when no goti is stored or it cannot move by this value, and leaves the stored goti
        // in place.
        if (_selectedGoti == null || !_selectedGoti.CanGoAhead(value))
            return false;
        Goti goti = _selectedGoti;
        _selectedGoti = null;
        goti.BeginMoving(value);
        return true;
    }

    public void TurnCompleted()
    {
        LudoManager.Instance.CheckTurn();
    }

    public void RemovePlayerFromMap(Goti goti)
    {
        LudoManager.Instance.RemovePlayerFromMap(goti.GetMapIndex(), goti);
    }

    public void AddPlayerOnMap(Goti goti)
    {
        LudoManager.Instance.AddPlayerOnMap(goti.GetMapIndex(), goti);
    }

    public void TryKill(Goti goti)
    {
        // Unlike the online seat, RepeatTurn takes no player here.
        if (LudoManager.Instance.Kill(this, goti))
            LudoManager.Instance.RepeatTurn();
    }

    public bool ShouldGoInWinTrack()
    {
        // The win track opens only after this seat has killed.
        return LudoManager.Instance.HasKilledAnyOne(this);
    }

    public void GotiDone()
    {
        LudoManager.Instance.GotiDone(this);
    }
}
