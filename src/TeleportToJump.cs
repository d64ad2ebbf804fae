/*
 * Teleports a player-layer object entering the trigger to targetJump.
 */
using UnityEngine;

public class TeleportToJump : MonoBehaviour {

    CPMPlayer ply = null;

    public int targetJump = 1;

	void Update () {
        if(ply != null) {
            ply.KillVelocity();
            GameEventManager.actionTeleportToJump(ply, targetJump);
            // Clearing the player makes the teleport fire once per entry, on the next Update.
            ply = null;
        }
	}

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.layer == LayerMask.NameToLayer("Player")) {
            ply = other.GetComponentInChildren<CPMPlayer>();
        }
    }
}
