using UnityEngine;

// Skeleton: a player of the online game (issue 6 fills it in).
public class MultiplayerController : MonoBehaviour
{
    public MultiplayerGoti[] MultiplayerGoti = new MultiplayerGoti[4];

    public int GetSinglePlayableDice(MultiplayerGoti goti) { return -1; }
    public void setActivatedGotiForMultiSelection(MultiplayerGoti goti) { }
    public void RemovePlayerFromMap(MultiplayerGoti goti) { }
    public void AddPlayerOnMap(MultiplayerGoti goti) { }
    public void TryKill(MultiplayerGoti goti) { }
    public bool ShouldGoInWinTrack() { return true; }
    public void TurnCompleted() { }
    public bool IsPlayable(MultiplayerGoti goti) { return false; }
    public void GotiDone() { }
}
