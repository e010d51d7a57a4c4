/*
 * Builds a bonus-round scene by hand and checks its behaviour through a host that steps frames,
 * fakes touches and fires triggers. The constructor registers the round builder and loads it as
 * the first scene, so each test begins with the spawner, cannon and fire controllers already wired
 * and held in fields. Prefab assets for the bullet, the burst and three target kinds hang under an
 * inactive holder. The lanes, strike images, fire button, game-over panel and score text hang
 * under a root that is switched on only after every field is set. Tests then run frames and read
 * live objects back through the static Instances lists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BonusRoundTests : GameTest
{
    /// <summary>
    /// Filled in by BuildRound while the scene loads, then read and adjusted directly by the tests.
    /// </summary>
    private TargetSpawnController spawner;
    private BonusPlayFireController fire;
    private BonusPlayCannonController cannon;

    public BonusRoundTests()
    {
        // The start scene is registered as well because the first test calls EndGame and then
        // expects a StartGameController to exist.
        StartGameScene.Register();
        Host.RegisterScene("BonusRound", BuildRound);
        Host.LoadFirstScene("BonusRound");
    }

    // The BonusRound scene. Prefab assets sit under an inactive holder: active themselves, so their
    // clones run, while they never do.
    private void BuildRound()
    {
        var assets = new GameObject("Assets");
        assets.SetActive(false);
        var bullet = Child(assets, "Bullet");
        // Bullet clones carry the bullet tag that BonusPlayTarget exposes as a constant.
        bullet.tag = BonusPlayTarget.tagBullet;
        bullet.AddComponent<Rigidbody>();
        bullet.AddComponent<Collider>();
        bullet.AddComponent<BonusPlayBulletController>();
        var fx = Child(assets, "CollectFX");
        // Each target prefab keeps its collider and BonusPlayTarget on a Body child, one level
        // below the clone root. Tests therefore call GetParent() to reach a clone's name and
        // position.
        var targets = new[] { "Duck", "Goose", "Swan" }.Select(name =>
        {
            var target = Child(assets, name);
            var body = Child(target, "Body");
            body.AddComponent<Collider>();
            body.AddComponent<BonusPlayTarget>().collectParticleSystem = fx;
            return target;
        }).ToList();

        var root = new GameObject("BonusRound");
        // The root stays inactive while it is wired so the controllers do not wake with empty
        // fields; the last step of this method switches it on.
        root.SetActive(false);
        var cannonObject = Child(root, "Cannon");
        cannon = cannonObject.AddComponent<BonusPlayCannonController>();
        fire = cannonObject.AddComponent<BonusPlayFireController>();
        fire.firePosition = Child(cannonObject, "Muzzle").transform;
        fire.firePosition.localPosition = new Vector3(0f, 1f, 1f);
        fire.bulletPrefab = bullet;
        fire.CannonBurstPrefab = Child(assets, "Burst");

        spawner = Child(root, "Spawner").AddComponent<TargetSpawnController>();
        spawner.targetPrefabs = targets;
        // Three lanes at heights 0, 2 and 4, each running along x at z = 30. For example, i = 2
        // gives a start of (-20, 4, 30) and an end of (20, 4, 30). No two lane points coincide, so
        // a spawn position matches exactly one lane.
        spawner.spawnLocations = Enumerable.Range(0, 3).Select(i => new SpawnLocation
        {
            start = Point(root, new Vector3(-20f, 2f * i, 30f)),
            end = Point(root, new Vector3(20f, 2f * i, 30f))
        }).ToList();
        var ui = Child(root, "Canvas");
        spawner.x1 = Child(ui, "X1").AddComponent<Image>();
        spawner.x2 = Child(ui, "X2").AddComponent<Image>();
        spawner.x3 = Child(ui, "X3").AddComponent<Image>();
        spawner.fireButton = Child(ui, "FireButton");
        spawner.gameOverPanel = Child(ui, "GameOver");
        spawner.scoreText = Child(ui, "Score").AddComponent<Text>();
        root.SetActive(true);
    }

    private static Transform Point(GameObject parent, Vector3 position)
    {
        // Every lane point is named "Lane", so points are told apart only by position.
        var point = Child(parent, "Lane").transform;
        point.position = position;
        return point;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    private static List<BonusPlayTarget> Targets()
    {
        // Removes duplicates from the static list so each live target is counted once.
        return BonusPlayTarget.Instances.Distinct().ToList();
    }

    private static int Bullets()
    {
        return BonusPlayBulletController.Instances.Distinct().Count();
    }

    private string[] Strikes()
    {
        // Returns the names of the strike images that are shown, in X1 to X3 order. For example,
        // Strike = 2 gives { "X1", "X2" }.
        return new[] { spawner.x1, spawner.x2, spawner.x3 }.Where(x => x.gameObject.activeSelf).Select(x => x.name).ToArray();
    }

    /// <summary>
    /// One finger begins at (500, 500), moves dx per frame for ten frames and ends at 500 + 10·dx.
    /// Touches are then cleared so later frames see no finger. Drag(20f) therefore sweeps 200
    /// pixels to the right.
    /// </summary>
    private void Drag(float dx)
    {
        var at = new Vector2(500f, 500f);
        Host.SetTouches(new Touch { fingerId = 0, position = at, phase = TouchPhase.Began });
        Host.RunFrames(1);
        for (int i = 1; i <= 10; i++)
        {
            Host.SetTouches(new Touch { fingerId = 0, position = at + new Vector2(dx * i, 0f), phase = TouchPhase.Moved });
            Host.RunFrames(1);
        }
        Host.SetTouches(new Touch { fingerId = 0, position = at + new Vector2(dx * 10, 0f), phase = TouchPhase.Ended });
        Host.RunFrames(1);
        Host.SetTouches();
    }

    [Fact]
    public void RoundScoresAHitOnceEndsOnThreeStrikesThenResetsAndEnds()
    {
        // After one frame the screen is landscape-left, exactly one target has spawned and no
        // strike is shown.
        Host.RunFrames(1);
        Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
        Assert.Single(Targets());
        Assert.Empty(Strikes());

        // A 200-pixel drag to the right must turn the cannon between 1 and 35 degrees about z,
        // after normalizeRotationVector, with no tilt about x.
        Drag(20f);
        var turn = cannon.transform.rotation.eulerAngles.normalizeRotationVector();
        Assert.InRange(turn.z, 1f, 35f);
        Assert.Equal(0f, turn.x, 3);

        // The two-second wait is needed because the fire-rate test shows Fire does nothing until
        // two seconds have passed.
        Host.RunSeconds(2f);
        fire.Fire();
        var bullet = BonusPlayBulletController.Instances.Distinct().Single();
        var velocity = bullet.GetComponent<Rigidbody>().velocity;
        // The shot leaves at speed 250 and within one degree of the muzzle's forward axis.
        Assert.Equal(250f, velocity.magnitude, 1);
        Assert.True(Vector3.Angle(fire.firePosition.forward, velocity) < 1f);

        var target = Targets().First();
        // The same bullet triggers the same target twice, yet the score goes up only once. The
        // target is destroyed by the next frame, which Unity's null comparison reports.
        Host.Trigger(target.gameObject, bullet.gameObject);
        Host.Trigger(target.gameObject, bullet.gameObject);
        Assert.Equal(1, spawner.Score);
        Host.RunFrames(1);
        Assert.True(target == null);
        Assert.Equal("1", spawner.scoreText.text);

        // The targets nobody hits reach their lane ends: three strikes end the round.
        for (int frame = 0; !spawner.gameOverPanel.activeSelf; frame++)
        {
            Assert.True(frame < 60 * 60, "the round never ended");
            Host.RunFrames(1);
        }
        Assert.Equal(3, spawner.Strike);
        Assert.Equal(new[] { "X1", "X2", "X3" }, Strikes());
        // Game over hides the fire button. One frame later every target is gone, none spawns over
        // the next six seconds, and the score text keeps showing 1.
        Assert.False(spawner.fireButton.activeSelf);
        Host.RunFrames(1);
        Assert.Empty(Targets());
        Host.RunSeconds(6f);
        Assert.Empty(Targets());
        Assert.Equal("1", spawner.scoreText.text);

        // ResetGame clears score and strikes, hides the strike images and the game-over panel, and
        // brings back the fire button. Spawning resumes with one target on the next frame.
        spawner.ResetGame();
        Assert.Equal(0, spawner.Score);
        Assert.Equal(0, spawner.Strike);
        Assert.Empty(Strikes());
        Assert.True(spawner.fireButton.activeSelf);
        Assert.False(spawner.gameOverPanel.activeSelf);
        Host.RunFrames(1);
        Assert.Single(Targets());

        // Within two frames EndGame unloads the round, which nulls the spawner, and the start
        // scene's controller is present.
        spawner.EndGame();
        Host.RunFrames(2);
        Assert.True(spawner == null);
        Assert.NotNull(StartGameController.Instance);
    }

    [Fact]
    public void FireShootsAtMostOncePerRateAndShotsExpire()
    {
        // After 1.9 seconds Fire still does nothing. After 2.1 seconds it shoots once even when
        // called twice in one frame, and a burst clone appears. The next shot again needs two
        // seconds counted from the last one. Seven seconds after the second shot, both bullets and
        // the burst are gone.
        Host.RunSeconds(1.9f);
        fire.Fire();
        Assert.Equal(0, Bullets());
        Host.RunSeconds(0.2f);
        fire.Fire();
        fire.Fire();
        Assert.Equal(1, Bullets());
        Assert.NotNull(GameObject.Find("Burst(Clone)"));
        Host.RunSeconds(1.9f);
        fire.Fire();
        Assert.Equal(1, Bullets());
        Host.RunSeconds(0.2f);
        fire.Fire();
        Assert.Equal(2, Bullets());
        Host.RunSeconds(7f);
        Assert.Equal(0, Bullets());
        Assert.Null(GameObject.Find("Burst(Clone)"));
    }

    [Fact]
    public void TargetsSpawnOnLanesFromTheWeightedPool()
    {
        // One spawn a frame, targets standing still at their starts.
        spawner.minRate = 0.001f;
        // With minRate and maxRate far below a frame's length, one target spawns per frame. Zero
        // speed keeps every target where it spawned, so none reaches an end and scores a strike.
        spawner.maxRate = 0.002f;
        spawner.minSpeed = spawner.maxSpeed = 0f;
        Host.RunFrames(280);
        var targets = Targets();
        Assert.Equal(280, targets.Count);
        // Counts targets per prefab by the clone root's name, which Unity gives as the prefab name
        // plus "(Clone)".
        var byPrefab = targets.GroupBy(t => t.gameObject.GetParent().name).ToDictionary(g => g.Key, g => g.Count());
        // The pool holds the first prefab 10 times and each other one twice.
        Assert.InRange(byPrefab["Duck(Clone)"], 165, 235);
        Assert.InRange(byPrefab["Goose(Clone)"], 15, 68);
        Assert.InRange(byPrefab["Swan(Clone)"], 15, 68);

        // A target that spawned at its lane's end is counted as reversed. Its endlocation must be
        // the opposite point of the same lane.
        int backwards = 0;
        foreach (var target in targets)
        {
            var at = target.gameObject.GetParent().transform.position;
            var lane = spawner.spawnLocations.Single(l => Vector3.Distance(at, l.start.position) < 0.01f || Vector3.Distance(at, l.end.position) < 0.01f);
            var reversed = Vector3.Distance(at, lane.end.position) < 0.01f;
            Assert.Equal(reversed ? lane.start.position : lane.end.position, target.endlocation);
            backwards += reversed ? 1 : 0;
        }
        // Nine of the 29 draws of Random.Range(1, 30) send a target backwards.
        Assert.InRange(backwards, 55, 120);
        Assert.Equal(0, spawner.Strike);
    }

    [Fact]
    public void StrikesStayWithinZeroToThreeAndTheThirdEndsTheRound()
    {
        Host.RunFrames(1);
        // Setting Strike clamps it to 0..3 and updates the strike images at once. For example, -2
        // becomes 0 and 5 becomes 3. Reaching 3 shows the game-over panel and hides the fire
        // button in the same call, and targets are cleared on the next frame.
        spawner.Strike = -2;
        Assert.Equal(0, spawner.Strike);
        Assert.Empty(Strikes());
        spawner.Strike = 1;
        Assert.Equal(new[] { "X1" }, Strikes());
        spawner.Strike = 2;
        Assert.Equal(new[] { "X1", "X2" }, Strikes());
        Assert.False(spawner.gameOverPanel.activeSelf);
        spawner.Strike = 5;
        Assert.Equal(3, spawner.Strike);
        Assert.Equal(new[] { "X1", "X2", "X3" }, Strikes());
        Assert.True(spawner.gameOverPanel.activeSelf);
        Assert.False(spawner.fireButton.activeSelf);
        Host.RunFrames(1);
        Assert.Empty(Targets());
    }
}
