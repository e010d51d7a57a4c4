/*
 * Weapon kinds, with None as the default zero value.
 */
using UnityEngine;

namespace MalbersAnimations
{
    public enum WeaponType { None, Melee, Bow, Spear, Pistol, Rifle }
}
