using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ConcGame;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh game for each test: the stand-in's world and the game's static state are reset, the data
/// folder is a new temporary one, and the example's scenes are loaded as the program does.
/// </summary>
public class Game : IDisposable
{
    /// <summary>Globals reads the data path once, so a test process keeps one data folder, emptied for each game.</summary>
    public readonly string data = Path.Combine(Path.GetTempPath(), "concgame-tests-" + Environment.ProcessId);

    public Game()
    {
        if (Directory.Exists(data)) Directory.Delete(data, true);
        Start();
    }

    /// <summary>Starts (again, as a second run would) on the same data folder.</summary>
    public void Start(string scene = "Boot", bool steam = true)
    {
        Engine.Reset();
        Application.dataPath = data;
        foreach (FieldInfo f in typeof(GameEventManager).GetFields(BindingFlags.Static | BindingFlags.Public))
        {
            // Keeps only the empty handlers GameEventManager gives itself.
            var handlers = ((Delegate)f.GetValue(null))?.GetInvocationList().Where(d => d.Method.DeclaringType.DeclaringType == typeof(GameEventManager));
            f.SetValue(null, handlers == null ? null : Delegate.Combine(handlers.ToArray()));
        }
        Globals.Reset();
        Globals.selectedSkill = MapSkillType.CONC;
        Globals.mapInfo = null;
        Globals.singlePlayerPort = 29999;
        SettingsMenu.settings = new GameSettings();
        ((System.Collections.Generic.HashSet<string>)typeof(MouseLocker).GetField("locks", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        Debug.errors.Clear();
        Scenes.steam = steam;
        Scenes.Start(data, scene);
        Engine.Frame();
    }

    public void Frames(int n = 1) { for (int i = 0; i < n; i++) Engine.Frame(); }
    public void Wait(float seconds) { Engine.Run(seconds); }
    public string Screen { get { return Engine.ScreenText(); } }

    /// <summary>Clicks as the player does, then lets a frame pass.</summary>
    public void Click(params string[] names)
    {
        foreach (string name in names)
        {
            Assert.True(Engine.Click(name), "no active button " + name + "\n" + Screen);
            Engine.Frame();
        }
    }
    public void Set(string name, string value) { Assert.True(Engine.Set(name, value)); Engine.Frame(); }
    public void Tap(KeyCode key) { Input.SetKey(key, true); Engine.Frame(); Input.SetKey(key, false); Engine.Frame(); }

    /// <summary>Runs frames until the condition holds (real time bounds what waits on the network).</summary>
    public void Until(Func<bool> condition, float seconds = 10f)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            Assert.True(DateTime.Now < end, "timed out\n" + Screen);
            Engine.Frame();
            System.Threading.Thread.Sleep(1);
        }
    }

    public T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
    public void NoErrors() { Assert.True(Debug.errors.Count == 0, string.Join("\n", Debug.errors)); }

    /// <summary>Main menu, Singleplayer, the skill, then Play on the first card.</summary>
    public CPMPlayer PlaySingleplayer(string skill = "Conc", string play = "Play")
    {
        Click("Singleplayer", skill, play);
        Frames(3);
        return ConcGame.Globals.localPlayer;
    }

    public void Dispose()
    {
        Engine.Reset();
    }
}
