/*
 * Tests the three-reel slot version of the prize spin, opened from the menu's free spin button or
 * loaded over a course. Each test registers scenes that build the reel hierarchy directly, runs
 * frames through Host, and inspects the SpinPrizeController that the scene build stores in reels.
 * RunUntilStopped records when each reel's RotateObject turns itself off, and expects no prize
 * while any reel is still turning. AssertStoppedOnFacesWithOnePrizeEach then checks the stop
 * timings, the rest angles and the prize faces. The ad tests count "Ad shown: interstitial" lines
 * in Host.Log and read a private field by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SlotReelsTests : GameTest
{
    /// <summary>
    /// Set by the SpinForPrize scene build each time that scene loads; once the scene unloads,
    /// UnityEngine.Object's overloaded == makes it compare equal to null, which the first test
    /// relies on.
    /// </summary>
    private SpinPrizeController reels;

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    // The slot variant of SpinForPrize: three reels turning on x, each with eight faces 45 degrees apart.
    private void RegisterScenes()
    {
        Host.RegisterScene("PersistentSettings", () =>
        {
            new GameObject("Settings").AddComponent<SettingsController>();
            new GameObject("Interstitial").AddComponent<InterstitialAdController>();
        });
        Host.RegisterScene("SpinForPrize", () =>
        {
            var root = new GameObject("SlotReels");
            // The root stays inactive while the reels and faces are added, so the controller's
            // wheels list is complete before its components wake.
            root.SetActive(false);
            reels = root.AddComponent<SpinPrizeController>();
            for (int r = 0; r < 3; r++)
            {
                var reel = Child(root, "Reel" + r).AddComponent<RotateObject>();
                reel.rotateOn = RotateAxis.x;
                reels.wheels.Add(reel);
                for (int f = 0; f < 8; f++)
                {
                    var face = Child(reel.gameObject, "Face" + f);
                    // Face f sits at f * 45 degrees about x, so a reel resting at -f * 45 degrees
                    // turns face f square to the front; for example, face 2 fronts at -90.
                    face.transform.localRotation = Quaternion.Euler(f * 45, 0, 0);
                    face.AddComponent<Image>();
                    // Titles read "reel-face", for example "1-3", and serve as the failure message
                    // when a prize face is not turned to the front.
                    face.AddComponent<SlotSpinItem>().Title = r + "-" + f;
                }
            }
            root.SetActive(true);
        });
    }

    private StartGameController Menu()
    {
        StartGameScene.Register();
        RegisterScenes();
        Host.LoadFirstScene("StartGame");
        Host.RunFrames(2);
        return StartGameController.Instance;
    }

    // Runs until every reel has stopped; gives the times at which they stopped, in reel order.
    private float[] RunUntilStopped()
    {
        // One entry per reel, null until that reel's RotateObject is first seen disabled.
        var stopped = new float?[reels.wheels.Count];
        // Waits at most 60 * 20 = 1200 frames and ends early once every entry is filled; a reel
        // that never stops leaves a null, and .Value below then throws.
        for (int frame = 0; frame < 60 * 20 && stopped.Any(t => t == null); frame++)
        {
            Host.RunFrames(1);
            for (int i = 0; i < stopped.Length; i++)
            {
                if (stopped[i] == null && !reels.wheels[i].Enabled)
                {
                    stopped[i] = Time.time;
                    // Checked on every stop, including the frame in which the last reel is found
                    // stopped, so prizes may appear only after the whole set has settled.
                    Assert.Empty(reels.prizes);
                }
            }
        }
        // These two frames give the controller time to fill prizes after the last stop.
        Host.RunFrames(2);
        return stopped.Select(t => t.Value).ToArray();
    }

    private void AssertStoppedOnFacesWithOnePrizeEach(float[] stops)
    {
        // Times are measured from the zero the caller chose: the first reel stops 2.9 to 4.2 s in,
        // then each next reel stops 0.9 to 2.1 s after the one before, which forces the order 0,
        // 1, 2.
        Assert.InRange(stops[0], 2.9f, 4.2f);
        Assert.InRange(stops[1] - stops[0], 0.9f, 2.1f);
        Assert.InRange(stops[2] - stops[1], 0.9f, 2.1f);
        Assert.Equal(3, reels.prizes.Count);
        for (int i = 0; i < 3; i++)
        {
            var rotation = reels.wheels[i].transform.localRotation;
            // The rest angle must be within 0.1 degree of a multiple of 45 degrees about x, that
            // is, one face exactly square to the front.
            Assert.Contains(Enumerable.Range(0, 8), f => Quaternion.Angle(rotation, Quaternion.Euler(f * 45, 0, 0)) < 0.1f);
            // The prize is the reel's own face that looks to the front.
            Assert.Same(reels.wheels[i].transform, reels.prizes[i].transform.parent);
            // The world rotation combines the reel's angle with the face's own, so near-identity
            // means this face points the way face 0 does at reel angle 0.
            Assert.True(Quaternion.Angle(reels.prizes[i].transform.rotation, Quaternion.Euler(0f, 0f, 0f)) < 0.1f, reels.prizes[i].Title);
        }
    }

    [Fact]
    public void ReelsStopInOrderOnFacesAndResetSpinsAgain()
    {
        var menu = Menu();
        menu.playFreeSpin();
        Host.RunFrames(1);
        Assert.False(menu.MenuObjects.activeSelf);
        Assert.True(GameSettings.isDialogOpen);

        var first = RunUntilStopped();
        AssertStoppedOnFacesWithOnePrizeEach(first);
        // Stopped reels must hold their angles: a second later every localRotation is still the
        // same.
        var angles = reels.wheels.Select(w => w.transform.localRotation).ToList();
        Host.RunSeconds(1);
        Assert.Equal(angles, reels.wheels.Select(w => w.transform.localRotation).ToList());

        // Setting reset spins the reels again: one frame later prizes are cleared and every
        // RotateObject is enabled.
        reels.reset = true;
        Host.RunFrames(1);
        Assert.Empty(reels.prizes);
        Assert.All(reels.wheels, w => Assert.True(w.Enabled));
        // The second spin's stop times are taken relative to the reset, so the same timing windows
        // apply.
        var start = Time.time;
        AssertStoppedOnFacesWithOnePrizeEach(RunUntilStopped().Select(t => t - start).ToArray());

        // The menu and dialog flag are restored at once, but the scene unloads only after a frame,
        // and then reels compares equal to null.
        reels.CloseScene();
        Assert.True(menu.MenuObjects.activeSelf);
        Assert.False(GameSettings.isDialogOpen);
        Host.RunFrames(1);
        Assert.True(reels == null);
    }

    [Fact]
    public void CloseSceneGivesTheCourseBackItsControlsCameraAndCannon()
    {
        // No menu here: a minimal course is built by hand, with one hole prefab and a
        // GameController whose player prefab carries the camera.
        RegisterScenes();
        Host.RegisterScene("Course", () =>
        {
            var hole = new GameObject("Hole");
            hole.SetActive(false);
            hole.AddComponent<HoleController>().tee = hole.transform;
            GameSettings.currentHolePrefabs = new List<HoleInfo> { hole.AddComponent<HoleInfo>() };
            var cannon = new GameObject("CannonPrefab");
            cannon.SetActive(false);
            cannon.AddComponent<CannonPlayerState>();
            var camera = Child(cannon, "Camera");
            camera.AddComponent<Camera>();
            camera.AddComponent<MainCameraController>();
            cannon.AddComponent<CannonFireController>().cannonCamera = camera;
            var root = new GameObject("GameController");
            root.SetActive(false);
            var game = root.AddComponent<GameController>();
            game.playerPrefab = cannon;
            game.bulletPrefabs.Add(Child(root, "Bullet").AddComponent<BulletData>());
            game.bulletPrefabs[0].ID = 1;
            game.ControlsContainer = Child(Child(root, "Canvas"), "Controls");
            root.SetActive(true);
        });
        GameSettings.currentHoleNumber = 1;
        Host.LoadFirstScene("Course");
        Host.RunFrames(2);
        var player = GameController.Instance.GetCannonPlayerState().gameObject;
        var canvas = GameController.Instance.ControlsContainer.transform.parent.gameObject;

        // Loading the reels additively over the course is expected to hide the player and the
        // controls canvas and to switch the course camera off.
        SceneManager.LoadScene("SpinForPrize", LoadSceneMode.Additive);
        Host.RunFrames(2);
        Assert.False(player.activeSelf);
        Assert.False(canvas.activeSelf);
        Assert.False(MainCameraController.Instance.GetComponent<Camera>().enabled);

        reels.CloseScene();
        Assert.True(player.activeSelf);
        Assert.True(canvas.activeSelf);
        Assert.True(MainCameraController.Instance.isCameraEnabled());
    }

    [Theory]
    [InlineData(0, 1)]
    [InlineData(1, 0)]
    public void InterstitialShownOnlyWithAdsOn(int showAds, int shown)
    {
        // Going by the inline data, showAds 0 expects one interstitial shown and an ad object
        // requested, and showAds 1 expects neither.
        GameSettings.preferences.showAds = showAds;
        var menu = Menu();
        var ads = InterstitialAdController.Instance;
        menu.playFreeSpin();
        Host.RunSeconds(1);
        Assert.Equal(shown, Host.Log.Count(l => l.StartsWith("Ad shown: interstitial")));
        // With ads removed no ad is even requested.
        var requested = typeof(InterstitialAdController).GetField("interstitialAd", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ads);
        Assert.Equal(showAds == 0, requested != null);
    }

    [Fact]
    public void FailedInterstitialLoadEndsTheShowAndTheNextShowLoadsAgain()
    {
        // A static switch that makes interstitial loads fail while it is set.
        InterstitialAd.FailLoads = true;
        var ads = new GameObject("Interstitial").AddComponent<InterstitialAdController>();
        Host.RunFrames(1);
        // showAd is an iterator, so a false from the first MoveNext means the show ends without
        // yielding; both shows here end at once, and only the second, with loads working again,
        // logs an ad.
        Assert.False(ads.showAd().MoveNext());
        InterstitialAd.FailLoads = false;
        Assert.False(ads.showAd().MoveNext());
        Assert.Single(Host.Log, l => l.StartsWith("Ad shown: interstitial"));
    }
}
