/*
 * Runs a multi-wheel slot. Start hides the menu and game UI, requests an interstitial ad, and
 * gives each wheel a random rotation, speed and stop delay. OnUpdate stops the wheels in list
 * order, each one once its delay has passed since the previous stop, and snaps it to one of eight
 * 45-degree angles. After the last wheel stops, it records once per wheel the child item whose
 * rotation has the smallest Euler magnitude. Setting reset re-randomizes everything and restarts,
 * and CloseScene restores the hidden UI and unloads SpinForPrize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpinPrizeController : QUARENEXTouchMonoBehaviour<SpinPrizeController>
{
    private bool isSpinning = true;
    public List<RotateObject> wheels = new List<RotateObject>();
    /// <summary>
    /// Stop delays in seconds, one per wheel by index, each counted from the previous wheel's stop
    /// rather than from the start.
    /// </summary>
    public List<float> elaspedTimes = new List<float>();
    private float currentElapsedTime = 0f;
    private int currentIndex = 0;
    public List<SlotSpinItem> prizes = new List<SlotSpinItem>();
    public bool reset;
    /// <summary>
    /// The reel stop angles, 45 degrees apart, one for each face.
    /// </summary>
    private float[] values = new float[8] { 0, 45, 90, 135, 180, 225, 270, 315 };

    // Use this for initialization
    void Start()
    {
        if (StartGameController.Instance != null)
        {
            StartGameController.Instance.MenuObjects.SetActive(false);
        }

        if (GameController.Instance != null)
        {
            MainCameraController.Instance.DisableCamera(true);
            GameController.Instance.GetCannonPlayerState().gameObject.SetActive(false);
            GameController.Instance.ControlsContainer.transform.parent.gameObject.SetActive(false);
        }

        GameSettings.isDialogOpen = true;

        if (InterstitialAdController.Instance != null)
        {
            StartCoroutine(InterstitialAdController.Instance.showAd());
        }

        this.wheels.ForEach(x =>
        {
            x.transform.Rotate(new Vector3(UnityEngine.Random.Range(0, 360), 0, 0));
            x.Speed = UnityEngine.Random.Range(360, 450);
            // Integer arguments make Range exclude the upper bound, so each delay is 1 or 2
            // seconds.
            this.elaspedTimes.Add(UnityEngine.Random.Range(1, 3));
        });

        if (this.elaspedTimes.Count > 0)
        {
            // The first wheel waits 3 or 4 seconds, so later wheels follow 1 or 2 seconds after
            // it; for example, delays [4,1,2] stop the wheels at 4 s, 5 s and 7 s.
            this.elaspedTimes[0] += 2f;
        }

        this.prizes = new List<SlotSpinItem>();
    }

    protected override void OnUpdate()
    {
        // This is recomputed from currentIndex every frame, so the field's initial true value only
        // matters until the first update.
        this.isSpinning = currentIndex < elaspedTimes.Count;

        if (this.isSpinning)
        {
            this.currentElapsedTime += Time.deltaTime;

            if (this.currentElapsedTime >= this.elaspedTimes[this.currentIndex])
            {
                // A random stop angle is picked by shuffling with new GUIDs.
                var stopAngle = this.values.OrderBy(f => Guid.NewGuid()).FirstOrDefault();
                this.wheels[this.currentIndex].Enabled = false;
                this.wheels[this.currentIndex].transform.localRotation = Quaternion.Euler(stopAngle, 0f, 0f);
                // The timer restarts at each stop, because the next delay is measured from this
                // moment.
                this.currentElapsedTime = 0;
                this.currentIndex++;
            }
        }
        else
        {
            // The empty check makes the prize pick run once per round; reset clears the list so it
            // runs again.
            if (this.prizes.Count == 0)
            {
                this.wheels.ForEach(x =>
                {
                    // A wheel with no SlotSpinItem child adds null, which keeps prizes aligned
                    // with wheels by index.
                    this.prizes.Add(x.GetComponentsInChildren<SlotSpinItem>().OrderBy(i => i.transform.rotation.eulerAngles.magnitude).FirstOrDefault());
                });
            }
        }

        // Reset is handled after the spin logic in the same frame, so the new round's first tick
        // starts next frame.
        if (this.reset)
        {
            this.prizes = new List<SlotSpinItem>();
            this.reset = false;
            this.currentIndex = 0;
            this.currentElapsedTime = 0f;
            this.elaspedTimes = new List<float>();
            this.isSpinning = true;

            this.wheels.ForEach(x =>
            {
                // Rotate adds to the wheel's current rotation instead of setting it, so the
                // stopped angle only offsets the new random start.
                x.transform.Rotate(new Vector3(UnityEngine.Random.Range(0, 360), 0, 0));
                x.Speed = UnityEngine.Random.Range(360, 450);
                this.elaspedTimes.Add(UnityEngine.Random.Range(1, 3));
                // Re-enables the wheels that the stop step disabled.
                x.Enabled = true;
            });

            if (this.elaspedTimes.Count > 0)
            {
                this.elaspedTimes[0] += 2f;
            }
        }
    }

    public void CloseScene()
    {
        GameSettings.isDialogOpen = false;

        if (GameController.Instance != null)
        {
            GameController.Instance.ControlsContainer.transform.parent.gameObject.SetActive(true);
            MainCameraController.Instance.EnableCamera();
            GameController.Instance.GetCannonPlayerState().gameObject.SetActive(true);
        }

        if (StartGameController.Instance != null)
        {
            StartGameController.Instance.MenuObjects.SetActive(true);
        }

        SceneManager.UnloadSceneAsync("SpinForPrize");
    }
}
