using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One hole of a course card: the hole prefab that the Course scene puts in place.
/// </summary>
[Serializable]
public class CourseHoleEntry
{
    public HoleInfo hole;
}

/// <summary>
/// One course card in a tour's course list, with the course's holes in play order. The scene sets
/// its ids, texts and holes; the card shows the best score of the course's complete attempts.
/// </summary>
public class CourseItem : MonoBehaviour
{
    public int tourId;
    public int courseId;
    public Text courseTitle;
    public Image CourseIcon;
    public Text parText;
    public Text scoreText;
    public List<CourseHoleEntry> holes = new List<CourseHoleEntry>();

    void Start()
    {
        if (scoreText == null)
        {
            return;
        }
        // Strokes against par with its sign ("-3", "+2", "0"); empty when no attempt is complete,
        // which SelectedCourseItem shows as "---".
        var best = GameSettings.GetTourCourseScore(tourId, courseId).Where(x => x.isComplete).Select(x => x.Score.Value).OrderBy(x => x).ToList();
        scoreText.text = best.Count > 0 ? best[0].ToString("+0;-0;0") : string.Empty;
    }
}
