/*
 * Kinds of message value: bool, int, float, string or void.
 */
using UnityEngine;

namespace MalbersAnimations
{
    public enum TypeMessage
    {
        Bool, Int, Float, String, Void
    }
}
