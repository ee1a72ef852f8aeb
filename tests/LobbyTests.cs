// The online lobby: Client with the game server stand-in; the other seats are played over the wire.
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class LobbyTests
{
    /// <summary>
    /// The table Client exists only in the Multiplayer scene, so this returns null until then,
    /// which is why the waits check it first.
    /// </summary>
    static Client TableClient() { return Object.FindObjectOfType<Client>(); }

    static Wire Table(string stable)
    {
        // A STABLE line carries the table port as its second '|' field, and a Wire on that port
        // sits at the table.
        return new Wire(int.Parse(stable.Split('|')[1]));
    }

    [Fact]
    public void QuickPlayMatchesTwoWithTheSameBetAtOneTable()
    {
        Game.Login("Name=Ann", "dev-q1");
        var other = new Wire(4569);
        // Bob queues for a two-seat quick play at the menu's default bet of 500 before Ann clicks,
        // so her PlayOnline2 request matches his.
        other.Send("CWHO|Bob|9|");
        other.Send("CPLAY|Bob|9|0|2|500");
        Game.Do("click PlayOnline2");
        Assert.Contains("Waiting for players", Game.Show());
        // Ann reaches the table alone first; Bob's seat joins only after he reads STABLE on the
        // lobby wire.
        Assert.True(Game.Until(() => Game.Scene == "Multiplayer" && TableClient() != null && TableClient().players.Count == 1));
        var seat = Table(other.ReadUntil("STABLE"));
        // Ann already holds seat 0, so Bob's seat is told id 1.
        Assert.Equal("SID|1", seat.Read());
        seat.Send("CWHO|Bob|9|");
        Assert.True(Game.Until(() => TableClient().players.Count == 2 && TableClient().players[1] == "Bob"));
        Assert.Equal("Ann", TableClient().players[0]);
        Assert.Equal(0, MultiplayerLudoManager.myID);
        seat.Close();
    }

    [Fact]
    public void APrivateTableIsJoinedByItsId()
    {
        var host = new Wire(4569);
        host.Send("CWHO|Cid|7|");
        // The answer's STABLE port is the table id that Ann types below.
        host.Send("CPLAY|Cid|7|1|1|500");
        string stable = host.ReadUntil("STABLE");
        var seat = Table(stable);
        seat.Send("CWHO|Cid|7|");
        Game.Login("Name=Ann", "dev-p1");
        Game.Do("type TableId " + stable.Split('|')[1]);
        Game.Do("click JoinTable");
        Assert.True(Game.Until(() => Game.Scene == "Multiplayer" && TableClient() != null && TableClient().players.Count == 2));
        // The host's seat sees both names in seating order, Cid first.
        Assert.NotNull(seat.ReadUntil("SPLAYERS|Cid|Ann"));
        Assert.False(GameSetup.instance.isHostofTable);
        seat.Close();
    }

    [Fact]
    public void AChallengeShowsOnTheFriendsMenuWhereHeRejectsOrAccepts()
    {
        Game.Login("Name=Bob\nFBID=1002", "dev-c1");
        var challenger = new Wire(4569);
        challenger.Send("CWHO|Ann|1|1001");
        challenger.Send("CPLAY|Ann|1|1|1|500");
        string port = challenger.ReadUntil("STABLE").Split('|')[1];
        var seat = new Wire(int.Parse(port));
        seat.Send("CWHO|Ann|1|1001");
        // The same challenge is sent twice, so the notification must show again after a reject;
        // only the second pass accepts.
        for (int i = 0; i < 2; i++)
        {
            // The challenge carries the table port, so accepting joins that table, which is
            // checked against gettableID below.
            challenger.Send("CCHALLANGE|Ann|1|" + port + "|1002|Bob|1001");
            Assert.True(Game.Until(() => Game.Show().Contains("NotificationPanel {notification=True}")));
            Assert.Contains("NotificationMessage \"Ann Challenged You!\"", Game.Show());
            Game.Do(i == 0 ? "click RejectButton" : "click AcceptButton");
        }
        Assert.True(Game.Until(() => Game.Scene == "Multiplayer" && TableClient() != null && TableClient().players.Count == 2));
        Assert.NotNull(seat.ReadUntil("SPLAYERS|Ann|Bob"));
        Assert.Equal(port, GameSetup.instance.gettableID());
        seat.Close();
    }

    [Fact]
    public void CancelDropsTheQuickPlayRequestAndConnectsToTheLobbyAgain()
    {
        Game.Login("Name=Ann", "dev-x1");
        Game.Do("click PlayOnline4");
        // Only log output written after the cancel is searched, so the earlier lobby connection
        // can't satisfy the check.
        int logged = Game.Log.ToString().Length;
        Game.Do("click CancelButton");
        Assert.DoesNotContain("Waiting for players", Game.Show());
        Assert.Contains("Connected to 127.0.0.1:4569", Game.Log.ToString().Substring(logged));
        var others = new Wire[3];
        for (int i = 0; i < 3; i++)
        {
            others[i] = new Wire(4569);
            others[i].Send("CWHO|P" + i + "|" + i + "|");
            others[i].Send("CPLAY|P" + i + "|" + i + "|0|4|500");
        }
        // With Ann's request dropped, three four-seat requests make no table, so nothing arrives
        // within 500 ms.
        Assert.Null(others[0].Read(500));
        foreach (var w in others) w.Close();
    }

    [Fact]
    public void JoiningWithAnEmptyOrWrongTableIdIsLoggedAndLeadsBackToTheMenu()
    {
        // Port 0 lets the OS pick a free port; stopping the listener leaves it with nothing
        // listening, so joining it must fail.
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        foreach (string id in new[] { "", port.ToString() })
        {
            Game.Login("Name=Ann", "dev-j1");
            Game.Do("type TableId " + id);
            Game.Do("click JoinTable");
            Game.Frames(1.2f);
            Assert.Equal("MainMenu", Game.Scene);
        }
        // The log is checked only for the closed port's failure line.
        Assert.Contains("Connection to 127.0.0.1:" + port + " failed", Game.Log.ToString());
    }
}
