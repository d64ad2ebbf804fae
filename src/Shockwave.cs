/*
 * Removes its GameObject when RemoveShockwave is called; the Destroy takes effect at the end of
 * the frame.
 */
using System;
using UnityEngine;

public class Shockwave : MonoBehaviour
{
	public void RemoveShockwave()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
