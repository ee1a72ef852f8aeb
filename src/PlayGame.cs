/*
 * Holds a cheat switch and face in static fields, shared by every instance, which both
 * controllers' Roll read: when the switch is on, the chosen face, 6 by default, replaces the
 * random roll.
 */
using UnityEngine;

public class PlayGame : MonoBehaviour
{
    public static bool cheatActive = false;
    public static int cheatValue = 6;

    public void ToggleCheat()
    {
        cheatActive = !cheatActive;
        Debug.Log("Cheat " + (cheatActive ? "on" : "off"));
    }

    public void SetCheatValue(int value)
    {
        cheatValue = value;
    }
}
