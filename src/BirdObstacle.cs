/*
 * Drives a bird that chases any "Bullet" entering its trigger, carries it at carryPosition and
 * lets it go when its hold time runs out. OnTriggerEnter and OnTriggerExit set the target and
 * attackMeat, OnLateUpdate moves the bird, pins the carried bullet and runs the release timer, and
 * UpdateCapturedTimer counts the hold time on a shared capture slider. Taps and some key releases
 * add time through TouchDetected, so the bullet is freed sooner. After a release, releaseTimer
 * keeps the bird from taking a new bullet for maxReleaseTimerWait seconds. It also plays its
 * AudioSource at random intervals, louder the nearer it is to the cannon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BirdObstacle : QUARENEXTouchMonoBehaviour<BirdObstacle>
{
    /// <summary>
    /// Handed to the FireController as CapturedFollowPosition while a bullet is carried, and its
    /// AudioSource, if any, is used as the capture sound.
    /// </summary>
    public Transform FollowPosition;

    /// <summary>
    /// Seconds the current bullet has been held; each touch adds 4, and it goes back to 0 on pickup
    /// and whenever no bullet is set.
    /// </summary>
    private float capturedTimer;
    /// <summary>
    /// True once the carried bullet has been let go: the bullet is no longer pinned, touches are
    /// ignored, and OnLateUpdate starts the release timer.
    /// </summary>
    private bool releasedCapture = false;
    private AudioSource captureEffect;
    private Color toColor;
    /// <summary>
    /// Null while idle; once set it counts up each frame, and OnTriggerEnter ignores bullets while
    /// it has a value.
    /// </summary>
    private float? releaseTimer;
    /// <summary>
    /// Set by OnTriggerEnter; after pickup it is replaced by the FireController's body object,
    /// which is what gets pinned.
    /// </summary>
    private GameObject bullet;
    public bool carryBullet;
    private Vector3 resumePosition;
    private Quaternion resumeRotation;
    private float soundElapsedTime;
    private float soundTargetElapsedTime;
    private AudioSource sound;

    public float maxReleaseTimerWait = 10f;
    public float moveToBulletSpeed = 40f;
    public float minSoundElapsedTimeRange = 3f;
    public float maxSoundElapsedTimeRange = 10f;
    public CameraPathAnimator flightPath;
    public Transform carryPosition;
    public bool attackMeat;

    // Use this for initialization
    void Start()
    {
        sound = GetComponent<AudioSource>();
        soundTargetElapsedTime = UnityEngine.Random.Range(this.minSoundElapsedTimeRange, this.maxSoundElapsedTimeRange);

        if (FollowPosition != null)
        {
            captureEffect = FollowPosition.GetComponent<AudioSource>();
        }
    }

    /// <summary>
    /// Also called by another bird that takes this bird's bullet, which makes this bird count as
    /// released.
    /// </summary>
    public void StartReleaseTimer()
    {
        releaseTimer = 0;
        releasedCapture = true;
    }

    /// <summary>
    /// Clearing bullet too makes the bird stop pinning or chasing and head back to its flight path.
    /// </summary>
    public void StopReleaseTimer()
    {
        releaseTimer = null;
        bullet = null;
        releasedCapture = false;
    }

    private void UpdateCapturedTimer()
    {
        // The countdown runs only while a bullet is held and not yet released.
        if (this.bullet != null && this.carryBullet && !this.releasedCapture)
        {
            if (GameController.Instance.IsNullOrEmpty())
                return;
           
            this.capturedTimer += Time.deltaTime;

            FireController fc = this.bullet.gameObject.GetComponentAssociated<FireController>();

            Slider sl = UIInputController.Instance.CaptureSlider;
            Text text = UIInputController.Instance.CaptureTimer;

            if (sl != null)
            {
                Image fill = sl.fillRect.GetComponent<Image>();

                if (!sl.gameObject.activeInHierarchy)
                {
                    sl.gameObject.SetActive(true);

                    // The first frame the slider is shown, hold time is raised to at least 2
                    // seconds, and that value is written back to the controller.
                    if (fc.MaxCapturedTimeSeconds < 2f)
                    {
                        fc.MaxCapturedTimeSeconds = 2f;
                    }

                    sl.maxValue = fc.MaxCapturedTimeSeconds;
                    fill.color = new Color32(56, 161, 36, 255);
                    this.toColor = fill.color;
                }

                // The slider counts down: with a 6 second hold and 1.5 seconds held, the value is
                // 4.5 and the text shows "5".
                sl.value = fc.MaxCapturedTimeSeconds - this.capturedTimer;

                if (text != null)
                {
                    text.text = Mathf.Ceil(sl.value).ToString();
                }

                if (this.capturedTimer >= fc.MaxCapturedTimeSeconds)
                {
                    sl.gameObject.SetActive(false);
                }

                // Over half the hold used aims at red, over a quarter at amber, otherwise green at
                // once; the Lerp fades toward the aim over several frames.
                float percentage = this.capturedTimer / fc.MaxCapturedTimeSeconds;

                if (percentage > 0.5f)
                {
                    this.toColor = new Color32(255, 37, 0, 255);
                }
                else if (percentage > 0.25f)
                {
                    this.toColor = new Color32(255, 185, 2, 255);
                }
                else
                {
                    fill.color = new Color32(56, 161, 36, 255);
                    this.toColor = fill.color;
                }

                fill.color = Color.Lerp(fill.color, this.toColor, Time.deltaTime * .5f);
            }

            // On timeout the bullet gets its velocity back, and soundElapsedTime is set to the
            // target so the bird's call can play on the next check.
            if (this.capturedTimer >= fc.MaxCapturedTimeSeconds)
            {
                if (this.captureEffect != null)
                {
                    this.captureEffect.Stop();
                }
                fc.StartVelocity();
                this.releasedCapture = true;
                fc.IsCaptured = false;
                fc.CapturedFollowPosition = null;
                this.soundElapsedTime = this.soundTargetElapsedTime;
            }
        }
        else if (this.bullet == null)
        {
            if (GameController.Instance.IsNullOrEmpty())
                return;
          
            if (this.captureEffect != null)
            {
                this.captureEffect.Stop();
            }
            this.capturedTimer = 0;
            this.releasedCapture = false;
            Slider sl = UIInputController.Instance.CaptureSlider;

            // The slider is shared, so it is hidden only when no bird is carrying and no fox has a
            // bullet.
            Boolean hasAnyCapture = (BirdObstacle.Instances.Any(x => x.carryBullet) || FoxObstacleController.Instances.Any(x => x.hasBullet));

            if (!hasAnyCapture && sl != null && sl.gameObject.activeInHierarchy)
            {
                sl.gameObject.SetActive(false);
            }
        }
    }

    protected override void OnUpdate()
    {
        // Releasing Space, left Alt, left Control or left Shift counts the same as a touch.
        if (Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp(KeyCode.LeftAlt) || Input.GetKeyUp(KeyCode.LeftControl) || Input.GetKeyUp(KeyCode.LeftShift))
        {
            this.TouchDetected();
        }
    }

    // Update is called once per frame
    protected override void OnLateUpdate()
    {
        this.UpdateCapturedTimer();
        // The first frame after a release starts the timer; later frames count it up, and with the
        // default 10 second wait StopReleaseTimer then clears the bullet.
        if (!this.releaseTimer.HasValue && this.releasedCapture)
        {
            this.StartReleaseTimer();
        }
        else
        {
            if (this.releaseTimer.HasValue)
            {
                this.releaseTimer += Time.deltaTime;

                if (this.releaseTimer >= this.maxReleaseTimerWait)
                {
                    this.StopReleaseTimer();
                }
            }
        }

        // Calls are spaced by a random wait between min and max, drawn again after each call.
        this.soundElapsedTime += Time.deltaTime;


        if (this.soundElapsedTime > this.soundTargetElapsedTime && this.sound != null && !this.sound.isPlaying)
        {
            this.soundElapsedTime = 0;
            this.soundTargetElapsedTime = UnityEngine.Random.Range(this.minSoundElapsedTimeRange, this.maxSoundElapsedTimeRange);

            // Volume drops with distance from the cannon, for example 0.6 at 30 units, but a
            // carrying bird always uses 0.85.
            float distance = Vector3.Distance(this.transform.position, GameSettings.CurrentCannonLocation);

            if (this.carryBullet)
            {
                this.sound.volume = .85f;
            }
            else if (distance < 20f)
            {
                this.sound.volume = .8f;
            }
            else if (distance < 40f)
            {
                this.sound.volume = .6f;
            }
            else if (distance < 80f)
            {
                this.sound.volume = .4f;
            }
            else if (distance < 120f)
            {
                this.sound.volume = .2f;
            }
            else
            {
                this.sound.volume = .05f;
            }

            this.sound.mute = GameSettings.MuteSoundEffects;

            if (!GameSettings.MuteSoundEffects)
            {
                this.sound.Play();
            }
        }

        // When an attack starts, the path is paused once and the pose is saved so the bird can
        // return to it.
        if (this.attackMeat && this.flightPath != null && this.flightPath.isPlaying)
        {
            this.flightPath.Pause();
            this.resumePosition = this.transform.position;
            this.resumeRotation = this.transform.rotation;
        }
        else if (!this.attackMeat && this.flightPath != null && !this.flightPath.isPlaying)
        {
            // Once the attack ends, the bird flies back to the saved pose: within 1 unit the path
            // resumes, within 8 it turns to the saved rotation, and farther out it faces the saved
            // point.
            this.transform.position = Vector3.MoveTowards(this.transform.position, this.resumePosition, this.moveToBulletSpeed * Extensions.deltaTimeScaled());

            if (Vector3.Distance(this.transform.position, this.resumePosition) < 1)
            {
                this.flightPath.Play();
            }
            else if (Vector3.Distance(this.transform.position, this.resumePosition) < 8)
            {
                this.transform.rotation = Quaternion.Slerp(this.transform.rotation, this.resumeRotation, this.moveToBulletSpeed * Extensions.deltaTimeScaled());
            }
            else
            {
                Vector3 target = this.resumePosition;
                Vector3 relative = (target - this.transform.position).normalized;
                Quaternion lookRotation = Quaternion.LookRotation(relative);

                this.transform.rotation = Quaternion.Slerp(this.transform.rotation, lookRotation, this.moveToBulletSpeed * Extensions.deltaTimeScaled());
            }
        }
        else if (this.bullet == null || this.carryBullet)
        {
            // Reached while attackMeat is still true and the path is paused; the bird heads back,
            // resumes the path within 5 units, and clears attackMeat so the branch above takes
            // over next frame.
            if (this.flightPath != null && !this.flightPath.isPlaying)
            {
                Vector3 target = this.resumePosition;
                Vector3 relative = (target - this.transform.position).normalized;
                Quaternion lookRotation = Quaternion.LookRotation(relative);

                this.transform.rotation = Quaternion.Slerp(this.transform.rotation, lookRotation, this.moveToBulletSpeed * Extensions.deltaTimeScaled());
                this.transform.position = Vector3.MoveTowards(this.transform.position, this.resumePosition, this.moveToBulletSpeed * Extensions.deltaTimeScaled());

                if (Vector3.Distance(this.transform.position, this.resumePosition) < 5)
                {
                    this.flightPath.Play();
                }

                this.attackMeat = false;
            }
        }

        if (this.bullet != null)
        {
            if (!this.carryBullet)
            {
                // While not yet carrying, the bird turns toward the bullet and flies at it, and
                // picks it up within 3 units.
                Vector3 target = this.bullet.transform.position;
                Vector3 relative = (target - this.transform.position).normalized;
                Quaternion lookRotation = Quaternion.LookRotation(relative);

                this.transform.rotation = Quaternion.Slerp(this.transform.rotation, lookRotation, this.moveToBulletSpeed * Extensions.deltaTimeScaled());
                this.transform.position = Vector3.MoveTowards(this.transform.position, this.bullet.transform.position, this.moveToBulletSpeed * Extensions.deltaTimeScaled());

                if (Vector3.Distance(this.transform.position, this.bullet.transform.position) < 3)
                {
                    if (this.sound != null && !GameSettings.MuteSoundEffects)
                    {
                        this.sound.volume = .85f;
                        this.sound.mute = GameSettings.MuteSoundEffects;
                        this.sound.Play();
                    }

                    this.carryBullet = true;

                    FireController fc = this.bullet.GetComponentAssociated<FireController>();

                    // If another bird holds this bullet, that bird's release timer is started so
                    // it lets go.
                    if (fc.IsCaptured && fc.CapturedFollowPosition != null)
                    {
                        BirdObstacle holdingBird = fc.CapturedFollowPosition.gameObject.GetComponentAssociated<BirdObstacle>();

                        if (holdingBird != null)
                        {
                            holdingBird.StartReleaseTimer();
                        }
                    }

                    this.releasedCapture = false;

                    this.capturedTimer = 0;
                    fc.StopVelocity();
                    fc.IsCaptured = true;
                    fc.CapturedFollowPosition = FollowPosition;
                    // From here the body object is the one pinned to carryPosition.
                    this.bullet = fc.getBodyTransform().gameObject;

                    this.bullet.transform.position = this.carryPosition.position;
                    this.bullet.transform.rotation = this.carryPosition.rotation;

                    if (this.captureEffect != null)
                    {
                        this.captureEffect.mute = GameSettings.MuteSoundEffects;
                        this.captureEffect.Play();
                    }
                }
            }
            else
            {
                // The bullet is kept at carryPosition each frame until it is released.
                if (this.carryPosition != null && !this.releasedCapture)
                {
                    this.bullet.transform.position = this.carryPosition.position;
                    this.bullet.transform.rotation = this.carryPosition.rotation;
                }
            }
        }
        else
        {
            // With no bullet set, nothing can be carried.
            this.carryBullet = false;
        }
    }

    protected override void OnTouchEnd(IEnumerable<TouchDetail> touches)
    {
        this.TouchDetected();
    }

    private void TouchDetected()
    {
        // Each touch adds 4 seconds: with a 6 second hold and 0.5 held, two touches bring it to
        // 8.5 and the bullet is let go.
        if (bullet != null && carryBullet && !this.releasedCapture)
        {
            this.capturedTimer += 4;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // A new bullet is taken only when the bird carries nothing, has not just released one and
        // has no release timer running.
        if (other.tag == "Bullet" && !this.carryBullet && !this.releasedCapture && !this.releaseTimer.HasValue)
        {
            this.attackMeat = true;
            this.bullet = other.gameObject;
        }
    }

    void OnTriggerExit(Collider other)
    {
        // Leaving the trigger drops the target and ends the attack, so the bird goes back to its
        // path.
        if (other.tag == "Bullet")
        {
            this.attackMeat = false;
            this.bullet = null;
        }
    }
}
