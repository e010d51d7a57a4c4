/*
 * Scales an AudioSource's volume and pitch by the distance between the main camera and this
 * object, or transformOverride when it is set, and stops the source beyond maxDistance. The source
 * is muted and stopped at Start. Each LateUpdate starts a coroutine that waits one frame and then
 * applies the level, except while the game's hole camera is active.
 */
using UnityEngine;
using System.Collections;

public class SoundEffectLOD : MonoBehaviour
{

    AudioSource _audio = null;
    public Transform transformOverride;
    public float maxVolume = 1;
    public float minVolume = .1f;
    public float minDistance = 5;
    public float maxDistance = 200;
    // Use this for initialization
    void Start()
    {
        _audio = GetComponent<AudioSource>();
        if (_audio != null && _audio.ToString() != "null")
        {
            _audio.volume = 0;
            _audio.Stop();

        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (
            GameController.Instance != null && 
            _audio != null && _audio.ToString() != "null" && // Workaround for fake null, because overloaded == operator
            !GameController.Instance.IsHoleCameraActive()) {

            StartCoroutine(onUpdate());
        }
    }

    IEnumerator onUpdate() {
        // Waits one frame before measuring.
        yield return 0;

        Transform cameraWorldTransform = Camera.main != null ? Camera.main.transform : null;
        Transform soundTransform = transformOverride != null && transformOverride.ToString() != "null" ? transformOverride : this.transform; 
        
        if (cameraWorldTransform != null) {
            float distance = Vector3.Distance(soundTransform.position, cameraWorldTransform.position);
            // Distances below minDistance are raised to it, so nearer sounds play at full volume.
            if (distance < minDistance)
            {
                distance = minDistance;
            }
            if (distance > maxDistance) {
                distance = maxDistance;
                _audio.volume = 0;
                if (_audio.isPlaying) {
                    _audio.Stop();
                }
            }
            else
            {

                // lerpValue falls from 1 at minDistance to 0 at maxDistance; with the defaults 5
                // and 200, a distance of 102.5 gives 0.5, a volume of 0.9 × 0.5 + 0.1 = 0.55 and
                // half of Time.timeScale as pitch.
                var lerpValue = (maxDistance - distance) / (maxDistance - minDistance);
                var lerpVolume = (maxVolume - minVolume) * lerpValue + minVolume;

                _audio.volume = lerpVolume;

                _audio.pitch = (Time.timeScale) * lerpValue;
                if (!_audio.isPlaying) {
                    _audio.Play();
                }
            }
        } 
    }
}
