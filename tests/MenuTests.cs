using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void EscapeShowsTheExitScreenAndItsCloseButtonHidesIt()
    {
        Game.Start();
        Game.Frames(0.1f);
        Assert.Contains("GuestButton", Game.Show());
        Game.Do("key Escape");
        Game.Frames(0.1f);
        Assert.Contains("ExitScreen", Game.Show());
        Game.Do("click ExitNo");
        Assert.DoesNotContain("ExitScreen", Game.Show());
    }
}
