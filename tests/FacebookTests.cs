// Facebook: profile picture, friends list, challenging a friend, logout (the SDK is the stand-in's).
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class FacebookTests
{
    [Fact]
    public void SignedInTheMenuShowsThePictureAndOneItemPerFriendEachTimeTheListIsFetched()
    {
        Game.Login("", "dev-fb1", "1001:Ann", "1002:Bob,1003:Cid");
        // A second fetch after the menu's own must not add items: the count of two below holds
        // only if each fetch replaces the list rather than appending to it.
        GameSetup.instance.GetFriendsPlayingThisGame();
        string show = Game.Show();
        Assert.Contains("ProfilePicture <sprite>", show);
        // Splitting on "FriendName" gives one more piece than there are occurrences, so
        // subtracting one counts the items: with Bob and Cid that is 3 - 1 = 2.
        Assert.Equal(2, show.Split("FriendName").Length - 1);
        Assert.Contains("FriendName \"Bob\"", show);
        Assert.Contains("FriendName \"Cid\"", show);
        Assert.Contains("FriendPicture <sprite>", show);
    }

    [Fact]
    public void SignedOutThereIsNoFriendsListAndNoPicture()
    {
        // With no fbUser, Game.Start leaves FB.user empty, so the menu comes up signed out.
        Game.Login("", "dev-fb2");
        Assert.DoesNotContain("FriendName", Game.Show());
        Assert.Null(GameSetup.instance.profileImage.sprite);
        Assert.Contains("PlayOnline2 [button]", Game.Show());
    }

    [Fact]
    public void ClickingAFriendCreatesATableAndChallengesHimThere()
    {
        var friend = new Wire(4569);
        // Bob announces his FB id 1002 on the lobby before Ann logs in, so it matches her
        // "1002:Bob" friend entry.
        friend.Send("CWHO|Bob|2|1002");
        Game.Login("Name=Ann\nFBID=1001", "dev-fb3", "1001:Ann", "1002:Bob");
        Game.Do("click Bob");
        Assert.True(Game.Until(() => Game.Scene == "Multiplayer"));
        string challenge = friend.ReadUntil("SCHALLENGE");
        // The challenge carries the challenger's name, the table Ann just created and her FB id
        // 1001 from the saved prefs.
        Assert.Equal("SCHALLENGE|Ann|" + GameSetup.instance.gettableID() + "|1001", challenge);
        Assert.True(GameSetup.instance.isHostofTable);
        friend.Close();
    }

    [Fact]
    public void LogoutSignsOutAndGoesBackToLogin()
    {
        Game.Login("", "dev-fb4", "1001:Ann", "");
        Game.Do("click LogoutButton");
        // The logout only takes effect once frames run.
        Game.Frames(0.1f);
        Assert.False(FB.IsLoggedIn);
        Assert.Equal("Login", Game.Scene);
    }
}
