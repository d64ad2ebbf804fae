/*
 * Startup object that creates the replay and save directories on Awake, then on Start resets
 * Globals, raises actionReturnToMainMenu and destroys itself.
 */
using System;
using System.IO;
using ConcGame;
using UnityEngine;

public class InitialLoad : MonoBehaviour
{
	private void Awake()
	{
		if (!Directory.Exists(Globals.replayDirectory))
		{
			Directory.CreateDirectory(Globals.replayDirectory);
		}
		if (!Directory.Exists(Globals.savesDirectory))
		{
			Directory.CreateDirectory(Globals.savesDirectory);
		}
	}

	private void Start()
	{
		Globals.Reset();
		// No null check is needed, because the static constructor gives this delegate a
		// placeholder handler.
		GameEventManager.actionReturnToMainMenu();
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
