/*
 * Drives a physics prize wheel built on a Rigidbody2D. While the wheel is idle, flick moves add
 * torque, and a release with angular speed above 100 sets isSpinning. While it spins, a coroutine
 * started each LateUpdate highlights the item closest to zero rotation every updateFrequency
 * seconds, plays a click and steps the lights. OnFixedUpdate waits until the speed drops below 15
 * and the closest item is within 15; it then stops the wheel and passes that item to
 * SpinWinController.ShowPrize, whose ResetSpin later clears isSpinning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SpinnerController : QUARENEXTouchMonoBehaviour<SpinnerController>
{
    public bool isSpinning = false;
    public float Speed = 10f;
    public float updateFrequency = 0.05f;
    public float previousVelocity;
    private float elaspedTime = 0f;
    public List<SlotSpinItem> children { get; private set; }
    /// <summary>
    /// Pool of click sources, so rapid highlights can overlap instead of cutting each other off.
    /// </summary>
    private List<AudioSource> clicks = new List<AudioSource>();
    private AudioSource clickAudio;
    private string previouslySelected = string.Empty;
    public GameObject lightContainer;
    public List<Image> lights { get; private set; }
    private int currentLightIndex = 0;
    public Color lightOn;
    public Color lightOff;
    public Color activePanelColor;
    public GameObject closeButton;
    /// <summary>
    /// A valid child index forces that item as the winner; -1 or any out-of-range value turns this
    /// off.
    /// </summary>
    public int overrideWin = -1;

    // Use this for initialization
    void Start()
    {
        // Reel items are collected once at Start from the transforms returned by getChildren that
        // carry a SlotSpinItem.
        this.children = base.transform.getChildren().Select(x => x.GetComponent<SlotSpinItem>()).Where(x => x != null).ToList();
        this.clickAudio = this.GetComponent<AudioSource>();
        this.clicks.Add(this.clickAudio);

        // Adds four copies of the original source, giving five click sources in total.
        for (var i = 0; i < 4; i++)
        {
            var currentAudio = this.gameObject.AddComponent<AudioSource>();
            currentAudio.clip = this.clickAudio.clip;
            currentAudio.volume = this.clickAudio.volume;
            currentAudio.loop = false;
            currentAudio.playOnAwake = false;
            this.clicks.Add(currentAudio);
        }

        this.lights = new List<Image>();
        if (this.lightContainer != null)
        {
            this.lights = this.lightContainer.transform.getChildren().Select(x => x.GetComponent<Image>()).Where(x => x != null).ToList();
        }

        this.lights.ForEach(x =>
        {
            x.color = this.lightOff;
        });
    }

    void LateUpdate()
    {
        // A new coroutine starts every LateUpdate; each one waits a frame and then does a single
        // check.
        StartCoroutine(this.calcWin());
    }

    private IEnumerator calcWin()
    {
        yield return true;

        if (this.isSpinning)
        {
            this.elaspedTime += Time.deltaTime;

            // Example: with updateFrequency 0.05, the highlight can move at most about 20 times a
            // second.
            if (this.elaspedTime > this.updateFrequency)
            {
                this.elaspedTime = 0f;

                int i = 0;
                // Items are ordered by the magnitude of their normalized Euler rotation; only the
                // first gets the highlight, and every other item has its color reset.
                this.children.OrderBy(x => x.transform.rotation.eulerAngles.normalizeRotationVector().magnitude).ToList().ForEach(x =>
                    {
                        if (i < 1)
                        {
                            if (!x.isWin)
                            {
                                x.SetActiveColor(this.activePanelColor);
                                // The first idle source plays the click; if all five are busy,
                                // clickAudio is stopped and restarted.
                                var availableAudioSource = this.clicks.FirstOrDefault(y => !y.isPlaying);

                                if (availableAudioSource == null)
                                {
                                    availableAudioSource = this.clickAudio;
                                }

                                if (availableAudioSource.isPlaying)
                                {
                                    this.clickAudio.Stop();
                                }

                                availableAudioSource.Play();

                                if (this.lights.Count > 0)
                                {
                                    // The lights step in a ring: the current light turns off, the
                                    // index advances and wraps, and the next light turns on, so
                                    // three lights go 0, 1, 2, 0.
                                    this.lights[this.currentLightIndex].color = this.lightOff;
                                    this.currentLightIndex++;

                                    if (this.currentLightIndex >= this.lights.Count)
                                    {
                                        this.currentLightIndex = 0;
                                    }

                                    this.lights[this.currentLightIndex].color = this.lightOn;
                                }
                            }
                        }
                        else
                        {
                            x.ResetColor();
                        }

                        i++;
                    });
            }
        }
    }

    Vector2 movement;
    protected override void OnFixedUpdate()
    {
        var rigidBody = this.GetComponent<Rigidbody2D>();
        var angularVelocity = rigidBody.angularVelocity;
        // Only the speed is used, so negative angular velocity is made positive.
        if (angularVelocity < 0f)
        {
            angularVelocity = angularVelocity * -1;
        }

        if (this.isSpinning && !this.closeButton.IsNullOrEmpty() && this.closeButton.activeInHierarchy)
        {
            this.closeButton.SetActive(false);
        }

        // Angular velocity is in degrees per second, so the winner check starts below 15 degrees
        // per second.
        if (angularVelocity < 15f && this.isSpinning)
        {
            var firstItem =this.children.OrderBy(x => x.transform.rotation.eulerAngles.normalizeRotationVector().magnitude).FirstOrDefault();
            var firstItemMagnitude = firstItem.transform.rotation.eulerAngles.normalizeRotationVector().magnitude;

            // The override skips the angle check by treating the forced item as exactly aligned.
            if(this.overrideWin > -1 && this.overrideWin < this.children.Count)
            {
                firstItem = this.children[this.overrideWin];
                firstItemMagnitude = 0f;
            }

            // This repeats every physics step until it passes; SpinWinController ignores the
            // repeat calls while a win is pending.
            if (firstItemMagnitude <= 15f)
            {
                rigidBody.angularVelocity = 0f;
                SpinWinController.Instance.ShowPrize(firstItem);
            }
        }
    }

    protected override void OnTouchMoved(IEnumerable<TouchDetail> touches)
    {     
        if (this.isSpinning)
        {
            return;
        }

        var firstTouch = touches.FirstOrDefault();
        // A flick needs at least five recorded positions before it adds any torque.
        if (firstTouch == null || firstTouch.NumberOfPosition < 5)
        {
            return;
        }

        // movement holds the previous normalized direction, so the torque angle comes from the
        // change between this delta and the last direction.
        var original = this.movement;
        Vector2 newPosition = firstTouch.deltaPosition,
            direction = newPosition - original;

        this.movement = direction;
        this.movement.Normalize();

        // Atan2 gives an angle from -180 to 180 degrees; it sets both the size and the sign of the
        // torque.
        var angle = Mathf.Atan2(this.movement.y, this.movement.x) * Mathf.Rad2Deg;
        var multiplier = -1f;

        var positions = firstTouch.GetPositions().ToList();
        positions.Reverse();
        positions = positions.Take(5).ToList();
        // After the reverse, the first of the five positions taken is compared with the last to
        // get the flick's direction.
        var flickDirection = (positions.FirstOrDefault() - positions.LastOrDefault()).normalized;

        // The multiplier is +1 for right-and-not-up or up-and-not-right moves, and -1 otherwise;
        // for example, (1,-0.2) gives +1 and (1,0.5) gives -1.
        if (flickDirection.x > 0 && !(flickDirection.y > 0))
        {
            multiplier = 1f;
        }
        else if (!(flickDirection.x > 0) && flickDirection.y > 0)
        {
            multiplier = 1f;
        }

        var rigidBody = this.GetComponent<Rigidbody2D>();
        // Torque is angle times frame time times the multiplier times Speed, applied on every
        // qualifying move.
        rigidBody.AddTorque(angle * Time.deltaTime * multiplier * this.Speed);
    }

    protected override void OnTouchEnd(IEnumerable<TouchDetail> touches)
    {
        if (this.isSpinning)
        {
            return;
        }

        var rigidBody = this.GetComponent<Rigidbody2D>();
        var angularVelocity = rigidBody.angularVelocity;
        if (angularVelocity < 0f)
        {
            angularVelocity = angularVelocity * -1;
        }

        // Only a release faster than 100 degrees per second locks the wheel into spinning; a
        // slower release leaves it free for more flicks.
        if (angularVelocity > 100f)
        {
            this.isSpinning = true;
        }
    }
}
