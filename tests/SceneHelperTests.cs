/*
 * Exercises the game's small scene behaviours by wiring them on plain GameObjects and stepping a
 * simulated host. These include rotators, movers, faders, texture and background scrollers,
 * animation loopers, state mirrors, timers, spawners, layout adjusters, editor helpers, transform
 * extensions and player helpers. The constructor makes an inactive root, and Obj and Add hang
 * every new object under it unless given a parent. Each test switches the root on only after all
 * fields are set, so components start with their final settings. Host.RunFrames advances frames of
 * a given length, 1/60 s by default, and the tests then compare transforms, colours and flags
 * through the Near helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each scene is built as its file would be: fields set under an inactive root, then the root activated.
public class SceneHelperTests : GameTest
{
    /// <summary>
    /// Parent for every object made through Obj without an explicit parent; it stays inactive until
    /// a test switches it on.
    /// </summary>
    private readonly GameObject root;

    public SceneHelperTests()
    {
        root = new GameObject("Scene");
        root.SetActive(false);
    }

    private GameObject Obj(string name, Vector3 position, GameObject parent = null)
    {
        var go = new GameObject(name);
        // Falls back to the shared root, so helper objects stay inactive until the test activates
        // that root.
        go.transform.parent = (parent ?? root).transform;
        go.transform.position = position;
        return go;
    }

    private GameObject Obj(string name, GameObject parent = null) => Obj(name, Vector3.zero, parent);

    private T Add<T>(string name, GameObject parent = null) where T : Component => Obj(name, parent).AddComponent<T>();

    /// <summary>
    /// Passes when actual lies within tolerance of expected on either side, 0.01 unless another
    /// tolerance is given.
    /// </summary>
    private static void Near(float expected, float actual, float tolerance = 0.01f) => Assert.InRange(actual, expected - tolerance, expected + tolerance);

    /// <summary>
    /// Compares whole vectors by distance, so the tolerance bounds the combined error of all three
    /// axes; the failure message shows both values.
    /// </summary>
    private static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) => Assert.True(Vector3.Distance(expected, actual) <= tolerance, expected + " != " + actual);

    // Private state, read only where it is the behaviour's one effect.
    private static object Field(object owner, string name) => owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

    /// <summary>
    /// Reads the private states list at the private currentIndex to name the clip now chosen.
    /// GetField yields null for a renamed field, and the call then throws.
    /// </summary>
    private static string CurrentClip(LoopAnimation loop) => ((List<AnimationState>)Field(loop, "states"))[(int)Field(loop, "currentIndex")].name;

    [Theory]
    [InlineData(1f)]
    [InlineData(0.5f)]
    public void MotionFollowsSpeedAndTimeScale(float timeScale)
    {
        var spinner = Add<RotateObject>("Spinner");
        // Thirty frames give 0.5 * timeScale scaled seconds: at timeScale 0.5 the spinner turns
        // 22.5 degrees about z, at timeScale 1 it turns 45.
        spinner.Speed = 90;
        var flipper = Add<RotateObject>("Flipper");
        flipper.Speed = 90;
        // Counter-clockwise about x, so once normalized around zero the flipper's angle is
        // negative.
        flipper.rotateOn = RotateAxis.x;
        flipper.isClockWise = false;
        var mover = Obj("Mover");
        var move = mover.AddComponent<MoveObject>();
        move.Speed = 30;
        // The null first entry is passed over: the expected path runs from the origin to A at (10,
        // 0, 0), then up towards B.
        move.targetPositions = new List<Transform> { null, Obj("A", new Vector3(10, 0, 0)).transform, Obj("B", new Vector3(10, 10, 0)).transform };
        // Turns the mover 5 degrees about z for each unit it travels, as the rotation assert
        // expects.
        mover.AddComponent<RotateByPosition>();
        var follower = Add<MalbersAnimations.UseTransform>("Follower");
        follower.Reference = mover.transform;
        var orbiter = Obj("Orbiter", new Vector3(5, 0, 0)).AddComponent<MoveAroundObject>();
        orbiter.Speed = 90;
        orbiter.target = Obj("Centre").transform;
        var fader = Obj("Fader");
        var image = fader.AddComponent<Image>();
        var text = fader.AddComponent<Text>();
        // Blends from black to white at speed 1, so the Image's red and the Text's green both
        // equal the elapsed scaled seconds.
        var fade = fader.AddComponent<ColorFadeEffect>();
        fade.color1 = new Color(0f, 0f, 0f);
        fade.color2 = Color.white;
        fade.speed = 1;
        var menu = Obj("Menu");
        // The menu starts at its disabled position and rises 100 units per scaled second.
        menu.AddComponent<RectTransform>().localPosition = new Vector3(0, -100, 0);
        var slide = menu.AddComponent<MenuTransition>();
        slide.onDisabledPosition = new Vector3(0, -100, 0);
        slide.speed = 100;
        var cannon = Obj("Cannon");
        var body = Add<CannonBodyAnimate>("Body", cannon);
        var wheel = Add<WheelRotator>("Wheel", cannon);
        var backWheel = Add<WheelRotator>("BackWheel", cannon);
        backWheel.reverseDirection = true;
        root.SetActive(true);

        Time.timeScale = timeScale;
        Host.RunFrames(1);
        // Started one frame late, the body shrinks over only 29 frames: at timeScale 1 its z scale
        // is 1 - 0.15 * 29 / 60, about 0.9275.
        body.PlayAnimation();
        Host.RunFrames(29);

        // Time.deltaTime is already scaled, so Extensions.deltaTimeScaled does not scale it again.
        float seconds = 0.5f * timeScale;
        Near(90 * seconds, spinner.transform.rotation.eulerAngles.z);
        Near(-90 * seconds, flipper.transform.rotation.eulerAngles.normalizeRotationVector().x);
        float path = 30 * seconds;
        // At timeScale 1 the path is 15, so the mover has passed A and is 5 units up, at (10, 5,
        // 0). At 0.5 the path is 7.5, short of A, at (7.5, 0, 0).
        Near(path <= 10 ? new Vector3(path, 0, 0) : new Vector3(10, path - 10, 0), mover.transform.position);
        Near(5 * path, mover.transform.rotation.eulerAngles.z, 0.05f);
        // The follower copies both the position and the rotation of its Reference.
        Near(mover.transform.position, follower.transform.position);
        Near(mover.transform.rotation.eulerAngles.z, follower.transform.rotation.eulerAngles.z);
        float angle = 90 * seconds * ((float)Math.PI / 180f);
        // Orbits about y at 90 degrees per second from (5, 0, 0). At timeScale 1 the 45 degree
        // angle gives about (3.54, 0, -3.54).
        Near(new Vector3(5 * (float)Math.Cos(angle), 0, -5 * (float)Math.Sin(angle)), orbiter.transform.position);
        Near(seconds, image.color.r);
        Near(seconds, text.color.g);
        Near(-100 + 100 * seconds, menu.transform.localPosition.y);
        Near(1 - 0.15f * 29 / 60f * timeScale, body.transform.localScale.z, 0.001f);

        // The cannon turns 10 degrees: its wheels roll by that turn plus their own speed.
        cannon.transform.Rotate(new Vector3(0, 10, 0));
        Host.RunFrames(1);
        // The front wheel takes the 10 degree turn plus one frame of its own roll at 10 degrees
        // per second, scaled by timeScale.
        Near(10 + 10 * timeScale / 60f, wheel.transform.localRotation.eulerAngles.normalizeRotationVector().x, 0.05f);
        // The reversed wheel turns the other way; the wide tolerance covers its own frame of roll.
        Near(-10, backWheel.transform.localRotation.eulerAngles.normalizeRotationVector().x, 0.4f);

        // Disabling snaps the menu straight back to onDisabledPosition, without a frame passing.
        menu.SetActive(false);
        Assert.Equal(-100f, menu.transform.localPosition.y);
        // Stopping restores a unit scale at once.
        body.StopAnimation();
        Assert.Equal(new Vector3(1f, 1f, 1f), body.transform.localScale);
    }

    [Fact]
    public void OffsetsWrapAtTheirLimits()
    {
        var water = new Material { name = "Water" };
        var sea = Obj("Sea");
        sea.AddComponent<Renderer>().sharedMaterial = water;
        var seaScroll = sea.AddComponent<AnimateMaterial>();
        // The sea scrolls on the default axis, y, between these limits.
        seaScroll.offsetMin = 0.01f;
        seaScroll.offsetMax = 0.05f;
        var lake = Obj("Lake");
        lake.AddComponent<Renderer>().sharedMaterial = water;
        var lakeScroll = lake.AddComponent<AnimateMaterial>();
        // Matches the material named Water despite the case difference, so the lake scroll stays
        // enabled.
        lakeScroll.marterialName = "water";
        lakeScroll.offsetOn = AnimateMaterial.OffsetOn.X;
        lakeScroll.offsetMax = 0.05f;
        var pond = Obj("Pond");
        pond.AddComponent<Renderer>().sharedMaterial = water;
        var pondScroll = pond.AddComponent<AnimateMaterial>();
        // No material carries this name, so the pond scroll turns itself off.
        pondScroll.marterialName = "SetA-WaterTexture";
        var clouds = Add<ScrollingBackground>("Clouds");
        // Scrolls right by default: Cloud1 at 9.995 passes 10 after one step and reappears at -10,
        // while Cloud2 just moves to 0.01.
        clouds.Images = new List<Transform> { Obj("Cloud1", new Vector3(9.995f, 2, 0)).transform, Obj("Cloud2", new Vector3(0, 2, 0)).transform };
        var hills = Add<ScrollingBackground>("Hills");
        hills.direction = ScrollingBackground.ScrollDirection.Left;
        // Scrolling left mirrors the clouds: Hill1 passes -10 and reappears at 10.
        hills.Images = new List<Transform> { Obj("Hill1", new Vector3(-9.995f, 0, 0)).transform, Obj("Hill2").transform };
        root.SetActive(true);

        // One fixed step: speed 5 moves the images 0.01, speed 1 the offsets 0.02.
        Host.RunFrames(1, 0.02f);
        Near(new Vector3(-10, 2, 0), clouds.Images[0].localPosition, 0.001f);
        Near(new Vector3(0.01f, 2, 0), clouds.Images[1].localPosition, 0.001f);
        Near(new Vector3(10, 0, 0), hills.Images[0].localPosition, 0.001f);
        Near(new Vector3(-0.01f, 0, 0), hills.Images[1].localPosition, 0.001f);
        // Renderer.material hands back each renderer's own copy, which is where the offsets end
        // up.
        Material seaCopy = sea.GetComponent<Renderer>().material, lakeCopy = lake.GetComponent<Renderer>().material;
        Near(0.02f, seaCopy.mainTextureOffset.y, 0.0001f);
        Near(0.02f, lakeCopy.mainTextureOffset.x, 0.0001f);

        Host.RunFrames(2, 0.02f);
        // Steps two and three take the sea to 0.04 and then past its 0.05 limit, so it restarts at
        // offsetMin 0.01 without carrying the overflow. The lake has no minimum set and restarts
        // at 0.
        Near(0.01f, seaCopy.mainTextureOffset.y, 0.0001f);
        Near(0, lakeCopy.mainTextureOffset.x, 0.0001f);
        Assert.False(pondScroll.enabled);
        // The shared Water asset keeps its zero offset.
        Assert.Equal(new Vector2(0f, 0f), water.mainTextureOffset);
    }

    [Fact]
    public void LoopAnimationCyclesItsClipsAtOneSpeed()
    {
        var bird = Obj("Bird");
        var anim = bird.AddComponent<Animation>();
        new[] { "Idle", "Peck", "Look" }.ToList().ForEach(anim.AddClipState);
        var loop = bird.AddComponent<LoopAnimation>();
        // Equal bounds hold each clip for one second; speed only sets the states' playback speed.
        loop.minRangeAnimiationTime = loop.maxRangeAnimiationTime = 1;
        loop.speed = 2;
        var tree = Obj("Tree");
        // A single clip has nothing to switch to, so the tree stays on Sway.
        tree.AddComponent<Animation>().AddClipState("Sway");
        var sway = tree.AddComponent<LoopAnimation>();
        sway.minRangeAnimiationTime = sway.maxRangeAnimiationTime = 1;
        root.SetActive(true);

        var clips = new List<string>();
        // Samples the chosen clip after each 0.25 s frame.
        for (int i = 0; i < 15; i++)
        {
            Host.RunFrames(1, 0.25f);
            clips.Add(CurrentClip(loop));
        }
        // Clips run in the order they were added and wrap back to Idle. Idle holds 4 samples at
        // first, and each later clip holds 5.
        var expected = Enumerable.Repeat("Idle", 4).Concat(Enumerable.Repeat("Peck", 5)).Concat(Enumerable.Repeat("Look", 5)).Append("Idle");
        Assert.Equal(expected, clips);
        Assert.True(anim.isPlaying);
        // Every state, chosen or not, runs at the loop's speed.
        Assert.All(anim.Cast<AnimationState>(), s => Assert.Equal(2f, s.speed));
        Assert.Equal("Sway", CurrentClip(sway));

        loop.speed = 0.5f;
        Host.RunFrames(1, 0.25f);
        // A changed speed reaches all states on the next frame.
        Assert.All(anim.Cast<AnimationState>(), s => Assert.Equal(0.5f, s.speed));
    }

    [Fact]
    public void ActiveStateAndValuesMirrorTheirSource()
    {
        var ball = Obj("Ball");
        var shadow = Obj("Shadow");
        var mirror = Add<ActivateWithGameObject>("Mirror");
        mirror.WatchObject = ball;
        // The shadow copies the ball's active state, but only when a frame runs.
        mirror.ControlObject = shadow;
        var panel = Obj("Panel");
        var overlay = Obj("Overlay");
        overlay.SetActive(false);
        // Turns the overlay on when the panel becomes active and off again as soon as the panel is
        // disabled.
        panel.AddComponent<SetActiveOnActivate>().target = overlay;
        var icons = new[] { "One", "Two", "Three", "Four" }.Select(n => Obj(n)).ToArray();
        var count = Add<ShowPlayerCount>("PlayerCount");
        count.OnePlayerIcon = icons[0];
        count.TwoPlayersIcon = icons[1];
        count.ThreePlayersIcon = icons[2];
        count.FourPlayersIcon = icons[3];
        var measure = Add<CalculateDistance>("Measure");
        measure.object1 = ball;
        measure.object2 = Obj("Hole", new Vector3(3, 4, 0));
        var crate = Obj("Crate");
        var body = crate.AddComponent<Rigidbody>();
        var balance = crate.AddComponent<CenterOfMassControl>();
        balance.point = new Vector3(0, -0.5f, 0);
        // Three local players, so only the third icon should show after the first frame.
        GameSettings.LocalMultiplayerCount = 3;
        root.SetActive(true);
        Assert.True(overlay.activeSelf);

        Host.RunFrames(1, 0.02f);
        Assert.Equal(new[] { "Three" }, icons.Where(i => i.activeSelf).Select(i => i.name));
        // The hole at (3, 4, 0) lies 5 from the ball at the origin.
        Near(5, measure.distance);
        // The control writes its point into the Rigidbody's centerOfMass.
        Assert.Equal(new Vector3(0, -0.5f, 0), body.centerOfMass);

        ball.SetActive(false);
        panel.SetActive(false);
        Assert.False(overlay.activeSelf);
        // Still active, because the mirror has not run a frame since the ball went off.
        Assert.True(shadow.activeSelf);
        GameSettings.LocalMultiplayerCount = 1;
        measure.object2.transform.position = new Vector3(6, 8, 0);
        balance.point = new Vector3(0, -1, 0);
        Host.RunFrames(1, 0.02f);
        Assert.False(shadow.activeSelf);
        Assert.Equal(new[] { "One" }, icons.Where(i => i.activeSelf).Select(i => i.name));
        // Moving the hole to (6, 8, 0) doubles the distance to 10. It is picked up on the next
        // frame, like the new player count and centre of mass.
        Near(10, measure.distance);
        Assert.Equal(new Vector3(0, -1, 0), body.centerOfMass);

        // The distance keeps its last value once the hole is gone.
        UnityEngine.Object.Destroy(measure.object2);
        Host.RunFrames(2, 0.02f);
        Near(10, measure.distance);
    }

    [Fact]
    public void TimersSwitchAndHideAfterTheirTime()
    {
        var lamp = Obj("Lamp");
        var blink = Add<ToggleActiveByTime>("Blinker");
        blink.ToggleItem = lamp;
        // The lamp stays on for one second and off for half a second, in turns.
        blink.secondsOn = 1;
        blink.secondsOff = 0.5f;
        var toast = Obj("Toast");
        var brief = toast.AddComponent<ActiveForTime>();
        brief.TotalMilliseconds = 0;
        toast.SetActive(false);
        var banner = Obj("Banner");
        var lasting = banner.AddComponent<ActiveForTime>();
        // Sixty seconds, longer than the test runs, so the banner stays shown.
        lasting.TotalMilliseconds = 60000;
        banner.SetActive(false);
        var sign = Obj("Sign");
        sign.AddComponent<ActiveForTime>().TotalMilliseconds = 0;
        root.SetActive(true);
        // Show switches the inactive toast and banner on and starts their timers.
        brief.Show();
        lasting.Show();

        var lit = new List<bool>();
        for (int i = 0; i < 12; i++)
        {
            Host.RunFrames(1, 0.125f);
            lit.Add(lamp.activeSelf);
        }
        // Samples fall every 0.125 s: the lamp is on through 0.875 s, off from 1.0 s to 1.375 s,
        // and on again at 1.5 s.
        Assert.Equal(Enumerable.Repeat(true, 7).Concat(Enumerable.Repeat(false, 4)).Append(true), lit);
        // Shown for 0 ms: hidden on its first frame; never shown: stays as the scene left it.
        Assert.False(toast.activeSelf);
        Assert.True(banner.activeSelf);
        Assert.True(sign.activeSelf);
    }

    [Fact]
    public void SpawnedItemRidesUnderItsSpawnerUntilBothAreDestroyedInTime()
    {
        // The template lives outside the scene root and has a Sparkle child, so the clone's copy
        // of that child can be checked.
        var coin = new GameObject("Coin");
        new GameObject("Sparkle").transform.parent = coin.transform;
        var spawner = Obj("Spawner", new Vector3(3, 0, 0));
        spawner.transform.rotation = Quaternion.Euler(0, 90, 0);
        // The item is cloned under the spawner, at the spawner's position and rotation.
        spawner.AddComponent<SpawnItem>().spawnItemPrefab = coin;
        // Destroys the spawner after 0.5 s: it is still there at 0.4 s and gone by 0.6 s.
        spawner.AddComponent<DestroyByTime>().Seconds = 0.5f;
        root.SetActive(true);

        Host.RunSeconds(0.4f);
        var item = spawner.transform.getChildren().Single();
        Assert.Equal("Coin(Clone)", item.name);
        Near(new Vector3(3, 0, 0), item.position);
        Near(90, item.rotation.eulerAngles.y);
        Assert.NotNull(item.Find("Sparkle"));
        spawner.transform.position = new Vector3(5, 0, 0);
        // As a child, the coin follows when the spawner moves.
        Near(new Vector3(5, 0, 0), item.position);

        Host.RunSeconds(0.2f);
        // Unity's == reports destroyed objects as null; the child went with its parent, while the
        // template is untouched.
        Assert.True(spawner == null);
        Assert.True(item == null);
        Assert.False(coin == null);
    }

    [Theory]
    [InlineData(1080, 1920, 0, 0, 0, 0.5f)]
    [InlineData(1125, 2436, 0, -100, 0, 0.5f)]
    [InlineData(2436, 1125, 100, 0, -100, 1f)]
    [InlineData(1920, 1080, 0, 0, 0, 1f)]
    public void ScreenShapeAdjustsLayout(int width, int height, float left, float top, float right, float scale)
    {
        var safe = Obj("SafeArea");
        safe.AddComponent<RectTransform>();
        // On the 1125 by 2436 screen the safe area loses 100 from the top in portrait and 100 from
        // each side in landscape. The 1080 by 1920 screens get no inset.
        safe.AddComponent<iPhoneXAdjustment>();
        // Scales the logo to 0.5 when the screen is taller than wide, and to 1 otherwise.
        var logo = Add<ScaleObject>("Logo");
        var canvas = Obj("Canvas");
        var bounds = canvas.AddComponent<SetCanvasBounds>();
        bounds.canvas = canvas.AddComponent<RectTransform>();
        var panel = Obj("Panel", canvas);
        bounds.panel = panel.AddComponent<RectTransform>();
        root.SetActive(true);

        // The device starts turned the other way, then rotates.
        Screen.width = height;
        Screen.height = width;
        Host.RunFrames(1, 0.02f);
        // An anchor change made between frames, which the next orientation change undoes.
        bounds.panel.anchorMin = new Vector2(0.3f, 0.3f);
        Screen.width = width;
        Screen.height = height;
        // The second frame sees the final size and orientation, which the asserts check.
        Host.RunFrames(1, 0.02f);

        var rect = safe.GetComponent<RectTransform>();
        Assert.Equal(new Vector2(left, 0), rect.offsetMin);
        Assert.Equal(new Vector2(right, top), rect.offsetMax);
        Assert.Equal(new Vector3(scale, scale, scale), logo.transform.localScale);
        // After the rotation the panel again fills the canvas, from (0, 0) to (1, 1).
        Assert.Equal(new Vector2(0f, 0f), bounds.panel.anchorMin);
        Assert.Equal(new Vector2(1, 1), bounds.panel.anchorMax);
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(true, true)]
    [InlineData(false, true)]
    public void EditorOnlyHelpersActInTheEditorAlone(bool isEditor, bool isPlaying)
    {
        Application.isEditor = isEditor;
        Application.isPlaying = isPlaying;
        // Only the editor outside play mode counts as editing; the other two cases cover play mode
        // in and out of the editor.
        bool editing = isEditor && !isPlaying;
        var marker = Obj("EditorMarker");
        marker.AddComponent<EditorObjectOnly>();
        var path = Add<CameraPath>("Path");
        var placed = Obj("Placed", new Vector3(2, 3, 4));
        // Starts inactive and is switched on near the end, so its point is applied only then.
        placed.SetActive(false);
        var placedPoint = placed.AddComponent<PathAnimaterPoint>();
        placedPoint.sourcePath = path;
        placedPoint.pointId = 1;
        root.SetActive(true);
        Host.RunFrames(1);
        // The marker stays active only while editing.
        Assert.Equal(editing, marker.activeSelf);

        // Points added one by one, as a designer adds them, number themselves.
        var ids = new List<int>();
        for (int i = 0; i < 2; i++)
        {
            // Made outside the root and tagged PathPoint; outside editing its id stays at -1.
            var point = new GameObject("Point" + i) { tag = "PathPoint" }.AddComponent<PathAnimaterPoint>();
            Host.RunFrames(1);
            ids.Add(point.pointId);
        }
        // While editing, the ids follow creation order from 0.
        Assert.Equal(editing ? new[] { 0, 1 } : new[] { -1, -1 }, ids);

        placed.SetActive(true);
        Host.RunFrames(1);
        // While editing, point 1 of the path takes the placed object's position; otherwise it
        // stays at zero.
        Assert.Equal(editing ? new Vector3(2, 3, 4) : Vector3.zero, path.GetPoint(1).localPosition);
    }

    [Fact]
    public void ExtensionsSearchChildrenAndMeasureDirections()
    {
        var course = Obj("Course");
        // Green and its Flag child are both tagged Pin, so the tag search shows whether it
        // descends past a match.
        var green = Obj("Green", course);
        green.tag = "Pin";
        var pinFlag = Obj("Flag", green);
        pinFlag.tag = "Pin";
        pinFlag.AddComponent<Text>();
        var flag = Obj("Flag", course);
        flag.AddComponent<Text>();
        // A Flag inside another Flag, so the name search shows it stops at the first match.
        var cloth = Obj("Flag", flag);
        Add<RectTransform>("Label", flag);
        root.SetActive(true);

        // A match ends the search down that branch.
        Assert.Equal(new[] { green }, course.transform.getAllChildrenByTag("Pin").Select(t => t.gameObject));
        // Cloth is missing because the search stopped at its parent flag; pinFlag is found because
        // Green is not named Flag.
        Assert.Equal(new[] { pinFlag, flag }, course.transform.getAllChildrenByName("Flag").Select(t => t.gameObject));
        // Only direct children, in sibling order.
        Assert.Equal(new[] { green, flag }, course.transform.getChildren().Select(t => t.gameObject));
        // Depth-first, with each parent before its children.
        Assert.Equal(new[] { pinFlag, flag }, course.getAllChildComponents<Text>().Select(t => t.gameObject));
        // The type must match exactly: the RectTransform label is left out.
        Assert.Equal(new[] { green, pinFlag, flag, cloth }, course.getAllChildrenByType<Transform>().Select(t => ((Transform)t).gameObject));
        // Matches come back as their Transforms, so they are cast before reading the object.
        Assert.Equal(new[] { pinFlag, flag }, course.getAllChildrenByType<Text>().Select(t => ((Transform)t).gameObject));
        // Climbs past flag and course to the topmost ancestor, the scene root.
        Assert.Same(root, cloth.GetParent());
        // Cloth has no Text, so the search moves up and finds the one on its parent flag.
        Assert.Same(flag.GetComponent<Text>(), cloth.GetComponentAssociated<Text>());

        // The unit vector from (1, 1, 0) to (4, 5, 0): the offset (3, 4, 0) divided by its length
        // 5.
        Near(new Vector3(0.6f, 0.8f, 0), new Vector3(1, 1, 0).GetDirection(new Vector3(4, 5, 0)), 0.0001f);
        // Each angle is moved by whole turns into the range around zero: 270 to -90, 190 to -170,
        // -200 to 160.
        Near(new Vector3(-90, -170, 160), new Vector3(270, 190, -200).normalizeRotationVector(), 0.0001f);
    }

    [Fact]
    public void PlayerHelpersFindTheirPlayerAndShowItsNumber()
    {
        var cannon = Obj("Cannon");
        var state = cannon.AddComponent<CannonPlayerState>();
        // The tip sits two levels below the cannon, so finding the player means walking up its
        // parents.
        var tip = Obj("Tip", Obj("Barrel", cannon));
        var tipMarker = tip.AddComponent<PlayerMarker>();
        var bullet = Obj("Bullet");
        // The bullet is not under the cannon, so it reaches the player through
        // AssociatedPlayerState instead.
        bullet.AddComponent<AssociatedPlayerState>().playerState = state;
        var sparkMarker = Add<PlayerMarker>("Spark", bullet);
        var stray = Obj("Stray");
        var strayMarker = stray.AddComponent<PlayerMarker>();
        var tab = Add<PlayerTab>("Tab");
        tab.Bar = Add<Image>("Bar");
        tab.PlayerText = Add<Text>("Name");
        tab.Bars = new List<Sprite> { new Sprite { name = "Red" }, new Sprite { name = "Blue" } };
        root.SetActive(true);
        Host.RunFrames(1);

        Assert.Same(state, tip.GetPlayerState());
        Assert.Same(state, sparkMarker.GetPlayerState());
        Assert.Same(state, bullet.GetPlayerState());
        // An object with neither link has no player.
        Assert.Null(stray.GetPlayerState());
        // After the first frame, each marker holds the player it found in its private player
        // field.
        Assert.Same(state, Field(tipMarker, "player"));
        Assert.Same(state, Field(sparkMarker, "player"));
        Assert.Null(Field(strayMarker, "player"));

        // Player 2 takes the second bar sprite.
        tab.SetPlayerNumber(2);
        Assert.Same(tab.Bars[1], tab.Bar.sprite);
        Assert.Equal("Player 2", tab.PlayerText.text);
        tab.SetPlayerNumber(3);
        // With only two bars, player 3 keeps the last one, while the text still shows 3.
        Assert.Same(tab.Bars[1], tab.Bar.sprite);
        Assert.Equal("Player 3", tab.PlayerText.text);
    }
}
