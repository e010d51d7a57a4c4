/*
 * Builds each hazard or obstacle on hand-made GameObjects and drives it through the test host's
 * frames, triggers, collisions, touches and keys: a bird and a fox that capture the shot, a force
 * zone, a catapult, fireballs, a burning tree, coins, attaching to platforms, chasers and splats.
 * The small helpers make plain, solid and moving objects, and Prefab gives templates that stay
 * inactive. Run adds actions to a zone's TriggerActions list. A capture is checked through the
 * FireController's capture state and the UI capture slider and timer, and Near compares positions
 * within a tolerance.
 */
using System.Collections.Generic;
using System.Linq;
using MalbersAnimations;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class HazardTests : GameTest
{
    /// <summary>
    /// The object is made active or inactive first, then parented, then given a world position; its
    /// tag changes only when one is passed.
    /// </summary>
    private static GameObject Obj(string name, Vector3 position = default(Vector3), GameObject parent = null, string tag = null, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        go.transform.parent = parent != null ? parent.transform : null;
        go.transform.position = position;
        go.tag = tag ?? go.tag;
        return go;
    }

    // A prefab: active under an inactive root, so it never wakes and its copies start active.
    private static GameObject Prefab(string name) => Obj(name, parent: Obj(name + "Prefab", active: false));

    /// <summary>
    /// The capsule collider lets Host.Trigger and Host.Collide use the object.
    /// </summary>
    private static GameObject Solid(string name, Vector3 position = default(Vector3), string tag = null, GameObject parent = null)
    {
        var go = Obj(name, position, parent, tag);
        go.AddComponent<CapsuleCollider>();
        return go;
    }

    /// <summary>
    /// The tag defaults to "Bullet"; the fireball passes null so it keeps its default tag.
    /// </summary>
    private static GameObject Body(string name, Vector3 position, Vector3 velocity, string tag = "Bullet")
    {
        var go = Solid(name, position, tag);
        go.AddComponent<Rigidbody>().velocity = velocity;
        return go;
    }

    private static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

    // An action that the zone's TriggerActions runs for colliders with the tag.
    private static T Run<T>(GameObject zone, string tag) where T : TriggerTransformAction
    {
        var action = zone.AddComponent<T>();
        // An existing TriggerActions is reused, so several Run calls on one zone (as the chaser
        // test makes) add to one list.
        var actions = zone.GetComponent<TriggerActions>() ?? zone.AddComponent<TriggerActions>();
        actions.CollisionActions.Add(new CollisionAction { action = action, tag = tag });
        return action;
    }

    /// <summary>
    /// Returns the child at that index in the transform's own order.
    /// </summary>
    private static Transform Child(GameObject parent, int index) => parent.transform.Cast<Transform>().ElementAt(index);

    private static void Near(Vector3 expected, Vector3 actual, float within = 1e-3f) =>
        Assert.True(Vector3.Distance(expected, actual) < within, expected + " vs " + actual);

    // The Course scene, and a bullet of its free kind (10 s capture limit) fired from position along +z.
    private static FireController CourseShot(Vector3 position, float power)
    {
        CourseScene.Register();
        Host.LoadFirstScene("Course");
        Host.RunFrames(2);
        var shot = Object.Instantiate(GameController.Instance.bulletPrefabs[0].gameObject).GetComponent<FireController>();
        shot.transform.position = position;
        // With the 10 s limit the capture slider starts at 10 and counts down, which the slider
        // ranges below rely on.
        shot.MaxCapturedTimeSeconds = 10f;
        shot.Fire(power, 0f);
        return shot;
    }

    private static void Tap()
    {
        // A touch begins and ends on separate frames, and the touches are cleared afterwards so
        // the touch does not carry into later frames.
        Host.SetTouches(new Touch { fingerId = 1, phase = TouchPhase.Began });
        Host.RunFrames(1);
        Host.SetTouches(new Touch { fingerId = 1, phase = TouchPhase.Ended });
        Host.RunFrames(1);
        Host.SetTouches();
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void BirdCatchesTheBulletCarriesItAndLetsGoWhenTheTimeIsUp(bool followed)
    {
        var shot = CourseShot(V(0, 20, 0), 0.3f);
        // The bird is made inactive while its parts are added and is woken once its flight path,
        // claws and follow point are set.
        var birdObject = Obj("Bird", V(0, 22, 30), active: false);
        birdObject.AddComponent<CapsuleCollider>();
        var bird = birdObject.AddComponent<BirdObstacle>();
        bird.flightPath = birdObject.AddComponent<CameraPathAnimator>();
        bird.carryPosition = Obj("Claws", V(0, 21, 30), birdObject).transform;
        var follow = Obj("Follow", V(0, 24, 26), birdObject).transform;
        bird.FollowPosition = followed ? follow : null;
        // The sound sits on the follow point and is expected to play only when the bird has a
        // FollowPosition.
        var captureSound = follow.gameObject.AddComponent<AudioSource>();
        birdObject.SetActive(true);
        Host.RunFrames(10);

        Host.Trigger(birdObject, shot.gameObject);
        var body = shot.GetRigidBody();
        // The loop gives the bird up to 60 frames to reach the shot and take it.
        for (int i = 0; i < 60 && !bird.carryBullet; i++)
        {
            Host.RunFrames(1);
        }
        // Once carrying, the bird stops its flight path, having moved from z 30 toward the shot.
        Assert.True(bird.carryBullet && !bird.flightPath.isPlaying && birdObject.transform.position.z < 29f);
        Assert.True(shot.IsCaptured && shot.CapturedFollowPosition == bird.FollowPosition && captureSound.isPlaying == followed);
        Assert.True(body.isKinematic && body.velocity == Vector3.zero);

        Host.RunSeconds(1f);
        var slider = UIInputController.Instance.CaptureSlider;
        Near(bird.carryPosition.position, body.transform.position);
        Assert.True(slider.gameObject.activeSelf);
        // One second into the 10 s limit the slider reads just under 9 and the timer shows "9".
        Assert.InRange(slider.value, 8.9f, 9.0f);
        Assert.Equal("9", UIInputController.Instance.CaptureTimer.text);
        Tap();
        // Each tap takes about 4 s off: 9 becomes about 5, then about 1.
        Assert.InRange(slider.value, 4.85f, 5.0f);
        Tap();
        Assert.InRange(slider.value, 0.8f, 1.0f);

        Host.RunSeconds(1f);
        // When the last second runs out the shot is let go: it is no longer kinematic, the slider
        // is hidden and the sound stops; it is expected to leave with a forward speed of 20.
        Assert.False(shot.IsCaptured || body.isKinematic || slider.gameObject.activeSelf || captureSound.isPlaying);
        Assert.Null(shot.CapturedFollowPosition);
        Assert.Equal(20f, body.velocity.z, 3);
    }

    [Fact]
    public void FoxAttacksCarriesTheBulletToADropoffAndDropsItOnItsTimer()
    {
        // Power 0 leaves the shot at rest near the ground, three units in front of the fox.
        var shot = CourseShot(V(0, 0.5f, 0), 0f);
        var root = Obj("Fox", V(0, 0, 3), active: false);
        var animal = root.AddComponent<Animal>();
        root.AddComponent<AnimalAIControl>();
        root.AddComponent<NavMeshAgent>();
        var fox = root.AddComponent<FoxObstacleController>();
        fox.carryPosition = Obj("Mouth", V(0, 0.5f, 3.5f), root).transform;
        fox.followPosition = Obj("Follow", V(0, 3, 0), root).transform;
        // The two drop-off points are 4 units either side of x 0, and the fox is expected to head
        // for one of them first.
        fox.ramdomDropoffs = new List<Transform> { Obj("Den1", V(4, 0, 3)).transform, Obj("Den2", V(-4, 0, 3)).transform };
        var zone = Obj("AttackZone", V(0, 0, 3));
        Run<AnimalAttackBulletAction>(zone, "bullet").controlObject = fox;
        root.SetActive(true);
        Host.RunFrames(2);

        // Entering the attack zone hands the shot to the fox at once: it is captured, follows the
        // fox's follow point and is kinematic.
        Host.Trigger(zone, shot.gameObject);
        var body = shot.GetRigidBody();
        var firstDropoff = fox.target;
        Assert.True(fox.hasBullet && shot.IsCaptured && shot.CapturedFollowPosition == fox.followPosition && body.isKinematic);
        Assert.True(animal.Speed3 && animal.Loops == 2);
        Assert.True(fox.ramdomDropoffs.IndexOf(firstDropoff) >= 0);

        // At 2 units a second it reaches the first den after 2 s and heads for the other.
        Host.RunSeconds(3f);
        Assert.True(UIInputController.Instance.CaptureSlider.gameObject.activeSelf);
        Assert.NotSame(firstDropoff, fox.target);
        // After 2 s to the first den at x ±4 and 1 s back, |x| is about 2.
        Assert.InRange(System.Math.Abs(root.transform.position.x), 1.5f, 2.5f);
        Near(fox.carryPosition.position, body.transform.position, 0.1f);

        // A key let go on a slow frame, with several fixed steps, takes four seconds off once.
        Host.SetKey(KeyCode.Space, true);
        Host.RunFrames(1);
        Host.SetKey(KeyCode.Space, false);
        Host.RunFrames(1, 0.05f);
        // 10 s minus the 3 s run minus 4 s comes to about 3; a cut made on every fixed step would
        // leave the slider well below this range.
        Assert.InRange(UIInputController.Instance.CaptureSlider.value, 2.8f, 3f);
        // The remaining 3 s use up the limit: the shot is let go, the slider is hidden and the fox
        // has no target.
        Host.RunSeconds(3f);
        Assert.False(shot.IsCaptured || body.isKinematic || UIInputController.Instance.CaptureSlider.gameObject.activeSelf);
        Assert.Null(fox.target);
        // Four seconds later the shot object has been destroyed and the fox no longer holds it.
        Host.RunSeconds(4f);
        Assert.True(shot == null);
        Assert.False(fox.hasBullet);
    }

    // 600 up, full at the centre to none 10 away, times the frame time and angle to velocity / 90.
    [Theory]
    [InlineData(0f, 0f, 0f, 1f, 1f)]
    [InlineData(4f, 0f, 0f, 1f, 1f)]
    [InlineData(10f, 0f, 0f, 1f, 1f)]
    [InlineData(0f, 0f, 1f, 0f, 0f)]
    [InlineData(0f, 0f, 1f, 1f, 0.5f)]
    [InlineData(0f, 0f, -1f, 0f, 2f)]
    public void ForceZonePushesByDistanceAndAngleAndAQuarterOfItOnTheCannon(float distance, float vx, float vy, float vz, float angleFactor)
    {
        var zone = Solid("Wind");
        var wind = zone.AddComponent<AddForceCollision>();
        wind.forceInfo.Add(new ForceInfo { forceValue = 600f, direction = ForceDirection.up });
        wind.maxDistance = 10f;
        wind.distanceFrom = zone.transform;
        wind.forceEffect = Prefab("Gust");
        wind.affectOnCannonPercentage = 0.25f;
        // The bullet sits distance along x, moving at ten times the given direction; the cannon
        // sits distance along z and is at rest.
        var bullet = Body("Bullet", new Vector3(distance, 0f, 0f), new Vector3(vx, vy, vz) * 10f);
        var cannon = Body("Cannon", new Vector3(0f, 0f, distance), Vector3.zero, "Player");
        // One frame first sets Time.deltaTime and the velocity to compare against.
        Host.RunFrames(1);
        var velocity = bullet.GetComponent<Rigidbody>().velocity;

        Host.Trigger(zone, bullet);
        // The cannon gets the push through OnTriggerStay and is expected to take a quarter of it.
        Host.Trigger(zone, cannon, "OnTriggerStay");
        // For distance 4 and a velocity at 90° to up: 600 × (1 − 4/10) × dt × 1 = 360 × dt; at
        // distance 10 the push is zero.
        var push = Vector3.up * (600f * (1f - distance / 10f) * Time.deltaTime * angleFactor);
        Near(push, bullet.GetComponent<Rigidbody>().velocity - velocity);
        Near(push * 0.25f, cannon.GetComponent<Rigidbody>().velocity);
        // The gust effect is spawned as a child of the bullet.
        Assert.Equal("Gust(Clone)", Child(bullet, 0).name);
    }

    [Fact]
    public void CatapultLoadsAStoneAndLaunchesIt()
    {
        Obj("GameController");
        var arm = Obj("Arm", V(0, 2, 50));
        var load = Obj("Bucket", V(0, 3, 49), arm).AddComponent<CatapultStoneAction1>();
        load.bulletPrefab = Prefab("Stone");
        load.bulletPrefab.AddComponent<Rigidbody>();
        var launch = arm.AddComponent<CatapultStoneAction2>();
        launch.action1 = load;
        launch.stonePosition = Obj("Aim", V(0, 3, 49), arm).transform;
        // The aim is turned 180° about y, so the launch goes toward −z.
        launch.stonePosition.rotation = Quaternion.Euler(0f, 180f, 0f);
        // With min and max both 40 the launch power is fixed, which makes the expected velocity
        // exact.
        launch.powerMin = launch.powerMax = 40f;
        Host.RunFrames(1);

        // Loading spawns a stone from the prefab, parented to the arm at the bucket's position.
        load.Run();
        var stone = load.bullet;
        Host.RunFrames(1);
        Assert.Same(arm.transform, stone.transform.parent);
        Near(V(0, 3, 49), stone.transform.position);

        // Launching unparents the stone and sets its velocity.
        launch.Run();
        Assert.Null(stone.transform.parent);
        Near(V(0, 20, -40), stone.GetComponent<Rigidbody>().velocity);
        Host.RunSeconds(1f);
        // After 1 s: z = 49 − 40 = 9, and y = 3 + 20 − 9.81/2 ≈ 18.1 under the default gravity.
        Near(V(0, 18, 9), stone.transform.position, 0.5f);
        // The stone is gone by 15 s after launch.
        Host.RunSeconds(14f);
        Assert.True(stone == null);
    }

    [Theory]
    [InlineData("Water")]
    [InlineData("terrain")]
    public void FireballInWaterIsGoneAtOnceOnTheGroundItScorchesAndBurnsOut(string surfaceTag)
    {
        var ball = Body("Fireball", V(0, 1, 0), V(0, -10, 10), null);
        var fire = ball.AddComponent<FireballController>();
        fire.destroyEffect = Prefab("Smoke");
        fire.waterEffect = Prefab("Splash");
        // Min and max both 2 s fix the burn-out delay after a collision on the ground.
        fire.DestroyAfterCollMin = fire.DestroyAfterCollMax = 2f;
        ball.AddComponent<CollisionSplatController>().splatter = Prefab("Scorch");
        var surface = Solid("Surface", tag: surfaceTag);
        Host.RunSeconds(0.3f);

        Host.Collide(ball, surface, V(0, 0, 3), Vector3.up, V(0, 10, -10));
        Host.RunFrames(1);
        // On water the ball is destroyed in the same frame with a splash and leaves no scorch; on
        // the ground it stays, scorches the surface, and after 2 s is gone with smoke left behind.
        bool water = surfaceTag == "Water";
        Assert.Equal(water, ball == null);
        Assert.Equal(water, GameObject.Find("Splash(Clone)") != null);
        Assert.Equal(water ? 0 : 1, surface.transform.childCount);
        Host.RunSeconds(2f);
        Assert.True(ball == null);
        Assert.Equal(!water, GameObject.Find("Smoke(Clone)") != null);
    }

    [Fact]
    public void TreeCatchesFire()
    {
        Obj("GameController");
        var tree = Solid("Tree", tag: "Tree");
        var leaves = tree.AddComponent<Renderer>();
        // The tree starts with a shared "Leaves" material, so the swap to "Burnt" shows up on its
        // material.
        leaves.sharedMaterial = new Material() { name = "Leaves" };
        var action = Obj("FireTree").AddComponent<FireballTreeCollisionAction>();
        action.effectPrefab = Prefab("Flames");
        action.treeMaterial = new Material() { name = "Burnt" };
        action.tree = tree;
        Host.RunFrames(1);

        // Running the action spawns flames under the tree and swaps its material; the flames are
        // expected gone after 15.1 s.
        action.Run();
        Assert.Equal("Flames(Clone)", Child(tree, 0).name);
        Assert.Equal("Burnt", leaves.material.name);
        Host.RunSeconds(15.1f);
        Assert.Equal(0, tree.transform.childCount);
    }

    [Theory]
    [InlineData(PlayerMode.Single, false, true, 1)]
    [InlineData(PlayerMode.LocalMultiplayer, false, true, 0)]
    [InlineData(PlayerMode.Single, true, true, 0)]
    [InlineData(PlayerMode.Single, false, false, 0)]
    public void CoinPickupSavesACoinOnlyForALocalSinglePlayer(PlayerMode mode, bool online, bool owned, int coins)
    {
        // Only a single player who is not online and owns the bullet gets a coin; in every case
        // the coin's spot is destroyed and the sparkle is spawned.
        GameSettings.playerMode = mode;
        var spot = Obj("CoinSpot");
        var coin = Solid("Coin", parent: spot).AddComponent<CollectItem>();
        coin.collectParticleSystem = Prefab("Sparkle");
        var player = Obj("Player", tag: "Player").AddComponent<CannonPlayerState>();
        player.isOnlinePlayer = online;
        var bullet = Body("Bullet", Vector3.zero, Vector3.forward);
        bullet.AddComponent<AssociatedPlayerState>().playerState = owned ? player : null;

        Host.Trigger(coin.gameObject, bullet);
        Host.RunFrames(1);
        Assert.True(spot == null);
        Assert.NotNull(GameObject.Find("Sparkle(Clone)"));
        Restart();
        Assert.Equal(coins, GameSettings.preferences.coins);
    }

    [Fact]
    public void AttachToObjectRidesOnTaggedObjectsAndTellsThePlayerState()
    {
        var player = Obj("Player").AddComponent<CannonPlayerState>();
        var bullet = Body("Bullet", V(0, 1, 0), Vector3.zero);
        bullet.AddComponent<AttachToObject>().lookForTag.Add("Platform");
        bullet.AddComponent<AssociatedPlayerState>().playerState = player;
        var raft = Solid("Raft", tag: "Platform");
        var deck = Obj("Deck", Vector3.up, raft);
        // The raft has an AttachToObjectLocation, so a bullet that hits it goes under the deck;
        // the log has none, so the bullet goes under the log itself.
        raft.AddComponent<AttachToObjectLocation>().parent = deck.transform;
        var log = Solid("Log", tag: "Platform");

        Host.Collide(bullet, raft, Vector3.zero, Vector3.up, Vector3.up);
        Assert.True(bullet.transform.parent == deck.transform && player.MoveToParent == deck.transform);
        Host.Collide(bullet, log, Vector3.zero, Vector3.up, Vector3.up);
        Assert.True(bullet.transform.parent == log.transform && player.MoveToParent == log.transform);
        // A second hit on the same log leaves the bullet and the player state unchanged.
        Host.Collide(bullet, log, Vector3.zero, Vector3.up, Vector3.up);
        Assert.True(bullet.transform.parent == log.transform && player.MoveToParent == log.transform);
        // The ground's "terrain" tag is not in lookForTag, so touching it detaches the bullet and
        // clears MoveToParent.
        Host.Collide(bullet, Solid("Ground", tag: "terrain"), Vector3.zero, Vector3.up, Vector3.up);
        Assert.True(bullet.transform.parent == null && player.MoveToParent == null);
    }

    /// <summary>
    /// Makes a NavMeshAgentController with one camera point, and adds a FollowBulletAction on the
    /// zone that controls it for colliders with the tag.
    /// </summary>
    private static NavMeshAgentController Chaser(GameObject zone, string tag)
    {
        var go = Obj(tag + "Chaser");
        go.AddComponent<NavMeshAgent>();
        var chaser = go.AddComponent<NavMeshAgentController>();
        chaser.CameraPositions.Add(Obj("Camera", V(0, 2, -2), go).transform);
        Run<FollowBulletAction>(zone, tag).controlObject = go;
        return chaser;
    }

    [Fact]
    public void TriggerActionsRunAndStopTheActionsOfTheEnteringTag()
    {
        Obj("GameController");
        var shot = Body("Bullet", V(0, 0, 10), Vector3.zero).AddComponent<FireController>();
        // The shot is kinematic so that it stays at z 10 while the chaser runs to it.
        shot.GetRigidBody().isKinematic = true;
        var zone = Solid("Zone");
        // Only the dog's "BULLET" entry is expected to run for the Bullet-tagged shot, and the
        // Player entry is not.
        var dog = Chaser(zone, "BULLET");
        var cat = Chaser(zone, "Player");
        Host.RunFrames(1);

        Host.Trigger(zone, shot.gameObject);
        Host.RunSeconds(1f);
        Assert.True(dog.target == shot.transform && cat.target == null);
        Assert.InRange(dog.transform.position.z, 3.3f, 3.6f);
        // The chaser's camera point becomes the shot's follow position while the chase lasts.
        Assert.Same(dog.CameraPositions[0], shot.CapturedFollowPosition);

        Host.Trigger(zone, shot.gameObject, "OnTriggerExit");
        Host.RunSeconds(1f);
        Assert.Null(dog.target);
        // After the exit the dog's target is cleared, it stays where it stopped and the shot loses
        // its follow position.
        Assert.InRange(dog.transform.position.z, 3.3f, 3.6f);
        Assert.Null(shot.CapturedFollowPosition);
    }

    [Fact]
    public void ChaserRunsAfterThePlayerWithNoShotInTheScene()
    {
        Obj("GameController");
        var zone = Solid("Zone");
        var cat = Chaser(zone, "Player");
        var cannon = Solid("Cannon", V(0, 0, 10), "Player");
        Host.RunFrames(1);

        Host.Trigger(zone, cannon);
        Host.RunSeconds(1f);
        Assert.Same(cannon.transform, cat.target);
        Assert.InRange(cat.transform.position.z, 3.4f, 3.6f);
    }

    private static int Splat(CollisionSplatController splats, GameObject other, float speed)
    {
        // Builds a collision with one contact facing up and a relative speed along z, calls splat
        // on it, and returns how many splats the other object now holds.
        var contact = new ContactPoint { normal = Vector3.up, thisCollider = splats.GetComponent<Collider>(), otherCollider = other.GetComponent<Collider>() };
        splats.splat(new Collision { contacts = new[] { contact }, relativeVelocity = V(0, 0, speed) }, contact);
        return other.transform.childCount;
    }

    [Fact]
    public void SplatsAtMostEveryFifthOfASecondScaledByImpactSpeed()
    {
        var splats = Body("Meat", V(0, 50, 0), Vector3.forward * 5f).AddComponent<CollisionSplatController>();
        splats.splatter = Prefab("Splat");
        var wall = Solid("Wall");
        Host.RunSeconds(0.1f);
        // At 0.1 s the first splat is refused.
        Assert.Equal(0, Splat(splats, wall, 60f));
        Host.RunSeconds(0.15f);
        // The flagpole gets no splat, and the wall still gets one straight after it, so the
        // refused call did not use up the interval.
        Assert.Equal(0, Splat(splats, Solid("Flagpole"), 60f));
        Assert.Equal(1, Splat(splats, wall, 60f));
        // At speed 60 the splat is scaled to 2; a repeat at once is refused.
        Assert.Equal(2f, Child(wall, 0).localScale.x, 4);
        Assert.Equal(1, Splat(splats, wall, 60f));
        Host.RunSeconds(0.1f);
        Assert.Equal(1, Splat(splats, wall, 6f));
        Host.RunSeconds(0.15f);
        // Another splat is refused 0.1 s later and allowed at 0.25 s; at speed 6 it is scaled to
        // 0.4.
        Assert.Equal(2, Splat(splats, wall, 6f));
        Assert.Equal(0.4f, Child(wall, 1).localScale.x, 4);
    }
}
