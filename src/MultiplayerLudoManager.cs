using UnityEngine;

// Skeleton: the online game's manager (issue 6 fills it in).
public class MultiplayerLudoManager : MonoBehaviour
{
    public enum Color
    {
        Yellow,
        Red,
        Blue,
        Green
    }
    public static MultiplayerLudoManager Instance;
    public static int myID;
    public static MultiplayerPlayerModel[] _PlayerModels = new MultiplayerPlayerModel[4];
    public static int _currentPlayerIndex;
    public static float turnSwitched;
    public static MultiplayerGoti activeGoti;
    public static int activeGoties;

    public int[] getStackValues() { return new int[9]; }
    public void PlayActiveGotiModel(int value) { }
    public int GetAvailableDice(MultiplayerGoti goti) { return -1; }
    public void GetAvailableDice(MultiplayerGoti goti, string dice) { }
    public void activeCurrentPlayer(int seat) { }
    public void StackServerDice(int value) { }
}

public class MultiplayerPlayerModel
{
    public MultiplayerController controller;
    public string name;
    public MultiplayerLudoManager.Color color;
}
