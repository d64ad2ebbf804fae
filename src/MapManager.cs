/*
 * Holds the map list, and reads and writes each map's jump progress as JSON files. Awake keeps the
 * object alive across scenes and subscribes to the jump-completed event. Each completion loads the
 * current map's file, grows its jump list to reach that jump, overwrites the fields for that skill
 * and writes the whole file back. The queries read the file again on every call, so nothing is
 * cached between them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ConcGame;

/// <summary>
/// Knows the maps and keeps each map's jump progress in "<mapFile>.sav" under savesDirectory.
/// </summary>
public class MapManager : MonoBehaviour
{
    [Serializable]
    public class JumpProgress
    {
        /// <summary>
        /// There are three parallel field sets, one per skill, and a run only writes the set for
        /// its own skill.
        /// </summary>
        public bool completed_conc, completed_rocket, completed_bhop;
        public float time_conc, time_rocket, time_bhop;
        public int fails_conc, fails_rocket, fails_bhop;
        public int number_conc, number_rocket, number_bhop;
    }

    // JsonUtility needs an object at the top; jumps[0] is jump 1.
    [Serializable]
    class MapProgress
    {
        public List<JumpProgress> jumps = new List<JumpProgress>();
    }

    public List<MapInformation> maps;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        GameEventManager.onJumpCompletedEvent += OnJumpCompleted;
    }

    public MapInformation GetMapInfo(string mapFile)
    {
        // Returns null when no entry has that mapFile.
        return maps.Find(mi => mi.mapFile == mapFile);
    }

    public void SetMapToLoadOnServerStart(string mapFile)
    {
        // Sets the shared Globals.mapInfo. OnJumpCompleted later reads it to choose the save file.
        Globals.mapInfo = GetMapInfo(mapFile);
    }

    string ProgressFile(string mapFile)
    {
        // This is plain string concatenation, so savesDirectory must end with a separator; for
        // example, a directory "saves/" with "Map1" gives "saves/Map1.sav".
        return Globals.savesDirectory + mapFile + ".sav";
    }

    MapProgress LoadMapProgress(string mapFile)
    {
        // A missing file counts as empty progress, not as an error.
        if (!File.Exists(ProgressFile(mapFile)))
            return new MapProgress();
        return JsonUtility.FromJson<MapProgress>(File.ReadAllText(ProgressFile(mapFile)));
    }

    public JumpProgress LoadJumpProgress(string mapFile, int jump)
    {
        MapProgress progress = LoadMapProgress(mapFile);
        // Jump numbers start at 1, so jump 1 is jumps[0]. A jump past the stored list gives a
        // fresh record with everything false; for example, jump 4 with three jumps stored.
        return jump <= progress.jumps.Count ? progress.jumps[jump - 1] : new JumpProgress();
    }

    public bool IsMapCompleted(string mapFile)
    {
        // The map's screenshot count is used as its jump count. Only Globals.selectedSkill is
        // checked, and the file is read again for every jump.
        for (int i = 1; i <= GetMapInfo(mapFile).jumpScreenShots.Count; i++)
        {
            JumpProgress jp = LoadJumpProgress(mapFile, i);
            if (Globals.selectedSkill == MapSkillType.CONC && !jp.completed_conc)
                return false;
            if (Globals.selectedSkill == MapSkillType.ROCKET && !jp.completed_rocket)
                return false;
            if (Globals.selectedSkill == MapSkillType.BHOP && !jp.completed_bhop)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Records the latest run of that jump of the current map for its skill.
    /// </summary>
    void OnJumpCompleted(CPMPlayer ply, int jump, int fails, float time, int number, MapSkillType skillType)
    {
        MapProgress progress = LoadMapProgress(Globals.mapInfo.mapFile);
        // Pads the list up to the jump number; for example, two jumps stored and jump 5 completed
        // adds three records.
        while (progress.jumps.Count < jump)
            progress.jumps.Add(new JumpProgress());
        JumpProgress jp = progress.jumps[jump - 1];
        // The latest run's values overwrite the old ones, so a slower time replaces a faster one.
        if (skillType == MapSkillType.CONC)
        {
            jp.completed_conc = true;
            jp.time_conc = time;
            jp.fails_conc = fails;
            jp.number_conc = number;
        }
        if (skillType == MapSkillType.ROCKET)
        {
            jp.completed_rocket = true;
            jp.time_rocket = time;
            jp.fails_rocket = fails;
            jp.number_rocket = number;
        }
        if (skillType == MapSkillType.BHOP)
        {
            jp.completed_bhop = true;
            jp.time_bhop = time;
            jp.fails_bhop = fails;
            jp.number_bhop = number;
        }
        File.WriteAllText(ProgressFile(Globals.mapInfo.mapFile), JsonUtility.ToJson(progress));
    }
}
