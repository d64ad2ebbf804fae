/*
 * Tests the settings panel, key rebinding, the screenshot tool, TestTools, time formatting,
 * UIAnimRotate, the HUD and the local address lookup. Settings and key binds are written as JSON
 * under the game's Save folder, and the second game.Start in a test checks that they load. Screen,
 * QualitySettings and Application values are process-wide statics, so tests set them before
 * starting and some restore them afterwards.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ConcGame;
using UnityEngine;
using Xunit;

public class SettingsAndToolsTests
{
    /// <summary>
    /// Settings and key binds are stored as JSON files here.
    /// </summary>
    static string SavePath(Game game, string file) { return Path.Combine(game.data, "Save", file); }

    [Fact]
    public void SettingsPanelSavesAndTheNextStartLoadsThem()
    {
        // Set before the Game is made, so the picker starts at 1280x720.
        Screen.SetResolution(1280, 720, true);
        using var game = new Game();
        game.Click("Settings");
        game.Set("Sensitivity", "1.5");
        game.Set("Music", "0.25");
        game.Set("Sound", "0.5");
        // Toggling fullscreen alone doesn't bring up Apply; only a resolution change does.
        game.Click("Fullscreen");
        Assert.DoesNotContain("[Apply]", game.Screen);
        // From 1280x720 the next entry is 1920x1080.
        game.Click("NextResolution");
        Assert.Contains("Resolution/Text: 1920x1080\n[PrevResolution]\n[NextResolution]\n[Apply]", game.Screen);
        game.Click("Apply");
        Assert.DoesNotContain("[Apply]", game.Screen);
        // Apply also carries the fullscreen toggle made earlier, so the result is 1920x1080
        // windowed.
        Assert.Equal((1920, 1080, false), (Screen.width, Screen.height, Screen.fullScreen));
        var saved = JsonUtility.FromJson<GameSettings>(File.ReadAllText(SavePath(game, "settings.sav")));
        // Fullscreen is stored as an int, 0 here for off.
        Assert.Equal((1.5f, 0.25f, 0.5f, 1920, 1080, 0), (saved.sensitivity, saved.musicVolume, saved.soundVolume, saved.screenWidth, saved.screenHeight, saved.fullscreen));

        // Changed before the restart, so the loaded settings have to bring back 1920x1080
        // windowed.
        Screen.SetResolution(800, 600, true);
        game.Start();
        Assert.Equal((1920, 1080, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal(0.25f, Globals.volumeMusic);
        game.Click("Settings");
        foreach (string line in new[] { "Sensitivity = 1.5", "Music = 0.25", "Sound = 0.5", "Fullscreen = off", "Resolution/Text: 1920x1080" })
            Assert.Contains("SettingsPanel/" + line, game.Screen);
        game.NoErrors();
    }

    [Theory]
    [InlineData("not json{")]
    [InlineData("null")]
    public void SettingsFileThatIsNotJsonLoadsAsDefaults(string text)
    {
        using var game = new Game();
        // Written after the Game exists and before Start reads it.
        File.WriteAllText(SavePath(game, "settings.sav"), text);
        Screen.SetResolution(800, 600, false);
        game.Start();
        game.NoErrors();
        // The defaults are 1920x1080 fullscreen, replacing the 800x600 windowed set just before.
        Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
        game.Click("Settings");
        Assert.Contains("Sensitivity = 1\n", game.Screen);
        Assert.Contains("Fullscreen = on", game.Screen);
    }

    [Fact]
    public void ResolutionPickerStepsOverWideResolutionsAndShowsApplyOnlyForAChange()
    {
        Screen.SetResolution(1280, 720, true);
        using var game = new Game();
        // Two steps back from 1280x720 reach 800x600, and three forward reach 1920x1080. One entry
        // therefore sits between 800x600 and 1280x720.
        game.Click("Settings", "PrevResolution", "PrevResolution");
        Assert.Contains("Resolution/Text: 800x600", game.Screen);
        Assert.Contains("[Apply]", game.Screen);
        game.Click("NextResolution", "NextResolution", "NextResolution");
        Assert.Contains("Resolution/Text: 1920x1080", game.Screen);
        game.Click("PrevResolution");
        Assert.Contains("Resolution/Text: 1280x720", game.Screen);
        // Back at the current resolution, so Apply is hidden again.
        Assert.DoesNotContain("[Apply]", game.Screen);
        game.NoErrors();
    }

    [Fact]
    public void SensitivitySetsThePlayersLookSpeed()
    {
        using var game = new Game();
        game.Click("Settings");
        game.Set("Sensitivity", "1.5");
        game.Click("Back");
        var player = game.PlaySingleplayer();
        float yaw = player.transform.eulerAngles.y;
        Input.SetAxis("Mouse X", 10f);
        game.Frames();
        // At sensitivity 1.5, a Mouse X of 10 turns 19.5 degrees in one frame. With the slider at
        // 0 the next frame adds 1.5, for 21 in all.
        Assert.Equal(yaw + 19.5f, player.transform.eulerAngles.y, 2);
        SettingsMenu.instance.sensitivitySlider.value = 0f;
        Input.SetAxis("Mouse X", 10f);
        game.Frames();
        Assert.Equal(yaw + 21f, player.transform.eulerAngles.y, 2);
        game.NoErrors();
    }

    [Fact]
    public void KeyRowRebindsToTheNextKeySavesItAndThePlayerUsesIt()
    {
        using var game = new Game();
        game.Click("Settings");
        // The mouse button is still held when the row is clicked. The row waits, showing W, and
        // doesn't take that held click as the new key.
        Input.SetKey(KeyCode.Mouse0, true);
        game.Frames();
        game.Click("Key_FORWARD");
        Assert.Contains("Key_FORWARD/Title: PRESS A KEY:\nUI/Settings/SettingsPanel/Key_FORWARD/Key: <W>", game.Screen);
        Input.SetKey(KeyCode.Mouse0, false);
        game.Frames();
        Assert.Contains("Key_FORWARD/Key: <W>", game.Screen);
        game.Tap(KeyCode.Z);
        Assert.Contains("Key_FORWARD/Title: FORWARD\nUI/Settings/SettingsPanel/Key_FORWARD/Key: Z", game.Screen);
        // Saved as the KeyCode's integer value.
        Assert.Contains("\"keyForward\":" + (int)KeyCode.Z, File.ReadAllText(SavePath(game, "keybinds.sav")));

        game.Click("Back");
        var player = game.PlaySingleplayer();
        float z = player.transform.position.z;
        // W no longer moves the player after the rebind. Z moves it more than one unit in half a
        // second.
        Input.SetKey(KeyCode.W, true);
        game.Wait(0.5f);
        Assert.Equal(z, player.transform.position.z, 2);
        Input.SetKey(KeyCode.W, false);
        Input.SetKey(KeyCode.Z, true);
        game.Wait(0.5f);
        Assert.True(player.transform.position.z > z + 1f);
        game.NoErrors();
    }

    [Theory]
    [InlineData("BACKWARD", KeyCode.Mouse2, "keyBackward")]
    [InlineData("LEFT", KeyCode.Mouse3, "keyLeft")]
    [InlineData("RIGHT", KeyCode.Mouse4, "keyRight")]
    [InlineData("JUMP", KeyCode.Mouse0, "keyJump")]
    [InlineData("JUMPALT", KeyCode.Mouse5, "keyJump2")]
    [InlineData("SHOOT", KeyCode.Tab, "keyShoot")]
    [InlineData("SHOOTALT", KeyCode.Mouse1, "keyShoot2")]
    [InlineData("CROUCH", KeyCode.Mouse6, "keyCrouch")]
    public void EachKeyRowBindsItsOwnKeyAndShowsItOnTheNextStart(string row, KeyCode key, string field)
    {
        using var game = new Game();
        string before = File.ReadAllText(SavePath(game, "keybinds.sav"));
        game.Click("Settings", "Key_" + row);
        game.Tap(key);
        string after = File.ReadAllText(SavePath(game, "keybinds.sav"));
        // Splitting both files on commas and taking the difference leaves exactly the one changed
        // field. This shows that no other bind moved.
        Assert.Equal(new[] { "\"" + field + "\":" + (int)key }, after.Split(',').Except(before.Split(',')));
        game.Start();
        game.Click("Settings");
        Assert.Contains("Key_" + row + "/Key: " + key + "\n", game.Screen);
        game.NoErrors();
    }

    [Fact]
    public void ScreenshotterOrbitsTheCurrentJumpWritesShotsAndCyclesJumps()
    {
        using var game = new Game();
        game.Start(scene: "Screenshots");
        game.Frames();
        var shot = game.Find<Screenshotter>();
        string cwd = Directory.GetCurrentDirectory();
        // Shots are written to a relative screenshots folder, so the working directory points at
        // the game data. The finally restores it even when an assertion fails.
        Directory.SetCurrentDirectory(game.data);
        try
        {
            // n runs 0 to 10 and j wraps to 0 on the last pass. That pass checks that the right
            // button cycled back to the first jump, whose file now exists.
            for (int n = 0; n <= 10; n++)
            {
                int j = n % 10;
                var jump = shot.hub.jumps[j];
                // Exactly the current jump is active, and the HUB is hidden.
                Assert.Equal(new[] { j }, Enumerable.Range(0, 10).Where(i => shot.hub.jumps[i].activeSelf));
                Assert.False(shot.hub.gameObject.activeSelf);
                var box = new Bounds(jump.transform.position, Vector3.zero);
                foreach (var c in jump.GetComponentsInChildren<Collider>()) box.Encapsulate(c.bounds);
                // The camera sits at twice the extent length of the jump's collider bounds from
                // their center.
                Assert.Equal(2f * box.extents.magnitude, Vector3.Distance(shot.cam.transform.position, box.center), 3);
                string file = "screenshots/Map1." + (j + 1) + ".png";
                Assert.Equal(n == 10, File.Exists(file));
                // Left click writes the current jump's shot; right click moves to the next jump.
                game.Tap(KeyCode.Mouse0);
                Assert.True(File.Exists(file));
                game.Tap(KeyCode.Mouse1);
            }
        }
        finally { Directory.SetCurrentDirectory(cwd); }
        game.NoErrors();
    }

    [Theory]
    [InlineData(true, 0, 30)]
    [InlineData(false, 1, -1)]
    public void TestToolsCapsTheFrameRateOnlyWhenAsked(bool limit, int vSync, int fps)
    {
        using var game = new Game();
        // Set to known values first and restored at the end, because these are global settings.
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = -1;
        new GameObject("Tools").AddComponent<TestTools>().limitFPS = limit;
        game.Frames();
        // With limitFPS on, vSync goes to 0 and the cap to 30. With it off, both keep the values
        // set above.
        Assert.Equal((vSync, fps), (QualitySettings.vSyncCount, Application.targetFrameRate));
        game.NoErrors();
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = -1;
    }

    [Theory]
    [InlineData(75.5f, "01:15:500")]
    [InlineData(15.5f, "15:500")]
    public void FormattedTimeShowsMinutesOnlyFromAMinute(float seconds, string text)
    {
        // 75.5 seconds gives "01:15:500" as minutes, seconds and milliseconds. Below a minute,
        // 15.5 gives "15:500".
        Assert.Equal(text, Util.GetFormattedTimeString(seconds));
    }

    [Fact]
    public void UIAnimRotateSpinsAtItsSpeedPerSecond()
    {
        using var game = new Game();
        var spin = new GameObject("Spinner").AddComponent<UIAnimRotate>();
        spin.speed = 90f;
        game.Wait(1f);
        // 90 degrees per second for one second ends at 90 about z, checked to one decimal place.
        Assert.Equal(90f, spin.transform.eulerAngles.z, 1);
        game.NoErrors();
    }

    [Fact]
    public void HudShowsCenterMessagesAndJumpHistory()
    {
        using var game = new Game();
        game.PlaySingleplayer();
        var hud = game.Find<HUD>();
        // The backslash-n in the text splits the shown message into two parts, and the message
        // lasts 2 seconds.
        hud.AddCenterMessage("Well\\ndone", 2f);
        Assert.Contains("UI/HUD/CenterMessage(Clone)/Text: Well | done", game.Screen);
        var anim = hud.transform.Find("CenterMessage(Clone)").GetComponent<Animator>();
        Assert.Equal("UITextIn", anim.state);
        // Just past its 2-second duration, the message animator has moved from UITextIn to
        // UITextOut.
        game.Wait(2.1f);
        Assert.Equal("UITextOut", anim.state);
        hud.AddJumpHistory(3, 0);
        hud.AddJumpHistory(4, 15);
        // Zero fails shows a green "Perfect", and 15 fails shows yellow, in the order the entries
        // were added.
        Assert.Contains("UI/HUD/JumpList/JumpEntry(Clone): Jump 3 - <color=#00ff00>Perfect</color>\nUI/HUD/JumpList/JumpEntry(Clone): Jump 4 - <color=#ffff00>15 Fails</color>\n", game.Screen);
        game.NoErrors();
    }

    [Theory]
    [InlineData(1, "<color=#ffffff>1 Fail</color>")]
    [InlineData(10, "<color=#ffffff>10 Fails</color>")]
    [InlineData(11, "<color=#ffff00>11 Fails</color>")]
    [InlineData(21, "<color=#ff0000>21 Fails</color>")]
    public void JumpHistoryColourAndWordFollowTheFails(int fails, string shown)
    {
        using var game = new Game();
        game.PlaySingleplayer();
        game.Find<HUD>().AddJumpHistory(2, fails);
        Assert.Contains("JumpEntry(Clone): Jump 2 - " + shown + "\n", game.Screen);
        game.NoErrors();
    }

    [Fact]
    public void LocalIPAddressIsAnIPv4AddressOfThisHost()
    {
        using var game = new Game();
        string ip = game.Find<UIMaster>().multiplayerMenu.GetComponent<MultiplayerMenu>().LocalIPAddress();
        Assert.Equal(AddressFamily.InterNetwork, IPAddress.Parse(ip).AddressFamily);
        // The returned text parses as IPv4 and is among this host's DNS addresses.
        Assert.Contains(IPAddress.Parse(ip), Dns.GetHostEntry(Dns.GetHostName()).AddressList);
    }
}
