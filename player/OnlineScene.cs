// Scene 3, the online game: the board (MultiplayerLudoGame), MultiplayerLudoManager, four players (Yellow, Green,
// Red, Blue) each with a MultiplayerController, a dice button, a name and four MultiplayerGoti; the stack buttons,
// the stack selection, the table ID and the winning screen.
using UnityEngine;
using UnityEngine.UI;

static class OnlineScene
{
    /// <summary>
    /// Names and Colors are parallel arrays, indexed by the player number p.
    /// </summary>
    static readonly string[] Names = { "Yellow", "Green", "Red", "Blue" };
    static readonly MultiplayerLudoManager.Color[] Colors =
    {
        MultiplayerLudoManager.Color.Yellow, MultiplayerLudoManager.Color.Green,
        MultiplayerLudoManager.Color.Red, MultiplayerLudoManager.Color.Blue
    };
    // Home corners, each beside its colour's start square.
    static readonly Vector3[] Homes = { new Vector3(-420, -360, 0), new Vector3(300, -360, 0), new Vector3(300, 300, 0), new Vector3(-420, 300, 0) };

    public static void Build()
    {
        var canvas = Ui.Obj("Canvas", null);
        canvas.transform.localScale = Vector3.one * (1 / 37.8f); // one board square is one world unit, as in scene 2
        var board = Ui.Add<MultiplayerLudoGame>("Board", canvas);
        board.MapContainer = Ui.Obj("MapContainer", board.gameObject);
        board.MapNode = Ui.Image("MapNode", board.MapContainer).gameObject;
        // MapNode sits at the board's local origin.
        board.MapNode.transform.localPosition = new Vector3(0, 0, 0);

        var m = Ui.Add<MultiplayerLudoManager>("MultiplayerLudoManager", canvas);
        // Fills slots of an array the manager must already hold, with at least six entries.
        // Players, StackButtons (nine) and WinnersOnWinningScreentext (four) are likewise assumed
        // to exist.
        for (int n = 0; n < 6; n++) m.DiceSprites[n] = new Sprite { name = "dice" + (n + 1) };
        // One AudioSource on the manager is shared as the done sound of all sixteen gotis.
        var doneSound = m.gameObject.AddComponent<AudioSource>();

        // The stack selection: two numbers to pick from, shown over the clicked goti.
        var panel = Ui.Image("StackChoice", canvas);
        // Hidden until a goti asks for a choice between two values.
        panel.gameObject.SetActive(false);
        var bubble = Ui.Image("StackChoiceImage", panel.gameObject);
        var numbers = new Text[2];
        for (int k = 0; k < 2; k++)
        {
            var choice = Ui.Button("StackChoice" + (k + 1), bubble.gameObject, null);
            var number = numbers[k] = Ui.Text("StackChoice" + (k + 1) + "Number", choice.gameObject);
            // `number` is declared inside the loop, so each choice button hands its own Text to
            // the manager.
            choice.onClick.AddListener(() => m.PlayActivePlayerModel(number));
        }

        for (int p = 0; p < 4; p++)
        {
            var player = Ui.Obj(Names[p], canvas);
            var c = player.AddComponent<MultiplayerController>();
            c.Color = Colors[p];
            c.DiceButton = Ui.Button(Names[p] + "Dice", player, c.RollDice);
            // Each dice starts on the first face's sprite.
            c.DiceButton.GetComponent<Image>().sprite = m.DiceSprites[0];
            c.NameText = Ui.Text(Names[p] + "Name", player);
            for (int g = 0; g < 4; g++)
            {
                var goti = Ui.Button(Names[p] + "Goti" + (g + 1), player, null).gameObject;
                goti.tag = "Goti";
                // With raycasts off the goti counts as not clickable until something turns them
                // back on.
                goti.GetComponent<Image>().raycastTarget = false;
                // Two by two from the home corner, 60 units apart: column g % 2, row g / 2. Red's
                // fourth goti (g = 3) lands at (360, 360).
                goti.transform.localPosition = Homes[p] + new Vector3(g % 2 * 60, g / 2 * 60, 0);
                var highlighter = goti.AddComponent<Highlighter>();
                highlighter.image = Ui.Image(goti.name + "Glow", goti);
                highlighter.image.enabled = false;
                highlighter.GotiImage = goti.GetComponent<Image>();
                highlighter.TimeScale = 1;
                var mg = goti.AddComponent<MultiplayerGoti>();
                // MultiplayerController.Start later sets the same controller again on every goti.
                mg.MultiplayerLudoManager = m;
                mg.MultiplayerController = c;
                mg._stackSelectionPanel = panel;
                mg._stackSelectionImage = bubble;
                mg._stackSelectionNumbers = numbers;
                // All gotis get the shared done sound.
                mg.gotiDonesound = doneSound;
                c.MultiplayerGoti[g] = mg;
            }
            m.Players[p] = player;
        }

        var stack = Ui.Obj("Stack", canvas);
        // `index` copies i each time round; capturing i itself would hand every button the final
        // value 9.
        for (int i = 0; i < 9; i++)
        {
            int index = i;
            m.StackButtons[i] = Ui.Button("Stack" + (i + 1), stack, () => m.PlayActivePlayerModel(index));
            // All nine stack buttons start hidden.
            m.StackButtons[i].gameObject.SetActive(false);
        }
        m.TableIdText = Ui.Text("TableIdText", canvas);

        // The winning screen and each of its rows start inactive.
        m.WinningScreen = Ui.Obj("WinningScreen", canvas, false);
        for (int i = 0; i < 4; i++)
        {
            var row = m.WinnersOnWinningScreentext[i] = Ui.Obj("Winner" + (i + 1), m.WinningScreen, false);
            // Rank labels read "1." to "4.", and each row's name Text is tagged "Name".
            Ui.Text("Winner" + (i + 1) + "Rank", row, (i + 1) + ".");
            Ui.Text("Winner" + (i + 1) + "Name", row).gameObject.tag = "Name";
        }
        Ui.Button("HomeButton", m.WinningScreen, () => GameSetup.instance.Play1VS1(1));
    }
}
