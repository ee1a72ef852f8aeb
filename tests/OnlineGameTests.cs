// Scene 3 through the player's scenes: it hosts a private table (seat 0, Yellow) and the test plays the
// other seats over raw TCP on the table port, speaking the wire. Own dice come from PlayGame's cheat value.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;
using C = MultiplayerLudoManager.Color;

public class OnlineGameTests
{
    /// <summary>
    /// A raw TCP seat at a table: a background thread appends each received line to Got under a
    /// lock, because the test thread reads Got at the same time.
    /// </summary>
    class Seat
    {
        public readonly List<string> Got = new List<string>();
        readonly StreamWriter w;
        public Seat(int port)
        {
            var tcp = new TcpClient("127.0.0.1", port);
            var r = new StreamReader(tcp.GetStream());
            // A "\n" newline makes each Send one protocol line, and AutoFlush puts it on the wire
            // at once.
            w = new StreamWriter(tcp.GetStream()) { NewLine = "\n", AutoFlush = true };
            // The loop ends at end of stream; an exception from the closed socket ends the thread
            // without failing the run, and IsBackground keeps it from holding the process open.
            new Thread(() => { string l; try { while ((l = r.ReadLine()) != null) lock (Got) Got.Add(l); } catch { } }) { IsBackground = true }.Start();
        }
        public void Send(string line) { w.WriteLine(line); }
        /// <summary>
        /// Exact matches only, so callers compare a count taken before an action with one taken
        /// after it to detect a new line.
        /// </summary>
        public int Count(string line) { lock (Got) return Got.Count(l => l == line); }
        public string First(string start) { lock (Got) return Got.FirstOrDefault(l => l.StartsWith(start)); }
        /// <summary>
        /// Closing the stream drops the connection, which the table treats as the seat leaving.
        /// </summary>
        public void Close() { w.BaseStream.Close(); }
    }

    Seat bob;

    /// <summary>
    /// A 60 s limit, since the network rounds trip in real time.
    /// </summary>
    static bool Until(System.Func<bool> c) { return Game.Until(c, 60); }
    /// <summary>
    /// An enabled button shows as "[button]" and a disabled one as "[button, off]", so this is true
    /// only while it is clickable.
    /// </summary>
    static bool On(string name) { return Game.Show().Contains(name + " [button]"); }
    static void Shows(string s, bool yes = true) { Assert.True(Until(() => Game.Show().Contains(s) == yes), s); }
    static void Click(string name) { Assert.Equal("", Game.Do("click " + name)); }
    static Client Client() { return Object.FindObjectOfType<Client>(); }
    static MultiplayerGoti Goti(int seat, int g) { return MultiplayerLudoManager._PlayerModels[seat].controller.MultiplayerGoti[g]; }

    // The square a goti of this colour reaches after `steps` from its start (past 50: the home path).
    static Vector3 Square(C c, int steps)
    {
        // Steps up to 50 walk the ring from the start square; past 50 the walk starts at the
        // winning location counted as step 51. For example, 56 gives the winning location and five
        // getNextWinningLocation calls (i = 51..55), and 0 gives the start square itself.
        var s = steps <= 50 ? MultiplayerLudoGame.getStartLocation(c) : MultiplayerLudoGame.getWinningLocation(c);
        for (int i = steps <= 50 ? 0 : 51; i < steps; i++)
            s = steps <= 50 ? MultiplayerLudoGame.getNextLocation(s) : MultiplayerLudoGame.getNextWinningLocation(s);
        return s.transform.position;
    }

    /// <summary>
    /// Moves animate over frames, so this waits until the goti sits within 0.01 of the target.
    /// </summary>
    static bool At(MultiplayerGoti g, Vector3 p) { return Until(() => Vector3.Distance(g.transform.position, p) < 0.01f); }

    static void Login(string name)
    {
        Game.Login("Name=" + name, "dev-" + name);
    }

    // Ann creates a table (seat 0); Bob sits at it (seat 1); the table starts with STURN|0.
    void Host()
    {
        Login("Ann");
        Click("CreateTable");
        Assert.True(Until(() => Client()?.players.Count == 1));
        Assert.Contains("TableIdText \"Table ID: " + GameSetup.instance.gettableID() + "\"", Game.Show());
        // The table id is the table's port, so Bob connects straight to it.
        bob = new Seat(int.Parse(GameSetup.instance.gettableID()));
        bob.Send("CWHO|Bob|9|");
        // YellowDice turning on shows the table has started with seat 0 to roll.
        Assert.True(Until(() => On("YellowDice")));
        Shows("RedName \"Bob\"");
    }

