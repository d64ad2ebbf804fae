using UnityEngine;

public class UIAnimRotate : MonoBehaviour
{
    public float speed = 10;
	// Update is called once per frame
	void Update () {
        // Scaling by deltaTime makes speed degrees per second, whatever the frame rate.
        transform.eulerAngles += new Vector3(0, 0, Time.deltaTime * speed);
    }
}
