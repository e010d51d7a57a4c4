/*
 * Button reading modes Press, Down and Up; Press is the default.
 */
using UnityEngine;

namespace MalbersAnimations
{
    public enum InputButton { Press, Down, Up }
}
