// The local game (scene 2) as the player builds it. Positions are in squares from the board's centre.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using Xunit;

public class LocalGameTests
{
    // Guest login, then the menu's player count, names ("" left empty) and play; the cheat on if asked.
    static void Play(int players, bool cheat, params string[] names)
    {
        Game.Login();
        Game.Do("toggle Players" + players);
        for (int i = 0; i < names.Length; i++)
            if (names[i] != "") Game.Do("type Player" + (i + 1) + "Name " + names[i]);
        Game.Do("click PlayButton");
        Game.Frames(0.2f);
        if (cheat) Game.Do("click CheatButton");
    }

    // Each face picked on the cheat (0: random), then the player's dice, which must be his to roll.
    static void Roll(string color, params int[] faces)
    {
        foreach (int face in faces)
        {
            // A face of 0 leaves the cheat unpicked, so the roll is random.
            if (face > 0) Game.Do("click Cheat" + face);
            // Do answers "" when the click lands. A refusal such as "is not clickable" fails the
            // test, so the dice must be this player's.
            Assert.Equal("", Game.Do("click " + color + "Dice"));
            // Two seconds let the roll, and any move that follows on its own, end before the next
            // step.
            Game.Frames(2);
        }
    }

    static void Click(string name, float seconds = 1)
    {
        Assert.Equal("", Game.Do("click " + name));
        Game.Frames(seconds);
    }

