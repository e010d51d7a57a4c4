using UnityEngine;

/// <summary>
/// Sits on a hole prefab's root: what a course's hole list and GameSettings.currentHolePrefabs
/// hand to the Course scene, which puts a copy in place. par is the hole's par; a course's par is
/// the sum over its holes.
/// </summary>
public class HoleInfo : MonoBehaviour
{
    public int par;
}
