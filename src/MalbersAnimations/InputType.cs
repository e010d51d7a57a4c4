/*
 * Two input sources, Input and Key; Input is the default.
 */
using UnityEngine;

namespace MalbersAnimations
{
    public enum InputType { Input, Key}
}
