/*
 * Serializable record of one hit: the object struck, hit point, direction vector, distance and a
 * named direction category.
 */
using UnityEngine;

[System.Serializable]
public class HitInfo {

    public GameObject Object;
    public Vector3 HitPoint;
    public Vector3 Direction;
    public float Distance;
    public DirectionState DirectionType;

    /// <summary>
    /// Six axis directions, then up/down combined with right/left and forward/back, then up/down
    /// with forward/back only.
    /// </summary>
    public enum DirectionState
    {
        forward,
        back,
        right,
        left,
        up,
        down,
        upRightForward,
        upLeftForward,
        upRightBack,
        upLeftBack,
        downRightForward,
        downLeftForward,
        downRightBack,
        downLeftBack,
        downForward,
        downBack,
        upForward,
        upBack
    }
}
