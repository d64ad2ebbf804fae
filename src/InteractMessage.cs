/*
 * UNet message naming a networked object by instance id, with a text.
 */
using UnityEngine.Networking;

public class InteractMessage : MessageBase
{
    public NetworkInstanceId obj;
    public string msg;
}
