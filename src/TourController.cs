/*
 * Steers the course-selection scene through its panels: the course list, a selected course's
 * detail card, the practice hole choice and a loading panel. Buttons call Back to step one panel
 * back or leave the scene, and showSelectedCoursePanel, playCourse and practiceCourse to move
 * forward. Starting a course copies the chosen CourseItem's holes and indices into GameSettings
 * and loads the Course scene, replacing all open scenes.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.SceneManagement;

public class TourController : MonoBehaviour
{
    public GameObject coursePanel;
    public GameObject selectedCoursePanel;
    public GameObject selectedCoursePractice;
    public GameObject loadingPanel;
    public string SceneName;

    // Use this for initialization
    void Start()
    {
        // The menu's own loading panel is hidden once this scene is running.
        StartGameController.Instance.loadingPanel.SetActive(false);
        resetPanels();
        ToggleActivePanel(coursePanel, true);
        // The menu hid its tour panel when it asked for this scene, so the carousel is looked up
        // among hidden objects too.
        var tourPanel = StartGameController.Instance.tourPanel.GetComponentsInChildren<SelectTour>(true).FirstOrDefault();
        if (tourPanel != null)
        {
            tourPanel.setupCouseSelectPanel(coursePanel);
        }
    }

    private void resetPanels()
    {
        ToggleActivePanel(coursePanel, false);
        ToggleActivePanel(selectedCoursePanel, false);
        ToggleActivePanel(selectedCoursePractice, false);
        ToggleActivePanel(loadingPanel, false);
    }

    /// <summary>
    /// With show given, the panel is changed only if its hierarchy state differs; with show null
    /// its state is flipped; a null panel is ignored.
    /// </summary>
    private void ToggleActivePanel(GameObject panel, bool? show = null)
    {
        if (panel != null)
        {
            // activeInHierarchy also reflects parents, so a panel that is active itself under an
            // inactive parent still gets SetActive(true).
            if (show != null && show.Value != panel.activeInHierarchy)
            {
                panel.SetActive(show.Value);
            }
            else if (show == null)
            {
                panel.SetActive(!panel.activeInHierarchy);
            }
        }
    }

    public void Click()
    {
        if (MusicController.Instance != null)
        {
            MusicController.Instance.Click02();
        }
    }

    /// <summary>
    /// Steps back one level: practice choice to course detail, course detail to course list, and
    /// from the list out of the scene via unload and backToTourPanel.
    /// </summary>
    public void Back()
    {
        if (selectedCoursePractice != null && selectedCoursePractice.activeInHierarchy)
        {
            resetPanels();
            ToggleActivePanel(selectedCoursePanel, true);
        }
        else if (selectedCoursePanel != null && selectedCoursePanel.activeInHierarchy)
        {
            resetPanels();
            ToggleActivePanel(coursePanel, true);
        }
        else
        {
            resetPanels();
            SceneManager.UnloadSceneAsync(SceneName);
            StartGameController.Instance.backToTourPanel();
        }
    }

    public void showSelectedCoursePanel(string argument)
    {
        int courseId = 0;
        // Empty and non-numeric arguments both give course 0.
        if (!string.IsNullOrEmpty(argument) && !int.TryParse(argument, out courseId))
        {
            courseId = 0;
        }
        resetPanels();
        selectedCoursePanel.SetActive(true);
        SelectCourseTour courseTour = coursePanel.GetComponentInChildren<SelectCourseTour>();
        SelectedCourseItem selectedCourse = selectedCoursePanel.GetComponentInChildren<SelectedCourseItem>();

        if (courseTour != null)
        {
            var courseItem = courseTour.GetSelectedCourse(courseId);
            // The detail panel must contain a SelectedCourseItem, as the result is used directly.
            selectedCourse.setCourseItem(courseItem);
        }
    }

    public void showPracticeCourse()
    {
        resetPanels();
        ToggleActivePanel(selectedCoursePractice, true);
    }

    public void playCourse(bool resume)
    {
        GameSettings.isDialogOpen = false;
        var selectedCourse = selectedCoursePanel.GetComponentInChildren<SelectedCourseItem>();
        if (selectedCourse != null)
        {
            loadingPanel.SetActive(true);
            var courseItem = selectedCourse.getCourseItem();
            // Null hole entries are dropped, so hole positions count only filled entries.
            GameSettings.currentHolePrefabs = courseItem.holes.Where(x => x != null && x.hole != null).Select(x => x.hole).ToList();
            GameSettings.isCampaignMode = true;
            GameSettings.currentHoleNumber = 1;
            GameSettings.courseIndex = courseItem.courseId;
            GameSettings.tourIndex = courseItem.tourId;
            // The load is asynchronous, so StartCourse below still runs in this frame with resume
            // passed through.
            StartCoroutine(loadScene("Course", LoadSceneMode.Single));
            GameSettings.StartCourse(resume);
        }
    }

    public void practiceCourse(string argument)
    {
        int holeNumber = 1;

        // An empty or non-numeric argument selects hole 1.
        if (!string.IsNullOrEmpty(argument) && !int.TryParse(argument, out holeNumber))
        {
            holeNumber = 1;
        }

        GameSettings.isDialogOpen = false;
        var selectedCourse = selectedCoursePanel.GetComponentInChildren<SelectedCourseItem>();
        if (selectedCourse != null)
        {
            loadingPanel.SetActive(true);
            var courseItem = selectedCourse.getCourseItem();
            // Practice keeps one hole: argument 3 skips two valid holes and takes the third, a
            // number past the end gives an empty list, and 0 or less gives the first hole.
            GameSettings.currentHolePrefabs = courseItem.holes.Where(x => x != null && x.hole != null).Skip(holeNumber - 1).Take(1).Select(x => x.hole).ToList();
            GameSettings.courseIndex = courseItem.courseId;
            GameSettings.tourIndex = courseItem.tourId;
            GameSettings.isCampaignMode = false;
            StartCoroutine(loadScene("Course", LoadSceneMode.Single));

            GameSettings.StartCourse(false);
            // Here currentHoleNumber is set after StartCourse, whereas playCourse sets it to 1
            // before.
            GameSettings.currentHoleNumber = holeNumber;
        }
    }

    IEnumerator loadScene(string sceneName, LoadSceneMode mode)
    {
        // Continues once loading finishes; with LoadSceneMode.Single the loaded scene replaces
        // every open one.
        yield return SceneManager.LoadSceneAsync(sceneName, mode);
        Debug.Log("Loading complete");
    }
}
