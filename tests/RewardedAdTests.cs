/*
 * Checks rewarded ads in the Course scene. RewardAdController's mulligan takes back the last shot,
 * RewardAdEarnBullet grants a bomb from the bullet picker, the editor shows a FakeAdScene that
 * pauses the game until it is closed, and AdController throttles requests per type. The
 * constructor clears the throttle's static dictionary by reflection, so each test starts with no
 * recorded request times. Course builds the scene with the reward-ad UI wired up and reuses
 * ChooseBulletTests helpers for the picker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RewardedAdTests : GameTest
{
    private static readonly FieldInfo lastRequests = typeof(AdController).GetField("_lastValidRequests", BindingFlags.NonPublic | BindingFlags.Static);

    public RewardedAdTests()
    {
        // The throttle keeps its request times for the life of the process: a new run starts without them.
        lastRequests.SetValue(null, null);
    }

    internal static GameObject Shoot()
    {
        var ui = UIInputController.Instance;
        ui.OnPowerButtonClick();
        Host.RunFrames(30);
        ui.OnPowerButtonClick();
        Host.RunFrames(30);
        ui.OnPowerButtonClick();
        return GameController.Instance.GetCurrentCannonPlayer().GetComponent<CannonFireController>().GetBullet();
    }

    private static void PlayShot(Vector3 point)
    {
        var bullet = Shoot();
        Host.RunFrames(10);
        CourseScene.Land(bullet, point);
        // The 2.2 seconds cover the wait after landing, so the cannon has moved and the stroke has
        // counted before the caller checks.
        Host.RunSeconds(2.2f);
    }

    // The Course scene with the mulligan offer, the picker with its earn-by-ad controller, and
    // the FakeAdScene the editor shows instead of an ad.
    private static RewardAdController Course()
    {
        Host.RegisterScene("Course", () =>
        {
            CourseScene.Build();
            var root = new GameObject("RewardAd");
            // The root stays inactive while the fields are assigned, so the controller's Awake
            // sees the button and texts already set when the root is switched on.
            root.SetActive(false);
            var ads = root.AddComponent<RewardAdController>();
            ads.rewardAdButton = ChooseBulletTests.Child(root, "MulliganButton");
            ads.rewaredText = ChooseBulletTests.Child(root, "Rewarded").AddComponent<Text>();
            ads.errorText = ChooseBulletTests.Child(root, "Error").AddComponent<Text>();
            root.SetActive(true);
        });
        ChooseBulletTests.RegisterPicker(true);
        Host.RegisterScene("FakeAdScene", () => new GameObject("FakeAd").AddComponent<FakeAdSceneController>());
        Host.LoadFirstScene("Course");
        Host.RunFrames(2);
        return RewardAdController.Instance;
    }

    private static RewardAdEarnBullet OpenPicker()
    {
        UIInputController.Instance.OnChangeMeatButtonClick();
        Host.RunFrames(3);
        return RewardAdEarnBullet.Instance;
    }

    private static int Bombs()
    {
        var bombs = GameSettings.preferences.bulletInventory.Items.FirstOrDefault(x => x.Id == 2);
        // A missing inventory entry counts as zero bombs.
        return bombs != null ? bombs.Count : 0;
    }

    private static void AssertBombEquippedAndPickerClosed()
    {
        Host.RunFrames(2);
        ChooseBulletTests.AssertPickerClosedWithControlsBack();
        Assert.Equal(1, Bombs());
        // CurrentBullet is 1-based, hence the -1 when indexing bulletPrefabs.
        Assert.Equal("Bomb", GameController.Instance.bulletPrefabs[GameController.Instance.CurrentBullet - 1].Title);
    }

    [Fact]
    public void AWatchedAdTakesBackTheLastShot()
    {
        var ads = Course();
        var player = GameController.Instance.GetCannonPlayerState();
        PlayShot(new Vector3(0f, 0f, 30f));
        Assert.Equal(1, player.Stroke);
        // After the first shot the mulligan button stays hidden. It appears only after the second
        // shot.
        Assert.False(ads.rewardAdButton.activeSelf);

        var snapshot = player.transform.position;
        PlayShot(new Vector3(5f, 0f, 60f));
        Assert.Equal(2, player.Stroke);
        Assert.True(ads.rewardAdButton.activeSelf);

        ads.OnRewardAdButtonClick();
        Host.RunFrames(2);
        // The ad restores the stroke count, the stroke text and the position from before the last
        // shot, and the game is left unpaused.
        Assert.Equal(1, player.Stroke);
        Assert.Equal("1", GameController.Instance.textController.strokeText.text);
        Assert.True(Vector3.Distance(snapshot, player.transform.position) < 0.01f);
        Assert.True(ads.rewaredText.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        // After 11 seconds both the offer and the reward text are hidden.
        Host.RunSeconds(11f);
        Assert.False(ads.rewardAdButton.activeSelf);
        Assert.False(ads.rewaredText.gameObject.activeSelf);
    }

    [Fact]
    public void AnEarnedBulletIsEquippedAndThePickerCloses()
    {
        Course();
        var earn = OpenPicker();
        Assert.True(earn.adIsLoaded);
        earn.OnRewardAdButtonClick(2);
        AssertBombEquippedAndPickerClosed();
    }

    [Fact]
    public void InTheEditorTheFakeAdSceneRunsPausedAndRewardsOnClose()
    {
        Course();
        Application.isEditor = true;
        var earn = OpenPicker();
        earn.OnRewardAdButtonClick(2);
        // Frames run with fixed 0.02 s steps. The fake ad keeps the game running for about two
        // seconds, then sets timeScale to zero, after which game time stops and no bomb is
        // granted.
        Host.RunFrames(1, 0.02f);
        Assert.True(earn.IsRunning);
        Host.RunSeconds(1.9f, 0.02f);
        Assert.Equal(1f, Time.timeScale);
        Host.RunSeconds(0.2f, 0.02f);
        Assert.True(Time.timeScale < 0.001f);
        float pausedAt = Time.time;
        Host.RunSeconds(5f);
        Assert.True(Time.time - pausedAt < 0.01f);
        Assert.Equal(0, Bombs());

        UnityEngine.Object.FindObjectOfType<FakeAdSceneController>().CloseScene();
        Host.RunFrames(1);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(earn.IsRunning);
        AssertBombEquippedAndPickerClosed();

        // A pause set by the game itself is left alone.
        Time.timeScale = 0f;
        AdController.PauseGame();
        AdController.ResumeGame();
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void RequestsAreThrottledForFiveSeconds()
    {
        var ads = Course();
        Assert.True(ads.adIsLoaded);
        // Loading the ad in Course just made a request, so another one is refused at once.
        Assert.False(AdController.CanRequest<RewardAdController>());
        var times = (Dictionary<Type, DateTime>)lastRequests.GetValue(null);
        // Backdating the request time by 5.5 s puts it outside the five-second window. One request
        // is allowed and recorded at once, which blocks the next.
        times[typeof(RewardAdController)] = DateTime.Now.AddSeconds(-5.5);
        Assert.True(AdController.CanRequest<RewardAdController>());
        Assert.False(AdController.CanRequest<RewardAdController>());

        // While the picker offers its own ad, the mulligan's waits.
        var earn = OpenPicker();
        Assert.True(earn.adIsLoaded);
        Assert.False(AdController.CanRequest<RewardAdEarnBullet>());
        times[typeof(RewardAdController)] = times[typeof(RewardAdEarnBullet)] = DateTime.Now.AddSeconds(-5.5);
        // With both times backdated, the picker's request goes through but the mulligan's is still
        // refused while the picker's ad is offered.
        Assert.False(AdController.CanRequest<RewardAdController>());
        Assert.True(AdController.CanRequest<RewardAdEarnBullet>());
    }
}
