/*
 * Moves this object onto Reference's world position and rotation each frame, in the one callback
 * chosen by updateMode; the other two callbacks do nothing. With no Reference, nothing moves.
 */
using UnityEngine;

namespace MalbersAnimations
{
    public class UseTransform : MonoBehaviour
    {
        public enum UpdateMode { Update, LateUpdate, FixedUpdate }

        public Transform Reference;
        /// <summary>
        /// LateUpdate runs after every Update, so by default this follows where the reference ended
        /// up in that frame.
        /// </summary>
        public UpdateMode updateMode = UpdateMode.LateUpdate;

        void Update()
        {

            if (updateMode == UpdateMode.Update)
            {
                SetTransformReference();
            }
        }

        void LateUpdate()
        {
            if (updateMode == UpdateMode.LateUpdate)
            {
                SetTransformReference();
            }
        }

        void FixedUpdate()
        {
            if (updateMode == UpdateMode.FixedUpdate)
            {
                SetTransformReference();
            }
        }


        private void SetTransformReference()
        {
            // Unity's bool check on the object is false both when it is unset and when it has been
            // destroyed.
            if (!Reference)
            {
                return;
            }

            transform.position = Reference.position;
            transform.rotation = Reference.rotation;
        }
    } 
}
