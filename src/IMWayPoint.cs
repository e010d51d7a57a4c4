/*
 * Interface for a waypoint: the next target transform and a stopping distance.
 */
using UnityEngine;

interface IMWayPoint
{
    Transform NextTarget { get; }

    float StoppinDistance { get; }
}
