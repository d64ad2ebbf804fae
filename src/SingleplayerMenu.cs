/*
 * Starts a local singleplayer game on a given map and jump: it stops any host, sets the game-mode
 * globals and starts a singleplayer host. MapUI tiles reach it through PlayJump.
 */
using UnityEngine;
using UnityEngine.Networking;
using ConcGame;

public class SingleplayerMenu : MonoBehaviour
{
    public MapManager mapManager;
    public GameServer server;
    public GameObject selectSkillMenu;

    public void BeginSingleplayerGame(string map, int jump = 0)
    {
        mapManager.SetMapToLoadOnServerStart(map);

        // flip the host/client
        server.StopHost();
        NetworkServer.Shutdown();
        // Set before the host starts. MapUI passes 1-based jump numbers, and the default is 0.
        Globals.skipToJump = jump;
        Globals.isMultiplayer = false;
        Globals.inMainMenu = false;
        server.reportToMasterServer = false;
        try
        {
            server.StartHostSingleplayer();
        }
        catch (System.Net.Sockets.SocketException)
        {
            // When the port can't be had it is raised by one and the start retried.
            Globals.singlePlayerPort++;
            BeginSingleplayerGame(map, jump);
        }
    }

    public void PlayJump(string map, int jump)
    {
        BeginSingleplayerGame(map, jump);
    }
}
