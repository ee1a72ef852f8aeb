// Scene 2, the local game: the board, LudoManager, RPC_Network, the four players (Yellow, Green, Red, Blue) each
// with a dice button, a name and four gotis, the stack buttons, the stack selection, the cheat and the winning screen.
// The canvas is scaled so that one board square (LudoGame's 37.8) is one world unit, centred on the board.
using System;
using UnityEngine;
using UnityEngine.UI;

static class LocalScene
{
    const float Square = 37.8f;
    static readonly string[] Colors = { "Yellow", "Green", "Red", "Blue" };
    // Each colour's yard, as a direction from the centre: Yellow bottom left, Green bottom right, Red top right, Blue top left.
    static readonly int[] YardX = { -1, 1, 1, -1 }, YardY = { -1, -1, 1, 1 };

    public static void Build()
    {
        var canvas = Ui.Obj("Canvas", null);
        canvas.transform.localScale = Vector3.one * (1 / Square);
        Ui.Add<RPC_Network>("RPC_Network", null);

        // LudoGame walks its 52 squares from MapNode; its first square lies 1 right and 2 down of the centre.
        var game = Ui.Add<LudoGame>("LudoGame", canvas);
        game.MapContainer = Ui.Obj("MapContainer", canvas);
        game.MapNode = Ui.Image("MapNode", game.MapContainer).gameObject;
        game.MapNode.transform.localPosition = At(1, -2);

        var sprites = new Sprite[6];
        for (int n = 0; n < 6; n++) sprites[n] = new Sprite { name = "dice" + (n + 1) };
        var manager = Ui.Add<LudoManager>("LudoManager", canvas);
        manager.DiceSprites = sprites;
        var stacks = Ui.Obj("Stacks", canvas);
        for (int i = 0; i < manager.StackButtons.Length; i++)
        {
            int index = i;
            manager.StackButtons[i] = Ui.Button("Stack" + (i + 1), stacks, () => manager.PlayActivePlayerModel(index));
            manager.StackButtons[i].transform.localPosition = At(8, 6 - i);
            manager.HighlighterImages[i] = Ui.Image("StackGlow" + (i + 1), manager.StackButtons[i].gameObject);
        }

        // The stack selection that a goti opens when two different values are playable.
        var panel = Ui.Image("StackSelection", canvas);
        panel.gameObject.SetActive(false);
        var choice = Ui.Image("StackSelectionImage", panel.gameObject);
        var numbers = new Text[2];
        for (int i = 0; i < 2; i++)
        {
            var button = Ui.Button("StackChoice" + (i + 1), choice.gameObject, null);
            var number = numbers[i] = Ui.Text("StackNumber" + (i + 1), button.gameObject);
            button.onClick.AddListener(() => manager.PlayActivePlayerModel(number));
        }

        for (int c = 0; c < 4; c++)
            manager.Players[c] = Player(c, canvas, panel, choice, numbers);

        var win = manager.WinningScreen = Ui.Obj("WinningScreen", canvas);
        for (int i = 0; i < 4; i++)
        {
            manager.WinnersOnWinningScreen[i] = Ui.Obj("Medal" + (i + 1), win, false);
            var row = manager.WinnersOnWinningScreentext[i] = Ui.Obj("Winner" + (i + 1), win, false);
            Ui.Text("Winner" + (i + 1) + "Name", row).gameObject.tag = "Name";
        }
        Ui.Button("HomeButton", win, () => GameSetup.instance.Play1VS1(1));

        var cheat = Ui.Add<PlayGame>("Cheat", canvas);
        Ui.Button("CheatButton", cheat.gameObject, cheat.ToggleCheat);
        for (int n = 1; n <= 6; n++)
        {
            int face = n;
            Ui.Button("Cheat" + n, cheat.gameObject, () => cheat.SetCheatValue(face)).GetComponent<Image>().sprite = sprites[n - 1];
        }
    }

    // A player: his controller, dice button, name and four gotis at home in his yard.
    static GameObject Player(int c, GameObject canvas, Image panel, Image choice, Text[] numbers)
    {
        var pc = Ui.Add<PlayerController>(Colors[c], canvas);
        pc.Color = Enum.Parse<LudoManager.Color>(Colors[c]);
        pc.DiceButton = Ui.Button(Colors[c] + "Dice", pc.gameObject, pc.RollDice);
        pc.DiceButton.transform.localPosition = At(YardX[c] * 7, YardY[c] * 7);
        pc.NameText = Ui.Text(Colors[c] + "Name", pc.gameObject);
        for (int k = 0; k < 4; k++)
        {
            // Goti.Start adds its own click listener; Goti.Activate lets clicks through.
            var g = Ui.Button(Colors[c] + "Goti" + (k + 1), pc.gameObject, null).gameObject;
            g.tag = "Goti";
            g.transform.localPosition = At(YardX[c] * (4 + k % 2), YardY[c] * (4 + k / 2));
            var image = g.GetComponent<Image>();
            image.raycastTarget = false;
            var highlighter = g.AddComponent<Highlighter>();
            highlighter.image = Ui.Image("Glow", g);
            highlighter.image.enabled = false;
            highlighter.GotiImage = image;
            highlighter.TimeScale = 2;
            var goti = pc.Gotis[k] = g.AddComponent<Goti>();
            goti._stackSelectionPanel = panel;
            goti._stackSelectionImage = choice;
            goti._stackSelectionNumbers = numbers;
        }
        return pc.gameObject;
    }

    static Vector3 At(float x, float y)
    {
        return new Vector3(x * Square, y * Square, 0);
    }
}
