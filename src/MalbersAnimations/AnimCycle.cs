/*
 * Animation cycle modes: None, Loop, Repeat and PingPong; None is the default.
 */
using UnityEngine;

namespace MalbersAnimations
{
    public enum AnimCycle
    {
        None,
        Loop,
        Repeat,
        PingPong
    }
}