    void Roll(params int[] values)
    {
        PlayGame.cheatActive = true;
        foreach (int v in values)
        {
            // Taken before the roll so that a repeat of the same face still counts as a new SDICE
            // line.
            int n = bob.Count("SDICE|" + v);
            Assert.True(Until(() => On("YellowDice")));
            PlayGame.cheatValue = v;
            Click("YellowDice");
            Assert.True(Until(() => bob.Count("SDICE|" + v) > n));
        }
    }

    /// <summary>
    /// Waits until Bob has received exactly n STURN|1 lines, meaning the turn passed to him n
    /// times.
    /// </summary>
    void Turns(int n) { Assert.True(Until(() => bob.Count("STURN|1") == n)); }

    // Bob's moves of his goti `g` (seat 1, Red), each landing where his side put it.
    void Bob(int g, int steps, params int[] dice)
    {
        foreach (int d in dice)
        {
            bob.Send("CGOTI|" + d + "|1|Red|" + g);
            // -1 stands for a goti at home: its first move, a six, puts it on the start square
            // (0), and each later move adds its value. For example, -1 with 6, 6, 6, 6, 6, 4 gives
            // 0, 6, 12, 18, 24, 28.
            steps = steps < 0 ? 0 : steps + d;
            Assert.True(At(Goti(1, g), Square(C.Red, steps)));
        }
    }

    [Fact]
    public void OnlyTheSeatToPlayRollsASixRollsAgainTheThirdSixOrAnUnusableStackPassesTheTurn()
    {
        Host();
        Assert.Contains("RedDice [button, off]", Game.Show());
        // Two sixes each give another roll; the third six in the next line passes the turn, so one
        // STURN|1 is expected.
        Roll(6, 6);
        Shows("YellowDice [button]");
        Roll(6);
        Turns(1);
        Shows("YellowDice [button, off]");
        bob.Send("CDICE|4");
        Shows("Stack1 [button] <dice4>");
        Shows("RedDice [button, off] <dice4>");
        bob.Send("CTURN|0");
        // With no goti out, a 3 can't be used, so the turn passes again.
        Roll(3);
        Turns(2);
    }

    [Fact]
    public void AClickMovesAGotiALoneOneMovesByItsOwnClickAndARemoteMoveEndsWhereItsMoverPutIt()
    {
        Host();
        Roll(6, 2);
        Click("YellowGoti1");
        // With only one goti that can move, a single click plays both values: the 6 brings it out
        // and the 2 moves it to square 2.
        Assert.True(Until(() => bob.Count("SGOTI|6|0|Yellow|0") == 1 && bob.Count("SGOTI|2|0|Yellow|0") == 1));
        Assert.True(At(Goti(0, 0), Square(C.Yellow, 2)));
        Turns(1);
        bob.Send("CDICE|6");
        bob.Send("CDICE|5");
        // Bob's 6 brings his goti 2 out, leaving only his 5 in the stack.
        Bob(2, -1, 6);
        Shows("Stack1 [button] <dice5>");
        Shows("Stack2", false);
        Bob(2, 0, 5);
        Shows("Stack1", false);
    }

    // A seat's burst of moves that takes its four gotis home, after taking the turn (so waits start anew).
    static void Finish(Seat s, int seat, string color)
    {
        // Taking the turn first means the moves are not held back by whoever is due to roll.
        s.Send("CTURN|" + seat);
        // Each goti comes out on a 6, then moves 8 × 6 + 2 + 6 = 56 steps, the square the home
        // test below counts to.
        for (int g = 0; g < 4; g++) s.Send("CGOTI|6|" + seat + "|" + color + "|" + g);
        for (int g = 0; g < 4; g++)
            foreach (int d in new[] { 6, 6, 6, 6, 6, 6, 6, 6, 2, 6 }) s.Send("CGOTI|" + d + "|" + seat + "|" + color + "|" + g);
        // A winCount of 4 means all four of that seat's gotis are home.
        Assert.True(Until(() => MultiplayerLudoManager._PlayerModels[seat].winCount == 4));
    }

