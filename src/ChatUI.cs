/*
 * Holds only a reference to the Text element used for chat.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatUI : MonoBehaviour {

    public Text         chat;
}
