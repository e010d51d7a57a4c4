/*
 * Two transition choices, First and Last; First is the default.
 */
using UnityEngine;

namespace MalbersAnimations
{
    public enum StateTransition { First, Last }
}
