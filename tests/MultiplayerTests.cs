/*
 * Starts one master server process per test class as an xUnit class fixture, on a loopback port
 * that was free a moment before, and runs every test of the class against it. Each test builds a
 * Game whose static master server URL is set to the fixture's address first, then drives it by
 * clicking and filling named controls. Results are checked on the dumped screen text, on the
 * scene's GameServer, on Globals and on the captured Debug logs. Tests also post listings straight
 * to the master server over HTTP to stand in for other hosts.
 */
using System;
using System.Collections.Generic;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using ConcGame;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using Xunit;

/// <summary>The master server replacement, started once for these tests on a free port of this machine.</summary>
public class MasterServer : IDisposable
{
    /// <summary>
    /// Full API endpoint including the port. Get appends a query string to it.
    /// </summary>
    public readonly string url;
    readonly Process process;

    /// <summary>A local port that nothing listens on.</summary>
    public static int FreePort()
    {
        // Port 0 makes the OS pick an unused port. Stopping the listener releases it, so the
        // caller can hand the number to another process.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public MasterServer()
    {
        int port = FreePort();
        url = "http://127.0.0.1:" + port + "/server/api";
        // Runs MasterServer.dll from the test output folder under dotnet, with the port as its one
        // argument. Standard output is redirected so the next line can wait on it.
        process = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "MasterServer.dll") + " " + port) { RedirectStandardOutput = true });
        // The first output line is read and discarded, so the constructor returns only after the
        // server has printed something.
        process.StandardOutput.ReadLine();
    }

    /// <summary>
    /// Blocks on the request. Because of .Result, a failing status or connection comes out as an
    /// exception wrapping HttpRequestException.
    /// </summary>
    public string Get(string query) { return new HttpClient().GetStringAsync(url + "?" + query).Result; }

    /// <summary>
    /// xUnit calls this once, after the last test of the class.
    /// </summary>
    public void Dispose() { process.Kill(); }
}

public class MultiplayerTests : IClassFixture<MasterServer>
{
    readonly MasterServer master;
    public MultiplayerTests(MasterServer master) { this.master = master; }

    Game Start(bool steam = false)
    {
        // Must be set before Start, because the new game reads it for its master server address.
        Scenes.masterServerURL = master.url;
        var game = new Game();
        game.Start(steam: steam);
        return game;
    }

    /// <summary>
    /// Searched on every access, so it finds the GameServer of whatever scene is loaded now,
    /// including after a restart.
    /// </summary>
    static GameServer Server { get { return UnityEngine.Object.FindObjectOfType<GameServer>(); } }

    /// <summary>Multiplayer, the map row, Create game (not listed) and a skill.</summary>
    static void Host(Game game, int map = 1)
    {
        // ListServer is off, so hosting makes no master server request. The map number is appended
        // to the MapRow path, and the frame waits separate the menu steps.
        game.Click("Multiplayer");
        game.Set("ListServer", "off");
        game.Click("CreateMaps/MapRow(Clone)#" + map, "CreateGame");
        game.Frames(3);
        game.Click("Conc");
        game.Frames(2);
    }

    [Fact]
    public void HostedGameIsListedAndPinged()
    {
        using var game = Start();
        game.Click("Multiplayer");
        game.Set("ServerName", "Test Server");
        game.Click("CreateMaps/MapRow(Clone)#2", "CreateGame");
        // Hosting is done once the local player exists.
        game.Until(() => Globals.localPlayer != null);
        // On Map2 the skill menu shows Bhop disabled and Rocket enabled.
        Assert.Contains("[Bhop] (disabled)", game.Screen);
        Assert.Contains("[Rocket]\n", game.Screen);

        // Posts a listing with the same name claiming 5 of 8 players. The wait below passes only
        // once the running host's own update has replaced the count with 1.
        master.Get("action=update&name=Test%20Server&port=7777&players=5&maxPlayers=8&map=Map2&password=0");
        game.Until(() => master.Get("action=list").Contains("\"players\":1"), 30f);

        // Restarts and browses. The row shows Map2 and "1 / 8", with the 8 taken from the posted
        // update and the 1 from the game.
        game.Start();
        game.Click("Multiplayer");
        game.Until(() => game.Screen.Contains("Name: Test Server"));
        Assert.Contains("ServerRow(Clone)/Map: Map2", game.Screen);
        Assert.Contains("ServerRow(Clone)/Players: 1 / 8", game.Screen);
        game.NoErrors();
    }

