// The Unity player's stand-in: starts the game's scenes, then reads commands (standard input, or a file
// named as an argument) and runs frames at 60 a second. Logs go to standard error, the screen to standard output.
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
                    int space = arg.LastIndexOf(' ');
                    if (space < 0 || !Engine.Set(arg.Substring(0, space), arg.Substring(space + 1))) Console.WriteLine("nothing to set at '" + arg + "'");
                    break;
                case "press":
                case "release":
                    Input.SetKey(Key(arg), words[0] == "press");
                    break;
                case "tap":
                    Input.SetKey(Key(arg), true);
                    Engine.Frame();
                    Input.SetKey(Key(arg), false);
                    break;
                case "mouse":
                    string[] d = arg.Split(' ');
                    Input.SetAxis("Mouse X", float.Parse(d[0], CultureInfo.InvariantCulture));
                    Input.SetAxis("Mouse Y", float.Parse(d[1], CultureInfo.InvariantCulture));
                    break;
                case "wait":
                    Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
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
