/*
 * Starts a fresh game and checks that the main menu shows, the replay folder exists, and default
 * keybinds and settings are written to save files.
 */
using System.IO;
using ConcGame;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartShowsMainMenuAndWritesDefaults()
    {
        using var game = new Game();
        Assert.Contains("[Singleplayer]", game.Screen);
        Assert.True(Globals.inMainMenu);
        Assert.True(Directory.Exists(Path.Combine(game.data, "Replays")));
        string binds = File.ReadAllText(Path.Combine(game.data, "Save", "keybinds.sav"));
        // Keys are matched by their integer enum value, the form the saved text holds them in.
        Assert.Contains("\"keyForward\":" + (int)KeyCode.W, binds);
        Assert.Contains("\"keyCrouch\":" + (int)KeyCode.LeftControl, binds);
        Assert.Contains("\"sensitivity\":1", File.ReadAllText(Path.Combine(game.data, "Save", "settings.sav")));
        game.NoErrors();
    }
}
