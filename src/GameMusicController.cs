using System;
using UnityEngine;
using System.Linq;

/// <summary>
/// Main Audio Controller: Handles the Main Audio and the sounds for the landscape
/// </summary>
public class GameMusicController : QUARENEXBaseMonoBehaviour<GameMusicController>
{
    public GameObject HoleCompleteAudioPrefab;

    /// <summary>
    /// Main audio clip
    /// </summary>
    public AudioClip mainAudio;

    /// <summary>
    /// Shot audio clip
    /// </summary>
    public AudioClip shotAudio;

    /// <summary>
    /// End hole sound - UNUSED
    /// </summary>
    public AudioClip holeOver;

    /// <summary>
    /// Background noise
    /// </summary>
    public AudioClip birdsAudio;

    /// <summary>
    /// Slow motion  wind sound
    /// </summary>
    public AudioClip slowMotionWind;

    /// <summary>
    /// List of all the sounds of the animals moving
    /// </summary>
    private AudioSource[] _audioLicks;

    /// <summary>
    /// Volume state
    /// </summary>
    private VolumeState state;

    /// <summary>
    /// Main audio source
    /// </summary>
    private AudioSource _mainAudioSource;

    /// <summary>
    /// Shot Audio source
    /// </summary>
    private AudioSource _shotAudioSource;

    /// <summary>
    /// Background noise audio source
    /// </summary>
    private AudioSource _birdsAudioSource;

    /// <summary>
    /// The speed of the fade effect
    /// </summary>
    public float fadeSpeed = 0.05f;

    /// <summary>
    /// Music volume when shot
    /// </summary>
    public float maxVolume = 0.4f;

    /// <summary>
    /// Music volume after peak
    /// </summary>
    public float usualVolume = 0.1f;

    /// <summary>
    /// The amount of time the audio should remain at max level
    /// </summary>
    public float maxVolumeLength = 2f;

    /// <summary>
    /// Elapsed time in the same audio state
    /// </summary>
    private float elaspedTime = 0f;

    /// <summary>
    /// True if the audio is running
    /// </summary>
    public bool isRunning = true;

    /// <summary>
    /// True if the audio for the shot should be played
    /// </summary>
    public bool playShotAudio;

    /// <summary>
    /// Controls the volume of the shot audio
    /// </summary>
    public float shotAudioVolume = .03f;
    
    /// <summary>
    /// Wind audio source
    /// </summary>
    private AudioSource _windAudioSource;

    /// <summary>
    /// The birds audio in normal state volume
    /// </summary>
    public float birdAudioVolume = 0.3f;

    /// <summary>
    /// Assign the instance
    /// </summary>
    void Awake()
    {
        // Registers this object in the shared list so Instance can find it.
        Instances.Add(this);
    }

    /// <summary>
    /// Start the main audio and fadein
    /// </summary>
    void Start()
    {
        _mainAudioSource = GetComponent<AudioSource>();
        _mainAudioSource.clip = mainAudio;
        _mainAudioSource.volume = 0;
        _mainAudioSource.Play();

        // Collected once here, so sources added later (birds, shot, wind) are not part of this
        // array. The main source on this object is left out.
        _audioLicks = GetComponentsInChildren<AudioSource>().Where(a => a != _mainAudioSource).ToArray();

        // Fade in
        FadeIn();
    }

    /// <summary>
    /// Play the hole complete music.
    /// </summary>
    public void PlayHoleComplete()
    {
        var go = Instantiate(HoleCompleteAudioPrefab);
        go.transform.parent = HoleController.Instance.transform;
        Destroy(go, 10f);
    }

