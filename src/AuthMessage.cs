/*
 * UNet message carrying a user name and a 64-bit user id.
 */
using UnityEngine.Networking;

public class AuthMessage : MessageBase
{
    public string userName;
    public ulong userID;
}
