/*
 * Extends the Unity networking manager to host a game, either local-only for single play or
 * listening on a port for multiplayer, and handles the game's custom messages on both server and
 * client. Starting a server registers handlers for auth, chat, interact, question and input
 * messages. Starting a client registers chat and map-change handlers. While hosting with reporting
 * enabled, it registers the game with a master server over HTTP and pings it on a timer and on
 * each connect or disconnect. Question and input prompts share one pending-callback slot per
 * player; the Ask methods fill it and the reply handlers empty it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using SimpleJSON;
using ConcGame;

public class GameServer : NetworkManager
{
    [HideInInspector]
    public CPMPlayer localPlayer;
    /// <summary>
    /// Set in OnStartHost and cleared in OnStopServer. It decides whether QuitMultiplayer stops the
    /// host or only the client, and it gates the timed master-server pings.
    /// </summary>
    [HideInInspector]
    public bool isHostingGame;
    /// <summary>
    /// When false, no master-server registration or ping is ever sent.
    /// </summary>
    [HideInInspector]
    public bool reportToMasterServer;

    public class IPPort {
        public string ip;
        public int port;
    }

    /// <summary>
    /// Splits at the first colon, so "localhost:7777" gives ip "localhost" and port 7777. A string
    /// with no colon makes Substring throw ArgumentOutOfRangeException, and a non-numeric port
    /// makes Int32.Parse throw FormatException.
    /// </summary>
    public static IPPort ParseIPPort(string str) {
        IPPort ipport = new IPPort();
        ipport.ip = str.Substring(0, str.IndexOf(':'));
        ipport.port = Int32.Parse(str.Substring(str.IndexOf(':')+1));
        return ipport;
    }

    /// <summary>
    /// Time.time of the last timed ping. Because it starts at 0, the first ping fires as soon as
    /// Time.time passes the interval.
    /// </summary>
    float lastMasterServerPing;
    public float masterServerPingInterval = 15f;
    public string masterServerURL = "http://www.masterserver.example/server/api";

    /// <summary>
    /// Assumes the sender's connection already has a player object; an empty playerControllers list
    /// throws.
    /// </summary>
    PlayerNetworking GetPlayer(NetworkMessage msg) {
        return msg.conn.playerControllers[0].gameObject.GetComponent<PlayerNetworking>();
    }
    /// <summary>
    /// Returns null when the id has no spawned object on the server.
    /// </summary>
    PlayerNetworking GetPlayer(NetworkInstanceId id) {
        var obj = NetworkServer.FindLocalObject(id);
        if (obj != null) {
            return obj.GetComponent<PlayerNetworking>();
        }
        return null;
    }


    /// <summary>
    /// Sends only to the client that owns ply, unlike OnServerChat, which broadcasts. The client
    /// shows it through OnClientChat.
    /// </summary>
    public void SendChat(PlayerNetworking ply, string msg, string channel = "game") {
        ChatMessage chat = new ChatMessage();
        chat.player = ply.netId;
        chat.message = msg;
        chat.channel = channel;
        NetworkServer.SendToClientOfPlayer(ply.gameObject, CustomNetMessages.CHAT, chat);
    }

    public delegate void MasterServerListCallback(bool added, string msg);

    /// <summary>
    /// When reportToMasterServer is false this does nothing and callback is never invoked.
    /// Otherwise the request runs as a coroutine and callback fires once the reply arrives.
    /// </summary>
    public void AddToMasterServer(string serverName, int port, int currentPlayers, int maxPlayers, string map, string password, MasterServerListCallback callback) 
    {
        if (reportToMasterServer) {
            StartCoroutine(_AddToMasterServer(serverName, port, currentPlayers, maxPlayers, map, password, callback));
        }
    }

    IEnumerator _AddToMasterServer(string serverName, int port, int currentPlayers, int maxPlayers, string map, string password, MasterServerListCallback callback)
    {
        // The master server gets only a flag, never the password: an empty string becomes "0" and
        // anything else becomes "1".
        password = (password == string.Empty) ? "0" : "1";
        WWW www = new WWW(masterServerURL + "?action=update" +
            "&name=" + WWW.EscapeURL(serverName ?? string.Empty) + "&port=" + port +
            "&players=" + currentPlayers +
            "&maxPlayers=" + maxPlayers +
            "&map=" + WWW.EscapeURL(map ?? string.Empty) +
            "&password=" + password);
        // Suspends the coroutine until the HTTP request finishes.
        yield return www;

        Debug.Log(www.text);
        JSONNode result = JSON.Parse(www.text);
        // A failed request, or a reply that isn't JSON, parses to no node.
        if (result == null)
        {
            callback(false, www.error ?? "Invalid reply from the master server");
            yield break;
        }
        // Counts as success only when the reply's "success" field is exactly the string "true".
        callback(result["success"].Value == "true", result["message"].Value);
    }

    /// <summary>
    /// Fire-and-forget: the reply is never read, and only the current connection count is reported.
    /// </summary>
    IEnumerator PingMasterServer() 
    {
        WWW www = new WWW(masterServerURL + "?action=ping&players=" + NetworkServer.connections.Count);
        yield return www;
    }
    // Use this for initialization
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {
        if (isNetworkActive) {
            if (isHostingGame) {
                if (reportToMasterServer && Globals.isMultiplayer) {
                    // Throttles pings to one per interval. With 15 s and the last ping at 10 s,
                    // the next one fires on the first frame after 25 s.
                    if (Time.time - lastMasterServerPing > masterServerPingInterval) {
                        lastMasterServerPing = Time.time;
                        StartCoroutine(PingMasterServer());
                    }
                }
            }
        }
    }

    /// <summary>
    /// A host owns both the server and its local client, so stopping the host ends both; a pure
    /// client only disconnects.
    /// </summary>
    public void QuitMultiplayer() {
        if (!isNetworkActive) {
            Debug.LogError("Tried to close server with none active?");
            return;
        }
        
        if (isHostingGame) {
            StopHost();
        } else {
            StopClient();
        }
    }

    public void StartHostSingleplayer() {
        networkPort = Globals.singlePlayerPort;
        // When the server does not listen, only the host's own local client can join, so single
        // play opens no port.
        NetworkServer.dontListen = true;
        StartHost();
    }

    public void StartHostMultiplayer(int port) {
        networkPort = port;
        // Set explicitly because dontListen is static, and an earlier single-player session may
        // have left it true.
        NetworkServer.dontListen = false;
        StartHost();
    }


    public void ChangeMap(string sceneFile) {
        // Broadcast before the scene switch so clients clear their player list and show a loading
        // screen in OnClientMapChange.
        NetworkServer.SendToAll(CustomNetMessages.MAPCHANGE, new StringMessage(string.Empty));
        ServerChangeScene(sceneFile);
    }

    public override void OnStartServer()
    {
        NetworkServer.RegisterHandler(CustomNetMessages.AUTH, OnServerAuth);
        NetworkServer.RegisterHandler(CustomNetMessages.START_PLAY, OnServerPlayGame);
        NetworkServer.RegisterHandler(CustomNetMessages.CHAT, OnServerChat);
        NetworkServer.RegisterHandler(CustomNetMessages.INTERACT, OnServerInteract);
        NetworkServer.RegisterHandler(CustomNetMessages.QUESTION, OnServerQuestionReply);
        NetworkServer.RegisterHandler(CustomNetMessages.INPUT, OnServerInputReply);
        // Makes the selected map the server's online scene, so Globals.mapInfo must already be set
        // when the server starts.
        onlineScene = Globals.mapInfo.mapFile;
        Debug.Log("OnStartServer");
    }

    public override void OnStartHost()
    {
        isHostingGame = true;
        Globals.players.Clear();
        GameEventManager.onMapLoadingEvent();
    }

    public override void OnStopServer()
    {
        isHostingGame = false;
        // Wipes shared game state so the next session starts clean.
        Globals.Reset();
        Debug.Log("OnStopServer");
    }

    public void OnApplicationQuit() {
    }

    public override void OnServerConnect(NetworkConnection conn)
    {
        Debug.Log("OnServerConnect (OnPlayerConnected)");
        if (reportToMasterServer) {
            StartCoroutine(PingMasterServer());
        }
    }

    public override void OnServerDisconnect(NetworkConnection conn)
    {
        // The base call destroys the departing connection's player objects.
        base.OnServerDisconnect(conn);
        if (reportToMasterServer) {
            StartCoroutine(PingMasterServer());
        }
    }

    public override void OnStartClient(NetworkClient client)
    {
        // Cleared before the base call so no entries survive from an earlier session on this
        // client.
        Globals.players.Clear();
        base.OnStartClient(client);
        client.RegisterHandler(CustomNetMessages.CHAT, OnClientChat);
        client.RegisterHandler(CustomNetMessages.MAPCHANGE, OnClientMapChange);
    }

    public override void OnStopClient()
    {
    }


    public void OnFailedToConnect(NetworkConnectionError error)
    {
        Debug.Log("OnFailedToConnect");
    }

    public override void OnClientConnect(NetworkConnection conn)
    {
        Debug.Log("OnClientConnect");
        GameEventManager.onMapLoadingEvent();
    }

    public override void OnClientDisconnect(NetworkConnection conn)
    {
        Debug.Log("OnClientDisconnect");
        Debug.Log("Player left the game");
        // A disconnect before any map is loaded returns to the multiplayer menu. A disconnect
        // mid-game resets all state and goes back to the main menu.
        if (!Globals.inGame) {
            Globals.isMultiplayer = false;
            FindObjectOfType<UIMaster>().ShowMultiplayerMenu();
        } else {
            Globals.Reset();
            GameEventManager.actionReturnToMainMenu();
        }
    }

    public override void OnClientSceneChanged(NetworkConnection conn)
    {
        Debug.Log("Client finished loading scene");
        MouseLocker.RemoveLock("menu");
        // Map info is looked up by the loaded scene's name before the base call and the load
        // events, so handlers of those events see the new map.
        Globals.mapInfo = FindObjectOfType<MapManager>().GetMapInfo(SceneManager.GetActiveScene().name);
        base.OnClientSceneChanged(conn);
        GameEventManager.onMapLoadedEvent();
        GameEventManager.onMapPostLoadedEvent();
        // Only multiplayer prompts for a skill after each load.
        if (Globals.isMultiplayer) {
            GameEventManager.actionSelectSkill();
        }
    }

    void OnServerAuth(NetworkMessage msg) {
           AuthMessage authMessage = msg.ReadMessage<AuthMessage>();
           // Renames the connection's player object to the user name; the user id is only logged.
           msg.conn.playerControllers[0].gameObject.name = authMessage.userName;
           Debug.Log("AUTH user id = " + authMessage.userID);
    }

    void OnServerPlayGame(NetworkMessage netMsg) {
    }

    void OnServerChat(NetworkMessage msg) {
        StringMessage chatMsg = msg.ReadMessage<StringMessage>();
        PlayerNetworking ply =  GetPlayer(msg);

        ChatMessage chat = new ChatMessage();
        chat.player = ply.netId;
        chat.message = chatMsg.value;
        // Every client, the sender included, receives the message on the "chat" channel.
        chat.channel = "chat";
        NetworkServer.SendToAll(CustomNetMessages.CHAT, chat);
    }
    void OnClientChat(NetworkMessage msg) {
        ChatMessage chat= msg.ReadMessage<ChatMessage>();
        // A netId resolves only if this client has spawned the sender's object; otherwise the chat
        // is dropped.
        GameObject obj = ClientScene.FindLocalObject(chat.player);
        if (obj == null) {
            Debug.LogError("Chat message can't locate owning player object");
            return;
        }
        CPMPlayer ply = obj.GetComponent<CPMPlayer>();
        GameEventManager.onPlayerChat(ply.networkService.GetPlayerName(), chat.message);
    }
    void OnClientMapChange(NetworkMessage msg) {
        Globals.players.Clear();
        // The loading screen is shown with nothing to run after it.
        GameEventManager.actionShowLoadingThen(() => {});
    }


    void OnServerInteract(NetworkMessage msg) 
    {
        InteractMessage protoMsg = msg.ReadMessage<InteractMessage>();
        PlayerNetworking ply = GetPlayer(msg);
        GameObject obj = NetworkServer.FindLocalObject(protoMsg.obj);
        if (obj == null) {
            Debug.LogError("Server received interact message with unknown object");
            return;
        }
        // Delivered through SendMessage, so any component on the target with an OnInteract method
        // taking the player-and-text pair receives it. Objects without such a method are skipped
        // silently.
        obj.SendMessage("OnInteract", new KeyValuePair<PlayerNetworking, string>(ply, protoMsg.msg), SendMessageOptions.DontRequireReceiver);
    }



    /// <summary>
    /// Each player has one pending-reply slot, shared with AskInput. If a reply is still pending,
    /// this returns false without sending anything, so callers must handle the refusal.
    /// </summary>
    public bool AskQuestion(PlayerNetworking ply, string question, string title, string yesButon, string noButton, QuestionMessageReply callback) 
    {
        if (ply.questionCallback != null) {
            return false;
        }
        QuestionMessage qmsg = new QuestionMessage();
        qmsg.question = question;
        qmsg.title = title;
        qmsg.yes = yesButon;
        qmsg.no = noButton;
        ply.questionCallback = callback;
        ply.connectionToClient.Send(CustomNetMessages.QUESTION, qmsg);
        return true;
    }
    void OnServerQuestionReply(NetworkMessage msg) {
        StringMessage qmsg = msg.ReadMessage<StringMessage>();
        PlayerNetworking ply =  GetPlayer(msg);
        if (ply.questionCallback == null) {
            Debug.LogError("Player got a question callback but callback function is null");
            return;
        }
        // The slot is cleared before the callback runs so the callback itself can ask a follow-up
        // question.
        QuestionMessageReply tmp = ply.questionCallback;
        ply.questionCallback = null;
        tmp(qmsg.value);
    }

    /// <summary>
    /// Follows the same one-slot rule as AskQuestion, and also sends a default value for the input
    /// field.
    /// </summary>
    public bool AskInput(PlayerNetworking ply, string question, string title, string yesButon, string noButton, string defaultValue, QuestionMessageReply callback) 
    {
        if (ply.questionCallback != null) {
            return false;
        }
        InputMessage imsg = new InputMessage();
        imsg.question = question;
        imsg.title = title;
        imsg.yes = yesButon;
        imsg.no = noButton;
        imsg.defaultValue = defaultValue;
        ply.questionCallback = callback;
        ply.connectionToClient.Send(CustomNetMessages.INPUT, imsg);
        return true;
    }
    void OnServerInputReply(NetworkMessage msg) {
        StringMessage qmsg = msg.ReadMessage<StringMessage>();
        PlayerNetworking ply =  GetPlayer(msg);
        if (ply.questionCallback == null) {
            Debug.LogError("Player got a input callback but callback function is null");
            return;
        }
        QuestionMessageReply tmp = ply.questionCallback;
        ply.questionCallback = null;
        tmp(qmsg.value);
    }

}
