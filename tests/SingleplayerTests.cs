/*
 * Plays singleplayer through the Game harness: menu cards per skill, starting the local host,
 * walking and looking, fail triggers, clearing jumps and saved progress, HUB portals and doors,
 * push pads and the escape menu. The helpers hold keys until a condition holds, clear a jump by
 * walking forward into its end trigger, and split the screen text into the first two map cards.
 * Some tests raise GameEventManager.onJumpCompletedEvent directly with Globals.mapInfo set, to
 * record progress before any menu is opened.
 */
using System;
using System.IO;
using ConcGame;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class SingleplayerTests
{
    /// <summary>
    /// Spawn point of jump 1 on Map1; the tests compare positions against it.
    /// </summary>
    static readonly Vector3 spawn1 = new Vector3(0f, 0f, 100f);

    /// <summary>Holds a key until the condition holds, then lets it go.</summary>
    static void Hold(Game game, KeyCode key, Func<bool> until)
    {
        Input.SetKey(key, true);
        game.Until(until);
        Input.SetKey(key, false);
    }

    /// <summary>Walks to the end trigger and clicks the "Jump n Complete" banner.</summary>
    static void Clear(Game game)
    {
        // Assumes walking straight forward from the spawn reaches the end trigger, which shows
        // this overlay.
        var overlay = game.Find<UIMaster>().jumpCompleteOverlay.gameObject;
        Hold(game, KeyCode.W, () => overlay.activeSelf);
        Assert.Contains("Message: Jump " + Globals.activeJump + " Complete", game.Screen);
        game.Click("JumpComplete");
    }

    /// <summary>A jump key press as a player makes it (a few frames long).</summary>
    static void Jump(Game game)
    {
        // Held for three frames, with a one-second wait after each press, so repeated calls are
        // spaced apart.
        Input.SetKey(KeyCode.Space, true);
        game.Frames(3);
        Input.SetKey(KeyCode.Space, false);
        game.Wait(1f);
    }

    /// <summary>The screen split at the second map's card: [0] the first card, [1] the second.</summary>
    static string[] Cards(Game game) { return game.Screen.Split("Title: Advanced"); }

    static SingleplayerMenu Menu(Game game) { return game.Find<UIMaster>().singleplayerMenu.GetComponent<SingleplayerMenu>(); }

    [Theory]
    [InlineData("Conc", "Total Concs Used: 0")]
    [InlineData("Rocket", "Total Rockets Used: 0")]
    [InlineData("Bhop", "Total Jumps: 0")]
    public void SkillOpensMapCardsWithLockedThumbnailsAndMaps(string skill, string consumed)
    {
        using var game = new Game();
        game.Click("Singleplayer", skill);
        string[] cards = Cards(game);
        // An unplayed map shows zeros, only Jump1 enabled, Jump2 greyed and no lock. The second
        // map's card is locked.
        Assert.Contains("Completed: 0/10 Jumps Completed", cards[0]);
        Assert.Contains("Time: Time: 00:000", cards[0]);
        Assert.Contains("Fails: Fails: 0", cards[0]);
        Assert.Contains(consumed, cards[0]);
        Assert.Contains("[Jump1]\n", cards[0]);
        Assert.Contains("[Jump2] (greyed)", cards[0]);
        Assert.DoesNotContain("LOCKED", cards[0]);
        Assert.Contains("Lock: LOCKED", cards[1]);
        // Clicking the greyed Jump3 starts no server.
        game.Click("Jump3");
        Assert.False(NetworkServer.active);
        game.NoErrors();
    }

    [Fact]
    public void PlayStartsSingleplayerHostOnFirstJumpWithHud()
    {
        using var game = new Game();
        var player = game.PlaySingleplayer();
        // Singleplayer hosts on port 29999.
        Assert.Equal(29999, game.Find<GameServer>().networkPort);
        Assert.True(NetworkServer.active);
        Assert.Equal(spawn1, player.transform.position);
        string hud = game.Screen;
        Assert.Contains("JumpNumber: Jump 1", hud);
        Assert.Contains("FailCount: 0 Fails", hud);
        Assert.Contains("Consumed: 0 Concs Used", hud);
        game.Wait(1f);
        // One second in, the timer reads "01:" followed by milliseconds.
        Assert.Contains("JumpTimer: 01:", game.Screen);
        game.NoErrors();
        // A start that fails for a reason other than the port is not retried on the next port.
        Assert.Throws<NullReferenceException>(() => Menu(game).BeginSingleplayerGame("NoSuchMap", 1));
        // The port stays 29999, so the failed start did not move on to the next port.
        Assert.Equal(29999, Globals.singlePlayerPort);
    }

    [Fact]
    public void PlayerWalksStrafesJumpsCrouchesAndLooks()
    {
        using var game = new Game();
        var player = game.PlaySingleplayer();
        // A key held for one frame that the player spends on the ground moves it too.
        game.Until(() => player.GetComponent<CharacterController>().isGrounded);
        Input.SetKey(KeyCode.W, true);
        game.Frames();
        Input.SetKey(KeyCode.W, false);
        game.Wait(0.5f);
        Assert.True(player.transform.position.z > spawn1.z);
        // Once the player is past z 105 and the key is released, the player comes to rest. Its z
        // doesn't change over the next half second, and its flat velocity is zero.
        Hold(game, KeyCode.W, () => player.transform.position.z > 105f);
        game.Wait(1f);
        float z = player.transform.position.z;
        game.Wait(0.5f);
        Assert.Equal(z, player.transform.position.z, 2);
        Assert.Equal(Vector3.zero, player.GetFlatVelocity());
        Hold(game, KeyCode.D, () => player.transform.position.x > 1f);
        Input.SetKey(KeyCode.Space, true);
        // Ten frames of jump lift the player above 0.5. After 1.5 seconds it is back on the ground
        // at height 0.
        game.Frames(10);
        Input.SetKey(KeyCode.Space, false);
        Assert.True(player.transform.position.y > 0.5f);
        game.Wait(1.5f);
        Assert.Equal(0f, player.transform.position.y, 2);
        Input.SetKey(KeyCode.LeftControl, true);
        game.Wait(0.5f);
        // Crouching lowers the view to the player's own height.
        Assert.Equal(player.transform.position.y, player.playerView.position.y, 2);
        Input.SetKey(KeyCode.LeftControl, false);
        Input.SetAxis("Mouse X", 10f);
        Input.SetAxis("Mouse Y", -10f);
        game.Frames();
        // Mouse X 10 and Mouse Y -10 give 13.5 degrees each. A further -200 clamps pitch at 90.
        Assert.Contains("yaw 13.5 pitch 13.5", game.Screen);
        Input.SetAxis("Mouse Y", -200f);
        game.Frames();
        Assert.Contains("yaw 13.5 pitch 90.0", game.Screen);
        game.NoErrors();
    }

    [Fact]
    public void BhopCountsEveryJump()
    {
        using var game = new Game();
        game.PlaySingleplayer("Bhop");
        for (int i = 0; i < 3; i++) Jump(game);
        // Bhop counts each jump press, so three presses show "3 Jumps".
        Assert.Contains("Consumed: 3 Jumps", game.Screen);
        game.NoErrors();
    }

    [Fact]
    public void FallingIntoFailTriggerRestartsTheJumpOnItsSpawn()
    {
        using var game = new Game();
        var player = game.PlaySingleplayer("Bhop");
        Jump(game);
        Assert.Contains("Consumed: 1 Jump\n", game.Screen);
        // Walking backward from the spawn reaches the fail trigger.
        Hold(game, KeyCode.S, () => game.Find<HUD>().failCount == 1);
        // A fail puts the player back on the spawn with zero velocity. It counts 1 fail and resets
        // the consumed count and the timer.
        Assert.Equal(spawn1, player.transform.position);
        Assert.Equal(Vector3.zero, player.GetVelocity());
        game.Frames();
        string hud = game.Screen;
        Assert.Contains("FailCount: 1 Fail\n", hud);
        Assert.Contains("Consumed: 0 Jumps", hud);
        Assert.Contains("JumpTimer: 00:0", hud);
        game.NoErrors();
    }

    [Fact]
    public void ClearingJumpShowsDialogSavesProgressAndRetries()
    {
        using var game = new Game();
        game.PlaySingleplayer();
        Clear(game);
        string dialog = game.Screen;
        // The clear took one or two seconds. The dialog shows the map's par of 2 concs, and
        // progress is saved as Map1.sav.
        Assert.Matches("StatTime: Time: 0[12]:\\d{3}", dialog);
        Assert.Contains("StatFails: Fails: 0", dialog);
        Assert.Contains("StatItems: Concs: 0 (Par 2)", dialog);
        Assert.True(File.Exists(Path.Combine(game.data, "Save", "Map1.sav")));
        // Retry restarts the same jump 1.
        game.Click("Retry");
        game.Frames(2);
        Assert.Contains("JumpNumber: Jump 1", game.Screen);
        Clear(game);
        game.Click("MainMenu", "Singleplayer", "Conc");
        string card = Cards(game)[0];
        // The card now shows 1 of 10 done, a tick and time for Jump1, Jump2 enabled and Jump3
        // still greyed.
        Assert.Contains("Completed: 1/10 Jumps Completed", card);
        Assert.Contains("Jump1/Tick: done", card);
        Assert.Matches("Jump1/Timer: 0[12]:\\d{3}", card);
        Assert.Contains("[Jump2]\n", card);
        Assert.Contains("[Jump3] (greyed)", card);
        game.Click("Jump2");
        game.Frames(3);
        Assert.Contains("JumpNumber: Jump 2", game.Screen);
        game.NoErrors();
    }

    [Fact]
    public void ClearingAllTenShowsLevelCompleteAndUnlocksNextMapForThatSkill()
    {
        using var game = new Game();
        game.PlaySingleplayer();
        for (int jump = 1; jump <= 10; jump++)
        {
            Assert.Contains("JumpNumber: Jump " + jump, game.Screen);
            Clear(game);
            // After the tenth clear there is no Next, only Level Complete.
            if (jump < 10) game.Click("Next");
        }
        string screen = game.Screen;
        Assert.DoesNotContain("[Next]", screen);
        Assert.Contains("Level Complete!", screen);
        game.Click("ReturnToMenu");
        game.Frames(2);
        string[] cards = Cards(game);
        Assert.Contains("Completed: 10/10 Jumps Completed", cards[0]);
        Assert.Contains("Total Concs Used", cards[0]);
        // Clearing the map unlocks the second map for Conc only; the Rocket cards keep it locked.
        Assert.DoesNotContain("LOCKED", cards[1]);
        game.Click("SingleplayerMenu/Back", "Singleplayer", "Rocket");
        Assert.Contains("LOCKED", Cards(game)[1]);
        game.Click("Play");
        game.Frames(3);
        Assert.False(MouseLocker.isLocked);
        game.NoErrors();
    }

    [Theory]
    [InlineData(MapSkillType.CONC, "Conc", 75.5f, "Time: Time: 01:15:500", "Total Concs Used: 3", true)]
    [InlineData(MapSkillType.CONC, "Rocket", 75.5f, "Time: Time: 00:000", "Total Rockets Used: 0", false)]
    public void SavedProgressIsPerSkillOnTheCards(MapSkillType saved, string shown, float time, string total, string consumed, bool ticked)
    {
        using var game = new Game();
        Globals.mapInfo = game.Find<MapManager>().GetMapInfo("Map1");
        // Records jump 1 for the saved skill with 2 fails, the given time and 3 items used. The
        // Conc card then shows 01:15:500, 3 concs, 2 fails and a tick, while the Rocket card stays
        // at zeros.
        GameEventManager.onJumpCompletedEvent(null, 1, 2, time, 3, saved);
        game.Click("Singleplayer", shown);
        string card = Cards(game)[0];
        Assert.Contains(total, card);
        Assert.Contains(consumed, card);
        Assert.Contains("Fails: Fails: " + (ticked ? 2 : 0), card);
        Assert.Equal(ticked, card.Contains("Jump1/Tick: done"));
        Assert.Equal(ticked, card.Contains("[Jump2]\n"));
        game.NoErrors();
    }

    [Fact]
    public void WalkingIntoHubPortalStartsItsJump()
    {
        using var game = new Game();
        // Without a jump number the player starts in the HUB at the origin.
        Menu(game).BeginSingleplayerGame("Map1");
        game.Frames(3);
        var player = Globals.localPlayer;
        Assert.Equal(Vector3.zero, player.transform.position);
        Hold(game, KeyCode.W, () => Globals.activeJump == 1);
        // Walking into the first portal starts jump 1 within 0.1 of its spawn.
        Assert.True(Vector3.Distance(spawn1, player.transform.position) < 0.1f);
        Assert.Contains("JumpNumber: Jump 1", game.Screen);
        game.NoErrors();
    }

    [Fact]
    public void PlayOnAShortMapWithEveryJumpClearedRestartsAtJumpOne()
    {
        using var game = new Game();
        Globals.mapInfo = game.Find<MapManager>().GetMapInfo("Map1");
        // Leaves two screenshot entries, so Map1 counts as a two-jump map. Both jumps are then
        // completed.
        Globals.mapInfo.jumpScreenShots.RemoveRange(2, 8);
        GameEventManager.onJumpCompletedEvent(null, 1, 0, 2f, 0, MapSkillType.CONC);
        GameEventManager.onJumpCompletedEvent(null, 2, 0, 2f, 0, MapSkillType.CONC);
        game.PlaySingleplayer();
        Assert.Equal(1, Globals.activeJump);
        game.NoErrors();
    }

    [Theory]
    [InlineData("conc", 2)]
    [InlineData("rocket", 0)]
    public void HubDoorOpensFromSavedProgressOfTheSkill(string skill, int jump)
    {
        using var game = new Game();
        Globals.mapInfo = game.Find<MapManager>().GetMapInfo("Map1");
        // Only jump 1 is completed, and only for Conc.
        GameEventManager.onJumpCompletedEvent(null, 1, 0, 2f, 0, MapSkillType.CONC);
        game.Click("Singleplayer");
        game.Find<UIMaster>().selectSkillMenu.GetComponent<SelectSkillMenu>().SetSkillType(skill);
        Menu(game).BeginSingleplayerGame("Map1");
        game.Frames(3);
        var player = Globals.localPlayer;
        // Placed before a HUB door. For Conc it is open and leads into jump 2. For Rocket no jump
        // starts and the player stays below z 4.
        player.transform.position = new Vector3(3f, 0f, 2f);
        Input.SetKey(KeyCode.W, true);
        game.Wait(1f);
        Input.SetKey(KeyCode.W, false);
        Assert.Equal(jump, Globals.activeJump);
        Assert.True(jump > 0 || player.transform.position.z < 4f);
        game.NoErrors();
    }

    [Fact]
    public void PushPadDrivesThePlayerOnlyWhileInside()
    {
        using var game = new Game();
        Menu(game).PlayJump("Map1", 2);
        game.Frames(3);
        var player = Globals.localPlayer;
        // The push pad lies between z 206.6 and 209.5. The top flat speed inside it is 15, and the
        // player stops after leaving it without completing the jump.
        Hold(game, KeyCode.W, () => player.transform.position.z > 206.6f);
        float fastest = 0f;
        while (player.transform.position.z < 209.5f)
        {
            game.Frames();
            fastest = Math.Max(fastest, player.GetFlatVelocity().magnitude);
        }
        Assert.Equal(15f, fastest, 2);
        game.Wait(2f);
        Assert.Equal(Vector3.zero, player.GetFlatVelocity());
        Assert.False(game.Find<UIMaster>().jumpCompleteOverlay.gameObject.activeSelf);
        game.NoErrors();
    }

    [Fact]
    public void EscapeMenuFreezesLookResumesAndQuitsToMainMenu()
    {
        using var game = new Game();
        var player = game.PlaySingleplayer();
        game.Tap(KeyCode.Escape);
        string menu = game.Screen;
        Assert.Contains("[Resume]", menu);
        // The singleplayer escape menu has no GoToHUB or ChangeSkill buttons, and look input is
        // ignored while it is open.
        Assert.DoesNotContain("[GoToHUB]", menu);
        Assert.DoesNotContain("[ChangeSkill]", menu);
        Input.SetAxis("Mouse X", 10f);
        game.Frames();
        Assert.Contains("yaw 0.0", game.Screen);
        game.Click("Resume");
        Assert.DoesNotContain("[Resume]", game.Screen);
        Input.SetAxis("Mouse X", 10f);
        game.Frames();
        // After Resume the same mouse input turns 13.5 degrees again.
        Assert.Contains("yaw 13.5", game.Screen);
        game.Tap(KeyCode.Escape);
        game.Click("QuitToMenu");
        game.Frames();
        Assert.Contains("[Singleplayer]", game.Screen);
        Assert.DoesNotContain("HUD", game.Screen);
        // Back at the main menu, the camera is at the menu position and the server has stopped.
        Assert.Contains("Camera: (0.00, 2.00, -10.00)", game.Screen);
        Assert.False(NetworkServer.active);
        Assert.True(Globals.inMainMenu);
        game.NoErrors();
    }
}
