using UnityEngine;
using UnityEngine.Networking;

public class ConcThrowNetworking : NetworkBehaviour
{
    public GameObject prefabGhostConc;

    /// <summary>
    /// The ghost is spawned with the caller's authority, so its OnStartAuthority links it to the
    /// local conc with this id.
    /// </summary>
    [Command]
    public void CmdSpawnGhostConc(Vector3 pos, Quaternion rot, int concID)
    {
        GameObject ghost = Instantiate(prefabGhostConc, pos, rot);
        ghost.GetComponent<NetworkConc>().owningConcID = concID;
        NetworkServer.SpawnWithClientAuthority(ghost, connectionToClient);
    }
}

public class ConcThrowNetworkingService : BaseNetworkService
{
    ConcThrowNetworking concNetworkBehaviour;

    public ConcThrowNetworkingService(ConcThrowNetworking concNetworkBehaviour) : base(concNetworkBehaviour) {
        this.concNetworkBehaviour = concNetworkBehaviour;
    }

    public void CmdSpawnGhostConc(Vector3 pos, Quaternion rot, int concID) {
        if (networkBehaviour == null) return;
        concNetworkBehaviour.CmdSpawnGhostConc(pos, rot, concID);
    }
}
