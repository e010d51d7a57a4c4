/*
 * Runs the tutorial course through the host engine and checks its step sequence, on-screen
 * instructions and the help level saved in preferences. RegisterOnScreenTutorial builds the
 * OnScreenTutorial scene. StartAtHelpLevel saves a help level, restarts so that the preferences
 * are read back from the folder, and loads the course in tutorial mode; TapIntroAway dismisses the
 * hole intro. Each saved level is checked both in the live preferences and in a fresh
 * UserPreferences.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Step = TutorialController.TutorialStep;
using CameraMode = MainCameraController.CameraMode;

public class TutorialTests : GameTest
{
    // The OnScreenTutorial scene as its file would hold it: the controller and its instructions.
    private static void RegisterOnScreenTutorial()
    {
        Host.RegisterScene("OnScreenTutorial", () =>
        {
            var root = new GameObject("OnScreenTutorial");
            // Kept inactive while the instruction references are set, then activated so the
            // controller wakes up with all of them.
            root.SetActive(false);
            var c = root.AddComponent<OnScreenTutorialController>();
            GameObject Item(string name)
            {
                var item = new GameObject(name);
                item.transform.parent = root.transform;
                return item;
            }
            c.instructionStartPower = Item("StartPower");
            c.instructionSetPower = Item("SetPower");
            c.instructionSetAccuracy = Item("SetAccuracy");
            c.instruction01 = Item("Instruction01");
            c.instruction02 = Item("Instruction02");
            c.instruction03 = Item("Instruction03");
            c.instruction04 = Item("Instruction04");
            c.instruction05 = Item("Instruction05");
            c.instruction06 = Item("Instruction06");
            root.SetActive(true);
        });
    }

    private static Step StepNow => TutorialController.Instance.step;
    private static OnScreenTutorialController OnScreen => OnScreenTutorialController.Instance;
    private static bool Shown(GameObject instruction) => instruction != null && instruction.activeInHierarchy;
    /// <summary>
    /// GameObject.Find finds only active objects, so this is false once the tutorial object is
    /// destroyed or inactive.
    /// </summary>
    private static bool ScreenLoaded => GameObject.Find("OnScreenTutorial") != null;
    private static GameObject Gauge => GuageController.Instance.gameObject;

    private static void TapIntroAway()
    {
        // Waits 2.6 seconds, then presses Space for one frame; two more frames let the step
        // change.
        Host.RunSeconds(2.6f);
        Host.SetKey(KeyCode.Space, true);
        Host.RunFrames(1);
        Host.SetKey(KeyCode.Space, false);
        Host.RunFrames(2);
    }

    // A tutorial course resumed at the saved help level, its hole intro tapped away.
    private void StartAtHelpLevel(int level, bool tapIntro = true)
    {
        SaveHelpLevel(level);
        // Restart clears the world and the statics, so the course reads the help level just saved.
        Restart();
        CourseScene.Register();
        RegisterOnScreenTutorial();
        // Set after Restart, which would otherwise clear it.
        GameSettings.isTutorialMode = true;
        Host.LoadFirstScene("Course");
        Host.RunFrames(1);
        if (tapIntro)
        {
            TapIntroAway();
        }
    }

    // The getter loads the saved values first; a value set before that would be loaded over.
    private static void SaveHelpLevel(int level)
    {
        Assert.True(GameSettings.preferences.helpLevel >= 0);
        GameSettings.preferences.helpLevel = level;
        GameSettings.preferences.Save();
    }

    private void AssertSavedHelpLevel(int level)
    {
        Assert.Equal(level, GameSettings.preferences.helpLevel);
        // A fresh UserPreferences must report the same level, so the level has to be saved and not
        // only held in memory.
        Assert.Equal(level, new UserPreferences().helpLevel);
    }

    [Fact]
    public void PlayTutorialLeadsThroughPowerAimAndShot()
    {
        // Level 5 is saved first so that the check below shows playTutorial resetting it to 0.
        SaveHelpLevel(5);
        StartGameScene.Register();
        CourseScene.Register();
        RegisterOnScreenTutorial();
        Host.LoadFirstScene("StartGame");
        Host.RunFrames(3);
        StartGameController.Instance.playTutorial();
        Host.RunFrames(2);
        Assert.Equal(0, GameSettings.preferences.helpLevel);
        Assert.True(GameSettings.isTutorialMode && GameSettings.currentHolePrefabs.Count == 1);
        Assert.Equal(Step.None, StepNow);
        var panel = TutorialPanelController.Instance.GetComponent<Image>();
        Assert.False(panel.enabled);
        TapIntroAway();

        Assert.Equal(Step.SetPower, StepNow);
        Assert.True(panel.enabled && GameSettings.isDialogOpen);
        Assert.True(Shown(OnScreen.instruction01) && Shown(OnScreen.instructionStartPower));
        Assert.True(Shown(GuageController.Instance.HelpTutorialHand));

        var ui = UIInputController.Instance;
        ui.OnPowerButtonClick();
        // After 30 frames of charging the step is still SetPower; only the instruction has
        // changed.
        Host.RunFrames(30);
        Assert.Equal(Step.SetPower, StepNow);
        Assert.True(Shown(OnScreen.instructionSetPower) && !Shown(OnScreen.instructionStartPower));

        // The second click sets the power and moves to Aim, closing the dialog panel and hiding
        // the gauge.
        ui.OnPowerButtonClick();
        Host.RunFrames(1);
        Assert.Equal(Step.Aim, StepNow);
        Assert.False(panel.enabled || GameSettings.isDialogOpen);
        Assert.False(Gauge.activeSelf);
        Assert.True(Shown(OnScreen.instruction02) && !Shown(OnScreen.instruction01));

        // Holding right for 10 frames completes the aim; after release the step moves on to
        // Accuracy.
        Host.SetKey(KeyCode.RightArrow, true);
        Host.RunFrames(10);
        Assert.Equal(Step.AimComplete, StepNow);
        Assert.True(Gauge.activeSelf && !Shown(OnScreen.instruction02));
        Host.SetKey(KeyCode.RightArrow, false);
        Host.RunFrames(5);
        Assert.Equal(Step.Accuracy, StepNow);
        Assert.True(Shown(OnScreen.instruction03) && AccuracyControl.Instance.helpLabels.activeSelf);

        // The third click finishes the tutorial, removes the on-screen tutorial and saves level 1.
        ui.OnPowerButtonClick();
        Host.RunFrames(2);
        Assert.Equal(Step.Complete, StepNow);
        Assert.False(AccuracyControl.Instance.helpLabels.activeSelf || ScreenLoaded);
        AssertSavedHelpLevel(1);
    }

    [Fact]
    public void SpinTipNearTheApexThenHelpLevel2AfterItsPause()
    {
        StartAtHelpLevel(1);
        Assert.Equal(Step.Complete, StepNow);
        var body = CourseScene.Shoot(50, 30).GetComponent<BulletData>().GetBulletTransform();
        float distance;
        do
        {
            Host.RunFrames(1);
            distance = Vector3.Distance(body.position, GameSettings.EstimatedShotHighPoint);
            // Each frame the step is AddSpin exactly when the shot is within 25 units of the
            // estimated high point; the loop ends on the first frame that is.
            Assert.Equal(distance < 25f ? Step.AddSpin : Step.Complete, StepNow);
        }
        while (distance >= 25f);

        Host.RunFrames(1);
        Assert.True(Shown(OnScreen.instruction04) && !Shown(OnScreen.instruction01));
        // The spin tip stays about three seconds: at 2.9 s the screen and level 1 remain; 0.2 s
        // later the screen is gone and level 2 is saved while the shot still flies.
        Host.RunSeconds(2.9f);
        Assert.True(ScreenLoaded);
        AssertSavedHelpLevel(1);
        Host.RunSeconds(0.2f);
        Assert.False(ScreenLoaded);
        AssertSavedHelpLevel(2);
        Assert.True(body != null && GameController.Instance.IsShooting());
    }

    [Fact]
    public void ZoomOutAndZoomInPromptsSaveHelpLevels3And4()
    {
        StartAtHelpLevel(2, tapIntro: false);
        Host.RunSeconds(1f);
        // Before the intro is tapped, level 2 still reads AddSpin; tapping it away moves to
        // ZoomOut.
        Assert.Equal(Step.AddSpin, StepNow);
        TapIntroAway();
        var camera = MainCameraController.Instance;
        Assert.Equal(Step.ZoomOut, StepNow);
        Assert.True(camera.zoomImage.activeSelf && Shown(OnScreen.instruction05));
        Assert.False(Gauge.activeSelf || UIInputController.Instance.changeMeatButton.activeSelf);

        camera.ToggleZoom();
        Host.RunFrames(2);
        Assert.Equal(CameraMode.Explore, camera.Mode);
        Assert.Equal(Step.ZoomOutDone, StepNow);
        Assert.True(Gauge.activeSelf && !ScreenLoaded);
        // Zooming out saves level 3 at once and brings the gauge back.
        AssertSavedHelpLevel(3);

        // The pause before the zoom-in prompt lasts between 2.9 and 3.1 seconds.
        Host.RunSeconds(2.9f);
        Assert.Equal(Step.ZoomOutDone, StepNow);
        Host.RunSeconds(0.2f);
        Assert.Equal(Step.ZoomIn, StepNow);
        Assert.True(Shown(OnScreen.instruction06) && !Gauge.activeSelf);

        camera.ToggleZoom();
        Host.RunFrames(2);
        Assert.Equal(CameraMode.FollowCannon, camera.Mode);
        Assert.True(Gauge.activeSelf && !ScreenLoaded);
        AssertSavedHelpLevel(4);
    }

    /// <summary>
    /// With the intro left untapped, each case sees the step that its saved level sets on load.
    /// </summary>
    [Theory]
    [InlineData(0, Step.None), InlineData(1, Step.Complete), InlineData(2, Step.AddSpin)]
    [InlineData(3, Step.ZoomOut), InlineData(4, Step.ZoomIn), InlineData(5, Step.ZoomInDone)]
    public void EachSavedHelpLevelResumesAtItsStep(int level, Step step)
    {
        StartAtHelpLevel(level, tapIntro: false);
        Assert.Equal(step, StepNow);
    }
}