    static string Line(string name)
    {
        // Trimmed lines are matched on the name plus a space, so "Winner3" does not match
        // "Winner3Name". "" means there is no such line, and tests use it to assert absence.
        return Game.Show().Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(name + " ")) ?? "";
    }

    static void At(string goti, int x, int y)
    {
        Assert.EndsWith(" at (" + x + ", " + y + ")", Line(goti));
    }

    // Yellow: 6, 6, 1 takes goti 1 and 2 out, goti 1 on by one.
    static void TwoOut()
    {
        // The first 6 takes goti 1 out and the second takes goti 2. The 1 moves goti 1 one square
        // on from the start square (-1, -6).
        Roll("Yellow", 6, 6, 1);
        Click("YellowGoti1");
        Click("YellowGoti2");
        Click("YellowGoti1");
        At("YellowGoti1", -1, -5);
        At("YellowGoti2", -1, -6);
    }

    // The player's goti 1 out on 6, 1 and on by 5s to the given square while the others roll 1s.
    static void Walk(string color, int square, params string[] others)
    {
        Roll(color, 6, 1);
        // The click spends the 6. The lone goti then moves the 1 by itself, hence two seconds.
        Click(color + "Goti1", 2);
        // The goti stands on square 1, and each pass adds 5 or what is left. For 27 the rolls are
        // 5, 5, 5, 5, 5 and 1, from squares 1, 6, 11, 16, 21 and 26.
        for (int at = 1; at < square; at += 5)
        {
            // A 1 with no goti out is useless, so each other player's turn passes.
            foreach (string other in others) Roll(other, 1);
            Roll(color, Math.Min(5, square - at));
        }
    }

    // Takes the player's four gotis home: each out on 6, 1 and in by eleven 5s while the others roll 1s. The
    // first captures the goti that waits on its square 1 (a goti enters its home path only after a capture).
    static void Finish(string color, params string[] others)
    {
        for (int k = 1; k <= 4; k++)
        {
            Roll(color, 6, 1);
            // The fourth goti is alone at home, so it moves without a click.
            if (k < 4) Click(color + "Goti" + k, 2);
            else Game.Frames(2);
            // The capture on square 1 gives another roll. So this first 5 comes before the others
            // roll, and the loop starts at 1.
            if (k == 1) Roll(color, 5);
            // Square 1 plus eleven 5s is 56, which is home. The next goti's 6, 1 follows with no
            // other player's roll between.
            for (int m = k == 1 ? 1 : 0; m < 11; m++)
            {
                foreach (string other in others) Roll(other, 1);
                Roll(color, 5);
            }
        }
    }

    [Fact]
    public void TwoAndFourPlayerGamesStartWithTheTypedNamesOnTheBoard()
    {
        Play(2, false, "Ann");
        // In a two-player game the second seat is Red, and Green has no name line.
        Assert.Equal("RedName \"Player 2\"", Line("RedName"));
        Assert.Equal("", Line("GreenName"));
        Play(4, false, "Ann", "", "Cy");
        string show = Game.Show();
        // Four seats are in the order Yellow, Green, Red, Blue, and the blank one keeps "Player
        // N".
        foreach (string name in new[] { "YellowName \"Ann\"", "GreenName \"Player 2\"", "RedName \"Cy\"", "BlueName \"Player 4\"" })
            Assert.Contains(name, show);

        // 52 squares in a ring, four home paths and sixteen gotis at home, each in a place of its own.
        var places = new HashSet<string>();
        var start = LudoGame.getStartLocation(LudoManager.Color.Yellow);
        var square = start;
        for (int i = 0; i < 52; i++, square = LudoGame.getNextLocation(square))
            Assert.True(places.Add(square.transform.position.ToString()));
        // After 52 steps the ring comes back to Yellow's start.
        Assert.Same(start, square);
        foreach (LudoManager.Color color in Enum.GetValues(typeof(LudoManager.Color)))
            Assert.True(places.Add(LudoGame.getWinningLocation(color).transform.position.ToString()));
        foreach (string line in show.Split('\n').Where(l => l.Contains(" at (")))
            Assert.True(places.Add(line.Substring(line.IndexOf(" at (") + 4)));
    }

    [Fact]
    public void SixesStackAndRollAgainTheThirdSixAndUselessRollsPassTheTurn()
    {
        Play(2, false);
        UnityEngine.Random.InitState(96); // Yellow 6, 6, 6, Red 1
        Roll("Yellow", 0, 0);
        Assert.Equal("Stack2 [button] <dice6>", Line("Stack2"));
        Roll("Yellow", 0);
        // The third six empties the stack and the turn passes.
        Assert.Equal("", Line("Stack1"));
        Roll("Red", 0);
        // A 1 with no goti out is useless, so Red's dice turns off and Yellow's comes on.
        Assert.Equal("RedDice [button, off] <dice1>", Line("RedDice"));
        Assert.Equal("YellowDice [button] <dice6>", Line("YellowDice"));
    }

    [Fact]
    public void GotisLeaveHomeOnASixAndMoveByClickStackChoiceStackButtonOrByThemselves()
    {
        Play(2, true);
        Roll("Yellow", 6, 3);
        Click("YellowGoti1", 0.2f);
        // The 6 puts the goti on its start square first, and the 3 then moves it by itself.
        At("YellowGoti1", -1, -6);
        Game.Frames(2);
        At("YellowGoti1", -1, -3);
        Roll("Red", 1);

        Roll("Yellow", 6, 2);
        Click("YellowGoti1");
        Assert.Equal("StackNumber1 \"6\"", Line("StackNumber1"));
        Assert.Equal("StackNumber2 \"2\"", Line("StackNumber2"));
        // Playing 2 from (-1, -3) reaches (-2, -1). The click that follows spends the 6.
        Click("StackChoice2");
        At("YellowGoti1", -2, -1);
        Click("YellowGoti1");
        At("YellowGoti1", -7, 0);
        Roll("Red", 1);

        Roll("Yellow", 6, 4);
        Click("YellowGoti1");
        Click("YellowGoti1"); // tapped again on its side square, the stack selection stays beside it
        Assert.Equal(15, LudoManager._PlayerModels[0].PlayerController.Gotis[0]._stackSelectionImage.transform.localPosition.x);
        Click("Stack2");
        // The 4 is played and the 6 stays in the stack.
        At("YellowGoti1", -4, 1);
        Assert.Equal("Stack1 [button] <dice6>", Line("Stack1"));

        // A goti's highlight, turned on twice, stops when turned off.
        var highlighter = LudoManager._PlayerModels[0].PlayerController.Gotis[3].GetComponent<Highlighter>();
        highlighter.TurnOn();
        highlighter.TurnOn();
        Game.Frames(0.2f);
        highlighter.TurnOff();
        var scale = highlighter.GotiImage.rectTransform.localScale;
        Game.Frames(0.3f);
        // An unchanged scale means one TurnOff stopped the highlight.
        Assert.Equal(scale, highlighter.GotiImage.rectTransform.localScale);
    }

    [Fact]
    public void ACaptureSendsTheGotiHomeAndGivesAnotherRollButNotOnASafeSquare()
    {
        Play(4, true);
        TwoOut();
        Roll("Green", 6, 6, 3);
        Click("GreenGoti1");
        Click("GreenGoti1");
        Click("StackChoice1", 2);
        Roll("Red", 1);
        Roll("Blue", 1);
        Roll("Yellow", 2);
        Click("YellowGoti1");

        Roll("Green", 4); // onto Yellow's start square, where goti 2 stands
        // A start square is safe, so Green lands with Yellow's goti 2 without taking it.
        At("GreenGoti1", -1, -6);
        At("YellowGoti2", -1, -6);
        Roll("Red", 1);
        Roll("Blue", 1);
        Roll("Yellow", 1);
        Click("YellowGoti2");

        Roll("Green", 3); // onto goti 1
        At("GreenGoti1", -1, -3);
        At("YellowGoti1", -4, -4);
        // The capture gives Green another roll.
        Assert.Equal("GreenDice [button] <dice3>", Line("GreenDice"));
    }

    [Fact]
    public void GotisGoHomeThroughTheirPathAndTheWinningScreenListsTheFinishers()
    {
        Play(2, true, "Ann", "Bob");
        Walk("Yellow", 27, "Red"); // Red's square 1
        Finish("Red", "Yellow");
        for (int k = 1; k <= 4; k++) At("RedGoti" + k, 0, 1);
        Assert.Equal("Winner1Name \"Bob\"", Line("Winner1Name"));
        // The last player left is listed after the finishers. A two-player game has no third line.
        Assert.Equal("Winner2Name \"Ann\"", Line("Winner2Name"));
        Assert.Equal("", Line("Winner3"));
        Click("HomeButton", 0.1f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void APlayerWithFourDoneIsSkippedAndFinishersAreListedInOrder()
    {
        Play(4, true, "Ann", "Bob", "Cy", "Di");
        Roll("Yellow", 1);
        Walk("Green", 14, "Red", "Blue", "Yellow"); // Yellow's square 1
        Roll("Red", 1);
        Roll("Blue", 1);
        Finish("Yellow", "Green", "Red", "Blue");
        Roll("Yellow", 1);
        Roll("Green", 1);
        Roll("Red", 1);
        Roll("Blue", 1);
        // Yellow, with four done, is skipped.
        Roll("Green", 1); // not Yellow
        foreach (int p in new[] { 3, 1 }) // Blue, then Green finish
            for (int k = 0; k < 4; k++) LudoManager.Instance.Players[p].GetComponent<PlayerController>().GotiDone();
        string[] names = { "Ann", "Di", "Bob", "Cy" };
        // Red, left last, comes fourth.
        for (int i = 0; i < 4; i++) Assert.Equal("Winner" + (i + 1) + "Name \"" + names[i] + "\"", Line("Winner" + (i + 1) + "Name"));
    }

    [Fact]
    public void AGotiOfAPlayerWhoCapturedNobodyPassesItsHomePathAndGoesRoundAgain()
    {
        Play(2, true);
        Walk("Yellow", 51, "Red");
        // 51 steps on the 52-square ring end one square short of the start square (-1, -6).
        At("YellowGoti1", -1, -7);
    }

    [Fact]
    public void TheCheatRollsThePickedFaces()
    {
        Play(2, true);
        Roll("Yellow", 4);
        Assert.Equal("YellowDice [button, off] <dice4>", Line("YellowDice"));
        Roll("Red", 2);
        Assert.Equal("RedDice [button, off] <dice2>", Line("RedDice"));
        Roll("Yellow", 6, 6, 6);
        Assert.Equal("", Line("Stack1"));
        Roll("Red", 2);
        Click("CheatButton", 0);
        UnityEngine.Random.InitState(96);
        // With the cheat off, the pick is ignored and seed 96 rolls a 6.
        Roll("Yellow", 1);
        Assert.Equal("Stack1 [button] <dice6>", Line("Stack1"));
    }

    [Fact]
    public void ClickingAGotiThatCannotMoveDoesNothing()
    {
        Play(2, true);
        TwoOut();
        Roll("Red", 1);
        Roll("Yellow", 3);
        string before = Game.Show();
        Click("YellowGoti3", 2);
        // Goti 3 is at home and a 3 cannot bring it out.
        Assert.Equal(before, Game.Show());
        Assert.Equal("RedGoti1 is not clickable", Game.Do("click RedGoti1"));
    }
}
