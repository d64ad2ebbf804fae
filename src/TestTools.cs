/*
 * When limitFPS is set, disables vsync and caps the frame rate at 30 on start.
 */
using UnityEngine;

public class TestTools : MonoBehaviour {

    public bool limitFPS = false;

    void Start()
    {
        if (limitFPS)
        {
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 30;
        }
    }

    void Update()
    {
        
    }
}
