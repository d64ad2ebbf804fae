/*
 * Holds a player's networked state. The name and the walk blend values are sync vars: a Command
 * sets them on the server, and clients receive the new values. Jump state goes from the caller to
 * the server and then back out as an Rpc, which plays the jump or upright animation on every
 * client. CmdSetCurrentJumpNumber hands the chosen jump to the server's HUB.
 */
using UnityEngine;
using UnityEngine.Networking;
using ConcGame;

public delegate void QuestionMessageReply(string reply);

/// <summary>
/// The player's networked state: name, walk animation and jump state, and the shared current jump.
/// </summary>
public class PlayerNetworking : NetworkBehaviour
{
    [HideInInspector]
    public QuestionMessageReply questionCallback;

    [SyncVar]
    public string playerName = "ConcPlayer";

    [SyncVar]
    public float animForward;

    [SyncVar]
    public float animSide;

    public bool IsLocalPlayer()
    {
        return isLocalPlayer;
    }

    public string GetPlayerName()
    {
        return playerName;
    }

    [Command]
    public void CmdSetPlayerName(string name)
    {
        playerName = name;
    }

    [Command]
    public void CmdSetCurrentJumpNumber(int jump)
    {
        Globals.activeHUB.netHUB.SetCurrentJump(jump);
    }

    [Command]
    public void CmdSetJumpState(bool jumping)
    {
        RpcOnJumpState(jumping);
    }

    [ClientRpc]
    public void RpcOnJumpState(bool jumping)
    {
        // On each client, the first Animator under this player is switched straight to the named
        // state, with no blending.
        GetComponentInChildren<Animator>().Play(jumping ? "Jump" : "UprightMotion");
    }

    [Command]
    public void CmdSetAnimationState(float forward, float side)
    {
        animForward = forward;
        animSide = side;
    }

    public PlayerNetworkingService.WalkAnimState GetAnimState()
    {
        return new PlayerNetworkingService.WalkAnimState(animForward, animSide);
    }
}
