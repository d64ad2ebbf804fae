/*
 * Syncs the current jump number from server to clients and has the parent MapHUB update door
 * visibility whenever it changes.
 */
using UnityEngine;
using UnityEngine.Networking;

public class NetworkedMapHUB : NetworkBehaviour, IMapHUB {

    MapHUB hub;

    [SyncVar(hook="OnJumpChanged")]
    public int currentJump = 1;

    public override void OnStartClient() {
        hub = GetComponentInParent<MapHUB>();
        hub.netHUB= this;
        Debug.Log("[CL] HUB associated with networked HUB");
        hub.UpdateDoorVisibility(currentJump);
    }


    [Server]
    public void SetCurrentJump(int jump) {
        currentJump = jump;

    }

    [Client]
    public int GetCurrentJump() {
        return currentJump;
    }

    [Client]
    void OnJumpChanged(int jump) {
        Debug.Log("[CL] Best jump changed to " + jump);
        // A SyncVar hook replaces the automatic assignment, so it must store the value itself.
        currentJump = jump;
        hub.UpdateDoorVisibility(jump);
    }
}
