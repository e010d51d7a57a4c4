/*
 * Fills a course detail card from a chosen CourseItem and the saved attempts for its tour and
 * course. Labels and icon are copied from the item, while best time and star come from attempts
 * that have a score. The latest attempt decides whether play or restart-and-resume buttons show.
 * getCourseItem hands the same item back to the code that later starts the course.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class SelectedCourseItem : MonoBehaviour
{
    private CourseItem courseItem;
    public Text titleText;
    public Image courseIcon;
    public Text parValueText;
    public Text scoreValueText;
    public Text timeValueText;
    public Text coinsValueText;
    public Image starCurrent;

    public Sprite starNone;
    public Sprite starBronze;
    public Sprite starSilver;
    public Sprite starGold;
    public GameObject playButton;
    public GameObject restartButton;
    public GameObject resumeButton;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {


    }
    public void setCourseItem(CourseItem course)
    {
        courseItem = course;

        titleText.text = courseItem.courseTitle.text;
        courseIcon.sprite = courseItem.CourseIcon.sprite;
        parValueText.text = courseItem.parText.text;
        // An empty score label is shown as "---".
        scoreValueText.text = string.IsNullOrEmpty(courseItem.scoreText.text) ? "---" : courseItem.scoreText.text;
        // Only attempts with a score count toward the best time and star below.
        var scores = GameSettings.GetTourCourseScore(courseItem.tourId, courseItem.courseId).Where(x => x.Score.HasValue).OrderBy(x => x.Score.Value);
        // Times are compared as text, so the first string in sort order is shown.
        var bestTime = scores.Where(x => !string.IsNullOrEmpty(x.TimeElapsed)).Select(x => x.TimeElapsed).OrderBy(x => x).FirstOrDefault();
        timeValueText.text = !string.IsNullOrEmpty(bestTime) ? bestTime : "---";
        coinsValueText.text = "N/A";
        // The highest rating value wins; values below 0 are left out, and if none remain the empty
        // star is used.
        var bestScore = scores.Where(x => x.Rating.GetHashCode() > -1).OrderByDescending(x => x.Rating.GetHashCode()).FirstOrDefault();
        if(bestScore != null)
        {
            // A best rating other than Gold, Silver or Bronze leaves the sprite as it was.
            if (bestScore.Rating == TourCourseValue.Achievement.Gold)
            {
                starCurrent.sprite = starGold;
            }
            else if (bestScore.Rating == TourCourseValue.Achievement.Silver)
            {
                starCurrent.sprite = starSilver;
            }
            else if (bestScore.Rating == TourCourseValue.Achievement.Bronze)
            {
                starCurrent.sprite = starBronze;
            }
        }
        else
        {
            starCurrent.sprite = starNone;
        }
        // Taken from all attempts, scored or not, so an unscored attempt in progress still counts
        // here.
        var lastAttempt = GameSettings.GetTourCourseScore(courseItem.tourId, courseItem.courseId).LastOrDefault();
        // Resume is offered only to a single player whose last attempt stopped after the first
        // hole.
        if(lastAttempt != null && !lastAttempt.isComplete && lastAttempt.CurrentHole > 1 && GameSettings.LocalMultiplayerCount == 1)
        {
            playButton.SetActive(false);
            restartButton.SetActive(true);
            resumeButton.SetActive(true);
        }
        else
        {
            playButton.SetActive(true);
            restartButton.SetActive(false);
            resumeButton.SetActive(false);
        }
    }
    public CourseItem getCourseItem()
    {
        return courseItem;
    }

}
