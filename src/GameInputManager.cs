/*
 * Holds the key bindings, turns the four movement keys into axis values and survives scene loads.
 * On Start it publishes itself as the static instance. It then either writes default bindings to
 * the key-binds file or loads them from it.
 */
using System;
using System.IO;
using UnityEngine;

public class GameInputManager : MonoBehaviour
{
	/// <summary>
	/// Opposing keys cancel: holding forward and backward gives 1 - 1 = 0. With vertical false,
	/// left counts -1 and right +1.
	/// </summary>
	public float GetAxis(bool vertical)
	{
		float axis = 0f;
		if (vertical)
		{
			if (Input.GetKey(this.binds.keyForward))
			{
				axis += 1f;
			}
			if (Input.GetKey(this.binds.keyBackward))
			{
				axis -= 1f;
			}
		}
		else
		{
			if (Input.GetKey(this.binds.keyLeft))
			{
				axis -= 1f;
			}
			if (Input.GetKey(this.binds.keyRight))
			{
				axis += 1f;
			}
		}
		return axis;
	}

	private void Start()
	{
		GameInputManager.instance = this;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		// Defaults are saved at once so the file exists on the next start; the reserved keys stay
		// at KeyCode.None.
		if (!File.Exists(ConcGame.Globals.keyBindsFile))
		{
			this.binds.keyForward = KeyCode.W;
			this.binds.keyBackward = KeyCode.S;
			this.binds.keyLeft = KeyCode.A;
			this.binds.keyRight = KeyCode.D;
			this.binds.keyJump = KeyCode.Mouse1;
			this.binds.keyJump2 = KeyCode.Space;
			this.binds.keyShoot = KeyCode.Mouse0;
			this.binds.keyShoot2 = KeyCode.F;
			this.binds.keyCrouch = KeyCode.LeftControl;
			this.Save();
		}
		else
		{
			this.Load();
		}
	}

	public void Save()
	{
		// File.WriteAllText throws if the Save directory is missing; InitialLoad creates it in its
		// Awake.
		File.WriteAllText(ConcGame.Globals.keyBindsFile, JsonUtility.ToJson(this.binds));
	}

	private void Load()
	{
		try
		{
			string json = File.ReadAllText(ConcGame.Globals.keyBindsFile);
			// On any read or parse error, the existing binds stay in place and only an error is
			// logged.
			this.binds = JsonUtility.FromJson<GameInputManager.KeyBindings>(json);
		}
		catch
		{
			Debug.LogError("Settings file doesn't exist?");
		}
	}

	public GameInputManager.KeyBindings binds;

	/// <summary>
	/// Null until this object's Start runs; KeySetter and RocketLauncher read it in their own
	/// Start.
	/// </summary>
	[HideInInspector]
	public static GameInputManager instance = null;

	[Serializable]
	public struct KeyBindings
	{
		public KeyCode keyForward;

		public KeyCode keyBackward;

		public KeyCode keyLeft;

		public KeyCode keyRight;

		public KeyCode keyJump;

		public KeyCode keyJump2;

		public KeyCode keyShoot;

		public KeyCode keyShoot2;

		public KeyCode keyCrouch;

		public KeyCode keyReserved1;

		public KeyCode keyReserved2;

		public KeyCode keyReserved3;

		public KeyCode keyReserved4;

		public KeyCode keyReserved5;
	}
}
