/*
 * UNet message carrying a question, its title, yes and no texts and a default value.
 */
using UnityEngine.Networking;

public class InputMessage : MessageBase
{
    public string question;
    public string title;
    public string yes;
    public string no;
    public string defaultValue;
}
