using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the Course scene as its scene file would: "GameController" with its prefabs (player
/// cannon, bullets "Meat" id 1 free and "Bomb" id 2 paid, skins), the controls under "Canvas"
/// (UIInputController, gauge with the power and accuracy meters, stroke text, player info,
/// loose-cannon panel, capture slider), the shot camera, the aim marker, the music and the flat
/// "Ground". Each hole prefab holds its tee, pin (with the "Hole" collider), green indicator,
/// intro camera, water ("Water" with a "Respawn" point) and out of bounds. The player prefab's
/// camera (tag MainCamera, MainCameraController) rides on the cart, as CannonCollisonController
/// expects. Prefabs sit active under the inactive "Prefabs" root, so they never wake and their
/// copies start active.
/// </summary>
public static class CourseScene
{
    public static void Register()
    {
        Host.RegisterScene("Course", () => Build());
    }

    public static GameController Build()
    {
        var prefabs = Root("Prefabs");
        var ground = Root("Ground");
        ground.tag = "terrain";
        ground.AddComponent<MeshCollider>();

        // With no holes handed over (a test going straight to the course), they are made here.
        if (GameSettings.currentHolePrefabs.Count == 0)
        {
            GameSettings.currentHolePrefabs = Holes(3);
        }

        var canvas = Root("Canvas");
        var ui = canvas.AddComponent<UIInputController>();
        var controls = Child(canvas, "Controls", Vector3.zero);
        var gauge = Child(controls, "Gauge", Vector3.zero);
        gauge.AddComponent<GuageController>().HelpTutorialHand = Child(gauge, "HelpTutorialHand", Vector3.zero, false);
        var powerMeter = Child(gauge, "PowerMeter", Vector3.zero);
        powerMeter.AddComponent<PowerControl>();
        powerMeter.AddComponent<CannonPower>();
        var accuracyMeter = Child(gauge, "AccuracyMeter", Vector3.zero);
        var accuracy = accuracyMeter.AddComponent<AccuracyControl>();
        accuracy.powerControl = accuracyMeter.AddComponent<PowerControl>();
        accuracy.helpLabels = Child(accuracyMeter, "HelpLabels", Vector3.zero, false);
        var arc = Child(gauge, "AccuracyArc", Vector3.zero);
        var arcPointer = Child(arc, "Arc", Vector3.zero);
        arc.AddComponent<AccuracyArc>().rotateObject = arcPointer;
        ui.changeMeatButton = Child(controls, "ChangeMeatButton", Vector3.zero);
        var zoomButton = Child(controls, "ZoomButton", Vector3.zero, false);
        var strokes = Child(controls, "Stroke", Vector3.zero);
        var textController = strokes.AddComponent<TextController>();
        textController.strokeText = strokes.AddComponent<Text>();
        var info = Child(controls, "PlayerInfo", Vector3.zero);
        info.AddComponent<PlayerInfo>().yardsText = info.AddComponent<Text>();
        ui.touchToContinueText = Child(canvas, "TouchToContinue", Vector3.zero, false);
        var slider = Child(canvas, "CaptureSlider", Vector3.zero, false).AddComponent<Slider>();
        var fill = Child(slider.gameObject, "Fill", Vector3.zero);
        slider.fillRect = fill.AddComponent<RectTransform>();
        fill.AddComponent<Image>();
        ui.CaptureSlider = slider;
        ui.CaptureTimer = Child(canvas, "CaptureTimer", Vector3.zero).AddComponent<Text>();
        var loosePanel = Child(canvas, "LooseCannonPanel", Vector3.zero, false);

        var shotCamera = Root("ShotCamera");
        shotCamera.AddComponent<Camera>();
        var resumeShot = shotCamera.AddComponent<CameraResumeShot>();

        var music = Root("Music");
        music.AddComponent<AudioSource>();
        music.AddComponent<GameMusicController>().HoleCompleteAudioPrefab = Child(prefabs, "HoleCompleteAudio", Vector3.zero);
        var aimMarker = Root("AimMarker");
        aimMarker.AddComponent<FollowEstimatedTarget>();

        var holder = Root("GameController");
        var game = holder.AddComponent<GameController>();
        game.clickSound = holder.AddComponent<AudioSource>();
        game.playerPrefab = Player(prefabs, ground, zoomButton);
        game.bulletPrefabs = new List<BulletData>() { Bullet(prefabs, ground, "Meat", 1, true), Bullet(prefabs, ground, "Bomb", 2, false) };
        game.barrelMaterials = new[] { "Classic", "Gold" }.Select(name =>
        {
            var skin = Child(prefabs, name, Vector3.zero).AddComponent<CannonSkinData>();
            skin.CannonBarrelMaterial = new Material() { name = name + " Barrel" };
            skin.CannonWheelMaterial = new Material() { name = name + " Wheel" };
            skin.IAPId = name;
            return skin;
        }).ToList();
        game.CannonWaterEffect = Child(prefabs, "CannonWaterEffect", Vector3.zero);
        game.ControlsContainer = controls;
        game.looseCannonPanel = loosePanel;
        game.looseCannonYardCalculation = Child(loosePanel, "Yards", Vector3.zero).AddComponent<Text>();
        game.textController = textController;
        game.resumeShotCamera = resumeShot;
        // In tutorial mode the scene holds the tutorial's controller and its panel (an Image).
        if (GameSettings.isTutorialMode)
        {
            holder.AddComponent<TutorialController>();
            var panel = Child(canvas, "TutorialPanel", Vector3.zero);
            panel.AddComponent<Image>();
            panel.AddComponent<TutorialPanelController>();
        }

        new[] { ground, canvas, music, aimMarker, holder }.ToList().ForEach(x => x.SetActive(true));
        return game;
    }

    /// <summary>
    /// Hole prefabs "Hole1".."HoleN" (par 4 each), made as assets as a tour scene's would be.
    /// </summary>
    public static List<HoleInfo> Holes(int count)
    {
        var holePrefabs = Root("HolePrefabs");
        Host.MakeAsset(holePrefabs);
        return Enumerable.Range(1, count).Select(n => Hole(holePrefabs, n)).ToList();
    }

    /// <summary>
    /// The player's three presses of the power button, the meters running powerFrames and
    /// accuracyFrames frames (60 a sweep); returns the current player's bullet.
    /// </summary>
    public static GameObject Shoot(int powerFrames = 30, int accuracyFrames = 30)
    {
        var ui = UIInputController.Instance;
        ui.OnPowerButtonClick();
        Host.RunFrames(powerFrames);
        ui.OnPowerButtonClick();
        Host.RunFrames(accuracyFrames);
        ui.OnPowerButtonClick();
        return GameController.Instance.GetCannonPlayerState().GetCannonFireController().GetBullet();
    }

    /// <summary>
    /// A shot that lands at point and lies there until it is over (2 s at rest).
    /// </summary>
    public static void PlayShot(Vector3 point)
    {
        var bullet = Shoot();
        Host.RunFrames(10);
        Land(bullet, point);
        Host.RunSeconds(2.1f);
    }

    /// <summary>
    /// The player's cannon touches the placed hole's cup ("Hole" collider).
    /// </summary>
    public static void HoleOut(GameObject player)
    {
        var cup = GameObject.FindGameObjectsWithTag("Hole")[0];
        Host.Collide(player, cup, cup.transform.position, Vector3.up, Vector3.zero);
    }

    /// <summary>
    /// Plays the physics engine for a landing: the bullet's body comes to a stop at point and gets
    /// OnCollisionEnter with surface (default "Ground").
    /// </summary>
    public static void Land(GameObject bullet, Vector3 point, GameObject surface = null)
    {
        var body = bullet.GetComponent<FireController>().GetRigidBody();
        body.transform.position = point;
        body.velocity = Vector3.zero;
        body.isKinematic = true;
        Host.Collide(body.gameObject, surface != null ? surface : GameObject.Find("Ground"), point, Vector3.up, Vector3.zero);
    }

    private static HoleInfo Hole(GameObject prefabs, int number)
    {
        var hole = Child(prefabs, "Hole" + number, Vector3.zero);
        var info = hole.AddComponent<HoleInfo>();
        info.par = 4;
        var controller = hole.AddComponent<HoleController>();
        controller.tee = Child(hole, "Tee", Vector3.zero).transform;
        var pin = Child(hole, "Pin", new Vector3(0f, 0f, 100f));
        controller.pin = pin.transform;
        var cup = Child(pin, "Hole", Vector3.zero);
        cup.tag = "Hole";
        cup.AddComponent<CapsuleCollider>();
        controller.greenIndicator = Child(hole, "GreenIndicator", new Vector3(0f, 0f, 100f), false);
        var intro = Child(hole, "IntroCamera", new Vector3(0f, 30f, 50f));
        intro.AddComponent<Camera>();
        intro.AddComponent<StartHoleCamera>();
        var water = Child(hole, "Water", new Vector3(40f, 0f, 50f));
        water.tag = "Water";
        water.AddComponent<MeshCollider>();
        water.AddComponent<WaterData>();
        Child(water, "Respawn", new Vector3(0f, 0f, -10f)).tag = "Respawn";
        var outOfBounds = Child(hole, "OutOfBounds", new Vector3(0f, 0f, -50f));
        outOfBounds.tag = "OutOfBounds";
        outOfBounds.AddComponent<MeshCollider>();
        return info;
    }

    private static GameObject Player(GameObject prefabs, GameObject ground, GameObject zoomButton)
    {
        var player = Child(prefabs, "Player", Vector3.zero);
        player.tag = "Player";
        player.AddComponent<Rigidbody>();
        player.AddComponent<CapsuleCollider>();
        player.AddComponent<CannonPlayerState>();
        var fire = player.AddComponent<CannonFireController>();
        player.AddComponent<CannonCollisonController>();
        var materials = player.AddComponent<CannonMaterialController>();
        player.AddComponent<GroundContact>().ground = ground;
        var cannon = Child(player, "Cannon", new Vector3(0f, 0.5f, 0f));
        cannon.AddComponent<InputController>();
        cannon.AddComponent<CannonRotationMonitor>();
        var barrel = Child(cannon, "CannonBarrel", new Vector3(0f, 0.5f, 0f));
        barrel.AddComponent<CapsuleCollider>();
        materials.barrelRenderers.Add(barrel.AddComponent<Renderer>());
        materials.wheelRenderers.Add(Child(player, "Wheels", Vector3.zero).AddComponent<Renderer>());
        var firePoint = Child(barrel, "FirePoint", new Vector3(0f, 0f, 1f));
        firePoint.transform.localRotation = Quaternion.Euler(-45f, 0f, 0f);
        fire.firePoint = firePoint.transform;
        var cameraPosition = Child(cannon, "CameraPosition", new Vector3(0f, 4f, -8f));
        var camera = Child(player, "Camera", new Vector3(0f, 4.5f, -8f));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        var cameraController = camera.AddComponent<MainCameraController>();
        cameraController.CameraPosition = cameraPosition;
        cameraController.zoomImage = zoomButton;
        var look = camera.AddComponent<SmoothLookAt>();
        look.Target = cannon.transform;
        look.RotationSpeed = 5f;
        fire.cannonCamera = camera;
        Child(player, "PinArrow", new Vector3(0f, 3f, 0f)).AddComponent<PointToPin>();
        return player;
    }

    private static BulletData Bullet(GameObject prefabs, GameObject ground, string title, int id, bool free)
    {
        var bullet = Child(prefabs, title, Vector3.zero);
        bullet.tag = "Bullet";
        var data = bullet.AddComponent<BulletData>();
        data.Title = title;
        data.ID = id;
        data.overrideUnlocked = free;
        bullet.AddComponent<Rigidbody>();
        bullet.AddComponent<CapsuleCollider>();
        bullet.AddComponent<BulletColliderController>();
        bullet.AddComponent<AssociatedPlayerState>();
        bullet.AddComponent<FireController>().MaxCapturedTimeSeconds = 6f;
        bullet.AddComponent<GroundContact>().ground = ground;
        return data;
    }

    // A root made inactive so its fields are set before Awake, as a scene file's are.
    private static GameObject Root(string name)
    {
        var root = new GameObject(name);
        root.SetActive(false);
        return root;
    }

    private static GameObject Child(GameObject parent, string name, Vector3 localPosition, bool active = true)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        child.SetActive(active);
        return child;
    }
}

/// <summary>
/// Plays the physics engine for the flat ground (y = 0) the stand-in lacks: a falling body that
/// reaches it gets one OnCollisionEnter with the ground, then is held there (gravity cancelled,
/// sliding stopped) until something lifts it.
/// </summary>
public class GroundContact : MonoBehaviour
{
    public GameObject ground;
    private bool touching;

    void FixedUpdate()
    {
        var body = GetComponent<Rigidbody>();
        var position = transform.position;
        if (position.y > 0f || body.velocity.y > 0f)
        {
            touching = false;
            return;
        }
        if (body.isKinematic)
        {
            return;
        }

        var impact = body.velocity;
        transform.position = new Vector3(position.x, 0f, position.z);
        body.velocity = new Vector3(0f, 9.81f * Time.deltaTime, 0f);
        if (!touching)
        {
            touching = true;
            Host.Collide(gameObject, ground, transform.position, Vector3.up, impact * -1f);
        }
    }
}
