/*
 * Shows a message panel; clicking it hides the panel and returns to the main menu.
 */
using ConcGame;
using UnityEngine;
using UnityEngine.UI;

public class ReplayOverlay : MonoBehaviour
{

    public Text message;


    public void ShowOverlay( string msg )
    {
        message.text = msg;
        gameObject.SetActive(true);
    }

    public void OnClickOverlay()
    {
        gameObject.SetActive(false);
        // Globals is reset before the menu event fires.
        Globals.Reset();
        GameEventManager.actionReturnToMainMenu.Invoke();
    }

}
