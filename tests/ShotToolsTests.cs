/*
 * Runs the shot-testing tools against a loaded course or bare objects and checks what they draw,
 * log and fire. Prefab builds templates under an inactive asset root. FireRange sets up a camera,
 * a fire position and two bullet templates for the test-fire tool. Yards turns metres into the
 * rounded-up yard count the markers show. Each tool is built on an inactive holder and switched on
 * once its fields are set; Host.RunFrames and RunSeconds then drive it, and GameObject.Find
 * locates the markers it creates.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The shot-testing tools a designer drops into a test scene.
/// </summary>
public class ShotToolsTests : GameTest
{
    private static GameObject Prefab(string name)
    {
        // The parent is inactive, so the returned child is active itself but does not start until
        // a copy is cloned out of it.
        var root = new GameObject(name + "Prefabs");
        root.SetActive(false);
        Host.MakeAsset(root);
        var prefab = new GameObject(name);
        prefab.transform.parent = root.transform;
        return prefab;
    }

    private static string Yards(Vector3 a, Vector3 b)
    {
        // Metres times 1.0936, rounded up: 60 metres gives 65.6, shown as 66.
        return Math.Ceiling(Vector3.Distance(a, b) * 1.0936).ToString();
    }

    [Fact]
    public void ShotUnderFireTestGetsSpinAndHitAndEndMarkersWithYardage()
    {
        CourseScene.Register();
        Host.LoadFirstScene("Course");
        var marker = Prefab("Marker");
        foreach (var label in new[] { "Index", "Distance" })
        {
            var child = new GameObject(label);
            child.transform.parent = marker.transform;
            child.AddComponent<TextMesh>();
        }
        // Kept inactive until the marker, panel, log, wait time and spin are set.
        var holder = new GameObject("FireTest");
        holder.SetActive(false);
        var tool = holder.AddComponent<FireTestController>();
        tool.marker = marker;
        tool.testPanel = new GameObject("TestPanel");
        tool.testPanel.SetActive(false);
        tool.log = tool.testPanel.AddComponent<Text>();
        tool.waitTime = 0f;
        // Spin points along x only, so any sideways drift of the shot comes from it.
        tool.spinData = new FireController.SpinData() { value = new Vector2(1f, 0f), magnitude = 1f, speed = 4f };
        holder.SetActive(true);
        Host.RunFrames(2);
        // The tool shows its panel within two frames of starting.
        Assert.True(tool.testPanel.activeSelf);

        var cannon = CannonFireController.Instance;
        var tee = tool.shootPosition.position;
        // Counts as shot 1 and starts a log that begins with "v: ".
        cannon.Fire(0.5f, 0f, 0f, 0f, 0f, 1);
        Host.RunFrames(2);
        var bullet = cannon.GetBullet();
        Assert.Equal(1, tool.shotIndex);
        Assert.StartsWith("v: ", tool.log.text);

        // Fired straight down the fairway (+z): only the spin bends it sideways (+x).
        GameObject hit = null;
        // Waits up to 600 frames, ten seconds at 1/60 s, for the hit marker to appear.
        for (int i = 0; i < 600 && hit == null; i++)
        {
            Host.RunFrames(1);
            hit = GameObject.Find("FireTestHit1");
        }
        Assert.NotNull(hit);
        Assert.True(hit.transform.position.x > 1f, "spin bent the flight: " + hit.transform.position);
        var hitTexts = hit.GetComponentsInChildren<TextMesh>();
        Assert.Equal("1", hitTexts.Single(x => x.name == "Index").text);
        // The hit marker shows the shot number and its distance from the tee in yards.
        Assert.Equal(Yards(hit.transform.position, tee), hitTexts.Single(x => x.name == "Distance").text);
        // No end marker appears until the ball comes to rest.
        Assert.Null(GameObject.Find("FireTestEnd1"));

        // It rolls on to (0, 0, 60) and lies there until it is gone.
        CourseScene.Land(bullet, new Vector3(0f, 0f, 60f));
        // Three seconds are enough for the ball to be removed and its end marker placed.
        Host.RunSeconds(3f);
        Assert.True(bullet == null);
        var end = GameObject.Find("FireTestEnd1");
        Assert.Equal(new Vector3(0f, 0f, 60f), end.transform.position);
        var endTexts = end.GetComponentsInChildren<TextMesh>();
        // The distance text matches the rounded-up yards for 60 metres, and the number takes
        // lastShotColor.
        Assert.Equal("66", endTexts.Single(x => x.name == "Distance").text);
        Assert.Equal(tool.lastShotColor, endTexts.Single(x => x.name == "Index").color);
        Host.RunFrames(5);
        // Five more frames fire no second shot.
        Assert.Equal(1, tool.shotIndex);
        Assert.Null(GameObject.Find("FireTestEnd2"));

        // The cannon stays pinned to the shoot position instead of moving to the rest place.
        Assert.Equal(tee, cannon.transform.position);
    }

    private TestFireController FireRange(out Camera camera)
    {
        var fire = new GameObject("FirePosition").transform;
        // Tagged MainCamera, with a SmoothLookAt first aimed at the fire position.
        camera = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        camera.transform.position = new Vector3(0f, 5f, -10f);
        camera.gameObject.AddComponent<SmoothLookAt>().Target = fire;

        var bullet = Prefab("Meat");
        bullet.AddComponent<BulletData>();
        bullet.AddComponent<Rigidbody>();
        bullet.AddComponent<FireController>();
        // The compare template has no FireController, so its shots never join
        // FireController.Instances.
        var compare = Prefab("Stone");
        compare.AddComponent<BulletData>().Power = 50f;
        compare.AddComponent<Rigidbody>();

        var holder = new GameObject("TestFire");
        holder.SetActive(false);
        var tool = holder.AddComponent<TestFireController>();
        tool.firePosition = fire;
        tool.bulletPrefab = bullet;
        tool.bulletComparePrefab = compare;
        tool.logText = holder.AddComponent<Text>();
        // Every shot uses half of its bullet's power.
        tool.firePowerPercentage = 0.5f;
        holder.SetActive(true);
        Host.RunFrames(1);
        return tool;
    }

    [Fact]
    public void TestFireFlagFiresOnceAndCompareBulletFliesAtPowerTimesPercentage()
    {
        Camera camera;
        var tool = FireRange(out camera);
        tool.fire = true;
        Host.RunFrames(3);
        // The fire flag clears itself after a single shot.
        Assert.False(tool.fire);
        // Awake and OnEnable each list an object in Instances, so count distinct ones.
        var shots = FireController.Instances.Distinct().ToList();
        Assert.Single(shots);
        // BasePower 5 + Power 50 * 0.5 along the fire position's forward; the camera follows it.
        Assert.Equal(30f, shots[0].GetRigidBody().velocity.z, 1);
        // The camera's look-at target moves from the fire position to the fired bullet's body.
        Assert.Same(shots[0].getBodyTransform(), camera.GetComponent<SmoothLookAt>().Target);
        Assert.StartsWith("Shot Distance: ", tool.logText.text);
        // The log holds a single line.
        Assert.DoesNotContain("\n", tool.logText.text);

        tool.fireCompare = true;
        Host.RunFrames(1);
        Assert.False(tool.fireCompare);
        var velocity = GameObject.Find("Stone(Clone)").GetComponent<Rigidbody>().velocity;
        // Power 50 times 0.5 gives 25 along z with no sideways part; unlike the main shot, no base
        // power is added.
        Assert.Equal(25f, velocity.z, 3);
        Assert.Equal(0f, velocity.x, 3);
        // Still one distinct controller, because the compare shot added none.
        Assert.Single(FireController.Instances.Distinct());
    }

    [Fact]
    public void VelocityOverlayListsBodiesBySpeedAndCountersCountFrames()
    {
        var bullet = new GameObject("Meat");
        var main = bullet.AddComponent<Rigidbody>();
        // Kinematic bodies keep the velocities set here, so the overlay reads fixed values.
        main.isKinematic = true;
        main.velocity = new Vector3(0f, 0f, 3f);
        var part = new GameObject("Wing");
        part.transform.parent = bullet.transform;
        var wing = part.AddComponent<Rigidbody>();
        wing.isKinematic = true;
        wing.velocity = new Vector3(0f, 10f, 0f);
        bullet.AddComponent<FireController>();

        var overlay = new GameObject("Overlay");
        var tool = overlay.AddComponent<OnScreenTestController>();
        tool.velocityText = overlay.AddComponent<Text>();
        var counter = new GameObject("Counter").AddComponent<UpdateCounterTest>();
        counter.onUpdateText = new GameObject("U").AddComponent<Text>();
        counter.onFixedUpdateText = new GameObject("F").AddComponent<Text>();
        // One second of frames at 1/60 s.
        Host.RunFrames(60);

        var lines = tool.velocityText.text.Split('\n');
        // The first line reports move and angle, and the third line the contact state.
        Assert.StartsWith("Move: 0, Angle: 90", lines[0]);
        Assert.Equal("In Contact: False", lines[2]);
        // Fastest first, then the bullet's own body again after the list.
        var names = lines.Where(x => x == "Meat" || x == "Wing").ToList();
        Assert.Equal(new[] { "Wing", "Meat", "Meat" }, names);
        // The Wing's detail line shows its speed of 10 with two decimals.
        Assert.Contains("** vel: 10.00, aglVel: 0.00, aglDrag: 0.05; drag: 0.00", tool.velocityText.text);

        // 60 frames of 1/60 s hold 50 fixed steps of 0.02 s; the last step ran before the 60th Update.
        Assert.StartsWith("Update: 0060, 55%", counter.onUpdateText.text);
        // Both counts are padded to four digits.
        Assert.StartsWith("Fixed Update: 0050, 46%", counter.onFixedUpdateText.text);
    }
}
