/*
 * Plays whole courses through the Course scene and checks what is kept after a restart: the saved
 * attempt, its score, time and medal, where a resumed attempt picks up, that practice saves
 * nothing, and what the menu's debug seeding stores. PlayCourse sets the tour, course, mode and
 * hole list on GameSettings, calls StartCourse and loads the scene. PlayHole then fires shots and
 * holes out on whatever hole is current. Restart is called between steps so that each check reads
 * from saved preferences rather than from memory. The loaded list shows which of the registered
 * menu scenes the host opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class FinishCourseTests : GameTest
{
    /// <summary>
    /// Filled only by the stubs for Tour02 and PersistentSettings, in the order the host loads
    /// them.
    /// </summary>
    private readonly List<string> loaded = new List<string>();

    // As TourController.playCourse hands a course over: its holes, campaign mode, the tour and
    // course, then StartCourse and the Course scene.
    private void PlayCourse(bool resume, bool campaign = true, int practiceHole = 0)
    {
        CourseScene.Register();
        StartGameScene.Register();
        foreach (var scene in new[] { "Tour02", "PersistentSettings" })
        {
            Host.RegisterScene(scene, () => loaded.Add(scene));
        }
        // Holes the caller has already set, such as the single hole for practice, are kept, so
        // three holes are filled in only when the list is empty.
        if (GameSettings.currentHolePrefabs.Count == 0)
        {
            GameSettings.currentHolePrefabs = CourseScene.Holes(3);
        }
        GameSettings.isCampaignMode = campaign;
        GameSettings.tourIndex = 1;
        GameSettings.courseIndex = 2;
        GameSettings.StartCourse(resume);
        // Set after StartCourse so its choice of hole does not replace the chosen one; the tests
        // expect StartCourse to pick hole 1 for a new attempt and the next unplayed hole on
        // resume.
        if (practiceHole > 0)
        {
            GameSettings.currentHoleNumber = practiceHole;
        }
        Host.LoadFirstScene("Course");
        Host.RunFrames(2);
    }

    // Plays the current hole in the given strokes and holes out; returns the seconds it took.
    private static float PlayHole(int strokes)
    {
        var player = GameController.Instance.GetCannonPlayerState();
        // Shots are spaced evenly along +z and the last one lands at 100; with 4 strokes they go
        // to 25, 50, 75 and 100.
        for (int i = 1; i <= strokes; i++)
        {
            CourseScene.PlayShot(new Vector3(0f, 0f, 100f * i / strokes));
        }
        CourseScene.HoleOut(player.gameObject);
        Assert.True(GameController.Instance.isHoleComplete);
        // The hole's time is read straight after holing out; the 3.1 s that follow let the game
        // move on to the next hole or the end of the course.
        float seconds = player.getTotalHoleElaspedTime().Value;
        Host.RunSeconds(3.1f);
        return seconds;
    }

    // The best time that the selected-course panel shows for tour 1, course 2.
    private static string BestTimeShown()
    {
        // Builds a course card for tour 1, course 2 by hand, with its UI fields filled by
        // TourSelectionTests.FillFields, so the panel reads the saved best time.
        var card = new GameObject("Course").AddComponent<CourseItem>();
        card.tourId = 1;
        card.courseId = 2;
        var selected = card.gameObject.AddComponent<SelectedCourseItem>();
        TourSelectionTests.FillFields(card);
        TourSelectionTests.FillFields(selected);
        selected.setCourseItem(card);
        return selected.timeValueText.text;
    }

    [Fact]
    public void CoursePlayedToItsEndIsSavedAndTheMenuReopensTheTour()
    {
        PlayCourse(false);
        // 4 + 5 + 6 = 15 strokes, and the seconds are the sum of the three holes' times; the
        // expected Score of 3 falls in the Silver band of 1 to 3 over par.
        float seconds = new[] { 4, 5, 6 }.Sum(strokes => PlayHole(strokes));
        Host.RunFrames(2);

        Assert.True(GameSettings.isCourseComplete);
        Assert.NotNull(StartGameController.Instance);
        Assert.Contains("Tour02", loaded);

        Restart();
        var attempt = Assert.Single(GameSettings.GetTourCourseScore(1, 2));
        Assert.True(attempt.isComplete);
        Assert.Equal(3, attempt.Score);
        // The stored time is cut to whole seconds and formatted as hh:mm:ss, so 75.6 s is stored
        // as "00:01:15".
        Assert.Equal(TimeSpan.FromSeconds((int)seconds).ToString(@"hh\:mm\:ss"), attempt.TimeElapsed);
        Assert.Equal(TourCourseValue.Achievement.Silver, attempt.Rating);

        // A new attempt left after its first hole keeps the complete round's best time.
        PlayCourse(false);
        PlayHole(4);
        Restart();
        Assert.Equal(attempt.TimeElapsed, BestTimeShown());
    }

    [Theory]
    [InlineData(-2, TourCourseValue.Achievement.Gold)]
    [InlineData(0, TourCourseValue.Achievement.Gold)]
    [InlineData(1, TourCourseValue.Achievement.Silver)]
    [InlineData(3, TourCourseValue.Achievement.Silver)]
    [InlineData(4, TourCourseValue.Achievement.Bronze)]
    [InlineData(6, TourCourseValue.Achievement.Bronze)]
    [InlineData(7, TourCourseValue.Achievement.None)]
    public void MedalFollowsStrokesOverParOnceComplete(int overPar, TourCourseValue.Achievement medal)
    {
        // StartAttempt expects two holes and par is 8; the first hole takes 4 + overPar strokes
        // and the second takes 4, so the course ends overPar strokes over par, e.g. 3 gives 11
        // strokes and Silver.
        var scoring = GameSettings.preferences.Scoring;
        scoring.StartAttempt(0, 0, 2);
        scoring.AddScore(0, 0, 8, 1, 4 + overPar, 60f);
        // With only one of the two holes played, no medal is given yet, whatever the strokes.
        Assert.Equal(TourCourseValue.Achievement.None, scoring.Items[0].Rating);
        scoring.AddScore(0, 0, 8, 2, 4, 60f);
        Assert.Equal(medal, scoring.Items[0].Rating);
    }

    [Fact]
    public void UnfinishedAttemptResumesAtItsNextHole()
    {
        PlayCourse(false);
        PlayHole(5);
        // The attempt is already saved after its first hole, with one hole in it.
        Assert.Single(GameSettings.GetTourCourseScore(1, 2).Single().holes);

        Restart();
        PlayCourse(true);
        Assert.Equal(2, GameSettings.currentHoleNumber);
        Assert.Equal("Hole2(Clone)", GameController.Instance.GetHole().name);
        PlayHole(3);
        PlayHole(4);

        var attempt = Assert.Single(GameSettings.GetTourCourseScore(1, 2));
        Assert.Equal(new[] { 1, 2, 3 }, attempt.holes.Select(x => x.hole));
        // 5 + 3 + 4 = 12 strokes come out at Score 0, which is in the Gold band (0 or less over
        // par).
        Assert.Equal(0, attempt.Score);
        Assert.Equal(TourCourseValue.Achievement.Gold, attempt.Rating);

        // Played again from the start: a new attempt.
        Restart();
        PlayCourse(false);
        Assert.Equal(1, GameSettings.currentHoleNumber);
        PlayHole(4);
        // Starting without resume adds a second attempt beside the finished one instead of
        // replacing it.
        Assert.Equal(2, GameSettings.GetTourCourseScore(1, 2).Count);
    }

    [Fact]
    public void PracticeRecordsNothingAndEndsAfterItsHole()
    {
        // As TourController.practiceCourse: only the chosen hole, still numbered 2.
        GameSettings.currentHolePrefabs = CourseScene.Holes(3).Skip(1).Take(1).ToList();
        // Practice is played with campaign mode off.
        PlayCourse(false, false, 2);
        Assert.Equal("Hole2(Clone)", GameController.Instance.GetHole().name);
        PlayHole(3);
        Host.RunFrames(2);

        Assert.NotNull(StartGameController.Instance);
        // Nothing is recorded, neither in memory nor, after Restart, in storage.
        Assert.Empty(GameSettings.preferences.Scoring.Items);
        Restart();
        Assert.Empty(GameSettings.preferences.Scoring.Items);
    }

    [Fact]
    public void DebugSeedingStoresTheLowestScoreSpreadOverNineHoles()
    {
        StartGameScene.Register();
        Host.RegisterScene("PersistentSettings", () => { });
        // This entry is saved before the seeding; the last assert expects it to be gone
        // afterwards.
        GameSettings.preferences.Scoring.AddScore(5, 5, 36, 1, 4, 10f);
        GameSettings.preferences.Save();
        Host.LoadFirstScene("StartGame");
        var menu = StartGameController.Instance;
        // Both entries for tour 0, course 0 are seeded, and only the lower score of -3 is expected
        // to be stored.
        menu.GenerateTempScores = true;
        menu.TempScores = new List<tourCourseScores>()
        {
            new tourCourseScores() { tourIndex = 0, courseIndex = 0, coursePar = 36, score = 5, averageTime = 50f },
            new tourCourseScores() { tourIndex = 0, courseIndex = 0, coursePar = 36, score = -3, averageTime = 100f },
            new tourCourseScores() { tourIndex = 1, courseIndex = 2, coursePar = 36, score = 4, averageTime = 20f },
        };
        Host.RunFrames(2);
        Restart();

        // Par 36, -3: 33 strokes, 3 a hole, 27 stored.
        var best = Assert.Single(GameSettings.GetTourCourseScore(0, 0));
        Assert.Equal(27, best.holes.Sum(x => x.score));
        // Score compares the 27 stored strokes with par 36, so it reads -9 and not the seeded -3.
        Assert.Equal(-9, best.Score);
        Assert.True(best.isComplete);
        // 100 s average time over 9 holes is 900 s, which is 15 minutes.
        Assert.Equal("00:15:00", best.TimeElapsed);
        Assert.Equal(TourCourseValue.Achievement.Gold, best.Rating);
        // Par 36, +4: 40 strokes, 4 a hole, 36 stored.
        Assert.Equal(0, GameSettings.GetTourCourseScore(1, 2).Single().Score);
        Assert.Empty(GameSettings.GetTourCourseScore(5, 5));
    }
}
