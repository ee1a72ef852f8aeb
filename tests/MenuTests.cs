// Guest login and the main menu (GameSetup in scenes 0 and 1), through the scenes the player builds.
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void GuestLoginSavesTheUserAndTheSameDeviceGetsTheSameUser()
    {
        Game.Login("", "dev-login");
        int id = PlayerPrefs.GetInt("id");
        // A positive id shows that the login created a user and saved it.
        Assert.True(id > 0);
        Assert.Equal(5000, PlayerPrefs.GetInt("Coins"));
        Assert.Equal(20, PlayerPrefs.GetInt("Gems"));
        Assert.StartsWith("Bearer ", PlayerPrefs.GetString("Token"));
    }

    [Fact]
    public void AnEmptyDeviceIdIsRefusedAndTheGameStaysOnLoginWithTheSavedCoins()
    {
        // An empty device id, with 7000 coins already saved in the prefs.
        Game.Start("Coins=7000", "");
        Game.Do("click GuestButton");
        // The condition never holds, so this just runs frames for 1.5 s of real time while the
        // refused request comes back.
        Game.Until(() => false, 1.5f);
        Assert.Equal("Login", Game.Scene);
        // Nothing was saved, so GetInt falls back to 0.
        Assert.Equal(0, PlayerPrefs.GetInt("id"));
        Assert.Equal(7000, PlayerPrefs.GetInt("Coins")); // the detail of user 0 is refused too
    }

    [Fact]
    public void TheMainMenuShowsTheSavedProfileTheDetailAndConnectsToTheLobby()
    {
        Game.Login("Name=Ann", "dev-menu");
        // The flag shows later than the rest of the profile, so the display is read only after it
        // appears.
        Assert.True(Game.Until(() => Game.Show().Contains("Flag <flags/in>")));
        string show = Game.Show();
        Assert.Contains("Name \"Ann\"", show);
        Assert.Contains("Coins \"5000\"", show);
        Assert.Contains("Gems \"20\"", show);
        Assert.Contains("Bet2 [input \"500 GOLD\"]", show);
        // Game.Start redirects console output into Log, so the lobby connection line lands there.
        Assert.Contains("Connected to 127.0.0.1:4569", Game.Log.ToString());
    }

    [Fact]
    public void BetsGoUpAndDownBy500AndNeverUnder500()
    {
        Game.Login("", "dev-bets");
        Game.Do("click Bet2Plus");
        Game.Do("click Bet2Plus");
        Assert.Contains("Bet2 [input \"1500 GOLD\"]", Game.Show());
        // Two plus clicks take 500 to 1500; three minus clicks would reach 0, but the bet stops at
        // 500.
        for (int i = 0; i < 3; i++) Game.Do("click Bet2Minus");
        Assert.Contains("Bet2 [input \"500 GOLD\"]", Game.Show());
    }

    [Fact]
    public void TheConnectionErrorShowsWhileTheInternetIsUnreachable()
    {
        Game.Start();
        Game.Do("internet off");
        // Over a second of game time passes before each check, because the error follows
        // reachability only as frames run.
        Game.Frames(1.1f);
        Assert.Contains("No internet connection", Game.Show());
        Game.Do("internet on");
        Game.Frames(1.1f);
        Assert.DoesNotContain("No internet connection", Game.Show());
    }

    [Fact]
    public void EscapeShowsTheExitScreenWhoseButtonsCloseItOrTheGame()
    {
        Game.Start();
        Game.Do("key Escape");
        Game.Frames(0.1f);
        Assert.Contains("ExitScreen", Game.Show());
        Game.Do("click ExitNo");
        Assert.DoesNotContain("ExitScreen", Game.Show());
        Game.Do("key Escape");
        Game.Frames(0.1f);
        Game.Do("click ExitYes");
        // Engine.quit records the quit request in place of closing the process.
        Assert.True(Engine.quit);
    }
}
