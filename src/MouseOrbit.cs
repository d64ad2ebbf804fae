using UnityEngine;

/// <summary>
/// Turns around target with the mouse, distance away from it and looking at it.
/// </summary>
public class MouseOrbit : MonoBehaviour
{
    public Transform target;
    public float distance;

    private float yaw;
    private float pitch;

    void Update()
    {
        yaw += Input.GetAxisRaw("Mouse X");
        pitch += Input.GetAxisRaw("Mouse Y");
        Quaternion rotation = Quaternion.Euler(pitch, yaw, 0);
        transform.rotation = rotation;
        transform.position = target.position - rotation * Vector3.forward * distance;
    }
}
