/*
 * Test harness that fires a bullet on demand and reports its flight. Setting fire or fireCompare
 * in the Inspector fires one shot on the next Update. fire uses bulletPrefab through its
 * FireController. fireCompare spawns bulletComparePrefab and gives its Rigidbody a velocity
 * directly. Each frame the camera follows cameraLookAt.Target at a fixed offset, and the live
 * shot's distance from firePosition and its velocity are written to logText.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TestFireController : MonoBehaviour
{
    public Transform firePosition;

    [Range(0, 1)]
    public float firePowerPercentage = 1f;

    public GameObject bulletPrefab;

    public GameObject bulletComparePrefab;

    public Text logText;

    public bool fire = false;

    public bool fireCompare = false;

    public float firePowerAccuracy = 0;

    private Camera mainCamera;

    private Vector3 originalCameraPosition;

    private SmoothLookAt cameraLookAt;

    private GameObject bullet;

    // Use this for initialization
    void Start()
    {
        mainCamera = Camera.main;
        cameraLookAt = mainCamera.GetComponent<SmoothLookAt>();
        // The camera's offset from its target is captured once. Update then keeps the camera at
        // target plus this offset. This needs a SmoothLookAt whose Target is already set at
        // startup.
        originalCameraPosition = mainCamera.transform.position - cameraLookAt.Target.position;
    }

    // Update is called once per frame
    void Update()
    {
        if (fire)
        {
            OnFire();
        }

        if (fireCompare)
        {
            OnFireCompare();
        }

        // A destroyed target compares equal to null, so the camera falls back to firePosition and
        // the offset math below keeps a valid position.
        if (cameraLookAt.Target == null)
        {
            cameraLookAt.Target = firePosition;
        }

        var wantedPosition = cameraLookAt.Target.position + originalCameraPosition;
        // The camera moves at most 200 units per second toward its wanted position.
        mainCamera.transform.position = Vector3.MoveTowards(mainCamera.transform.position, wantedPosition, 200 * Time.deltaTime);

        if (bullet != null)
        {
            var bulletPosition = bullet.transform.position;
            var velocity = 0f;

            // check if fire controller is present
            var bulletController = bullet.GetComponent<FireController>();
            if (bulletController != null)
            {
                bulletPosition = bulletController.getBodyTransform().position;
                velocity = bulletController.getVelocity();
            }
            else
            {
                // This is squared speed, so the 0.05 threshold below means about 0.22 units per
                // second.
                velocity = bullet.GetComponent<Rigidbody>().velocity.sqrMagnitude;

                if (velocity < 0.05f)
                {
                    Destroy(bullet, 2f);
                }
            }

            // Passing false replaces the log each frame instead of stacking lines.
            Log(false, "Shot Distance: {0}; Velocity: {1}", Vector3.Distance(firePosition.transform.position, bulletPosition), velocity);
        }
    }

    private void OnFire()
    {
        // The flag is cleared first so each request fires exactly one shot.
        fire = false;
        bullet = Instantiate(bulletPrefab, firePosition.position, firePosition.rotation);

        var fireController = bullet.GetComponent<FireController>();
        if (fireController != null)
        {
            cameraLookAt.Target = fireController.getBodyTransform();
            fireController.Fire(firePowerPercentage, firePowerAccuracy);
        }
        // The shot is removed after 30 seconds whether or not it has stopped.
        Destroy(bullet, 30f);
    }

    private void OnFireCompare()
    {
        fireCompare = false;
        bullet = Instantiate(bulletComparePrefab, firePosition.position, firePosition.rotation);

        cameraLookAt.Target = bullet.transform;

        var bulletData = bullet.GetComponent<BulletData>();
        // Speed is Power scaled by the percentage. For example, Power 50 at 0.5 gives 25 units per
        // second along the spawn's forward axis.
        bullet.GetComponent<Rigidbody>().velocity = bullet.transform.forward * (bulletData.Power * firePowerPercentage);

        Destroy(bullet, 15f);
    }

    private void Log(string text)
    {
        Log(true, text, null);
    }

    private void Log(bool append, string text)
    {
        Log(append, text, null);
    }

    private void Log(string format, params object[] args)
    {
        Log(true, format, args);
    }

    private void Log(bool append, string format, params object[] args)
    {
        var text = string.Empty;

        // With no arguments the text is used as is, so braces in it are never parsed as format
        // items.
        if (args == null || args.Length == 0)
        {
            text = format;
        }
        else
        {
            text = string.Format(format, args);
        }

        if (append == true && !string.IsNullOrEmpty(logText.text))
            text = string.Join("\n", string.Format("{0}\n{1}", text, logText.text).Split('\n').Take(20).ToArray());

        logText.text = text;
    }
}
