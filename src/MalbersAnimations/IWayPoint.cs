/*
 * Waypoint interface: the next target transform and a stopping distance.
 */
using UnityEngine;

namespace MalbersAnimations
{
    interface IWayPoint
    {
        Transform NextTarget { get; }

        float StoppingDistance { get; }
    }
}
