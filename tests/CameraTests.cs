/*
 * Checks how the view passes between the course's cameras: the hole intro camera, the main camera
 * that follows the cannon, and the shot camera that follows a bullet. The constructor registers
 * and loads the Course scene and runs two frames, so each test begins inside the hole intro. Taps
 * are faked as an ended touch held for one frame. Positions are compared with Near, which allows a
 * small distance. One test restarts the course with two local players and counts the live cameras
 * on every frame while the turn passes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CameraTests : GameTest
{
    public CameraTests()
    {
        CourseScene.Register();
        Host.LoadFirstScene("Course");
        Host.RunFrames(2);
    }

    private static void Tap()
    {
        // The ended touch with tapCount 1 lasts one frame. Touches are then cleared and another
        // frame is run so the same tap is not read twice.
        Host.SetTouches(new Touch() { fingerId = 1, phase = TouchPhase.Ended, tapCount = 1 });
        Host.RunFrames(1);
        Host.SetTouches();
        Host.RunFrames(1);
    }

    private static void Near(Vector3 expected, Vector3 actual, float within = 0.01f)
    {
        // The failure message prints both vectors so a miss shows how far off it was.
        Assert.True(Vector3.Distance(expected, actual) < within, expected + " != " + actual);
    }

    [Fact]
    public void IntroAndShotCamerasGiveTheViewBackToTheMainCamera()
    {
        var game = GameController.Instance;
        var prompt = UIInputController.Instance.touchToContinueText;
        var main = MainCameraController.Instance;
        // During the intro the hole camera is active and the main camera is off. A tap at 2.4
        // seconds hides the prompt, which returns 0.2 seconds later. Only the second tap ends the
        // intro and hands the view to the main camera.
        Assert.True(game.IsHoleCameraActive());
        Assert.False(main.isCameraEnabled());
        Host.RunSeconds(2.4f);
        Tap();
        Assert.False(prompt.activeSelf);
        Assert.True(game.IsHoleCameraActive());
        Host.RunSeconds(0.2f);
        Assert.True(prompt.activeSelf);
        Assert.False(main.isCameraEnabled());

        Tap();
        Assert.False(game.IsHoleCameraActive());
        Assert.False(prompt.activeSelf);
        Assert.True(main.isCameraEnabled());

        // The shot camera takes the view and follows the bullet; the bullet hits something after
        // a second and lies still, and the camera glides back onto the main camera at the
        // cannon's new place.
        var bullet = CourseScene.Shoot(60, 30);
        var shotCamera = game.resumeShotCamera.gameObject;
        Assert.True(shotCamera.activeSelf);
        Assert.False(main.isCameraEnabled());
        Host.RunSeconds(1f);
        // After one second of flight the shot camera is closer to the bullet than the main camera
        // is.
        Assert.True(Vector3.Distance(shotCamera.transform.position, bullet.transform.position) < Vector3.Distance(main.transform.position, bullet.transform.position));
        Vector3 above = bullet.transform.position;
        // The bullet is set down on the ground straight below where it is.
        CourseScene.Land(bullet, new Vector3(above.x, 0f, above.z));
        // Three seconds after landing the shot camera still has the view. By seven seconds it has
        // handed the view back and sits within 0.5 of the main camera, and the main camera sits at
        // its CameraPosition.
        Host.RunSeconds(3f);
        Assert.True(shotCamera.activeSelf);
        Host.RunSeconds(4f);
        Assert.False(shotCamera.activeSelf);
        Assert.True(main.isCameraEnabled());
        Near(main.transform.position, shotCamera.transform.position, 0.5f);
        Near(main.CameraPosition.transform.position, main.transform.position);
    }

    [Fact]
    public void WithTwoPlayersTheShotCameraHandsTheViewToTheNextPlayer()
    {
        // The player count is set after Restart and before the course is registered and loaded
        // again, so the new course starts with two players.
        Restart();
        GameSettings.LocalMultiplayerCount = 2;
        CourseScene.Register();
        Host.LoadFirstScene("Course");
        Host.RunSeconds(3f);
        Tap();
        var game = GameController.Instance;
        var shotCamera = game.resumeShotCamera.gameObject;
        var bullet = CourseScene.Shoot(60, 30);
        Host.RunSeconds(1f);
        Vector3 above = bullet.transform.position;
        CourseScene.Land(bullet, new Vector3(above.x, 0f, above.z));

        // The turn passes while the shot camera still has the view: one camera is live at a time.
        for (int frame = 0; frame < 600; frame++)
        {
            Host.RunFrames(1);
            // Counts every enabled main camera plus the shot camera if it is active. The total
            // must be exactly one on each of the 600 frames.
            int live = MainCameraController.Instances.Distinct().Count(x => x.isCameraEnabled()) + (shotCamera.activeSelf ? 1 : 0);
            Assert.Equal(1, live);
        }
        var second = game.getMainCamera();
        // After the handover the current player state reports stroke 0, and the camera returned by
        // getMainCamera is live close to where the shot camera stopped.
        Assert.Equal(0, game.GetCannonPlayerState().Stroke);
        Assert.False(shotCamera.activeSelf);
        Assert.True(second.isCameraEnabled());
        Near(second.transform.position, shotCamera.transform.position, 0.5f);
    }

    [Fact]
    public void ZoomButtonTogglesBetweenFollowingTheCannonAndExploring()
    {
        Host.RunSeconds(3f);
        Tap();
        var main = MainCameraController.Instance;
        var behind = main.CameraPosition.transform.position;
        // showZoomImage makes the zoom button visible before it is toggled.
        main.showZoomImage();
        Assert.True(main.zoomImage.activeSelf);

        // The first toggle switches to Explore, and within two seconds the camera rises
        // exploreHeight above its follow point. The second toggle returns to FollowCannon and to
        // the follow point itself.
        main.ToggleZoom();
        Assert.Equal(MainCameraController.CameraMode.Explore, main.Mode);
        Host.RunSeconds(2f);
        Near(behind + Vector3.up * main.exploreHeight, main.transform.position);

        main.ToggleZoom();
        Assert.Equal(MainCameraController.CameraMode.FollowCannon, main.Mode);
        Host.RunSeconds(2f);
        Near(behind, main.transform.position);
    }

    [Fact]
    public void DisabledByTheIntroTheCameraKeepsFollowingByAPrizeSceneItStops()
    {
        var main = MainCameraController.Instance;
        // behind is read before anything moves. raised is the same point lifted by exploreHeight,
        // where Explore mode should settle.
        var behind = main.CameraPosition.transform.position;
        var raised = behind + Vector3.up * main.exploreHeight;

        // The hole intro turns the view off with false: the camera still follows behind it.
        Assert.False(main.isCameraEnabled());
        main.ToggleZoom();
        Host.RunSeconds(2f);
        Near(raised, main.transform.position);
        Host.RunSeconds(1f);
        Tap();
        Assert.True(main.isCameraEnabled());

        // The prize and spin scenes pass true: off, and still until EnableCamera.
        main.DisableCamera(true);
        Assert.False(main.isCameraEnabled());
        // This second toggle switches back to FollowCannon. While the camera is disabled with true
        // it stays raised; only after EnableCamera does it glide back to behind.
        main.ToggleZoom();
        Host.RunSeconds(2f);
        Near(raised, main.transform.position);
        main.EnableCamera();
        Host.RunSeconds(2f);
        Assert.True(main.isCameraEnabled());
        Near(behind, main.transform.position);
    }
}
