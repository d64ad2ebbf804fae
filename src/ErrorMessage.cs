/*
 * Holds only a reference to the Text element for an error message.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorMessage : MonoBehaviour {

    public Text errorText;
	
}
