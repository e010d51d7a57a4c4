/*
 * Weapon holder slots None, Left, Right and Back; None is the default.
 */
using UnityEngine;

namespace MalbersAnimations
{
    public enum WeaponHolder { None, Left, Right, Back }
}
