using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every attempt at every tour's course, oldest first. Saved as one JSON value of UserPreferences
/// (ToString, read back by the string constructor).
/// </summary>
[Serializable]
public class TourCourseValueCollection
{
    public List<TourCourseValue> Items = new List<TourCourseValue>();

    public TourCourseValueCollection()
    {
    }

    /// <summary>
    /// Reads the text ToString wrote. Empty or unreadable text gives an empty collection, so a
    /// damaged value loses only the scores and UserPreferences.load goes on with the rest.
    /// </summary>
    public TourCourseValueCollection(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return;
        }
        try
        {
            var saved = JsonUtility.FromJson<TourCourseValueCollection>(value);
            if (saved != null && saved.Items != null)
            {
                Items = saved.Items;
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Records one hole in the open attempt at that tour's course. After a complete attempt, or
    /// with none yet, a new attempt of TourCourseValue.HolesPerCourse holes begins. coursePar is the
    /// whole course's par; a hole recorded again replaces its earlier entry.
    /// </summary>
    public void AddScore(int tourIndex, int courseIndex, int coursePar, int hole, int score, float time)
    {
        var attempt = Items.LastOrDefault(x => x.tourIndex == tourIndex && x.courseIndex == courseIndex);
        if (attempt == null || attempt.isComplete)
        {
            attempt = StartAttempt(tourIndex, courseIndex, TourCourseValue.HolesPerCourse);
        }
        attempt.coursePar = coursePar;
        attempt.holes.RemoveAll(x => x.hole == hole);
        attempt.holes.Add(new TourCourseValue.HoleScore() { hole = hole, score = score, time = time });
    }

    /// <summary>
    /// Begins a new attempt of holeCount holes. The last attempt is reused while no hole is in it,
    /// so starting again does not pile up empty attempts.
    /// </summary>
    public TourCourseValue StartAttempt(int tourIndex, int courseIndex, int holeCount)
    {
        var attempt = Items.LastOrDefault(x => x.tourIndex == tourIndex && x.courseIndex == courseIndex);
        if (attempt == null || attempt.holes.Count > 0)
        {
            attempt = new TourCourseValue() { tourIndex = tourIndex, courseIndex = courseIndex };
            Items.Add(attempt);
        }
        attempt.holeCount = holeCount;
        return attempt;
    }

    public void Reset()
    {
        Items.Clear();
    }

    public override string ToString()
    {
        return JsonUtility.ToJson(this);
    }
}

/// <summary>
/// One attempt at a tour's course: the strokes and seconds of each hole played so far.
/// </summary>
[Serializable]
public class TourCourseValue
{
    /// <summary>
    /// The medal of a complete attempt; a higher value is a better medal, and below zero is none.
    /// </summary>
    public enum Achievement
    {
        None = -1,
        Bronze = 0,
        Silver = 1,
        Gold = 2
    }

    /// <summary>
    /// Holes of a course when nothing says otherwise: StartGameController's seeding spreads a
    /// course's total over 9 holes. GameSettings.StartCourse gives the count of the holes it hands
    /// over instead.
    /// </summary>
    public const int HolesPerCourse = 9;

    /// <summary>
    /// Medal thresholds in strokes over par: Gold at or under par, Silver up to 3 over, Bronze up
    /// to 6 over, no medal beyond.
    /// </summary>
    private const int GoldMaxOverPar = 0;
    private const int SilverMaxOverPar = 3;
    private const int BronzeMaxOverPar = 6;

    [Serializable]
    public class HoleScore
    {
        public int hole;
        public int score;
        public float time;
    }

    public int tourIndex;
    public int courseIndex;
    public int coursePar;
    public int holeCount = HolesPerCourse;
    public List<HoleScore> holes = new List<HoleScore>();

    /// <summary>
    /// Complete once the course's last hole is in.
    /// </summary>
    public bool isComplete
    {
        get
        {
            return holes.Any(x => x.hole >= holeCount);
        }
    }

    /// <summary>
    /// The next hole to play: 1 before any hole is in.
    /// </summary>
    public int CurrentHole
    {
        get
        {
            return holes.Count == 0 ? 1 : holes.Max(x => x.hole) + 1;
        }
    }

    /// <summary>
    /// Strokes relative to the course par, null until the attempt is complete.
    /// </summary>
    public int? Score
    {
        get
        {
            if (!isComplete)
            {
                return null;
            }
            return holes.Sum(x => x.score) - coursePar;
        }
    }

    /// <summary>
    /// The seconds of all holes as "hh:mm:ss" (fixed width, so text order is time order), empty
    /// before any hole is in.
    /// </summary>
    public string TimeElapsed
    {
        get
        {
            if (holes.Count == 0)
            {
                return string.Empty;
            }
            var elapsed = TimeSpan.FromSeconds(holes.Sum(x => (double)x.time));
            return string.Format("{0:00}:{1:00}:{2:00}", (int)elapsed.TotalHours, elapsed.Minutes, elapsed.Seconds);
        }
    }

    public Achievement Rating
    {
        get
        {
            if (!isComplete)
            {
                return Achievement.None;
            }
            int overPar = Score.Value;
            if (overPar <= GoldMaxOverPar)
            {
                return Achievement.Gold;
            }
            if (overPar <= SilverMaxOverPar)
            {
                return Achievement.Silver;
            }
            if (overPar <= BronzeMaxOverPar)
            {
                return Achievement.Bronze;
            }
            return Achievement.None;
        }
    }
}
