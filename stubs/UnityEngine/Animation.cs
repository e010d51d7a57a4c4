// Stand-in for the Unity engine's legacy Animation component: keeps play state only; nothing is animated.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode
    {
        StopAll
    }

    public class AnimationState
    {
        public string name { get; }
        public float speed { get; set; } = 1f;

        internal AnimationState(string name)
        {
            this.name = name;
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> states = new List<AnimationState>();

        public bool isPlaying { get; private set; }

        public bool Play(PlayMode mode)
        {
            isPlaying = true;
            return true;
        }

        // The named clip plays after the current one; null when there is no such clip.
        public AnimationState CrossFadeQueued(string animation)
        {
            AnimationState state = states.Find(s => s.name == animation);
            if (state != null)
            {
                isPlaying = true;
            }
            return state;
        }

        // Host call: gives the component a clip, as a scene file's clip list would.
        public void AddClipState(string name)
        {
            states.Add(new AnimationState(name));
        }

        public IEnumerator GetEnumerator()
        {
            return states.GetEnumerator();
        }
    }
}