    [Fact]
    public void WithTwoValuesTheStackSelectionShowsBothAndThePickedOneIsPlayed()
    {
        Host();
        Roll(6, 2);
        Click("YellowGoti1");
        Turns(1);
        bob.Send("CTURN|0");
        Roll(6, 4);
        Click("YellowGoti1");
        Shows("StackChoice1Number \"6\"");
        Shows("StackChoice2Number \"4\"");
        Click("StackChoice2");
        Assert.True(Until(() => bob.Count("SGOTI|4|0|Yellow|0") == 1));
        // Picking the 4 moves the goti from square 2 to square 6, leaving the 6 in the stack.
        Assert.True(At(Goti(0, 0), Square(C.Yellow, 6)));
        Shows("StackChoice", false);
        Shows("Stack1 [button] <dice6>");
        Shows("Stack2", false);
        // The first move has to finish before the goti takes another click.
        Game.Frames(1); // the move ends
        Click("YellowGoti1");
        Assert.True(At(Goti(0, 0), Square(C.Yellow, 12)));
        Turns(2);
        bob.Send("CTURN|0");
        Roll(6, 3);
        Click("YellowGoti1");
        Click("YellowGoti1"); // tapped again on its side square, the stack selection stays beside it
        Assert.Equal(15, Goti(0, 0)._stackSelectionImage.transform.localPosition.x);
    }

    [Fact]
    public void LandingOnTheOthersGotiOffTheSafeSquaresSendsItHomeAndGivesAnotherRoll()
    {
        Host();
        // Home positions recorded before any move, to compare against after the captures.
        Vector3 yellowHome = Goti(0, 0).transform.position, redHome = Goti(1, 0).transform.position;
        Roll(6, 2);
        Click("YellowGoti1");
        Turns(1);
        // Bob's goti reaches Red's square 28, which is where Yellow goti 1 stands on its square 2,
        // so the last move captures it.
        Bob(0, -1, 6, 6, 6, 6, 6, 4);
        Assert.True(At(Goti(0, 0), yellowHome));
        bob.Send("CTURN|0");
        Roll(6, 2);
        // Yellow goti 2 comes out and moves 2, landing on Red's goti on that same square.
        Click("YellowGoti2");
        Assert.True(Until(() => bob.Count("SGOTI|2|0|Yellow|1") == 1));
        Assert.True(At(Goti(1, 0), redHome));
        Shows("YellowDice [button]");
        // No turn pass within 2 s shows that the capture gave another roll.
        Assert.False(Game.Until(() => bob.Count("STURN|1") > 1, 2));
    }

    // A goti enters its home path only after its seat has captured: the capture test's captures come first.
    [Fact]
    public void AGotiHomeGivesAnotherRollAndTheLastOneLeftEndsTheGameOnTheWinningScreen()
    {
        // This starts from the capture state: Yellow goti 2 on square 2, with Yellow holding a
        // capture.
        LandingOnTheOthersGotiOffTheSafeSquaresSendsItHomeAndGivesAnotherRoll();
        // A 3 takes goti 2 to square 5, and the nine 5s that follow take it to 50, each passing
        // the turn.
        Roll(3);
        Turns(2);
        for (int t = 3; t <= 11; t++)
        {
            bob.Send("CTURN|0");
            Roll(5);
            Turns(t);
        }
        bob.Send("CTURN|0");
        Roll(6, 1);
        Click("YellowGoti2");
        // StackChoice1 is the 6, taking the goti from 50 to 56, the end of its home path.
        Click("StackChoice1");
        Assert.True(At(Goti(0, 1), Square(C.Yellow, 56)));
        Shows("YellowDice [button]");
        Assert.False(Game.Until(() => bob.Count("STURN|1") > 11, 2));
        // Once Bob's four are home, Ann is the only one left, which ends the game.
        Finish(bob, 1, "Red");
        Shows("Winner1Name \"Bob\"");
        Shows("Winner2Name \"Ann\"");
        Click("HomeButton");
        Assert.True(Until(() => On("CreateTable")));
    }

    [Fact]
    public void OnlyMyIdRollsAndMovesTheTableIdShowsToTheHostAndALeaverShowsLeft()
    {
        Host();
        bob.Send("CTURN|1");
        Shows("YellowDice [button, off]");
        bob.Send("CDICE|6");
        Shows("Stack1 [button] <dice6>");
        foreach (string name in new[] { "YellowDice", "RedDice", "YellowGoti1", "RedGoti1" })
            Assert.Equal(name + " is not clickable", Game.Do("click " + name));
        // Closing Bob's socket makes the table report his seat as left.
        bob.Close();
        Shows("RedName \"Left\"");
    }

