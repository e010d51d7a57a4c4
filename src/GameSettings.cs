using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The static home of the game's state: the saved preferences, the course being played, the mode
/// flags and the values the shot controls hand to each other.
/// </summary>
public static class GameSettings
{
    /// <summary>
    /// The player's saved settings. A host may put a fresh one here to play a restart.
    /// </summary>
    public static UserPreferences preferences = new UserPreferences();

    // The course being played.
    public static int tourIndex;
    public static int courseIndex;
    public static int currentHoleNumber = 1;
    public static List<HoleInfo> currentHolePrefabs = new List<HoleInfo>();

    // Mode flags.
    public static bool isCampaignMode;
    public static bool isTutorialMode;
    public static bool isRace;
    public static bool isCourseComplete;
    public static bool isDialogOpen;
    public static bool disableTouch;
    public static bool winPrize;
    public static int LocalMultiplayerCount = 1;
    public static PlayerMode playerMode = PlayerMode.Single;

    /// <summary>
    /// The skin chosen from a prize: its index is the saved preferences.skinIndex under another
    /// name, so the choice survives a restart; a cannon put in place takes these materials when
    /// they are set.
    /// </summary>
    public static int SkinIndex
    {
        get
        {
            return preferences.skinIndex;
        }
        set
        {
            if (SkinIndex != value)
            {
                preferences.skinIndex = value;
                preferences.Save();
            }
        }
    }
    public static Material CannonBarrelMaterial;
    public static Material CannonWheelMaterial;

    // The shot in progress, written by the shot controls: the power meter's live value, the
    // locked power (null until locked), and where the shot is estimated to go.
    public static float? MeterShotPower;
    public static float? ShotPower;
    public static Vector3 CurrentCannonLocation;
    public static Vector3 EstimatedShotLocation;
    public static Vector3 EstimatedShotRotation;
    public static Vector3 EstimatedShotMaxLocation;
    public static Vector3 EstimatedShotMaxRotation;
    public static Vector3 EstimatedShotHighPoint;
    public static bool EstimatedOOB;
    public static bool EstimantedOnGreen;

    /// <summary>
    /// The outcome of the last server time check. Success until a check says otherwise, as
    /// PingServerTimeCheck reports before its first reply.
    /// </summary>
    public static TimeCheckStatus timeCheckStatus { get; private set; } = new TimeCheckSuccess();

    /// <summary>
    /// The device's local time; PingServerTimeCheck turns it to UTC to compare with the server.
    /// </summary>
    public static DateTime CurrentDateTime
    {
        get
        {
            return DateTime.Now;
        }
    }

    // The three mutes are the saved backgroundMusic, soundEffects and canVibrate turned around.
    // Each getter is read before the value is written, so the preferences are loaded first and
    // their first load cannot overwrite the change; a change is saved at once, as nothing else
    // saves after StartGameController.toggleBackgroundMusic.
    public static bool MuteBackgroundMusic
    {
        get
        {
            return !preferences.backgroundMusic;
        }
        set
        {
            if (MuteBackgroundMusic != value)
            {
                preferences.backgroundMusic = !value;
                preferences.Save();
            }
        }
    }

    public static bool MuteSoundEffects
    {
        get
        {
            return !preferences.soundEffects;
        }
        set
        {
            if (MuteSoundEffects != value)
            {
                preferences.soundEffects = !value;
                preferences.Save();
            }
        }
    }

    public static bool MuteVibrations
    {
        get
        {
            return !preferences.canVibrate;
        }
        set
        {
            if (MuteVibrations != value)
            {
                preferences.canVibrate = !value;
                preferences.Save();
            }
        }
    }

    public static void updateTimeCheckStatus(TimeCheckStatus status)
    {
        timeCheckStatus = status;
    }

    /// <summary>
    /// The prize's time has come (or the prize was won on the wheel, which leaves the timer alone)
    /// and the last time check succeeded; a failed check keeps the prize waiting, so
    /// CollectPrizeController shows the error.
    /// </summary>
    public static bool checkNextPrizeReady
    {
        get
        {
            return timeCheckStatus.Status && (winPrize || CurrentDateTime >= preferences.nextPrizeOn);
        }
    }

    /// <summary>
    /// As checkNextPrizeReady, for the free spin's time.
    /// </summary>
    public static bool checkNextSpinReady
    {
        get
        {
            return timeCheckStatus.Status && CurrentDateTime >= preferences.nextSpinOn;
        }
    }

    /// <summary>
    /// Called once the holes, tour and course are set. In campaign mode it starts a new attempt at
    /// (tourIndex, courseIndex) of currentHolePrefabs' holes, or with resume continues the last
    /// unfinished one at its CurrentHole; otherwise nothing is recorded and play starts at hole 1.
    /// </summary>
    public static void StartCourse(bool resume)
    {
        isCourseComplete = false;
        currentHoleNumber = 1;
        if (!isCampaignMode)
        {
            return;
        }
        var lastAttempt = GetTourCourseScore(tourIndex, courseIndex).LastOrDefault();
        if (resume && lastAttempt != null && !lastAttempt.isComplete)
        {
            currentHoleNumber = lastAttempt.CurrentHole;
            return;
        }
        preferences.Scoring.StartAttempt(tourIndex, courseIndex, currentHolePrefabs.Count);
    }

    /// <summary>
    /// That course's attempts, oldest first.
    /// </summary>
    public static List<TourCourseValue> GetTourCourseScore(int tourIndex, int courseIndex)
    {
        return preferences.Scoring.Items.Where(x => x.tourIndex == tourIndex && x.courseIndex == courseIndex).ToList();
    }
}
