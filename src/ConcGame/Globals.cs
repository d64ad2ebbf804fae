/*
 * Static state shared across scenes: mode flags, current jump indices, map and skill selection,
 * volumes, the player list and the replay and save paths under Application.dataPath. Reset sets
 * the session flags back to false or zero and empties the player list. It leaves mapInfo,
 * activeHUB, selectedSkill, volumes, paths and localPlayer as they were.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ConcGame
{
	public static class Globals
	{
		public static void Reset()
		{
			Globals.inGame = false;
			Globals.activeJump = 0;
			Globals.skipToJump = 0;
			Globals.isMultiplayer = false;
			Globals.inReplay = false;
			Globals.inMainMenu = false;
			Globals.players.Clear();
			Debug.Log("RESET GLOBALS");
		}

		public static bool inMainMenu = false;

		public static bool inGame = false;

		public static bool inReplay = false;

		public static int activeJump = 0;

		public static int skipToJump = 0;

		public static bool isMultiplayer = false;

		public static MapInformation mapInfo;

		public static MapHUB activeHUB = null;

		public static MapSkillType selectedSkill;

		public static float volumeMusic = 1f;

		public static float volumeSound = 1f;

		public static List<CPMPlayer> players = new List<CPMPlayer>();

		/// <summary>
		/// Each directory path ends in a slash so a file name can be appended directly;
		/// keyBindsFile and settingsFile both sit inside savesDirectory.
		/// </summary>
		public static string replayDirectory = Application.dataPath + "/Replays/";

		public static string savesDirectory = Application.dataPath + "/Save/";

		public static string keyBindsFile = Application.dataPath + "/Save/keybinds.sav";

		public static string settingsFile = Application.dataPath + "/Save/settings.sav";

		public static int singlePlayerPort = 29999;

		public static CPMPlayer localPlayer;
	}
}