    [Fact]
    public void ARemoteMoveTakesItsValueFromThatSeatsStackOnly()
    {
        Host();
        // Three sixes pass Ann's turn with her stack unused.
        Roll(6, 6);
        Roll(6);
        Turns(1);
        bob.Send("CDICE|6");
        bob.Send("CGOTI|6|1|Red|0");
        bob.Send("CTURN|0");
        Roll(6);
        // Bob's goti stands on square 0, so his move used his own 6 only, and Ann's 6 is still in
        // her stack below.
        Assert.True(At(Goti(1, 0), Square(C.Red, 0)));
        Game.Frames(0.5f);
        Shows("Stack1 [button] <dice6>");
    }

    [Fact]
    public void AGotiOfASeatThatCapturedNobodyPassesItsHomePathAndGoesRound()
    {
        Host();
        // The first 6 brings the goti out and the rest move it 8 × 6 + 2 = 50 steps.
        foreach (int d in new[] { 6, 6, 6, 6, 6, 6, 6, 6, 6, 2 }) bob.Send("CGOTI|" + d + "|1|Red|0");
        Assert.True(At(Goti(1, 0), Square(C.Red, 50)));
        bob.Send("CGOTI|6|1|Red|0");
        // Without a capture, 50 + 6 = 56 wraps around the 52-square ring to 56 - 52 = 4 rather
        // than entering the home path.
        Assert.True(At(Goti(1, 0), Square(C.Red, 4)));
    }

    [Fact]
    public void TheWinningScreenListsFourPlayersInFinishingOrder()
    {
        Login("Ann");
        var lobby = new[] { new Seat(4569), new Seat(4569), new Seat(4569) };
        // The three lobby seats queue for four-seat quick play first, and the sleep lets the
        // requests reach the server before Ann's click.
        foreach (Seat s in lobby) s.Send("CPLAY|P|9|0|4|500");
        Thread.Sleep(300);
        Click("PlayOnline4");
        // A plain real-time wait, since it reads only the seats' own threads.
        Assert.True(SpinWait.SpinUntil(() => lobby.All(s => s.First("STABLE|") != null), 5000));
        var seats = new Seat[3];
        foreach (Seat l in lobby)
        {
            var s = new Seat(int.Parse(l.First("STABLE|").Split('|')[1]));
            Assert.True(SpinWait.SpinUntil(() => s.First("SID|") != null, 5000));
            // Seats are stored by the SID they are given, so seats[n] is seat n; Ann is left with
            // the seat drawn in Blue.
            int n = int.Parse(s.First("SID|").Split('|')[1]);
            seats[n] = s;
            s.Send("CWHO|P" + n + "|9|");
        }
        Shows("BlueName \"Ann\"");
        // Each finisher captures first: Red takes Green's goti on Green's square 6, where Green's first move then
        // takes Red's; Red's goti then waits on Yellow's square 42.
        Vector3 greenHome = Goti(1, 0).transform.position;
        // CGOTI lines for seats 1 and 2 go over seat 0's connection as value|seat|colour|goti:
        // Green comes out and moves to 6, and Red comes out and moves 6, 6, 6, 1 to square 19.
        foreach (string move in new[] { "6|1|Green", "6|1|Green", "6|2|Red", "6|2|Red", "6|2|Red", "6|2|Red", "1|2|Red" })
            seats[0].Send("CGOTI|" + move + "|0");
        Assert.True(At(Goti(2, 0), Square(C.Red, 19)));
        Assert.True(At(Goti(1, 0), greenHome));
        Finish(seats[1], 1, "Green");
        // Red's goti comes out again and moves 6, 6, 4 to square 16.
        foreach (int d in new[] { 6, 6, 6, 4 }) seats[0].Send("CGOTI|" + d + "|2|Red|0");
        Assert.True(At(Goti(2, 0), Square(C.Red, 16)));
        Finish(seats[0], 0, "Yellow");
        Finish(seats[2], 2, "Red");
        // Green (P1) finishes first, then Yellow (P0) and Red (P2), and Ann is the last one left.
        string[] order = { "P1", "P0", "P2", "Ann" };
        for (int i = 0; i < 4; i++) Shows("Winner" + (i + 1) + "Name \"" + order[i] + "\"");
    }
}
