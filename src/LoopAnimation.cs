/*
 * Cycles through every clip of the Animation component, cross-fading to the next one after a
 * random interval and keeping every clip at the configured speed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LoopAnimation : MonoBehaviour
{
    Animation anim;
    List<AnimationState> states;
    public float minRangeAnimiationTime = 0.5f;
    public float maxRangeAnimiationTime = 5f;
    public float speed = 1;
    float elapsedTime;
    float targetElapsedTime;
    int currentIndex;

    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animation>();
        targetElapsedTime = Random.Range(minRangeAnimiationTime, maxRangeAnimiationTime);
        states = new List<AnimationState>(anim.Cast<AnimationState>());
    }

    void LateUpdate()
    {
        if (anim == null)
        {
            return;
        }

        // Reapplied each frame, so changes to speed take effect on every clip.
        states
            .Where(s => s.speed != speed)
            .ToList()
            .ForEach(s => s.speed = speed);

        elapsedTime += Extensions.deltaTimeScaled();
        if (elapsedTime > targetElapsedTime && states.Count > 1)
        {
            //Play Next in que
            currentIndex++;
            // currentIndex starts at 0, so with three clips the queued order is 1, 2, 0, 1 and so
            // on.
            if (currentIndex >= states.Count)
            {
                currentIndex = 0;
            }
            // Queued, so the cross-fade waits for the playing clip to finish instead of cutting it
            // off.
            anim.CrossFadeQueued(states[currentIndex].name);
            elapsedTime = 0;
            targetElapsedTime = Random.Range(minRangeAnimiationTime, maxRangeAnimiationTime);
        }

        // If nothing is playing, the default clip is restarted so the cycle never stalls.
        if (!anim.isPlaying)
        {
            anim.Play(PlayMode.StopAll);
        }
    }

}
