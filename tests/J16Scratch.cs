using System.Linq;
using MalbersAnimations;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using Xunit.Abstractions;
public class J16ScratchTests : GameTest
{
    private readonly ITestOutputHelper o;
    public J16ScratchTests(ITestOutputHelper o) { this.o = o; }
    [Fact]
    public void Smoke()
    {
        CourseScene.Register();
        Host.LoadFirstScene("Course");
        Host.RunFrames(2);
        var dest = new GameObject("Nest"); dest.transform.position = new Vector3(10, 0, 10);
        var sp = new GameObject("Spawned"); var bs = sp.AddComponent<BirdSpawnController>(); bs.destination = dest.transform;
        var boulder = new GameObject("Boulder"); boulder.transform.position = new Vector3(0, 0, 30);
        var rb = boulder.AddComponent<Rigidbody>(); rb.isKinematic = false;
        var mto = boulder.AddComponent<MoveTowardsObstacle>(); mto.moveTowards = dest.transform;
        var wheel = new GameObject("Wheel"); wheel.transform.parent = boulder.transform; var rbv = wheel.AddComponent<RotateByVelocity>(); rbv.MoveObject = rb;
        Obj();
        var player = GameController.Instance.GetCurrentCannonPlayer();
        var shake = new GameObject("Quake").AddComponent<PlayerGroundShake>(); shake.Enabled = true; shake.maxForce = 20;
        Host.RunFrames(1);
        var pv = player.GetComponent<Rigidbody>().velocity;
        shake.Run();
        o.WriteLine("shake dv " + (player.GetComponent<Rigidbody>().velocity - pv) + " kin " + player.GetComponent<Rigidbody>().isKinematic);
        for (int i = 0; i < 5; i++) { Host.RunSeconds(0.5f); o.WriteLine("spawn " + (sp == null ? "gone" : sp.transform.position.ToString()) + " boulder " + boulder.transform.position + " rot " + boulder.transform.rotation.eulerAngles + " wheel " + wheel.transform.localRotation.eulerAngles); }
        o.WriteLine(string.Join("\n", Host.Log.Where(l => !l.StartsWith("Carry")).Take(40)));
    }
    void Obj() {}

    [Fact]
    public void BirdReturn()
    {
        CourseScene.Register();
        Host.LoadFirstScene("Course");
        Host.RunFrames(2);
        var shot = Object.Instantiate(GameController.Instance.bulletPrefabs[0].gameObject).GetComponent<FireController>();
        shot.transform.position = new Vector3(0, 20, 0); shot.MaxCapturedTimeSeconds = 3; shot.Fire(0.3f, 0);
        var birdObject = new GameObject("Bird"); birdObject.SetActive(false); birdObject.transform.position = new Vector3(0, 22, 30);
        birdObject.AddComponent<CapsuleCollider>(); birdObject.AddComponent<AudioSource>();
        var bird = birdObject.AddComponent<BirdObstacle>();
        bird.flightPath = birdObject.AddComponent<CameraPathAnimator>();
        var c = new GameObject("Carry"); c.transform.parent = birdObject.transform; c.transform.localPosition = new Vector3(0, -1, 0); bird.carryPosition = c.transform;
        var f = new GameObject("Follow"); f.transform.parent = birdObject.transform; bird.FollowPosition = f.transform; f.AddComponent<AudioSource>();
        birdObject.SetActive(true);
        Host.RunFrames(10);
        Host.Trigger(birdObject, shot.gameObject);
        for (int i = 0; i < 30; i++) { Host.RunSeconds(0.25f); o.WriteLine(i + " bird " + birdObject.transform.position + " playing " + bird.flightPath.isPlaying + " carry " + bird.carryBullet + " shot " + (shot == null ? "gone" : shot.transform.position + " cap " + shot.IsCaptured)); if (i == 16) Host.Trigger(birdObject, shot.gameObject, "OnTriggerExit"); }
        o.WriteLine(string.Join("\n", Host.Log.Take(40)));
    }

    [Fact]
    public void FoxFollow()
    {
        CourseScene.Register();
        Host.LoadFirstScene("Course");
        Host.RunFrames(2);
        var shot = Object.Instantiate(GameController.Instance.bulletPrefabs[0].gameObject).GetComponent<FireController>();
        shot.transform.position = new Vector3(0, 0, 10); shot.GetRigidBody().isKinematic = true;
        var root = new GameObject("Fox"); root.SetActive(false);
        root.AddComponent<Animal>(); root.AddComponent<AnimalAIControl>(); root.AddComponent<NavMeshAgent>();
        var fox = root.AddComponent<FoxObstacleController>();
        var w = new GameObject("W"); w.transform.position = new Vector3(-5, 0, -5); fox.ramdomTargets.Add(w.transform);
        root.SetActive(true);
        var zone = new GameObject("Zone"); var fa = zone.AddComponent<AnimalFollowBulletAction>(); fa.controlObject = fox;
        zone.AddComponent<TriggerActions>().CollisionActions.Add(new CollisionAction { action = fa, tag = "Bullet" });
        Host.RunSeconds(1);
        o.WriteLine("fox " + root.transform.position);
        Host.Trigger(zone, shot.gameObject);
        for (int i = 0; i < 8; i++) { Host.RunSeconds(0.5f); o.WriteLine("fox " + root.transform.position + " target " + fox.target); }
        Host.Trigger(zone, shot.gameObject, "OnTriggerExit");
        Host.RunSeconds(1);
        o.WriteLine("fox " + root.transform.position + " target " + fox.target);
        o.WriteLine(string.Join("\n", Host.Log.Where(l => !l.StartsWith("Carry")).Take(40)));
    }
}
