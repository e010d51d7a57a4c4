/*
 * Checks the timed prize flow. The menu opens the CollectPrize scene; a tap asks a local time
 * server for the time, and on a good reply a skin other than the first is unwrapped, saved and can
 * be applied. Each test starts its own TimeServer, builds the PersistentSettings and CollectPrize
 * scenes by hand and opens the prize through the menu button. Progress is tracked by reports,
 * which Frame counts whenever GameSettings.timeCheckStatus becomes a new object. WaitFor steps
 * frames until a condition holds, failing after five seconds of real time. Further tests cover the
 * ladder of waiting times, the waiting screen, each time-check error, a device in another time
 * zone and a prize won on the wheel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CollectPrizeTests : GameTest
{
    /// <summary>
    /// The texts expected in errorText when no server answers, when the reply is not a date, and
    /// when the reply is 15 minutes off.
    /// </summary>
    private const string NoConnection = "Unable to connect to the server, please check for internet connection.";
    private const string BadReply = "Unable to verify the date and time of the remote device.";
    private const string OutOfSync = "The current date and time of this device is out of sync with the remote server. Please review the date, time and regional settings of this device to continue.";

    /// <summary>
    /// Only the first test's server callback increments this, through Interlocked because the
    /// server answers on its own thread.
    /// </summary>
    private int pings;
    private int reports;
    private TimeCheckStatus lastStatus;
    private List<CannonSkinData> skins;
    private CollectPrizeController prize;

    public CollectPrizeTests()
    {
        // GameTest's re-run of GameSettings' type initializer is a no-op on .NET, so what these
        // tests touch starts afresh here. A first read loads the saved values (a value set before
        // it would be overwritten by the load).
        GameSettings.preferences = new UserPreferences();
        Assert.Empty(OwnedSkins());
        // Seeds a success status and records it as lastStatus, so only statuses set after setup
        // are counted as reports.
        GameSettings.updateTimeCheckStatus(new TimeCheckSuccess());
        GameSettings.winPrize = false;
        lastStatus = GameSettings.timeCheckStatus;
    }

    // The PersistentSettings scene: the skins and the time check, pointed at the time server.
    private void BuildSettings(string serverUrl)
    {
        var settings = new GameObject("Settings").AddComponent<SettingsController>();
        // Classic comes first in the list, and Unwrapped checks that it is never the prize. Owned
        // skins are saved by IAPId, for example "skin.gold".
        skins = new[] { "Classic", "Gold", "Camo", "Lava" }.Select(name =>
        {
            var skin = Child(settings.gameObject, name).AddComponent<CannonSkinData>();
            skin.CannonBarrelMaterial = new Material { name = name + "Barrel" };
            skin.CannonWheelMaterial = new Material { name = name + "Wheel" };
            skin.title = name;
            skin.IAPId = "skin." + name.ToLowerInvariant();
            return skin;
        }).ToList();
        settings.barrelMaterials = skins;
        // The time check is pointed at this test's server URL, which may be a server that is
        // already shut down.
        new GameObject("TimeCheck").AddComponent<PingServerTimeCheck>().serverUrl = serverUrl;
    }

    // The CollectPrize scene, its fields set before Awake as the scene file does.
    private void BuildCollectPrize()
    {
        var root = new GameObject("CollectPrize");
        root.SetActive(false);
        prize = root.AddComponent<CollectPrizeController>();
        var preview = Child(root, "PreviewCannon");
        prize.previewCannon = preview.AddComponent<CannonSkinPreview>();
        var cannon = Child(preview, "Cannon");
        var materials = cannon.AddComponent<CannonMaterialController>();
        materials.barrelRenderers.Add(Child(cannon, "Barrel").AddComponent<Renderer>());
        materials.wheelRenderers.Add(Child(cannon, "WheelLeft").AddComponent<Renderer>());
        materials.wheelRenderers.Add(Child(cannon, "WheelRight").AddComponent<Renderer>());
        prize.previewCannon.Cannon = cannon;
        prize.present = Child(root, "Present");
        prize.titleText = Child(root, "Title").AddComponent<Text>();
        prize.Caption = Child(root, "Caption").AddComponent<Text>();
        prize.nextPrizeIn = Child(root, "NextPrizeIn").AddComponent<Text>();
        prize.InstructionText = Child(root, "Instruction").AddComponent<Text>();
        prize.errorText = Child(root, "Error").AddComponent<Text>();
        prize.okButton = Child(root, "OkButton");
        prize.closeButton = Child(root, "CloseButton");
        prize.lockedImage = Child(root, "Locked");
        prize.burst = Child(root, "Burst");
        // The burst starts hidden.
        prize.burst.SetActive(false);
        root.SetActive(true);
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    // One frame, counting the time check reports (each is a new status object).
    private void Frame()
    {
        Host.RunFrames(1);
        // The short sleep gives the server reply time to arrive between frames. Each WaitFor loop
        // therefore lasts at least ten milliseconds per frame.
        Thread.Sleep(10);
        if (GameSettings.timeCheckStatus != lastStatus)
        {
            lastStatus = GameSettings.timeCheckStatus;
            reports++;
        }
    }

    private void WaitFor(Func<bool> condition)
    {
        var end = DateTime.UtcNow.AddSeconds(5);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            Frame();
        }
    }

    // The menu, whose Start adds PersistentSettings, after the first time check's reply; then the
    // prize button.
    private StartGameController OpenPrizeFromMenu(string serverUrl)
    {
        StartGameScene.Register();
        Host.RegisterScene("PersistentSettings", () => BuildSettings(serverUrl));
        Host.RegisterScene("CollectPrize", BuildCollectPrize);
        Host.LoadFirstScene("StartGame");
        // The report at Start, then the first reply's.
        WaitFor(() => reports == 2);
        var menu = StartGameController.Instance;
        // Pressing the prize button loads CollectPrize over the menu, and two frames let it start.
        menu.collectPrizeClick();
        Host.RunFrames(2);
        return menu;
    }

    private void Tap()
    {
        // The tap runs through Frame so a status report caused by the tap is counted.
        Host.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, tapCount = 1 });
        Frame();
        Host.SetTouches();
    }

    // Waits for the skin the tapped present unwraps: never the first of the list.
    private CannonSkinData Unwrapped()
    {
        WaitFor(() => prize.previewCannon.gameObject.activeSelf);
        // The won skin is found by matching the preview's barrel material instance against the
        // skin list.
        var won = skins.Single(s => s.CannonBarrelMaterial == prize.previewCannon.CannonBarrelMaterial);
        Assert.NotSame(skins[0], won);
        return won;
    }

    // A fresh save holds one empty skin name.
    private static string[] OwnedSkins()
    {
        return GameSettings.preferences.skins.Where(s => s.Length > 0).ToArray();
    }

    private void SetPrizeTime(TimeSpan fromNow)
    {
        // The time is relative to GameSettings.CurrentDateTime; a negative offset such as -1
        // minute makes the prize ready.
        GameSettings.preferences.nextPrizeOn = GameSettings.CurrentDateTime.Add(fromNow);
    }

    [Fact]
    public void TapChecksServerTimeThenUnwrapsSavedSkinAndChooseAppliesIt()
    {
        // Opening the menu pings the server once and the tap pings it a second time. Right after
        // the tap the request is still pending. Three reports in total come from Start, the first
        // reply and the tap's reply.
        using (var server = new TimeServer(() => { Interlocked.Increment(ref pings); return TimeServer.Reply(DateTime.UtcNow); }))
        {
            SetPrizeTime(TimeSpan.FromMinutes(-1));
            var menu = OpenPrizeFromMenu(server.Url);
            Assert.True(menu.collectPrizeEnabled.activeSelf);
            Assert.False(menu.MenuObjects.activeSelf);
            Assert.True(prize.present.activeSelf);
            Assert.NotNull(prize.present.GetComponent<RotateObject>());
            Assert.Equal(1, pings);

            Tap();
            Assert.False(PingServerTimeCheck.Instance.remoteRequestCompleted());
            Assert.False(prize.previewCannon.gameObject.activeSelf);
            var won = Unwrapped();
            Assert.Equal(2, pings);
            Assert.Equal(3, reports);
            Assert.Same(won.CannonWheelMaterial, prize.previewCannon.CannonWheelMaterial);
            var shown = prize.previewCannon.Cannon.GetComponent<CannonMaterialController>();
            Assert.Same(won.CannonBarrelMaterial, shown.barrelRenderers[0].material);
            Assert.All(shown.wheelRenderers, r => Assert.Same(won.CannonWheelMaterial, r.material));
            Assert.True(prize.previewCannon.isSelected);
            Assert.False(prize.present.activeSelf);
            Assert.Equal("Skin unlocked!", prize.Caption.text);
            Assert.Equal(won.title, prize.titleText.text);
            // At prize level 0 the next prize is 30 minutes away. Collecting the prize raises the
            // level to 1 and sets nextPrizeOn 29 to 30 minutes ahead.
            Assert.Equal("Next prize in:\n30 mins", prize.nextPrizeIn.text);
            Assert.True(prize.okButton.activeSelf);
            // After 90 frames the preview cannon has been given a RotateObject.
            Host.RunFrames(90);
            Assert.NotNull(prize.previewCannon.Cannon.GetComponent<RotateObject>());

            Assert.Equal(new[] { won.IAPId }, OwnedSkins());
            Assert.Equal(1, GameSettings.preferences.prizeLevel);
            var next = GameSettings.preferences.nextPrizeOn;
            Assert.InRange((next - GameSettings.CurrentDateTime).TotalMinutes, 29, 30);

            // Choosing applies the won skin's index and materials to GameSettings. Two frames
            // later the prize scene is gone, the menu is back and the enabled prize button is
            // hidden.
            prize.chooseSkinAndContinue();
            Assert.Equal(skins.IndexOf(won), GameSettings.SkinIndex);
            Assert.Same(won.CannonBarrelMaterial, GameSettings.CannonBarrelMaterial);
            Assert.Same(won.CannonWheelMaterial, GameSettings.CannonWheelMaterial);
            Host.RunFrames(2);
            Assert.True(prize == null);
            Assert.True(menu.MenuObjects.activeSelf);
            Assert.False(menu.collectPrizeEnabled.activeSelf);

            // Saved once: a restart reads back the skin and the next prize time.
            Restart();
            // A new UserPreferences after Restart reads the saved values back, which shows they
            // were written to storage.
            GameSettings.preferences = new UserPreferences();
            Assert.Equal(new[] { won.IAPId }, OwnedSkins());
            Assert.Equal(1, GameSettings.preferences.prizeLevel);
            Assert.InRange((GameSettings.preferences.nextPrizeOn - next).TotalSeconds, -1, 1);
        }
    }

    [Theory]
    [InlineData(1, 60, "1 hr")]
    [InlineData(2, 120, "2 hrs")]
    [InlineData(3, 240, "4 hrs")]
    [InlineData(5, 240, "4 hrs")]
    [InlineData(6, 720, "12 hrs")]
    [InlineData(9, 720, "12 hrs")]
    public void NextPrizeFollowsTheLadder(int level, int minutes, string text)
    {
        using (var server = new TimeServer())
        {
            GameSettings.preferences.prizeLevel = level;
            SetPrizeTime(TimeSpan.FromMinutes(-1));
            OpenPrizeFromMenu(server.Url);
            Tap();
            Unwrapped();
            Assert.Equal(level + 1, GameSettings.preferences.prizeLevel);
            Assert.InRange((GameSettings.preferences.nextPrizeOn - GameSettings.CurrentDateTime).TotalMinutes, minutes - 1, minutes);
            Assert.Equal("Next prize in:\n" + text, prize.nextPrizeIn.text);
        }
    }

    [Theory]
    [InlineData(125, "Next prize in:\n2 hrs, 05 mins")]
    [InlineData(45, "Next prize in:\n45 mins")]
    public void WaitingPrizeShowsTimeLeftAndCloses(int minutes, string text)
    {
        using (var server = new TimeServer())
        {
            // Half a minute more, so the seconds that pass before Start do not round the minutes down.
            SetPrizeTime(TimeSpan.FromMinutes(minutes + 0.5));
            var menu = OpenPrizeFromMenu(server.Url);
            // For 125 minutes the text reads "2 hrs, 05 mins", with zero-padded minutes. The
            // waiting screen shows the lock and the OK button and hides the instruction and error
            // texts.
            Assert.True(menu.collectPrizeDisabled.activeSelf);
            Assert.Equal(text, prize.titleText.text);
            Assert.Equal("Waiting... ", prize.Caption.text);
            Assert.True(prize.lockedImage.activeSelf);
            Assert.True(prize.okButton.activeSelf);
            Assert.False(prize.InstructionText.gameObject.activeSelf);
            Assert.False(prize.errorText.gameObject.activeSelf);

            // A tap while waiting unwraps nothing and saves no skin. CloseScene then unloads the
            // prize scene and shows the menu.
            Tap();
            Host.RunFrames(10);
            Assert.False(prize.previewCannon.gameObject.activeSelf);
            Assert.Empty(OwnedSkins());

            prize.CloseScene();
            Host.RunFrames(2);
            Assert.True(prize == null);
            Assert.True(menu.MenuObjects.activeSelf);
        }
    }

    [Fact]
    public void ServerTimeWithItsZoneIsInSyncOnADeviceInAnotherZone()
    {
        // Sets the device zone to Tokyo while the server replies with UTC time as a quoted ISO
        // 8601 "o" string. The check must still succeed. Clearing the cached zone data makes .NET
        // read TZ again, and the finally block restores the original zone for other tests.
        Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
        TimeZoneInfo.ClearCachedData();
        try
        {
            using (var server = new TimeServer(() => "\"" + DateTime.UtcNow.ToString("o") + "\""))
            {
                OpenPrizeFromMenu(server.Url);
                Assert.True(GameSettings.timeCheckStatus.Status);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", null);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Theory]
    [InlineData("down", NoConnection)]
    [InlineData("not a date", BadReply)]
    [InlineData("15 minutes ahead", OutOfSync)]
    public void FailedTimeCheckShowsItsErrorAndKeepsThePrize(string reply, string error)
    {
        // For "down", the server is created only to get a URL and then disposed, so nothing
        // answers there. The other cases reply with text that is not a date, or with a time 15
        // minutes ahead.
        var server = reply == "down" ? new TimeServer()
            : reply == "not a date" ? new TimeServer(() => "\"not a date\"")
            : new TimeServer(() => TimeServer.Reply(DateTime.UtcNow.AddMinutes(15)));
        var url = server.Url;
        if (reply == "down")
        {
            server.Dispose();
        }
        using (server)
        {
            SetPrizeTime(TimeSpan.FromMinutes(-1));
            var menu = OpenPrizeFromMenu(url);
            // Even though the prize time has passed, the failed first check leaves the prize not
            // ready and the disabled button shown.
            Assert.False(GameSettings.checkNextPrizeReady);
            Assert.True(menu.collectPrizeDisabled.activeSelf);
            Tap();
            Host.RunFrames(10);

            // After a tap the error text and caption are shown, the next prize reads Not
            // Available, and no skin or prize level is granted.
            Assert.Equal(error, prize.errorText.text);
            Assert.True(prize.errorText.gameObject.activeSelf);
            Assert.Equal("Opps! Error encountered", prize.Caption.text);
            Assert.Equal("Next prize in:\nNot Available", prize.nextPrizeIn.text);
            Assert.Equal(string.Empty, prize.titleText.text);
            Assert.True(prize.lockedImage.activeSelf);
            Assert.False(prize.previewCannon.gameObject.activeSelf);
            Assert.Empty(OwnedSkins());
            Assert.Equal(0, GameSettings.preferences.prizeLevel);
        }
    }

    [Fact]
    public void PrizeWonOnTheWheelLeavesTheTimerAloneAndReturnsToStartGame()
    {
        using (var server = new TimeServer())
        {
            // A prize from the wheel keeps prize level 3 and the previous nextPrizeOn, and leaves
            // the next-prize text empty.
            GameSettings.preferences.prizeLevel = 3;
            SetPrizeTime(TimeSpan.FromMinutes(-1));
            var before = GameSettings.preferences.nextPrizeOn;
            GameSettings.winPrize = true;
            var menu = OpenPrizeFromMenu(server.Url);
            Tap();
            Unwrapped();
            Assert.Single(OwnedSkins());
            Assert.Equal(3, GameSettings.preferences.prizeLevel);
            Assert.Equal(before, GameSettings.preferences.nextPrizeOn);
            Assert.Equal(string.Empty, prize.nextPrizeIn.text);

            // Choosing clears winPrize and unloads both the prize scene and the old menu.
            // StartGameController.Instance is then a different, live controller.
            prize.chooseSkinAndContinue();
            Assert.False(GameSettings.winPrize);
            Host.RunFrames(2);
            Assert.True(prize == null);
            Assert.True(menu == null);
            Assert.NotNull(StartGameController.Instance);
        }
    }
}
