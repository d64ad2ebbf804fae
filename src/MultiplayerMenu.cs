/*
 * Drives the multiplayer menu. RefreshServerList asks the master server for its list and clones a
 * hidden template row for each server under the template's parent. A selected row, a typed address
 * or localhost can then be joined as a client. CreateGame hosts the chosen map on port 7777; when
 * listing is on, it first registers with the master server and hosts only after that request
 * succeeds. Every host and join path stops any running host and shuts the network server down
 * before starting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Networking;
using ConcGame;
using SimpleJSON;
using System.Net;
using System.Net.Sockets;

public class MultiplayerMenu : MonoBehaviour
{
    public class ServerListEntryData
    {
        public string name;
        public string ip;
        public int port;
        public int players;
        public int maxPlayers;
        public bool passworded;
        public string map;
    }

    [Header("Game")]
    public UIMaster uiMaster;

    [Header("Network")]
    public GameServer server;

    [Header("Server List")]
    public GameObject prefabServerListEntry;

    [Header("Join Game")]
    public GameObject connectingMessage;

    [Header("Direct Join Game")]
    public InputField joinIP;
    public InputField joinPort;

    [Header("Create Game")]
    public ErrorMessage errorMessage;
    public InputField inputServerName;
    public InputField inputMaxPlayers;
    public InputField inputPassword;
    public Toggle inputListServer;
    public UIMapList mapList;

    private MapManager mapManager;
    private ServerListEntry selectedServer;

    /// <summary>
    /// Returns the first IPv4 address in this machine's host entry, or an empty string when there
    /// is none.
    /// </summary>
    public string LocalIPAddress()
    {
        IPHostEntry host;
        string localIP = "";
        host = Dns.GetHostEntry(Dns.GetHostName());
        foreach (IPAddress ip in host.AddressList)
        {
            if (ip.AddressFamily == AddressFamily.InterNetwork)
            {
                localIP = ip.ToString();
                break;
            }
        }
        return localIP;
    }

    void Start()
    {
        // The coroutine runs up to its first yield right away, so the list is cleared before the
        // template is deactivated; the clones are activated explicitly.
        StartCoroutine(RefreshServerList());
        prefabServerListEntry.SetActive(false);
        mapManager = FindObjectOfType<MapManager>();
    }

    public void Refresh()
    {
        StartCoroutine(RefreshServerList());
    }

    void ClearServerList()
    {
        // The template's siblings are the listed rows; the template itself is kept for cloning.
        foreach (Transform t in prefabServerListEntry.transform.parent)
        {
            if (t != prefabServerListEntry.transform)
                Object.Destroy(t.gameObject);
        }
    }

    IEnumerator RefreshServerList()
    {
        ClearServerList();

        // The reply is read after the yield. Each refresh first removes every row, so a failed
        // request leaves the list empty.
        WWW www = new WWW(server.masterServerURL + "?action=list");
        yield return www;

        Debug.Log(www.text);
        var node = JSON.Parse(www.text);
        // A failed request, or a reply that isn't JSON, parses to no node and lists nothing.
        if (node == null)
            yield break;

        foreach (JSONNode n in node["servers"].AsArray)
        {
            ServerListEntryData data = new ServerListEntryData();
            data.name       = n["name"].Value;
            data.ip         = n["ip"].Value;
            data.port       = n["port"].AsInt;
            data.players    = n["players"].AsInt;
            data.maxPlayers = n["maxplayers"].AsInt;
            data.map        = n["map"].Value;

            GameObject obj = Object.Instantiate(prefabServerListEntry);
            // Parented after it is instantiated; the local scale is then reset, since reparenting
            // while keeping world space can change it.
            obj.transform.SetParent(prefabServerListEntry.transform.parent);
            obj.SetActive(true);
            obj.transform.localScale = Vector3.one;

            ServerListEntry sle = obj.GetComponent<ServerListEntry>();
            sle.Populate(data);
        }

        // Forces a layout pass so the new rows are sized in the same frame.
        Canvas.ForceUpdateCanvases();
    }

    public void CreateGame()
    {
        // No map selected means nothing happens, and no server is listed.
        if (string.IsNullOrEmpty(mapList.selectedItem.mapFile))
            return;

        server.reportToMasterServer = inputListServer.isOn;

        // if server is listed in server list, check to make sure that request is processed first
        if (inputListServer.isOn)
        {
            // Port 7777 is reported here and also used by BeginHostedGame, so the two must change
            // together.
            server.AddToMasterServer
                (
                    inputServerName.text,
                    7777,
                    1,
                    int.Parse(inputMaxPlayers.text),
                    mapList.selectedItem.mapFile,
                    inputPassword.text,
                    delegate (bool success, string msg)
                    {
                        // On failure the master server's message is shown and no game is hosted.
                        if (!success)
                        {
                            errorMessage.errorText.text = msg;
                            errorMessage.gameObject.SetActive(true);
                        }
                        else
                        {
                            BeginHostedGame();
                        }
                    }
                );
        }
        else
        {
            BeginHostedGame();
        }
    }

    void BeginHostedGame()
    {
        // Checked again because this method also runs from the master server callback.
        if (string.IsNullOrEmpty(mapList.selectedItem.mapFile))
            return;

        // flip the host/client
        server.StopHost();
        NetworkServer.Shutdown();
        Globals.isMultiplayer = true;
        mapManager.SetMapToLoadOnServerStart(mapList.selectedItem.mapFile);
        server.StartHostMultiplayer(7777);
    }


    public void SelectServer(ServerListEntry entry)
    {
        selectedServer = entry;
    }


    public void JoinSelectedServer()
    {
        // A row destroyed by a refresh also compares equal to null under Unity's object equality,
        // so joining after a refresh needs a new selection.
        if (selectedServer == null)
            return;

        server.StopHost();
        NetworkServer.Shutdown();
        Globals.isMultiplayer = true;

        // The address and port come from the data the row was populated with.
        server.networkAddress = selectedServer.storedEntry.ip;
        server.networkPort = selectedServer.storedEntry.port;
        server.StartClient();

        connectingMessage.SetActive(true);
    }

    public void CancelJoiningServer()
    {
        server.StopClient();
        Globals.isMultiplayer = false;
    }

    public void DirectJoinHost()
    {
        // A port field that is not a number joins nothing.
        int port;
        if (!int.TryParse(joinPort.text, out port))
            return;

        server.StopHost();
        NetworkServer.Shutdown();
        Globals.isMultiplayer = true;

        // The address text is used exactly as typed; only the port is checked.
        server.networkAddress = joinIP.text;
        server.networkPort = port;
        server.StartClient();

        connectingMessage.SetActive(true);
    }

    public void DebugJoinLocalhost()
    {
        server.StopHost();
        NetworkServer.Shutdown();
        Globals.isMultiplayer = true;

        server.networkAddress = "localhost";
        server.networkPort = 7777;
        server.StartClient();

        connectingMessage.SetActive(true);
    }

}
