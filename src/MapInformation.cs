using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MapInformation
{
    public string mapName = string.Empty;
    // The map's scene name.
    public string mapFile = string.Empty;
    // mapFile of the map that must be completed first; empty for none.
    public string unlockRequirement = string.Empty;
    // One a jump, so their count is the map's jump count.
    public List<Sprite> jumpScreenShots = new List<Sprite>();
    public List<MapJumpParStats> parStats = new List<MapJumpParStats>();
    public List<MapSkillType> supportedSkills = new List<MapSkillType>();
}
