/*
 * Networked copy of a conc that other players see and hear explode; the owning client keeps its
 * own local Conc and hides this copy. On the owning client it links itself as that Conc's ghost. A
 * server command destroys it, which plays the explosion on the non-owning clients.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
public class NetworkConc : NetworkBehaviour
{
    public AudioClip[] explodeSounds;
    public AudioClip[] bounceSounds;
    public GameObject prefabShockwave;

    [SyncVar]
    [HideInInspector]
    public int owningConcID;

    /// <summary>
    /// True only on the client with authority, and it keeps the destroy effects off a copy the
    /// owner never sees.
    /// </summary>
    bool isLocalVersion;

    public override void OnStartAuthority()
    {
        isLocalVersion = true;
        GetComponentInChildren<Renderer>().enabled = false;


        foreach (Conc conc in GameObject.FindObjectsOfType<Conc>()) {
            // GetInstanceID is only valid within one running process, so a match can only find a
            // Conc created on this client.
            if (conc.gameObject.GetInstanceID() == owningConcID) {
                conc.ghost = this;
                transform.position = conc.transform.position;
                transform.rotation = conc.transform.rotation;
                return;
            }
        }

        Debug.LogError("Spawned ghost conc that can't find local owner (ID: " + owningConcID + ")");
    }

    public override void OnStartClient()
    {

    }

    //Client
    public override void OnNetworkDestroy()
    {
        if (!isLocalVersion) {
            GameObject boom_sound = new GameObject("boom");
            boom_sound.transform.position = transform.position;
            AudioSource src = boom_sound.AddComponent<AudioSource>();
            src.spatialBlend = 1f;
            src.clip = explodeSounds[UnityEngine.Random.Range(0, explodeSounds.Length)];
            src.volume = 0.25f;
			src.Play();
			GameObject.Destroy (boom_sound, 3f);
			GameObject.Instantiate (prefabShockwave, transform.position, Quaternion.identity);
        }
    }

    [Command]
    public void CmdExplode() {
        NetworkServer.Destroy(gameObject);
    }
}
