/*
 * Spawns ghost rockets over the network. The service wrapper forwards the call as a Command. On
 * the server, the ghost prefab is instantiated at the given position and rotation and tagged with
 * the shooter's rocket id and speed. It is then spawned with the calling client's authority.
 */
using UnityEngine;
using UnityEngine.Networking;

public class RocketLauncherNetworking : NetworkBehaviour
{
    public GameObject prefabGhostRocket;

    /// <summary>
    /// The ghost is spawned with the caller's authority, so its OnStartAuthority links it to the
    /// local rocket with this id.
    /// </summary>
    [Command]
    public void CmdSpawnGhostRocket(Vector3 pos, Quaternion rot, float speed, int rocketID)
    {
        GameObject ghost = Instantiate(prefabGhostRocket, pos, rot);
        NetworkRocket rocket = ghost.GetComponent<NetworkRocket>();
        rocket.owningRocketID = rocketID;
        rocket.speed = speed;
        NetworkServer.SpawnWithClientAuthority(ghost, connectionToClient);
    }
}

public class RocketLauncherNetworkingService : BaseNetworkService
{
    RocketLauncherNetworking rocketNetworkBehaviour;

    public RocketLauncherNetworkingService(RocketLauncherNetworking rocketNetworkBehaviour) : base(rocketNetworkBehaviour) {
        this.rocketNetworkBehaviour = rocketNetworkBehaviour;
    }

    public void CmdSpawnGhostRocket(Vector3 pos, Quaternion rot, float speed, int rocketID) {
        // With no network behaviour the call is dropped silently and no ghost is spawned.
        if (networkBehaviour == null) return;
        rocketNetworkBehaviour.CmdSpawnGhostRocket(pos, rot, speed, rocketID);
    }
}
