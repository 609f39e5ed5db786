/*
 * Defines the data shape of a coop mission trail, which is serialized to and from JSON: a trail
 * holds an array of missions, each with a map name and integer arrays. A freshly constructed
 * object has empty arrays rather than null.
 */
using System;

namespace AIFrameworkNET.Patches.Data
{
    internal sealed class CooperationMission
    {
        public string MapName { get; set; }
        public int[] AITypes { get; set; } = Array.Empty<int>();
        public int[] PlayerSpawns { get; set; } = Array.Empty<int>();
        public int[] Teams { get; set; } = Array.Empty<int>();
        public int[] Villages { get; set; } = Array.Empty<int>();
    }

    internal sealed class CooperationTrail
    {
        public CooperationMission[] Missions { get; set; } = Array.Empty<CooperationMission>();
    }
}
