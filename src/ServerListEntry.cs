/*
 * One row of the server list; it keeps the data it was filled with, so a join can read its address
 * and port.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerListEntry : MonoBehaviour
{
    public Text serverName;
    public Text map;
    public Text playerCount;

    [HideInInspector]
    public MultiplayerMenu.ServerListEntryData storedEntry;

    public void Populate(MultiplayerMenu.ServerListEntryData data)
    {
        storedEntry = data;
        serverName.text = data.name;
        playerCount.text = data.players + " / " + data.maxPlayers;

        map.text = data.map;
    }
}
