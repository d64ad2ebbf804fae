/*
 * At start, if Steam is initialized, logs the persona name, registers a handler for rich-presence
 * join requests and requests user stats. A join request parses the connect string into address and
 * port, marks the session multiplayer, starts the server as a client and shows the connecting
 * message.
 */
using UnityEngine;
using UnityEngine.UI;
using Steamworks;
using ConcGame;

public class SteamCore : MonoBehaviour
{	
    public GameServer server;

    public GameObject uiConnectingMessage;

	// Use this for initialization
	void Start ()
	{
		if (SteamManager.Initialized)
		{
            string name = SteamFriends.GetPersonaName();
            Debug.Log(name);

            gameJoinCallback = Callback<GameRichPresenceJoinRequested_t>.Create(OnJoinGame);

            steamStatsConnected = SteamUserStats.RequestCurrentStats();
            if (steamStatsConnected) {
                Debug.Log("Received steam user stats");
            }
		}
        else {
            Debug.Log("No Steam?");
        }
	}
	
    void OnJoinGame(GameRichPresenceJoinRequested_t pCallback)
    {
        Debug.Log("GameRichPresenceJoinRequested_t: " + pCallback.m_rgchConnect);

        GameServer.IPPort addr = GameServer.ParseIPPort(pCallback.m_rgchConnect);

        Globals.isMultiplayer = true;

        server.networkAddress = addr.ip;
        server.networkPort = addr.port;
        server.StartClient();

        uiConnectingMessage.SetActive(true);
    }

    /// <summary>
    /// Held in a field so the registered callback stays referenced.
    /// </summary>
    Callback<GameRichPresenceJoinRequested_t> gameJoinCallback;


    bool steamStatsConnected;
  
}
