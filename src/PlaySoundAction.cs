/*
 * Plays this object's AudioSource once per run, at a volume set by the camera's distance. Each
 * OnRun call finds the source on first use and silences it. If sound is allowed and the hole
 * camera is not active, OnRun then starts a coroutine. The coroutine waits one frame, measures the
 * distance to the CameraFollow camera or else the MainCameraController camera, and restarts the
 * clip from the beginning.
 */
using UnityEngine;
using System.Collections;

public class PlaySoundAction : TransformAction
{
		public bool Enabled = false;

		private AudioSource _audio;

		public float maxVolume = 1f;
		public float minVolume = 0.1f;
		public float minDistance = 5.0f;
		public float maxDistance = 200.0f;

		protected override void OnRun ()
		{
				if (_audio == null || _audio.ToString() == "null") {
						_audio = GetComponent<AudioSource> ();
						if(_audio != null && _audio.ToString() != "null") {
							_audio.volume = 0;
							_audio.Stop();
						}
				}

				if (Enabled && !GameSettings.MuteSoundEffects && _audio != null && _audio.ToString() != "null" && global::GameController.Instance.IsHoleCameraActive() == false) {
						StartCoroutine (onUpdate ());
				}
		}

		IEnumerator onUpdate ()
		{

				yield return 0;

				Transform cameraPosition = null;
				if (CameraFollow.Instance != null) {
						cameraPosition = CameraFollow.Instance.transform;
				} else if (MainCameraController.Instance != null) {
						cameraPosition = MainCameraController.Instance.transform;
				}
				if (cameraPosition != null) {
						var dist = Vector3.Distance (cameraPosition.position, transform.position);
						if (dist < minDistance) {
								dist = minDistance;
						}
						// Only distances strictly beyond maxDistance go silent; exactly
						// maxDistance still plays at minVolume.
						if (dist > maxDistance) {
								dist = maxDistance;
								_audio.volume = 0;
								if(_audio.isPlaying)
									_audio.Stop();
						} else {
								// With the defaults, dist 102.5 gives closeness 0.5 and a volume of
								// 0.55.
								var closeness = (maxDistance - dist) / (maxDistance - minDistance);
								_audio.volume = (maxVolume - minVolume) * closeness + minVolume;
								// Pitch follows Time.timeScale, so slowed time lowers the pitch.
								_audio.pitch = Time.timeScale;
								
								if(_audio.isPlaying)
									_audio.Stop();
								_audio.Play ();
						}
				}
		}
}
