using UnityEngine;

namespace MalbersAnimations
{
    /// <summary>Axis and direction for the raycast probing</summary>
    public enum AxisDirection { Right, Left, Up, Down, Forward, Backward };
}