    [Fact]
    public void RefusedOrMaplessCreateStartsNothing()
    {
        using var game = Start();
        game.Click("Multiplayer");
        game.Set("ListServer", "off");
        // With no map row clicked, Create starts no server.
        game.Click("CreateGame");
        Assert.False(Server.isNetworkActive);

        game.Set("ListServer", "on");
        // With listing on, an empty server name is refused with an on-screen error before any
        // network start.
        game.Set("ServerName", "");
        game.Click("CreateMaps/MapRow(Clone)", "CreateGame");
        game.Until(() => game.Screen.Contains("Error/Text: Server name can't be empty"));
        Assert.False(Server.isNetworkActive);

        // A master server that can't be reached refuses too, with the request's error.
        Server.masterServerURL = "http://127.0.0.1:" + MasterServer.FreePort() + "/server/api";
        game.Set("ServerName", "Test Server");
        game.Click("CreateGame");
        game.Until(() => game.Screen.Contains("Error/Text: Connection refused"));
        Assert.False(Server.isNetworkActive);
        game.NoErrors();
    }

    [Theory]
    [InlineData("Join", "127.0.0.1")]
    [InlineData("DirectJoin", "10.1.2.3")]
    [InlineData("JoinLocalhost", "localhost")]
    public void JoinShowsConnectingThenTheMenuAgain(string button, string address)
    {
        using var game = Start();
        master.Get("action=update&name=Listed&port=7777&players=1&maxPlayers=4&map=Map1&password=0");
        game.Click("Multiplayer");
        game.Until(() => game.Screen.Contains("Name: Listed"));
        // Join uses the selected row's address, DirectJoin uses the typed JoinIP, and
        // JoinLocalhost uses "localhost", as the theory data lists.
        game.Click("ServerRow(Clone)/Select");
        game.Set("JoinIP", "10.1.2.3");
        game.Click(button);
        Assert.Contains("Connecting...", game.Screen);
        Assert.Equal(address, Server.networkAddress);
        Assert.True(Globals.isMultiplayer);
        // Nothing answers, so after just over a second the attempt has ended, the join menu is
        // back and multiplayer is off again.
        game.Wait(1.1f);
        Assert.DoesNotContain("Connecting...", game.Screen);
        Assert.Contains("[DirectJoin]", game.Screen);
        Assert.False(Globals.isMultiplayer);

        // Cancelled right away; the wait then checks that the failed attempt doesn't bring
        // "Connecting..." back.
        game.Click(button, "Cancel");
        Assert.False(Server.isNetworkActive || Globals.isMultiplayer);
        game.Wait(1.1f);
        Assert.DoesNotContain("Connecting...", game.Screen);
        game.NoErrors();
    }

    [Fact]
    public void InHostedGameChatJumpsEscapeAndMapChange()
    {
        using var game = Start();
        Host(game);
        game.Set("ChatInput", "hello all");
        game.Click("Send");
        Assert.Contains("Chat/Text: ConcPlayer: hello all", game.Screen);
        // Sending also empties the chat input field.
        Assert.Equal("", Find<UnityEngine.UI.InputField>("ChatInput").text);

        var player = Globals.localPlayer;
        // Teleports to jump 1 and completes it. Afterwards the player is back at the origin, door
        // 1 is hidden and door 2 is shown.
        GameEventManager.actionTeleportToJump(player, 1);
        GameEventManager.actionCompleteJump(player);
        game.Frames(2);
        Assert.Equal(Vector3.zero, player.transform.position);
        Assert.False(Globals.activeHUB.doors[1].activeSelf);
        Assert.True(Globals.activeHUB.doors[2].activeSelf);

        game.Tap(KeyCode.Escape);
        foreach (string button in new[] { "[Resume]", "[GoToHUB]", "[ChangeSkill]", "[ChangeMap]" }) Assert.Contains(button, game.Screen);
        // The map change goes through the escape menu and reloads the scene as Map2, with a new
        // local player.
        game.Click("ChangeMap", "ChangeMaps/MapRow(Clone)#2", "ChangeMapGo");
        game.Frames(3);
        Assert.Equal("Map2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("Map2", Globals.mapInfo.mapFile);
        Assert.NotNull(Globals.localPlayer);
        Assert.Contains("[Bhop] (disabled)", game.Screen);
        game.NoErrors();
    }

    static T Find<T>(string name) where T : Component
    {
        // First throws InvalidOperationException if no component has the name.
        return UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);
    }

