/*
 * Par counts of concs, rockets and jumps for one jump, serialized with map data.
 */
using System;

[Serializable]
public class MapJumpParStats
{
    public int consumedConcs;
    public int consumedRockets;
    public int consumedJumps;
}
