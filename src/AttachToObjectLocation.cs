/*
 * Lets a hit object name a transform that AttachToObject uses as the parent instead.
 */
using UnityEngine;

public class AttachToObjectLocation : MonoBehaviour {
    public Transform parent;
}
