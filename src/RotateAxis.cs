using UnityEngine;

public enum RotateAxis
{

    /// <summary>
    /// Lowercase axis names; x is 0, the default.
    /// </summary>
    x,y,z

}
