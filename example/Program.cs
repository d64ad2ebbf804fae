// The Unity player's stand-in: starts the game's scenes, then reads commands (standard input, or a file
// named as an argument) and runs frames at 60 a real second. Logs go to standard error, the screen to standard output.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        string data = Path.Combine(Directory.GetCurrentDirectory(), "data"), scene = "Boot";
        TextReader input = Console.In;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data") data = Path.GetFullPath(args[++i]);
            else if (args[i] == "--scene") scene = args[++i];
            else if (args[i] == "--master") Scenes.masterServerURL = args[++i];
            else if (args[i] == "--no-steam") Scenes.steam = false;
            else input = new StreamReader(args[i]);
        }
        Debug.echo = true;
        Scenes.Start(data, scene);
        Engine.Frame();
        string line;
        while ((line = input.ReadLine()) != null && line.Trim() != "quit")
        {
            string[] words = line.Trim().Split(' ', 2);
            string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
            switch (words[0])
            {
                case "":
                    continue;
                case "click":
                    if (!Engine.Click(arg)) Console.WriteLine("no active button or toggle '" + arg + "'");
                    break;
                case "set":
                    string[] nameValue = arg.Split(' ', 2);
                    if (!Engine.Set(nameValue[0], nameValue.Length > 1 ? nameValue[1] : string.Empty)) Console.WriteLine("nothing to set at '" + arg + "'");
                    break;
                case "press":
                case "release":
                    Input.SetKey(Key(arg), words[0] == "press");
                    break;
                case "tap":
                    // Held two frames, as a key press spans several: the player reads the ground every other frame.
                    Input.SetKey(Key(arg), true);
                    Engine.Frame();
                    Engine.Frame();
                    Input.SetKey(Key(arg), false);
                    break;
                case "mouse":
                    string[] d = arg.Split(' ');
                    Input.SetAxis("Mouse X", float.Parse(d[0], CultureInfo.InvariantCulture));
                    Input.SetAxis("Mouse Y", float.Parse(d[1], CultureInfo.InvariantCulture));
                    break;
                case "wait":
                    // Paced at 60 frames a real second, so the network (WWW) answers in game time as it would.
                    var clock = System.Diagnostics.Stopwatch.StartNew();
                    for (int frame = 1; frame <= Mathf.RoundToInt(float.Parse(arg, CultureInfo.InvariantCulture) * 60f); frame++)
                    {
                        Engine.Frame();
                        int ahead = frame * 1000 / 60 - (int)clock.ElapsedMilliseconds;
                        if (ahead > 0) System.Threading.Thread.Sleep(ahead);
                    }
                    continue;
                case "screen":
                    Console.Write(Engine.ScreenText());
                    Console.WriteLine("----");
                    continue;
                case "steam-join":
                    Steamworks.SteamFriends.PostJoinRequest(arg);
                    break;
                default:
                    Console.WriteLine("unknown command '" + words[0] + "'");
                    continue;
            }
            Engine.Frame();
        }
    }

    static KeyCode Key(string name)
    {
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }
}
