using UnityEngine;

/// <summary>
/// Handles the looping audio for buttons and the main game music
/// </summary>
public class MusicController : MonoBehaviour
{
    /// <summary>
    /// Instance
    /// </summary>
    public static MusicController Instance { get; set; }

    /// <summary>
    /// Main audio source
    /// </summary>
    private AudioSource _mainAudioSource;

    /// <summary>
    /// Button Audio loop 1
    /// </summary>
    public AudioSource buttonClick01;

    /// <summary>
    /// Button Audio loop 2
    /// </summary>
    public AudioSource buttonClick02;

    /// <summary>
    /// Elapsed time
    /// </summary>
    private float elapsedTime;

    /// <summary>
    /// Target volume of the music
    /// </summary>
    public float targetVolume = 0.5f;

    /// <summary>
    /// Speed of how fast the music fade in
    /// </summary>
    public float volumeFadeSpeed = 0.05f;

    /// <summary>
    /// The last object to wake becomes Instance.
    /// </summary>
    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        _mainAudioSource = GetComponent<AudioSource>();
        _mainAudioSource.volume = 0;
        _mainAudioSource.Play();
    }

    /// <summary>
    /// Update loop for handling the mute and the fade in effect of the audio
    /// </summary>
    void Update()
    {
        if (_mainAudioSource.mute && !GameSettings.MuteBackgroundMusic)
        {
            _mainAudioSource.mute = false;
        }

        else if (!_mainAudioSource.mute && GameSettings.MuteBackgroundMusic)
        {
            _mainAudioSource.mute = true;
        }
        
        // If the music is not muted and the audio not at the max add the fade-in effect effect
        if (!_mainAudioSource.mute && _mainAudioSource.volume < targetVolume)
        {
            float newVolume = _mainAudioSource.volume + volumeFadeSpeed * Time.deltaTime;
            if (newVolume > targetVolume) newVolume = targetVolume;
            _mainAudioSource.volume = newVolume;
        }
    }

    public void Click01()
    {
        if (buttonClick01 != null)
        {
            // The mute setting is read on each click, so a changed setting applies without
            // polling.
            buttonClick01.mute = GameSettings.MuteSoundEffects;
            buttonClick01.Play();
        }
    }

    public void Click02()
    {
        if (buttonClick02 != null)
        {
            buttonClick02.mute = GameSettings.MuteSoundEffects;
            buttonClick02.Play();
        }
    }
}
