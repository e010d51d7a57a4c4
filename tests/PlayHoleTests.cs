/*
 * Plays single shots on the Course scene and checks what the game controller, cannon, meters,
 * bullet inventory and turn order do. StartHole loads the scene, runs past the hole intro and taps
 * Space to dismiss it, so each test begins with the cannon on the tee and the power button live.
 * Shots are taken either by UIInputController presses with frames run between them or by
 * CourseScene helpers. CourseScene.Land forces each landing, so the test decides where a bullet
 * comes to rest. Results are read back from GameSettings, the player state and the on-screen
 * texts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayHoleTests : GameTest
{
    // The Course scene with its hole in place and the hole intro tapped away.
    private static GameController StartHole()
    {
        CourseScene.Register();
        Host.LoadFirstScene("Course");
        // The 2.6 seconds run out the intro. Space is held for exactly one frame so that it reads
        // as a single press, and the two frames after it let the dismissal take effect.
        Host.RunSeconds(2.6f);
        Host.SetKey(KeyCode.Space, true);
        Host.RunFrames(1);
        Host.SetKey(KeyCode.Space, false);
        Host.RunFrames(2);
        return GameController.Instance;
    }

    private static void Near(Vector3 expected, Vector3 actual)
    {
        // Positions match within 0.01 units, which allows for float error from physics and
        // transform updates.
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual);
    }

    [Fact]
    public void ShotLandsAndTheCannonMovesToWhereItRests()
    {
        var game = StartHole();
        var player = game.GetCannonPlayerState();
        Near(game.GetHole().tee.position, player.transform.position);
        Assert.Equal("110", Object.FindObjectOfType<PlayerInfo>().yardsText.text);

        var ui = UIInputController.Instance;
        // The first press starts the power meter and the second, 30 frames later, locks it.
        // Holding the right arrow for 10 frames then turns the cannon, and the aim marker has to
        // follow the estimated shot location.
        ui.OnPowerButtonClick();
        Host.RunFrames(30);
        ui.OnPowerButtonClick();
        Host.SetKey(KeyCode.RightArrow, true);
        Host.RunFrames(10);
        Host.SetKey(KeyCode.RightArrow, false);
        Host.RunFrames(20);
        Assert.True(CannonRotationMonitor.Instance.CurrentRotation.y > 1f);
        Near(GameSettings.EstimatedShotLocation, GameObject.Find("AimMarker").transform.position);

        ui.OnPowerButtonClick();
        var bullet = player.GetCannonFireController().GetBullet();
        Assert.True(game.IsShooting());
        Host.RunSeconds(2f);
        // After 2 seconds the bullet is still high in the air. Land then puts it down at the
        // chosen point, and the next 2.1 seconds cover the wait before the cannon is moved there.
        Assert.True(bullet.transform.position.y > 10f);
        CourseScene.Land(bullet, new Vector3(5f, 0f, 60f));
        Host.RunSeconds(2.1f);

        Assert.True(bullet == null);
        Assert.False(game.IsShooting());
        Near(new Vector3(5f, 0f, 60f), player.transform.position);
        Near(player.transform.position, GameSettings.CurrentCannonLocation);
        // The landing counts as one stroke. The yards text is recomputed from the cannon's new
        // position, going from 110 on the tee to 45 here.
        Assert.Equal(1, player.Stroke);
        Assert.Equal("1", game.textController.strokeText.text);
        Assert.Equal("45", Object.FindObjectOfType<PlayerInfo>().yardsText.text);
    }

    [Fact]
    public void ThreePressesRunTheMetersAndFire()
    {
        var game = StartHole();
        var ui = UIInputController.Instance;
        var power = CannonPower.Instance;
        var accuracy = AccuracyControl.Instance.powerControl;

        ui.OnPowerButtonClick();
        Assert.Equal(PowerControl.MeterState.Running, power.state);
        Assert.False(GameMusicController.Instance.isRunning);
        Host.RunFrames(45);
        // After 45 frames the meter reads 0.75, and after another 30 it still reads 0.75.
        // ShotPower stays null until the second press copies the meter value into it.
        Assert.Equal(0.75f, GameSettings.MeterShotPower.Value, 3);
        Host.RunFrames(30);
        Assert.Equal(0.75f, GameSettings.MeterShotPower.Value, 3);
        Assert.Null(GameSettings.ShotPower);

        ui.OnPowerButtonClick();
        Assert.Equal(PowerControl.MeterState.Stopped, power.state);
        Assert.Equal(PowerControl.MeterState.Running, accuracy.state);
        Host.RunFrames(20);
        // The second press stops the power meter and starts the accuracy meter. After 20 frames
        // the locked power is 0.75 and the accuracy rating is one third.
        Assert.Equal(0.75f, GameSettings.ShotPower.Value, 3);
        Assert.Equal(1f / 3f, accuracy.PowerRating, 3);

        ui.OnPowerButtonClick();
        Assert.Equal(PowerControl.MeterState.Stopped, accuracy.state);
        // The third press fires. Shooting starts, the music starts, both power values are cleared
        // and the first stroke counts. A fourth press while the shot is in flight leaves the power
        // meter stopped.
        Assert.True(game.IsShooting());
        Assert.True(GameMusicController.Instance.isRunning);
        Assert.Null(GameSettings.ShotPower);
        Assert.Null(GameSettings.MeterShotPower);
        Assert.Equal(1, game.GetCannonPlayerState().Stroke);
        Assert.False(game.GetCannonPlayerState().GetCannonFireController().MulliganComplete);

        ui.OnPowerButtonClick();
        Assert.Equal(PowerControl.MeterState.Stopped, power.state);
    }

    /// <summary>
    /// Each row gives frames of power, frames of accuracy, the expected launch speed and the angle
    /// off the fire point's forward. For example, 60 and 30 frames give 55 straight ahead, and 30
    /// and 30 give 30 straight ahead. 60 with either 60 or 0 accuracy frames gives 55 at 10 degrees
    /// off line, so accuracy on either side of the 30-frame row turns the shot by the same angle.
    /// </summary>
    [Theory]
    [InlineData(60, 30, 55f, 0f)]
    [InlineData(30, 30, 30f, 0f)]
    [InlineData(60, 60, 55f, 10f)]
    [InlineData(60, 0, 55f, 10f)]
    public void LaunchSpeedFollowsPowerAndAccuracyTurnsItOffLine(int powerFrames, int accuracyFrames, float speed, float offLine)
    {
        var game = StartHole();
        var firePoint = game.GetCannonPlayerState().GetCannonFireController().firePoint;
        var velocity = CourseScene.Shoot(powerFrames, accuracyFrames).GetComponent<FireController>().GetRigidBody().velocity;
        Assert.Equal(speed, velocity.magnitude, 1);
        Assert.Equal(offLine, Vector3.Angle(firePoint.forward, velocity), 1);
    }

    [Fact]
    public void PaidBulletUsesOneFromTheInventoryAndTheFreeOneNone()
    {
        var game = StartHole();
        var items = GameSettings.preferences.bulletInventory.Items;
        items.Add(new BulletInventory() { Id = 2, Count = 1 });
        items.Add(new BulletInventory() { Id = 1, Count = 5 });
        // Reads a newly created UserPreferences, so the counts checked are the ones saved, not the
        // in-memory list.
        System.Func<int, int> saved = id => new UserPreferences().bulletInventory.Items.First(x => x.Id == id).Count;

        CourseScene.PlayShot(new Vector3(0f, 0f, 30f));
        game.CurrentBullet = 2;
        var bomb = CourseScene.Shoot();
        // With current bullet 2 the Bomb fires, and the saved count drops from 1 to 0 when it is
        // fired, before it lands.
        Assert.Equal("Bomb(Clone)", bomb.name);
        Assert.Equal(0, saved(2));
        CourseScene.Land(bomb, new Vector3(0f, 0f, 60f));
        Host.RunSeconds(2.1f);

        // None left: the free bullet goes instead and becomes the current one.
        Assert.Equal("Meat(Clone)", CourseScene.Shoot().name);
        Assert.Equal(1, game.CurrentBullet);
        // The free Meat bullet leaves its saved count at 5.
        Assert.Equal(5, saved(1));
    }

    [Fact]
    public void TurnPassesToTheNextLocalPlayerSkippingOnesHoledOut()
    {
        // Two local players share the hole. After the first one shoots, the turn, the stroke text
        // (the second player's 0) and the main camera move to the second player's cannon, and the
        // first player's camera is switched off.
        GameSettings.LocalMultiplayerCount = 2;
        var game = StartHole();
        var first = game.GetCannonPlayerState();

        CourseScene.PlayShot(new Vector3(0f, 0f, 50f));
        var second = game.GetCannonPlayerState();
        Assert.NotSame(first, second);
        Assert.Equal("0", game.textController.strokeText.text);
        Assert.Same(second.GetCannonFireController().cannonCamera, MainCameraController.Instance.gameObject);
        Assert.False(first.GetCannonFireController().cannonCamera.activeSelf);

        CourseScene.PlayShot(new Vector3(0f, 0f, 40f));
        Assert.Same(first, game.GetCannonPlayerState());
        Assert.Equal("1", game.textController.strokeText.text);

        // Once the first player has holed out, the turn goes to the second and stays there after
        // the second player's shots, with that player's two strokes counted.
        CourseScene.HoleOut(first.gameObject);
        Assert.Same(second, game.GetCannonPlayerState());
        CourseScene.PlayShot(new Vector3(0f, 0f, 80f));
        Assert.Same(second, game.GetCannonPlayerState());
        Assert.Equal(2, second.Stroke);
    }

    [Fact]
    public void WaterAndOutOfBoundsPutTheCannonBack()
    {
        var game = StartHole();
        var player = game.GetCannonPlayerState();

        // A bullet sinking in water: the cannon goes to the water's respawn point.
        CourseScene.Land(CourseScene.Shoot(), new Vector3(40f, 0f, 50f), GameObject.Find("Water"));
        Host.RunFrames(2);
        // The cannon ends at (40, 0, 40), and that becomes the position the out-of-bounds reset
        // below returns to.
        Near(new Vector3(40f, 0f, 40f), player.transform.position);

        // The cannon itself rolling out of bounds is put back where its last shot left it.
        player.transform.position = new Vector3(0f, 0f, -50f);
        Host.Collide(player.gameObject, GameObject.Find("OutOfBounds"), player.transform.position, Vector3.up, Vector3.zero);
        Near(new Vector3(40f, 0f, 40f), player.transform.position);

        // Out of bounds: the stroke counts and the cannon stays where it shot from, even when
        // that is no longer where the last shot left it (rolled there, or put back by a mulligan).
        player.transform.position = new Vector3(30f, 0f, 30f);
        CourseScene.Land(CourseScene.Shoot(), new Vector3(0f, 0f, -50f), GameObject.Find("OutOfBounds"));
        Host.RunFrames(2);
        // The cannon stays at (30, 0, 30), where it fired from, not at (40, 0, 40), the last place
        // a shot left it. The stroke still counts as the second, and the shot is over at once.
        Near(new Vector3(30f, 0f, 30f), player.transform.position);
        Assert.Equal(2, player.Stroke);
        Assert.False(game.IsShooting());
    }
}
