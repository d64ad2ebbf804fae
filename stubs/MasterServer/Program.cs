// Stand-in for the game's master server: an HTTP server list on 127.0.0.1 answering /server/api?action=update|ping|list.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
// Entries keyed by the caller's address and the game port it reported. In memory only.
var servers = new Dictionary<(string ip, int port), Entry>();

var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"Master server listening on http://127.0.0.1:{port}/server/api");

while (true)
{
    HttpListenerContext ctx = listener.GetContext();
    HttpListenerRequest req = ctx.Request;
    var q = req.QueryString;
    string ip = req.RemoteEndPoint.Address.ToString();
    object answer;

    switch (q["action"])
    {
        case "update":
            string name = q["name"] ?? "";
            if (name.Trim() == "")
                answer = Result(false, "Server name can't be empty");
            else
            {
                int gamePort = Int(q["port"]);
                bool known = servers.ContainsKey((ip, gamePort));
                servers[(ip, gamePort)] = new Entry(name, ip, gamePort, Int(q["players"]), Int(q["maxPlayers"]),
                    q["map"] ?? "");
                answer = Result(true, known ? "Server updated" : "Server added");
            }
            break;
        case "ping":
            int players = Int(q["players"]);
            foreach (var key in servers.Keys.Where(k => k.ip == ip).ToList())
                servers[key] = servers[key] with { Players = players };
            answer = Result(true, "Pong");
            break;
        case "list":
            answer = new
            {
                servers = servers.Values.Select(s => new
                {
                    name = s.Name, ip = s.Ip, port = s.Port, players = s.Players, maxplayers = s.MaxPlayers, map = s.Map
                })
            };
            break;
        default:
            answer = Result(false, "Unknown action");
            break;
    }

    byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer, json));
    try
    {
        ctx.Response.ContentType = "application/json";
        ctx.Response.ContentLength64 = body.Length;
        ctx.Response.OutputStream.Write(body, 0, body.Length);
        ctx.Response.Close();
    }
    catch (Exception e) when (e is HttpListenerException or System.IO.IOException) { } // caller went away
}

static object Result(bool success, string message) => new { success = success ? "true" : "false", message };
static int Int(string s) => int.TryParse(s, out int n) ? n : 0;

record Entry(string Name, string Ip, int Port, int Players, int MaxPlayers, string Map);
