using System.Collections.Generic;
using System.Linq;
using MalbersAnimations;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class J16HazardTests : GameTest
{
    private static GameObject Obj(string name, Vector3 position = default(Vector3), GameObject parent = null, string tag = null, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        go.transform.position = position;
        if (tag != null)
        {
            go.tag = tag;
        }
        return go;
    }

    // A prefab: active under an inactive root, so it never wakes and its copies start active.
    private static GameObject Prefab(string name)
    {
        return Obj(name, parent: Obj(name + "Prefab", active: false));
    }

    private static GameObject Body(string name, Vector3 position, Vector3 velocity, string tag = "Bullet")
    {
        var go = Solid(name, position, tag);
        go.AddComponent<Rigidbody>().velocity = velocity;
        return go;
    }

    private static GameObject Solid(string name, Vector3 position = default(Vector3), string tag = null, GameObject parent = null)
    {
        var go = Obj(name, position, parent, tag);
        go.AddComponent<CapsuleCollider>();
        return go;
    }

    // The Course scene with a bullet of its free kind fired from position along +z.
    private static FireController CourseShot(Vector3 position, float power)
    {
        CourseScene.Register();
        Host.LoadFirstScene("Course");
        Host.RunFrames(2);
        var shot = Object.Instantiate(GameController.Instance.bulletPrefabs[0].gameObject).GetComponent<FireController>();
        shot.transform.position = position;
        shot.MaxCapturedTimeSeconds = 10f;
        shot.Fire(power, 0f);
        return shot;
    }

    private static void Tap()
    {
        Host.SetTouches(new Touch { fingerId = 1, phase = TouchPhase.Began }, new Touch { fingerId = 1, phase = TouchPhase.Ended });
        Host.RunFrames(1);
        Host.SetTouches();
    }

    [Fact]
    public void BirdCatchesTheBulletCarriesItAndLetsGoWhenTheTimeIsUp()
    {
        var shot = CourseShot(new Vector3(0f, 20f, 0f), 0.3f);
        var birdObject = Obj("Bird", new Vector3(0f, 22f, 30f), active: false);
        birdObject.AddComponent<CapsuleCollider>();
        var bird = birdObject.AddComponent<BirdObstacle>();
        bird.flightPath = birdObject.AddComponent<CameraPathAnimator>();
        bird.carryPosition = Obj("Carry", new Vector3(0f, 21f, 30f), birdObject).transform;
        bird.FollowPosition = Obj("Follow", new Vector3(0f, 24f, 26f), birdObject).transform;
        var captureSound = bird.FollowPosition.gameObject.AddComponent<AudioSource>();
        birdObject.SetActive(true);
        Host.RunFrames(10);

        Host.Trigger(birdObject, shot.gameObject);
        var body = shot.GetRigidBody();
        for (int i = 0; i < 60 && !bird.carryBullet; i++)
        {
            Host.RunFrames(1);
        }
        var slider = UIInputController.Instance.CaptureSlider;
        Assert.True(bird.carryBullet);
        Assert.False(bird.flightPath.isPlaying);
        Assert.True(shot.IsCaptured && shot.CapturedFollowPosition == bird.FollowPosition && captureSound.isPlaying);
        Assert.True(body.isKinematic && body.velocity == Vector3.zero);

        Host.RunSeconds(1f);
        Assert.True(Vector3.Distance(body.transform.position, bird.carryPosition.position) < 1e-3f);
        Assert.True(slider.gameObject.activeSelf);
        Assert.Equal(10f, slider.maxValue);
        Assert.InRange(slider.value, 8.9f, 9.0f);
        Assert.Equal("9", UIInputController.Instance.CaptureTimer.text);

        Tap();
        Assert.InRange(slider.value, 4.85f, 5.0f);
        Tap();
        Assert.InRange(slider.value, 0.8f, 1.0f);
        Assert.True(shot.IsCaptured);

        Host.RunSeconds(1f);
        Assert.False(shot.IsCaptured);
        Assert.Null(shot.CapturedFollowPosition);
        Assert.False(body.isKinematic);
        Assert.Equal(20f, body.velocity.z, 3);
        Assert.False(slider.gameObject.activeSelf);
        Assert.False(captureSound.isPlaying);
    }

    [Fact]
    public void FoxAttacksCarriesTheBulletToADropoffAndDropsItOnItsTimer()
    {
        var shot = CourseShot(new Vector3(0f, 0.5f, 0f), 0f);
        var root = Obj("Fox", new Vector3(0f, 0f, 3f), active: false);
        var animal = root.AddComponent<Animal>();
        root.AddComponent<AnimalAIControl>();
        root.AddComponent<NavMeshAgent>();
        var fox = root.AddComponent<FoxObstacleController>();
        fox.carryPosition = Obj("Mouth", new Vector3(0f, 0.5f, 3.5f), root).transform;
        fox.followPosition = Obj("Follow", new Vector3(0f, 3f, 0f), root).transform;
        fox.ramdomDropoffs = new List<Transform> { Obj("Den1", new Vector3(4f, 0f, 3f)).transform, Obj("Den2", new Vector3(-4f, 0f, 3f)).transform };
        var zone = Obj("AttackZone", new Vector3(0f, 0f, 3f));
        var attack = zone.AddComponent<AnimalAttackBulletAction>();
        attack.controlObject = fox;
        zone.AddComponent<TriggerActions>().CollisionActions.Add(new CollisionAction { action = attack, tag = "bullet" });
        root.SetActive(true);
        Host.RunFrames(2);

        Host.Trigger(zone, shot.gameObject);
        var body = shot.GetRigidBody();
        Assert.True(fox.hasBullet && shot.IsCaptured && shot.CapturedFollowPosition == fox.followPosition);
        Assert.True(animal.Speed3 && animal.Loops == 2);
        var firstDropoff = fox.target;
        Assert.True(fox.ramdomDropoffs.Contains(firstDropoff));
        Assert.True(body.isKinematic);

        Host.RunSeconds(3f);
        var slider = UIInputController.Instance.CaptureSlider;
        Assert.True(slider.gameObject.activeSelf);
        Assert.NotEqual(0f, root.transform.position.x);
        Assert.NotSame(firstDropoff, fox.target);
        Assert.True(Vector3.Distance(fox.carryPosition.position, body.transform.position) < 0.1f);
        Assert.True(shot.IsCaptured);

        Host.RunSeconds(7.1f);
        Assert.False(shot.IsCaptured || body.isKinematic);
        Assert.Null(fox.target);
        Assert.False(slider.gameObject.activeSelf);
        Host.RunSeconds(4f);
        Assert.True(shot == null);
        Assert.False(fox.hasBullet);
    }

    [Theory]
    [InlineData(0f, 0f, 0f, 1f, 1f)]
    [InlineData(4f, 0f, 0f, 1f, 1f)]
    [InlineData(10f, 0f, 0f, 1f, 1f)]
    [InlineData(0f, 0f, 1f, 0f, 0f)]
    [InlineData(0f, 0f, 1f, 1f, 0.5f)]
    [InlineData(0f, 0f, -1f, 0f, 2f)]
    public void ForceZonePushesByDistanceAndAngleToTheBulletAndAQuarterOnTheCannon(float distance, float vx, float vy, float vz, float angleFactor)
    {
        var zone = Solid("Wind");
        var wind = zone.AddComponent<AddForceCollision>();
        wind.forceInfo.Add(new ForceInfo { forceValue = 600f, direction = ForceDirection.up });
        wind.maxDistance = 10f;
        wind.distanceFrom = zone.transform;
        wind.forceEffect = Prefab("Gust");
        wind.affectOnCannonPercentage = 0.25f;
        var velocity = new Vector3(vx, vy, vz) * 10f;
        var bullet = Body("Bullet", new Vector3(distance, 0f, 0f), velocity);
        var cannon = Body("Cannon", new Vector3(0f, 0f, distance), Vector3.zero, "Player");
        Host.RunFrames(1);
        velocity = bullet.GetComponent<Rigidbody>().velocity;

        Host.Trigger(zone, bullet);
        Host.Trigger(zone, cannon, "OnTriggerStay");
        var push = 600f * (1f - distance / 10f) * Time.deltaTime * angleFactor;
        AssertNear(Vector3.up * push, bullet.GetComponent<Rigidbody>().velocity - velocity);
        AssertNear(Vector3.up * push * 0.25f, cannon.GetComponent<Rigidbody>().velocity);
        Assert.Equal("Gust(Clone)", Child(bullet, 0).name);
    }

    private static Transform Child(GameObject parent, int index)
    {
        return parent.transform.Cast<Transform>().ElementAt(index);
    }

    private static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " vs " + actual);
    }

    [Fact]
    public void CatapultLoadsAStoneAndLaunchesIt()
    {
        Obj("GameController");
        var arm = Obj("Arm", new Vector3(0f, 2f, 50f));
        var load = Obj("Bucket", new Vector3(0f, 3f, 49f), arm).AddComponent<CatapultStoneAction1>();
        load.bulletPrefab = Prefab("Stone");
        load.bulletPrefab.AddComponent<Rigidbody>();
        var launch = arm.AddComponent<CatapultStoneAction2>();
        launch.action1 = load;
        launch.stonePosition = Obj("Aim", new Vector3(0f, 3f, 49f), arm).transform;
        launch.stonePosition.rotation = Quaternion.Euler(0f, 180f, 0f);
        launch.powerMin = launch.powerMax = 40f;
        launch.activateParticleSystem = Prefab("Dust");
        Host.RunFrames(1);

        load.Run();
        var stone = load.bullet;
        Host.RunSeconds(1f);
        Assert.Same(arm.transform, stone.transform.parent);
        AssertNear(new Vector3(0f, 3f, 49f), stone.transform.position);

        launch.Run();
        Assert.Null(stone.transform.parent);
        AssertNear(new Vector3(0f, 20f, -40f), stone.GetComponent<Rigidbody>().velocity);
        Assert.Equal("Dust(Clone)", Child(stone, 0).name);
        Host.RunSeconds(1f);
        Assert.InRange(stone.transform.position.z, 8.5f, 9.5f);
        Assert.InRange(stone.transform.position.y, 17.5f, 18.5f);
        Host.RunSeconds(13.1f);
        Assert.True(stone == null);
    }

    [Theory]
    [InlineData("Water")]
    [InlineData("terrain")]
    public void FireballInWaterIsGoneAtOnceOnTheGroundItScorchesAndBurnsOut(string surfaceTag)
    {
        var ball = Body("Fireball", new Vector3(0f, 1f, 0f), new Vector3(0f, -10f, 10f), null);
        var fire = ball.AddComponent<FireballController>();
        fire.destroyEffect = Prefab("Smoke");
        fire.waterEffect = Prefab("Splash");
        fire.DestroyAfterCollMin = fire.DestroyAfterCollMax = 2f;
        ball.AddComponent<CollisionSplatController>().splatter = Prefab("Scorch");
        var surface = Solid("Surface", tag: surfaceTag);
        Host.RunSeconds(0.3f);

        Host.Collide(ball, surface, new Vector3(0f, 0f, 3f), Vector3.up, new Vector3(0f, 10f, -10f));
        Host.RunFrames(1);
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
        leaves.sharedMaterial = new Material() { name = "Leaves" };
        var action = Obj("FireTree").AddComponent<FireballTreeCollisionAction>();
        action.effectPrefab = Prefab("Flames");
        action.treeMaterial = new Material() { name = "Burnt" };
        action.tree = tree;
        Host.RunFrames(1);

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
        var bullet = Body("Bullet", new Vector3(0f, 1f, 0f), Vector3.zero);
        bullet.AddComponent<AttachToObject>().lookForTag.Add("Platform");
        bullet.AddComponent<AssociatedPlayerState>().playerState = player;
        var raft = Solid("Raft", tag: "Platform");
        var deck = Obj("Deck", Vector3.up, raft);
        raft.AddComponent<AttachToObjectLocation>().parent = deck.transform;
        var log = Solid("Log", tag: "Platform");
        var ground = Solid("Ground", tag: "terrain");

        Host.Collide(bullet, raft, Vector3.zero, Vector3.up, Vector3.up);
        Assert.Same(deck.transform, bullet.transform.parent);
        Assert.Same(deck.transform, player.MoveToParent);
        Host.Collide(bullet, log, Vector3.zero, Vector3.up, Vector3.up);
        Assert.Same(log.transform, bullet.transform.parent);
        Assert.Same(log.transform, player.MoveToParent);
        Host.Collide(bullet, ground, Vector3.zero, Vector3.up, Vector3.up);
        Assert.Null(bullet.transform.parent);
        Assert.Null(player.MoveToParent);
    }

    private static NavMeshAgentController Chaser(string name)
    {
        var go = Obj(name, active: false);
        go.AddComponent<NavMeshAgent>();
        var chaser = go.AddComponent<NavMeshAgentController>();
        chaser.CameraPositions.Add(Obj(name + "Camera", new Vector3(0f, 2f, -2f), go).transform);
        go.SetActive(true);
        return chaser;
    }

    [Fact]
    public void TriggerActionsRunAndStopTheActionsOfTheEnteringTag()
    {
        Obj("GameController");
        var shot = Body("Bullet", new Vector3(0f, 0f, 10f), Vector3.zero).AddComponent<FireController>();
        shot.GetRigidBody().isKinematic = true;
        var dog = Chaser("Dog");
        var cat = Chaser("Cat");
        var zone = Solid("Zone");
        var chaseBullet = zone.AddComponent<FollowBulletAction>();
        chaseBullet.controlObject = dog.gameObject;
        var chasePlayer = zone.AddComponent<FollowBulletAction>();
        chasePlayer.controlObject = cat.gameObject;
        zone.AddComponent<TriggerActions>().CollisionActions.AddRange(new[] { new CollisionAction { action = chaseBullet, tag = "BULLET" }, new CollisionAction { action = chasePlayer, tag = "Player" } });
        Host.RunFrames(1);

        Host.Trigger(zone, shot.gameObject);
        Host.RunSeconds(1f);
        Assert.Same(shot.transform, dog.target);
        Assert.Null(cat.target);
        Assert.InRange(dog.transform.position.z, 3.3f, 3.6f);
        Assert.Equal(Vector3.zero, cat.transform.position);
        Assert.Same(dog.CameraPositions[0], shot.CapturedFollowPosition);

        Host.Trigger(zone, shot.gameObject, "OnTriggerExit");
        Host.RunSeconds(1f);
        Assert.Null(dog.target);
        Assert.InRange(dog.transform.position.z, 3.3f, 3.6f);
        Assert.Null(shot.CapturedFollowPosition);
    }

    private static int Splat(CollisionSplatController splats, GameObject other, float speed)
    {
        var contact = new ContactPoint { point = other.transform.position, normal = Vector3.up, thisCollider = splats.GetComponent<Collider>(), otherCollider = other.GetComponent<Collider>() };
        splats.splat(new Collision { contacts = new[] { contact }, relativeVelocity = new Vector3(0f, 0f, speed) }, contact);
        return other.transform.childCount;
    }

    [Fact]
    public void SplatsAtMostEveryFifthOfASecondScaledByImpactSpeed()
    {
        var ball = Body("Meat", new Vector3(0f, 50f, 0f), Vector3.forward * 5f);
        var splats = ball.AddComponent<CollisionSplatController>();
        splats.splatter = Prefab("Splat");
        var wall = Solid("Wall");
        var pole = Solid("Flagpole");
        Host.RunSeconds(0.1f);
        Assert.Equal(0, Splat(splats, wall, 60f));
        Host.RunSeconds(0.15f);
        Assert.Equal(0, Splat(splats, pole, 60f));
        Assert.Equal(1, Splat(splats, wall, 60f));
        Assert.Equal(2f, Child(wall, 0).localScale.x, 4);
        Assert.Equal(1, Splat(splats, wall, 60f));
        Host.RunSeconds(0.1f);
        Assert.Equal(1, Splat(splats, wall, 6f));
        Host.RunSeconds(0.15f);
        Assert.Equal(2, Splat(splats, wall, 6f));
        Assert.Equal(0.4f, Child(wall, 1).localScale.x, 4);
        Host.RunSeconds(6f);
        Assert.Equal(0, wall.transform.childCount);
    }
}
