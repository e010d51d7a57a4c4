using UnityEngine;

namespace MalbersAnimations
{
    /// <summary>Add this interface to any component the will target this Behaviour</summary>
    public interface IAnimatorListener
    {
        /// <summary>
        /// The value is untyped; implementers cast it according to the message.
        /// </summary>
        void OnAnimatorBehaviourMessage(string message, object value);
    }
}