    [Fact]
    public void QuestionAndInputRepliesRunTheirCallbackOnce()
    {
        using var game = Start();
        Host(game);
        var ply = Globals.localPlayer.GetComponent<PlayerNetworking>();
        var replies = new List<string>();
        Assert.True(Server.AskQuestion(ply, "Ready?", "Start", "Yes", "No", replies.Add));
        // Refused while the question above still waits for its answer.
        Assert.False(Server.AskInput(ply, "Name?", "Name", "Ok", "Cancel", "x", replies.Add));
        Server.client.Send(CustomNetMessages.QUESTION, new StringMessage("Yes"));
        Assert.True(Server.AskInput(ply, "Name?", "Name", "Ok", "Cancel", "x", replies.Add));
        Server.client.Send(CustomNetMessages.INPUT, new StringMessage("Bob"));
        // A second INPUT reply finds no callback left, so replies stays "Yes", "Bob" and an error
        // is logged instead.
        Server.client.Send(CustomNetMessages.INPUT, new StringMessage("again"));
        Assert.Equal(new[] { "Yes", "Bob" }, replies);
        Assert.Contains("got a input callback but callback function is null", string.Join("\n", Debug.errors));
    }

    public class Interactable : MonoBehaviour
    {
        public string got;
        /// <summary>
        /// The message carries the sending player as Key and the text as Value.
        /// </summary>
        void OnInteract(KeyValuePair<PlayerNetworking, string> message) { got = message.Value + " from " + message.Key.GetPlayerName(); }
    }

    [Fact]
    public void InteractReachesTheNamedObjectAndLostConnectionReturnsToMenu()
    {
        using var game = Start();
        Host(game);
        var target = UnityEngine.Object.FindObjectOfType<NetworkedMapHUB>().gameObject.AddComponent<Interactable>();
        // Addressed by the HUB object's netId, and delivered to the component added to that same
        // object.
        Server.client.Send(CustomNetMessages.INTERACT, new InteractMessage { obj = target.GetComponent<NetworkIdentity>().netId, msg = "open" });
        Assert.Equal("open from ConcPlayer", target.got);

        // Simulates losing the connection; within two frames the game is back at the multiplayer
        // menu with the network stopped.
        Server.OnClientDisconnect(Server.client.connection);
        game.Frames(2);
        Assert.Contains("[Multiplayer]", game.Screen);
        Assert.False(Server.isNetworkActive);
        game.NoErrors();
    }

    [Fact]
    public void SteamNamesThePlayerAndJoinsFriends()
    {
        using var game = Start(steam: true);
        Assert.Contains(Environment.UserName, Debug.logs);
        // An address without a port is rejected: no network start and exactly one logged error.
        Steamworks.SteamFriends.PostJoinRequest("127.0.0.1");
        Assert.False(Server.isNetworkActive);
        Assert.Single(Debug.errors);
        Steamworks.SteamFriends.PostJoinRequest("127.0.0.1:7778");
        game.Frames(1);
        Assert.Contains("Connecting...", game.Screen);
        Assert.Equal(("127.0.0.1", 7778), (Server.networkAddress, Server.networkPort));
        game.Click("Cancel");

        Host(game);
        Assert.Equal(Environment.UserName, Globals.localPlayer.networkService.GetPlayerName());
        // Hosting publishes the host's address and the default port 7777 as rich presence;
        // quitting to the menu clears it.
        Assert.Contains("[Steam] rich presence connect = 127.0.0.1:7777", Debug.logs);
        game.Tap(KeyCode.Escape);
        game.Click("QuitToMenu");
        Assert.Equal("[Steam] rich presence cleared", Debug.logs.Last(l => l.StartsWith("[Steam]")));
    }
}
