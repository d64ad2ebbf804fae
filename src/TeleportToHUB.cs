/*
 * Completes the current jump when a player-layer object enters, stopping it before raising the
 * complete-jump action.
 */
using UnityEngine;

public class TeleportToHUB : MonoBehaviour {

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.layer == LayerMask.NameToLayer("Player")) {
            var ply = other.GetComponentInChildren<CPMPlayer>();
            ply.KillVelocity();
            GameEventManager.actionCompleteJump(ply);
        }
    }
}
