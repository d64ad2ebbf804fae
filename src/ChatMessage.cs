/*
 * UNet message carrying a player's network id, message text and channel name.
 */
using UnityEngine.Networking;

public class ChatMessage : MessageBase
{
    public NetworkInstanceId player;
    public string message;
    public string channel;
}
