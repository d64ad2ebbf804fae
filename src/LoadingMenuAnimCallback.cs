/*
 * Deactivates its own GameObject when Finish is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingMenuAnimCallback : MonoBehaviour {


    public void Finish()
    {
        gameObject.SetActive(false);
    }
}
