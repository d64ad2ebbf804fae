/*
 * Networked copy of a rocket. The owning client hides it and its trail and links it as the ghost
 * of its local Rocket. Other clients fly it forward at the synced speed, play its launch sound
 * and, when the server command destroys it, play its explosion.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
public class NetworkRocket : NetworkBehaviour {
    public GameObject prefabExplosion;
	public AudioClip launchSound;
	public AudioClip[] explodeSounds;

	[HideInInspector]
	[SyncVar]
	public int owningRocketID;

	[HideInInspector]
	[SyncVar]
	public float speed;

	bool isLocalVersion;

	Vector3 forwardDir;
	
	public override void OnStartAuthority()
	{
		isLocalVersion = true;
		GetComponentInChildren<Renderer> ().enabled = false;
		transform.Find ("Trail").gameObject.SetActive (false);

		// Instance IDs are per process, so a match can only come from a Rocket created on this
		// client.
		foreach (Rocket rocket in GameObject.FindObjectsOfType<Rocket> ()) {
			if (rocket.gameObject.GetInstanceID () == owningRocketID) {
				rocket.ghost = this;
				transform.position = rocket.transform.position;
				transform.rotation = rocket.transform.rotation;
				return;
			}
		}

		Debug.LogError ("Spawned ghost rocket that can't find local owner (ID: " + owningRocketID + ")");
	}

	//Client
	public override void OnStartClient() {
		if (!hasAuthority) {
			GameObject boom_sound = new GameObject ("launch");
			boom_sound.transform.position = transform.position;
			AudioSource src = boom_sound.AddComponent<AudioSource>();
			src.spatialBlend = 1f;
			src.clip = launchSound;
			src.volume = 0.25f;
			src.Play ();
			GameObject.Destroy (boom_sound, 3f);
		}
	}


    void Update() {
        if (!hasAuthority) {
            // Moves the copy from the synced speed alone: at speed 20 and a 0.02 s frame, the
            // rocket advances 0.4 units along its facing.
            transform.position += transform.forward * speed * Time.deltaTime;
        }
    }

	//Client
	public override void OnNetworkDestroy() {
		if (!isLocalVersion) {
			GameObject boom_sound = new GameObject ("boom");
			boom_sound.transform.position = transform.position;
			AudioSource src = boom_sound.AddComponent<AudioSource>();
			src.spatialBlend = 1f;
			src.clip = explodeSounds[UnityEngine.Random.Range(0, explodeSounds.Length)];
			src.volume = 0.25f;
			src.Play ();
			GameObject.Destroy (boom_sound, 3f);
			// The explosion is placed back along forwardDir from the rocket's last position.
			GameObject.Instantiate (prefabExplosion, transform.position - forwardDir, Quaternion.identity);
			Transform trail = transform.Find ("Trail");
            foreach (ParticleSystem ps in trail.GetComponentsInChildren<ParticleSystem>()) {
                ps.enableEmission = false;
            }
            // The trail is detached before the rocket object goes away and its emission is
            // stopped. Its existing particles then fade out over 5 s instead of vanishing at once.
            trail.SetParent(null);
            GameObject.Destroy(trail.gameObject, 5f);
		}
	}

	[Command]
	public void CmdExplode(Vector3 tForward) {
		forwardDir = tForward;
		NetworkServer.Destroy (gameObject);
	}
}
