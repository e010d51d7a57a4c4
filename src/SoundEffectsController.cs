/*
 * Mirrors the sound-effects mute setting onto every AudioSource on this object and mutes them all
 * while an ad runs; the cached flag means LateUpdate only rewrites them when the setting changes.
 */
using System.Linq;
using UnityEngine;

public class SoundEffectsController : MonoBehaviour
{
    private bool currentmute;

    // Use this for initialization
    void Start ()
    {
        this.currentmute = GameSettings.MuteSoundEffects;
        this.GetComponents<AudioSource>().ToList().ForEach(a => a.mute = GameSettings.MuteSoundEffects);
    }

    void LateUpdate()
    {
        if (AdController.IsAdRunning())
        {
            this.GetComponents<AudioSource>().ToList().ForEach(a => a.mute = true);
            // Recording true here makes the check below unmute the sources once the ad ends, if
            // sound effects are enabled.
            this.currentmute = true;
            return;
        }

        if (this.currentmute != GameSettings.MuteSoundEffects)
        {
            this.currentmute = GameSettings.MuteSoundEffects;
            this.GetComponents<AudioSource>().ToList().ForEach(a => a.mute = GameSettings.MuteSoundEffects);
        }
    }
}