    /// <summary>
    /// Checks the state of the player and the volume to be played
    /// </summary>
    void Update()
    {
        // While an ad plays, the music and birds stay muted and the fade logic is frozen until the
        // ad ends.
        if (AdController.IsAdRunning())
        {
            _mainAudioSource.mute = true;
            if (_birdsAudioSource != null) _birdsAudioSource.mute = true;
            return;
        }

        if (_mainAudioSource != null && _mainAudioSource.mute && !GameSettings.MuteBackgroundMusic)
        {
            _mainAudioSource.mute = false;
        }
        else if (_mainAudioSource != null && !_mainAudioSource.mute && GameSettings.MuteBackgroundMusic)
        {
            _mainAudioSource.mute = true;
        }

        // The birds source decides when effects are re-synced. Shot, animal and wind sources
        // follow the setting only when the birds mute differs from it, so nothing is re-synced
        // while the birds source does not exist.
        if (_birdsAudioSource != null && _birdsAudioSource.mute && !GameSettings.MuteSoundEffects)
        {
            _birdsAudioSource.mute = false;

            if (_shotAudioSource != null) _shotAudioSource.mute = false;

            if (this._audioLicks != null)
            {
                this._audioLicks.ToList().ForEach(a => a.mute = false);
            }

            if (this._windAudioSource != null)
            {
                _windAudioSource.mute = false;
            }
        }
        else if (_birdsAudioSource != null && !_birdsAudioSource.mute && GameSettings.MuteSoundEffects)
        {
            _birdsAudioSource.mute = true;

            if (_shotAudioSource != null) _shotAudioSource.mute = true;

            if (this._audioLicks != null)
            {
                this._audioLicks.ToList().ForEach(a => a.mute = true);
            }

            if (this._windAudioSource != null)
            {
                _windAudioSource.mute = true;
            }
        }

        // Main fade out
        if (!isRunning && _mainAudioSource.isPlaying && state == VolumeState.fadeOut)
        {
            // At 0.05 per second, fading out from 0.4 takes 8 seconds and from 0.1 takes 2
            // seconds.
            _mainAudioSource.volume -= fadeSpeed * Time.deltaTime;
            if (_mainAudioSource.volume <= 0)
                _mainAudioSource.Pause();
        }

        // Shot fade in
        if (isRunning && _mainAudioSource.volume <= maxVolume && state == VolumeState.fadeIn)
        {
            _mainAudioSource.volume += fadeSpeed * Time.deltaTime;
        }

        // Completed full fade in
        else if (isRunning && _mainAudioSource.volume >= maxVolume && state == VolumeState.fadeIn)
        {
            state = VolumeState.playing;
            elaspedTime = 0f;
        }

        // Max volume where game is ahead
        else if (isRunning && _mainAudioSource.volume > usualVolume && state == VolumeState.playing && elaspedTime < maxVolumeLength && !GameController.Instance.IsHoleCameraActive() && !GameSettings.isDialogOpen)
        {
            elaspedTime += Time.deltaTime;
        }

        // Fade back down to normal volume
        else if (isRunning && _mainAudioSource.volume > usualVolume && state == VolumeState.playing && elaspedTime >= maxVolumeLength)
        {
            // At half speed, 0.025 per second, falling from 0.4 to 0.1 takes 12 seconds.
            _mainAudioSource.volume -= fadeSpeed / 2 * Time.deltaTime;
        }

        // When hole has been cleared, fade to main volume
        else if (isRunning && _mainAudioSource.volume < usualVolume && state == VolumeState.playing)
        {
            // At quarter speed, 0.0125 per second, rising from 0 to 0.1 takes 8 seconds.
            _mainAudioSource.volume += fadeSpeed / 4 * Time.deltaTime;
        }
    }

    public void FadeOut()
    {
        isRunning = false;
        state = VolumeState.fadeOut;

        // The looping shot sound is created once per fade out and removed again by FadeIn.
        if (_shotAudioSource == null && playShotAudio)
        {
            _shotAudioSource = gameObject.AddComponent<AudioSource>();
            _shotAudioSource.clip = shotAudio;
            _shotAudioSource.volume = shotAudioVolume;
            _shotAudioSource.loop = true;
            _shotAudioSource.mute = GameSettings.MuteSoundEffects;
            _shotAudioSource.Play();
        }

        // Destroy the birds
        if (_birdsAudioSource != null)
        {
            _birdsAudioSource.Stop();
            this.DestroyCompletely(_birdsAudioSource);
        }
    }

    public void FadeIn()
    {
        // isRunning starts true, so the call from Start returns here unless the inspector sets it
        // false. The birds source is then first created by a FadeIn that follows a FadeOut.
        if (isRunning) return;

        state = VolumeState.fadeIn;
        isRunning = true;

        // Restarts from silence if FadeOut let the volume reach 0 and paused the source.
        if (!_mainAudioSource.isPlaying)
        {
            _mainAudioSource.volume = 0;
            _mainAudioSource.Play();
        }

        // Destroy the shot audio
        if (_shotAudioSource != null)
        {
            _shotAudioSource.Stop();
            this.DestroyCompletely(_shotAudioSource);
        }

        // Load after game start
        if (_birdsAudioSource == null)
        {
            _birdsAudioSource = gameObject.AddComponent<AudioSource>();
            _birdsAudioSource.clip = birdsAudio;
            _birdsAudioSource.volume = birdAudioVolume;
            _birdsAudioSource.loop = true;
            _birdsAudioSource.Play();
        }
    }

    public void PlayLick()
    {
        // Ordering by new GUIDs picks a random source; FirstOrDefault returns null for an empty
        // array.
        var lick = _audioLicks.OrderBy(x => Guid.NewGuid()).FirstOrDefault();
        if (lick != null) lick.Play();
    }

    public void PlayWind()
    {
        if (this._windAudioSource == null && !GameSettings.MuteSoundEffects)
        {
            // Created on first use and kept. It does not loop, so each call replays the clip once.
            // Nothing plays while effects are muted.
            _windAudioSource = gameObject.AddComponent<AudioSource>();
            _windAudioSource.clip = slowMotionWind;
            _windAudioSource.volume = .6f;
            _windAudioSource.loop = false;
            _windAudioSource.Play();
        }
        else if (this._windAudioSource != null && !_windAudioSource.isPlaying && !GameSettings.MuteSoundEffects)
        {
            _windAudioSource.Play();
        }
    }

    public void StopWind()
    {
        if (this._windAudioSource != null && _windAudioSource.isPlaying)
        {
            this._windAudioSource.Stop();
        }
    }

    /// <summary>
    /// Volume State
    /// </summary>
    private enum VolumeState
    {
        fadeIn,
        playing,
        fadeOut
    }
}
