using UnityEngine;

public partial class Push : MonoBehaviour {

    public Vector3 force;

    /// <summary>
    /// Holds the last collider to enter the trigger. It may be null when the collider has no
    /// CPMPlayer.
    /// </summary>
    CPMPlayer ply = null;

	// Update is called once per frame
	void Update () {
        if (ply != null) {
            // Sets the velocity every frame rather than adding to it, so the push speed holds
            // steady while inside.
            ply.SetVelocity(force);
        }
	}

    void OnTriggerEnter(Collider other) {
        ply = other.GetComponent<CPMPlayer>();
    }

    void OnTriggerExit(Collider other) {
        if (ply != null) {
            ply = null;
        }
    }
}
