/*
 * Wraps a player's network behaviour so game code can call one API online or offline, where a null
 * behaviour means no networking. Offline, the base reports the player as local with net id 0 and
 * names default to "ConcPlayer". Jump state plays the animation directly and walk state reads as
 * zero. Online, each call is forwarded to the PlayerNetworking commands and getters.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BaseNetworkService {
    public NetworkBehaviour networkBehaviour;
    public BaseNetworkService(NetworkBehaviour networkBehaviour) {
        this.networkBehaviour = networkBehaviour;
    }
    public bool IsLocalPlayer() {
        if (networkBehaviour == null) return true;
        return networkBehaviour.isLocalPlayer;
    }
    public NetworkInstanceId GetNetID() {
        if (networkBehaviour == null) return new NetworkInstanceId(0);
        return networkBehaviour.netId;
    }
}
public class PlayerNetworkingService : BaseNetworkService 
{
    CPMPlayer player;
    PlayerNetworking playerNetworkBehaviour;

    /// <summary>
    /// Forward and sideways walk amounts, as returned from GetAnimState.
    /// </summary>
    public class WalkAnimState {
        public float forward;
        public float side;

        public WalkAnimState(float _forward, float _side) {
            forward = _forward;
            side = _side;
        }
    }

    //Constructor
    public PlayerNetworkingService(CPMPlayer player, PlayerNetworking playerNetworkBehaviour) : base(playerNetworkBehaviour) {
        this.player = player;
        this.playerNetworkBehaviour = playerNetworkBehaviour;
    }

    //Player properies
    public void SetPlayerName(string name) {
        // The check reads the base field, which the constructor fills with the same object as
        // playerNetworkBehaviour.
        if (networkBehaviour == null) return;
        playerNetworkBehaviour.CmdSetPlayerName(name);
    }

    public string GetPlayerName() {
        if (networkBehaviour == null) return "ConcPlayer";
        return playerNetworkBehaviour.GetPlayerName();
    }

    public void CmdSetCurrentJumpNumber(int jump) {
        if (networkBehaviour == null) return;
        playerNetworkBehaviour.CmdSetCurrentJumpNumber(jump);
    }

 
    public void CmdSetJumpState(bool jumping) {
        if (networkBehaviour == null) {
            // Offline there is no server round trip to play the jump animation, so it is played
            // here directly.
            player.anim.Play(jumping ? "Jump" : "UprightMotion");
            return;
        }
        playerNetworkBehaviour.CmdSetJumpState(jumping);
    }
    public void RpcOnJumpState(bool jumping) {
        if (networkBehaviour == null) return;
        playerNetworkBehaviour.RpcOnJumpState(jumping);
    }


    public void CmdSetAnimationState(float fwd, float side) {
        if (networkBehaviour == null) return;
        playerNetworkBehaviour.CmdSetAnimationState(fwd, side);
    }
    public WalkAnimState GetAnimState() {
        if (networkBehaviour == null) return new WalkAnimState(0,0);
        return playerNetworkBehaviour.GetAnimState();
    }
}
