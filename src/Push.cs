using UnityEngine;

public class Push : MonoBehaviour {

    public Vector3 force;

    /// <summary>
    /// Holds the last player to enter the trigger, until that player leaves it.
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
        CPMPlayer entering = other.GetComponent<CPMPlayer>();
        if (entering != null) {
            ply = entering;
        }
    }

    void OnTriggerExit(Collider other) {
        if (ply != null && other.GetComponent<CPMPlayer>() == ply) {
            ply = null;
        }
    }
}
