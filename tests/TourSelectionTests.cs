/*
 * Drives the start menu's tour carousel and the tour scenes through the host engine, building each
 * scene in code at the moment it loads. The tests check tour selection by swipe, tour unlocking,
 * the saved best scores, practice and back navigation. StartMenu registers StartGame, whose tour
 * panel BuildCarousel fills, and Tour01, Tour02 and Course, each of which records its name in
 * loaded and, except Course, is built by BuildTour. The carousel and tour fields point at the
 * latest built objects, so tests read them only after a scene has loaded. lockedTour and any
 * Attempt calls must come before StartMenu, because the scenes read them while being built.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TourSelectionTests : GameTest
{
    /// <summary>
    /// Names of the registered tour and course scenes in the order their builders ran; the
    /// StartGame builder records nothing.
    /// </summary>
    private readonly List<string> loaded = new List<string>();
    private SelectTour carousel;
    private TourController tour;
    /// <summary>
    /// -1 matches no card index, so no card is forced locked unless a test sets this before
    /// StartMenu.
    /// </summary>
    private int lockedTour = -1;

    // The menu with a carousel of three 1080-wide tour cards, the TourNN scenes and an empty Course.
    private StartGameController StartMenu()
    {
        Host.RegisterScene("StartGame", () => BuildCarousel(StartGameScene.Build().tourPanel));
        foreach (var name in new[] { "Tour01", "Tour02", "Course" })
        {
            // foreach gives each iteration its own name variable, so every lambda keeps the scene
            // name it was registered with.
            Host.RegisterScene(name, () =>
            {
                loaded.Add(name);
                if (name != "Course")
                {
                    BuildTour(name);
                }
            });
        }
        Host.LoadFirstScene("StartGame");
        // Two frames let the menu start up before StartGameController.Instance is read.
        Host.RunFrames(2);
        return StartGameController.Instance;
    }

    private void BuildCarousel(GameObject tourPanel)
    {
        Stretch(tourPanel, 0);
        // x 540 is half a 1080-wide card, so card 0 sits at the panel's centre when the strip is
        // at rest.
        tourPanel.transform.position = new Vector3(540, 960, 0);
        var cards = Child(tourPanel, "Tours");
        // The strip is 2160 wider than its parent, 1080 + 2160 = 3240, room for three 1080-wide
        // cards.
        Stretch(cards, 2160);
        carousel = cards.AddComponent<SelectTour>();
        carousel.centerPosition = Child(tourPanel, "Center").transform;
        for (int i = 0; i < 3; i++)
        {
            var card = Child(cards, "Tour" + (i + 1));
            card.AddComponent<RectTransform>();
            // Cards sit at local x 0, 1080 and 2160; a strip position of 540 - 1080 * index
            // centres card index, which AssertCarouselOn checks (index 1 gives -540).
            card.transform.localPosition = new Vector3(i * 1080, 0, 0);
            var item = card.AddComponent<TourItem>();
            item.tourNumber = i + 1;
            item.forceLocked = i == lockedTour;
            item.selectionPanel = Child(card, "Selected");
        }
    }

    // Three tours of two courses; each course lists H1, an entry without a hole, H2, H3 (par 3 each).
    // The course lists stand beside the course panel, which showSelectedCoursePanel hides before it
    // reads the chosen card.
    private void BuildTour(string name)
    {
        var root = new GameObject(name);
        // The root stays inactive while components and references are filled in and is activated
        // last, so the components wake up with every reference already set.
        root.SetActive(false);
        tour = root.AddComponent<TourController>();
        tour.SceneName = name;
        tour.coursePanel = Child(root, "CoursePanel");
        var list = tour.coursePanel.AddComponent<SelectCourseTour>();
        list.unlockIAPPanel = Child(root, "UnlockPanel");
        // One course list per carousel card; the controller is expected to show only the list of
        // the chosen tour, as the first test checks with false, true, false.
        for (int t = 0; t < 3; t++)
        {
            list.tourPanels.Add(Child(root, "Courses" + (t + 1)));
            for (int c = 0; c < 2; c++)
            {
                var card = Child(list.tourPanels[t], "Course").AddComponent<CourseItem>();
                // tourId and courseId are zero-based; the title shows them one-based, e.g. "T2 C2"
                // for t 1, c 1.
                card.tourId = t;
                card.courseId = c;
                card.courseTitle = Ui<Text>(card.gameObject, string.Format("T{0} C{1}", t + 1, c + 1));
                card.CourseIcon = Ui<Image>(card.gameObject, card.courseTitle.text);
                // Par "9" is the sum of the three par-3 holes.
                card.parText = Ui<Text>(card.gameObject, "9");
                card.scoreText = Ui<Text>(card.gameObject, "");
                // The null entry becomes a CourseHoleEntry without a hole; the tests expect it to
                // be skipped, giving three hole prefabs and a holeCount of 3.
                foreach (var hole in new[] { "H1", null, "H2", "H3" })
                {
                    var entry = new CourseHoleEntry();
                    if (hole != null)
                    {
                        // Hole objects hang under the root, not the card, and stay inactive; every
                        // card gets its own H1 to H3 objects.
                        entry.hole = Child(root, hole).AddComponent<HoleInfo>();
                        entry.hole.par = 3;
                        entry.hole.gameObject.SetActive(false);
                    }
                    card.holes.Add(entry);
                }
            }
        }
        tour.selectedCoursePanel = Child(root, "SelectedCourse");
        FillFields(tour.selectedCoursePanel.AddComponent<SelectedCourseItem>());
        tour.selectedCoursePractice = Child(root, "Practice");
        tour.loadingPanel = Child(root, "Loading");
        root.SetActive(true);
    }

    // Each Text, Image, Sprite and GameObject field of the component gets a new one, under its
    // object (a Text showing "", a sprite or object named for the field).
    internal static void FillFields(Component owner)
    {
        // GetFields without flags returns only public fields.
        foreach (var f in owner.GetType().GetFields())
        {
            var ui = f.FieldType == typeof(Text) ? (Component)Ui<Text>(owner.gameObject, "") : f.FieldType == typeof(Image) ? Ui<Image>(owner.gameObject, "") : null;
            if (ui != null || f.FieldType == typeof(Sprite) || f.FieldType == typeof(GameObject))
            {
                // Sprite fields get a sprite named after the field and GameObject fields a child
                // named after it, which is why Shown reports buttons as "playButton" and the like.
                f.SetValue(owner, ui ?? (f.FieldType == typeof(Sprite) ? new Sprite { name = f.Name } : (object)Child(owner.gameObject, f.Name)));
            }
        }
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = Vector3.zero;
        return child;
    }

    // A Text showing text, or an Image whose sprite is named text.
    private static T Ui<T>(GameObject parent, string text) where T : Component
    {
        // The child is named by text, so a Text's object carries its own label.
        var ui = Child(parent, text).AddComponent<T>();
        if (ui is Text label)
        {
            label.text = text;
        }
        else if (ui is Image image)
        {
            image.sprite = new Sprite { name = text };
        }
        return ui;
    }

    private static void Stretch(GameObject panel, float extraWidth)
    {
        var rect = panel.AddComponent<RectTransform>();
        rect.anchorMin = new Vector2(0, 0);
        rect.anchorMax = new Vector2(1, 1);
        // With anchors at the parent's corners, offsetMax.x pushes the right edge extraWidth
        // beyond the parent's.
        rect.offsetMax = new Vector2(extraWidth, 0);
    }

    // A touch that begins, moves `moves` times by step, and ends; then the carousel settles.
    private static void Swipe(int moves, float step)
    {
        var touch = new Touch { fingerId = 1, position = new Vector2(900, 900), phase = TouchPhase.Began };
        // Runs moves + 2 frames: one Began, then moves Moved frames, then one Ended. Trace for 4
        // and -40: 900 Began, 860, 820, 780, 740 Moved, 740 Ended, a 160-pixel drag.
        for (int i = 0; i <= moves + 1; i++)
        {
            Host.SetTouches(touch);
            Host.RunFrames(1);
            touch.phase = i < moves ? TouchPhase.Moved : TouchPhase.Ended;
            touch.position += new Vector2(i < moves ? step : 0, 0);
        }
        // With no touches left, 150 frames give the carousel time to glide to its resting card.
        Host.SetTouches();
        Host.RunFrames(150);
    }

    private void AssertCarouselOn(int tourIndex)
    {
        Assert.Equal(tourIndex, GameSettings.tourIndex);
        // Compared to two decimal places.
        Assert.Equal(540f - 1080 * tourIndex, carousel.transform.position.x, 2);
        var selected = carousel.GetComponentsInChildren<TourItem>().Where(x => x.selectionPanel.activeSelf);
        // Assert.Single fails unless exactly one card shows its selection panel.
        Assert.Equal(tourIndex + 1, Assert.Single(selected).tourNumber);
    }

    // Title, par, score, time, coins, medal and the buttons shown.
    private static string Shown(SelectedCourseItem s)
    {
        var buttons = new[] { s.playButton, s.resumeButton, s.restartButton }.Where(x => x.activeSelf).Select(x => x.name);
        var texts = new[] { s.titleText, s.parValueText, s.scoreValueText, s.timeValueText, s.coinsValueText }.Select(x => x.text);
        // Five texts, the medal sprite's name and the active buttons, joined by "|", e.g. "T2
        // C2|9|---|---|N/A|starNone|playButton".
        return string.Join("|", texts.Concat(new[] { s.starCurrent.sprite.name, string.Join(" ", buttons) }));
    }

    private SelectedCourseItem OpenCourse(string course)
    {
        var menu = StartMenu();
        menu.showTourPanel("1");
        // Course list of tour index 0, which loads Tour01; three frames let the scene load.
        menu.showCousePanel("0");
        Host.RunFrames(3);
        tour.showSelectedCoursePanel(course);
        return tour.selectedCoursePanel.GetComponent<SelectedCourseItem>();
    }

    // Each digit is a hole's strokes, from hole 1 on, of a new attempt of holeCount holes (par 3 each).
    private static void Attempt(int t, int c, int holeCount, string strokes, float seconds = 30)
    {
        // holeCount * 3 is the course par; each digit minus '0' is one hole's strokes. "34" on
        // three holes scores holes 1 and 2 and leaves the attempt unfinished.
        GameSettings.preferences.Scoring.StartAttempt(t, c, holeCount);
        for (int h = 0; h < strokes.Length; h++)
        {
            GameSettings.preferences.Scoring.AddScore(t, c, holeCount * 3, h + 1, strokes[h] - '0', seconds);
        }
    }

    [Fact]
    public void SwipeToATourThenPlayOneOfItsCourses()
    {
        var menu = StartMenu();
        menu.showTourPanel("1");
        Host.RunFrames(2);
        AssertCarouselOn(0);
        Swipe(4, -40);
        AssertCarouselOn(1);

        menu.showCousePanel(GameSettings.tourIndex.ToString());
        Host.RunFrames(3);
        // Only the tour scene chosen by the swipe has loaded; StartGame isn't recorded.
        Assert.Equal(new[] { "Tour02" }, loaded);
        Assert.False(menu.loadingPanel.activeSelf);
        Assert.True(tour.coursePanel.activeSelf);
        var list = tour.coursePanel.GetComponent<SelectCourseTour>();
        Assert.Equal(new[] { false, true, false }, list.tourPanels.Select(p => p.activeSelf));
        list.OnUnlockClick(2);
        Assert.True(list.unlockIAPPanel.activeSelf);
        list.CloseUnlockIAPPanel();
        Assert.False(list.unlockIAPPanel.activeSelf);

        tour.Click();
        tour.showSelectedCoursePanel("1");
        var selected = tour.selectedCoursePanel.GetComponent<SelectedCourseItem>();
        // With no saved attempt the panel shows dashes, N/A, no medal and only the play button.
        Assert.Equal("T2 C2|9|---|---|N/A|starNone|playButton", Shown(selected));
        Assert.Equal("T2 C2", selected.courseIcon.sprite.name);
        tour.showPracticeCourse();
        // The first Back leaves practice for the selected course panel; the second returns to the
        // course list.
        tour.Back();
        Assert.True(tour.selectedCoursePanel.activeSelf);
        tour.Back();
        Assert.True(tour.coursePanel.activeSelf);
        Assert.False(tour.selectedCoursePanel.activeSelf);

        tour.showSelectedCoursePanel("1");
        var holes = selected.getCourseItem().holes.Where(x => x.hole != null).Select(x => x.hole).ToList();
        tour.playCourse(false);
        Assert.True(tour.loadingPanel.activeSelf);
        // Only the three real holes are handed over, from hole 1 of tour 1, course 1, in campaign
        // mode, with one new attempt of holeCount 3.
        Assert.Equal(holes, GameSettings.currentHolePrefabs);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { GameSettings.tourIndex, GameSettings.courseIndex, GameSettings.currentHoleNumber });
        Assert.True(GameSettings.isCampaignMode);
        Assert.Equal(3, GameSettings.GetTourCourseScore(1, 1).Single().holeCount);
        Host.RunFrames(2);
        Assert.Equal("Course", loaded.Last());
        // Unity's == reports a destroyed object as null, so loading Course is expected to have
        // removed the menu.
        Assert.True(menu == null);
    }

    /// <summary>
    /// The cases expect the result to follow the number of Moved positions, not the drag distance:
    /// three moves of 200 stay on tour 0, four of 40 reach tour 1, seven reach tour 2, and a drag
    /// to the right stays on the first tour.
    /// </summary>
    [Theory]
    [InlineData(3, -200, 0)]
    [InlineData(4, -40, 1)]
    [InlineData(7, -40, 2)]
    [InlineData(7, 40, 0)]
    public void OnlyASwipeOfFivePositionsMovesToTheNearestTour(int moves, float step, int expected)
    {
        StartMenu().showTourPanel("1");
        Host.RunFrames(2);
        Swipe(moves, step);
        AssertCarouselOn(expected);
    }

    /// <summary>
    /// Each comma-separated score is "tour/course strokes" on a 9-hole course, par 27; locked
    /// forces one card locked, and expected is the tour the carousel starts on.
    /// </summary>
    [Theory]
    [InlineData("", -1, 0)]
    [InlineData("0/3 333333333", -1, 1)]
    [InlineData("0/3 333333333", 1, 0)]
    [InlineData("0/3 444444444", -1, 0)]
    [InlineData("0/3 33333333", -1, 0)]
    [InlineData("0/2 333333333", -1, 0)]
    [InlineData("0/3 333333333,1/3 444333333", -1, 2)]
    public void ToursUnlockFromCourseThreeOfTheTourBefore(string scores, int locked, int expected)
    {
        foreach (var score in scores.Split(',').Where(x => x.Length > 0))
        {
            // score[0] is the tour, score[2] the course and the rest the strokes; "1/3 444333333"
            // is tour 1, course index 3, 30 strokes.
            Attempt(score[0] - '0', score[2] - '0', 9, score.Substring(4));
        }
        lockedTour = locked;
        StartMenu().showTourPanel("1");
        // Enough frames for the carousel to settle on its starting tour.
        Host.RunFrames(150);
        Assert.Equal(expected, carousel.tourIndex);
        AssertCarouselOn(expected);
    }

    [Theory]
    [InlineData("", "T1 C1|9|---|---|N/A|starNone|playButton")]
    [InlineData("443 323", "T1 C1|9|-1|00:01:00|N/A|starGold|playButton")]
    [InlineData("344", "T1 C1|9|+2|00:01:00|N/A|starSilver|playButton")]
    [InlineData("34", "T1 C1|9|---|---|N/A|starNone|resumeButton restartButton")]
    public void SelectedPanelShowsTheBestOfTheSavedAttempts(string attempts, string shown)
    {
        // Attempt k takes 20 * k seconds a hole.
        var list = attempts.Split(' ').Where(x => x.Length > 0).ToList();
        // Attempt k is given 20 * k seconds a hole; IndexOf returns the first equal string, so two
        // identical attempts would share a time. In "443 323" the expected row pairs the lower
        // score, -1 from attempt 2, with the shorter time, 60 s from attempt 1.
        list.ForEach(a => Attempt(0, 0, 3, a, 20 * (list.IndexOf(a) + 1)));
        Assert.Equal(shown, Shown(OpenCourse("0")));
    }

    [Fact]
    public void AnUnfinishedAttemptResumesForOnePlayerOnly()
    {
        Attempt(0, 1, 3, "34");
        var s = OpenCourse("1");
        Assert.EndsWith("resumeButton restartButton", Shown(s));
        // With two local players the unfinished attempt is not offered, only play.
        GameSettings.LocalMultiplayerCount = 2;
        tour.Back();
        tour.showSelectedCoursePanel("1");
        Assert.EndsWith("starNone|playButton", Shown(s));

        // Resuming keeps the single attempt and goes on at hole 3; playing anew starts hole 1 with
        // a second attempt.
        tour.playCourse(true);
        Assert.Equal(3, GameSettings.currentHoleNumber);
        Assert.Single(GameSettings.GetTourCourseScore(0, 1));
        tour.playCourse(false);
        Assert.Equal(1, GameSettings.currentHoleNumber);
        Assert.Equal(2, GameSettings.GetTourCourseScore(0, 1).Count);
    }

    /// <summary>
    /// "3" hands over H3 as hole 3, the non-number "x" falls back to hole 1 and H1, and "4", past
    /// the three holes, hands over no prefab while the hole number stays 4. Practice starts no
    /// scored attempt and leaves campaign mode off.
    /// </summary>
    [Theory]
    [InlineData("3", 3, "H3")]
    [InlineData("x", 1, "H1")]
    [InlineData("4", 4, null)]
    public void PracticeHandsOverOneHole(string argument, int holeNumber, string hole)
    {
        OpenCourse("1");
        tour.showPracticeCourse();
        tour.practiceCourse(argument);
        Assert.True(tour.loadingPanel.activeSelf);
        Assert.Equal(hole, GameSettings.currentHolePrefabs.Select(x => x.name).SingleOrDefault());
        Assert.Equal(new[] { holeNumber, 0, 1 }, new[] { GameSettings.currentHoleNumber, GameSettings.tourIndex, GameSettings.courseIndex });
        Assert.False(GameSettings.isCampaignMode);
        Assert.Empty(GameSettings.preferences.Scoring.Items);
        Host.RunFrames(2);
        Assert.Equal("Course", loaded.Last());
    }

    [Fact]
    public void BackFromTheCourseListLeavesTheTour()
    {
        var menu = StartMenu();
        menu.showCousePanel("0");
        Host.RunFrames(3);
        tour.Back();
        Host.RunFrames(2);
        // The tour's objects are expected to be destroyed while the same menu shows its tour panel
        // without the loading panel.
        Assert.True(tour == null);
        Assert.True(menu.tourPanel.activeSelf);
        Assert.False(menu.loadingPanel.activeSelf);
    }
}
