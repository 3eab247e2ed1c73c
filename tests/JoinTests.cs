using Mirror;
using Mirror.SimpleWeb;
using UnityEngine;
using Xunit;

public class JoinTests
{
    /// <summary>
    /// User 1 is both the owner and the one playing here, so this page joins game A as its master.
    /// </summary>
    const string Owner = "?address=GameA&user_id=1&owner_id=1&joiner_id=2";

    [Fact]
    public void ServerListensOnTheMatchmakersPortAndLoadsTheBet()
    {
        // The second argument goes to GAME_ADDRESS, so this process also runs the game's server.
        Match.Load(Owner, "GameA");
        Match.Run(0.1f);
        Assert.True(NetworkServer.active);
        Assert.Equal(7777, Object.FindObjectOfType<SimpleWebTransport>().port);
        Assert.Equal("JoinerKey2", GameData.betData.joiner);
        Assert.Equal(0.5f, GameData.betData.wager);
    }

    /// <summary>
    /// Users 1 and 2 are the owner and the joiner. The local user's frame gets red 0 and the other
    /// frame red 1, so user 1 sees master 0 and client 1, and user 2 sees the reverse.
    /// </summary>
    [Theory]
    [InlineData("1", 0, 1)]
    [InlineData("2", 1, 0)]
    public void JoinShowsBothPlayersAndColoursTheFrames(string user, float masterRed, float clientRed)
    {
        Match.Load("?address=GameA&user_id=" + user + "&owner_id=1&joiner_id=2", "GameA");
        var kickstarter = Object.FindObjectOfType<ClientKickstarter>();
        // Three seconds and a bit cover the connection, the profile and avatar downloads and the
        // hiding of the loading screen.
        Match.Run(3.2f);
        Assert.True(NetworkClient.isConnected);
        Assert.Equal("alice", kickstarter.masterNameTxt.text);
        Assert.Equal("bob", kickstarter.clientNameTxt.text);
        Assert.Equal("alice.png", kickstarter.masterImage.sprite.name);
        Assert.Equal("bob.png", kickstarter.clientImage.sprite.name);
        Assert.Equal(masterRed, kickstarter.masterFrame.color.r);
        Assert.Equal(clientRed, kickstarter.clientFrame.color.r);
        Assert.False(kickstarter.loadingScreen.activeSelf);
        Assert.True(kickstarter.helperScreen.activeSelf);
        // The helper screen stays up for about three more seconds and is then hidden.
        Match.Run(3);
        Assert.False(kickstarter.helperScreen.activeSelf);
    }

    [Fact]
    public void UnknownGameShowsServerErrorAndTheWatcherStartsOver()
    {
        Match.Load("?address=Nowhere&user_id=1&owner_id=1&joiner_id=2");
        var kickstarter = Object.FindObjectOfType<ClientKickstarter>();
        Match.Run(0.1f);
        // The services know no game at this address, so getGamePort answers 500 and that code is
        // shown.
        Assert.Equal("Server error 500", kickstarter.txtLoadingStatus.text);
        Match.Run(6);
        Assert.Equal("Connection failed. Retrying...", kickstarter.txtLoadingStatus.text);
        // Three seconds after the retry message a new ClientKickstarter has replaced the old one,
        // so the scene started over and asks the matchmaker again.
        Match.Run(3);
        var restarted = Object.FindObjectOfType<ClientKickstarter>();
        Assert.NotSame(kickstarter, restarted);
        Match.Run(0.1f);
        Assert.Equal("Server error 500", restarted.txtLoadingStatus.text);
    }

    [Fact]
    public void NoServerOnThePortFailsTheConnection()
    {
        // The opponent's player is there, so the watcher hides the loading screen instead of
        // starting over, and the join's own wait runs out.
        Match.Load("?address=GameB&user_id=1&owner_id=1&joiner_id=3");
        var kickstarter = Object.FindObjectOfType<ClientKickstarter>();
        Object.Instantiate(NetworkManager.singleton.playerPrefab, new Vector3(0, -20), Quaternion.identity);
        Match.Run(6.1f);
        Assert.False(kickstarter.loadingScreen.activeSelf);
        Match.Run(8);
        Assert.False(NetworkClient.isConnected);
        Assert.Equal("Connection failed. Please try again later.", kickstarter.txtLoadingStatus.text);
    }

    [Fact]
    public void TestJoinUsesDummyDataOnTheMatchmakersPort()
    {
        // In dev mode the page has no user ids, so dummy data makes this user 1 and master. The
        // port still comes from the matchmaker, and the master's name stays empty.
        Match.Load("?address=GameA", dev: true);
        var kickstarter = Object.FindObjectOfType<ClientKickstarter>();
        Match.Run(0.1f);
        Assert.Equal(7777, Object.FindObjectOfType<SimpleWebTransport>().port);
        Assert.Equal("1", GameData.user_id);
        Assert.True(GameData.isMaster);
        Assert.Equal("", kickstarter.masterNameTxt.text);
    }
}
