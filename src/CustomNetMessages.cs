/*
 * Defines seven message ids numbered in a row after MsgType.Highest: AUTH is Highest + 1 and
 * MAPCHANGE is Highest + 7. Any new id has to go past the last one.
 */
using UnityEngine.Networking;

/// <summary>
/// The game's message ids, above UNet's own.
/// </summary>
public static class CustomNetMessages
{
    public const short AUTH = MsgType.Highest + 1;
    public const short START_PLAY = MsgType.Highest + 2;
    public const short CHAT = MsgType.Highest + 3;
    public const short INTERACT = MsgType.Highest + 4;
    public const short QUESTION = MsgType.Highest + 5;
    public const short INPUT = MsgType.Highest + 6;
    public const short MAPCHANGE = MsgType.Highest + 7;
}
