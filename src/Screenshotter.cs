using UnityEngine;

public class Screenshotter : MonoBehaviour
{
    public MapHUB hub;

    private int currentJump;
    private GameObject targetObject;
    public Camera cam;
    private MouseOrbit mo;

    void Start()
    {
        Debug.Log("SCREENSHOTTER ACTIVE");
        // Starts at the first jump, since currentJump defaults to 0; hub.jumps must be non-empty.
        targetObject = hub.jumps[currentJump];
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        mo = cam.gameObject.AddComponent<MouseOrbit>();
        CenterOnTargetObject();
    }
    /// <summary>
    /// Deactivates every object that has a MonoBehaviour and every other jump, then reactivates this
    /// object, the camera and the target's whole hierarchy, so only the current jump is in the shot.
    /// </summary>
    void CenterOnTargetObject()
    {
        //Hide everything
        foreach (MonoBehaviour t in GameObject.FindObjectsOfType<MonoBehaviour>()) { t.gameObject.SetActive(false); }
        hub.SetJumpVisible(currentJump + 1);
        this.gameObject.SetActive(true);
        cam.gameObject.SetActive(true);
        //Except what we need
        Transform[] targetTrans = targetObject.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < targetTrans.Length; i++) { targetTrans[i].gameObject.SetActive(true); }
        targetObject.SetActive(true);

        //BOUNDING BOX STUFF
        Bounds bounds = new Bounds(targetObject.transform.position, Vector3.zero);
        // Called after reactivation because GetComponentsInChildren without true skips inactive
        // children.
        Collider[] cols = targetObject.GetComponentsInChildren<Collider>();
        for (int i = 0; i < cols.Length; i++) { bounds.Encapsulate(cols[i].bounds); }

        //Make Transform for camera to cener around
        if (mo.target != null) { Destroy(mo.target.gameObject); }
        GameObject go = new GameObject();
        go.transform.position = bounds.center;
        cam.transform.position = bounds.center;
        mo.target = go.transform;
        // Orbit distance is twice the box's half-diagonal. A 10×4×2 box has extents (5,2,1),
        // magnitude about 5.48, giving a distance of about 10.95.
        mo.distance = bounds.extents.magnitude * 2.0f;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Jump numbers in file names are 1-based; for example, index 2 of scene "x" saves as
            // screenshots/x.3.png.
            string file = "screenshots/" + hub.sceneFile + "." + (currentJump + 1) + ".png";
            Debug.Log("SCREENSHOT " + file + " SAVED");
            ScreenCapture.CaptureScreenshot(file);
        }
        if (Input.GetMouseButtonDown(1))
        {
             currentJump++;
             // Wraps around to the first jump after the last one.
             if (currentJump >= hub.jumps.Count) { currentJump = 0; }
             targetObject = hub.jumps[currentJump];
            CenterOnTargetObject();
            Debug.Log("SWITCHING TO JUMP " + currentJump);
        }
    }
}
