/*
 * Play styles for a CPU player; Default comes first at zero.
 */
using UnityEngine;
using Game;

namespace Game.AI
{
    public enum CpuPlayStyle
    {
        Default,
        Aggressive,
        Defensive,
        Clean
    }
}
