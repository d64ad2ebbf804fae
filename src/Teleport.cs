/*
 * Sends a player-layer object entering the trigger back to its current jump's spawn by raising the
 * fail-jump action, after playing the optional sound.
 */
using UnityEngine;

public class Teleport : MonoBehaviour {

    public AudioClip teleportSound;

    // Use this for initialization
    void Start() {

    }

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.layer == LayerMask.NameToLayer("Player")) {
            var ply = other.GetComponentInChildren<CPMPlayer>();
            if (teleportSound != null) {
                ply.PlayLocalSound(teleportSound);
            }

            GameEventManager.actionFailJump(ply);
        }
    }
}
