/*
 * Holds a saved parent, position, rotation and stroke count.
 */
using UnityEngine;

public class MulliganTransform {
    public Transform Parent { get; set; }
    public Vector3 Position { get; set; }
    public Quaternion Rotation { get; set; }
    public int Strokes { get; set; }
}
