/*
 * Moves, rotates and scales a target marker toward the estimated landing spot of a shot, reading
 * shared static state from GameSettings and the hole from a GameController. Each frame it toggles
 * the accuracy meter and the power sprites, and tints active sprites by shot power. It follows
 * either the live estimate or the maximum-power estimate. The marker's scale grows with distance
 * from the cannon; large jumps of the estimate snap the marker, while smaller ones ease it at a
 * speed that shrinks as the max-power estimate nears the cannon. When the estimate moves while the
 * aim changes, the hole's green indicator and the marker's children swap visibility.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pairs a sprite with a color range. Update lerps without clamping, so a percentage outside 0..1
/// extrapolates past minColor or maxColor.
/// </summary>
[System.Serializable]
public class targetPowerRenderer
{
    public Color minColor;
    public Color maxColor;
    public SpriteRenderer spriteRenderer;

    public void Update(float percentage)
    {
        if (spriteRenderer != null)
            spriteRenderer.color = Color.LerpUnclamped(minColor, maxColor, percentage);
    }
}

public class FollowEstimatedTarget : QUARENEXBaseMonoBehaviour<FollowEstimatedTarget>
{
    // Public member data
    public float Speed = 25.0f;
    public float closeToHoleDistance = 10.0f;
    public List<targetPowerRenderer> targets = new List<targetPowerRenderer>();
    public float minScale = 1.0f;
    public float maxScale = 3.0f;

    public float scaleAtMinDistance = 20.0f;
    public float scaleAtMaxDistance = 200.0f;

    public bool scaleWithDistance = true;

    /// <summary>
    /// OnFixedUpdate first uses this as the raw uniform scale, then leaves it normalised between
    /// minScale and maxScale.
    /// </summary>
    public float scalePercentage { get; set; }

    // Member data
    private Vector3 previousPosition;
    private GameController gameController;

    public GameObject accuracyMeter;
    public bool stayAtFullPower;

    // Private
    private float? shotValue = null;

    void Start()
    {
        GameObject holder = GameObject.Find("GameController");
        if (holder != null)
            gameController = holder.GetComponent<GameController>();
    }


    private void Update()
    {
        StartCoroutine("OnFixedUpdate");
    }

    void OnFixedUpdate()
    {

        // Falls back to GameController.Instance when Start found no object named GameController.
        if (gameController == null)
        {
            var controller = GameController.Instance;
            if (controller != null)
                gameController = controller.GetComponent<GameController>();
        }
        if (gameController == null || gameController.GetHole() == null)
            return;
        if (accuracyMeter != null)
        {
            // The meter is shown only while a live ShotPower value exists.
            if (GameSettings.ShotPower != null && !accuracyMeter.activeInHierarchy)
            {
                accuracyMeter.SetActive(true);
            }
            else if (GameSettings.ShotPower == null && accuracyMeter.activeInHierarchy)
            {
                accuracyMeter.SetActive(false);
            }
        }
        if (targets == null)
            targets = new List<targetPowerRenderer>();
        targets.Where(x => x != null && x.spriteRenderer != null).ToList().ForEach(r =>
        {
            // With stayAtFullPower, a power sprite shows only while a meter value exists and the
            // estimate is not out of bounds. Otherwise it is hidden.
            if (stayAtFullPower && GameSettings.MeterShotPower != null && !r.spriteRenderer.gameObject.activeInHierarchy && !GameSettings.EstimatedOOB)
            {
                r.spriteRenderer.gameObject.SetActive(true);
            }
            else if (stayAtFullPower && GameSettings.MeterShotPower == null && r.spriteRenderer.gameObject.activeInHierarchy)
            {
                r.spriteRenderer.gameObject.SetActive(false);
            }
            else if (stayAtFullPower && GameSettings.EstimatedOOB && r.spriteRenderer.gameObject.activeInHierarchy)
            {
                r.spriteRenderer.gameObject.SetActive(false);
            }
            if (r.spriteRenderer.gameObject.activeInHierarchy)
            {
                // Prefers the live ShotPower, then the meter value, else 0.75. For example,
                // ShotPower null and MeterShotPower 0.4 gives 0.4.
                var percentage = GameSettings.ShotPower != null ? GameSettings.ShotPower.Value : GameSettings.MeterShotPower != null ? GameSettings.MeterShotPower.Value : 0.75f;
                r.Update(percentage);
                var rotator = r.spriteRenderer.GetComponent<RotateObject>();
                if (rotator != null)
                {
                    // The sprite's rotation stops once a live power is set and runs while only the
                    // meter value exists.
                    if (GameSettings.ShotPower != null && rotator.Enabled)
                    {
                        rotator.Enabled = false;
                    }
                    else if (GameSettings.MeterShotPower != null && !rotator.Enabled)
                    {
                        rotator.Enabled = true;
                    }
                }
            }
        });

        float _dynamicSpeed = Speed;
        // In stayAtFullPower mode the maximum-power estimate is followed until a live ShotPower
        // exists.
        var _estimatedShotLocation = stayAtFullPower && GameSettings.ShotPower == null ? GameSettings.EstimatedShotMaxLocation : GameSettings.EstimatedShotLocation;
        var _estimatedShotRotation = stayAtFullPower && GameSettings.ShotPower == null ? GameSettings.EstimatedShotMaxRotation : GameSettings.EstimatedShotRotation;
        // No movement happens while the hole camera is active or the hole is complete, but the
        // meter and sprite toggling above has already run.
        if (gameController == null || gameController.IsHoleCameraActive() || gameController.isHoleComplete)
            return;

        float currentDistance = Vector3.Distance(GameSettings.CurrentCannonLocation, _estimatedShotLocation);

        // With the defaults (scales 1..3, distances 20..200), a distance of 110 gives 2*(90/180)+1
        // = 2. Anything up to 20 keeps minScale, and 200 or more gives maxScale.
        scalePercentage = minScale;
        if (currentDistance > scaleAtMinDistance && currentDistance < scaleAtMaxDistance)
        {
            scalePercentage = (maxScale - 1.0f) * ((currentDistance - scaleAtMinDistance) / (scaleAtMaxDistance - scaleAtMinDistance)) + 1.0f;
        }
        else if (currentDistance >= scaleAtMaxDistance)
        {
            scalePercentage = maxScale;
        }

        if (scaleWithDistance)
            transform.localScale = new Vector3(scalePercentage, scalePercentage, scalePercentage);
        // Normalises the scale into 0..1. Continuing the example, (2-1)/(3-1) = 0.5.
        scalePercentage = (scalePercentage - minScale) / (maxScale - minScale);

        var diff = Vector3.Distance(previousPosition, _estimatedShotLocation);
        // A jump of more than 5 units snaps the marker to the new estimate, or halfway from the
        // camera in stayAtFullPower mode, and skips easing this frame.
        if (diff > 5.0f)
        {
            previousPosition = _estimatedShotLocation;

            if (stayAtFullPower)
            {
                var pos = ((_estimatedShotLocation - MainCameraController.Instance.transform.position) * 0.5f) + MainCameraController.Instance.transform.position;
                transform.position = pos;
            }
            else
            {
                transform.position = previousPosition;
            }
            return;
        }
        else if (diff > 4.0f)
        {
            // Jumps between 4 and 5 units ease 20% faster.
            _dynamicSpeed *= 1.2f;
        }
        else
        {
            // For smaller moves, speed depends on how far the maximum-power estimate lies from the
            // cannon. For example, at 12 units 25*0.05 = 1.25; at 30 or more the full Speed is
            // kept.
            diff = Vector3.Distance(GameSettings.CurrentCannonLocation, GameSettings.EstimatedShotMaxLocation);
            if (diff < 2.0f)
            {
                _dynamicSpeed *= 0.01f;
            }
            else if (diff < 4.0f)
            {
                _dynamicSpeed *= 0.02f;
            }
            else if (diff < 8.0f)
            {
                _dynamicSpeed *= 0.05f;
            }
            else if (diff < 10.0f)
            {
                _dynamicSpeed *= 0.05f;
            }
            else if (diff < 15.0f)
            {
                _dynamicSpeed *= 0.05f;
            }
            else if (diff < 20.0f)
            {
                _dynamicSpeed *= 0.25f;
            }
            else if (diff < 30.0f)
            {
                _dynamicSpeed *= 0.5f;
            }
        }
        bool isCannonRotating = false;
        // The aim counts as moving when ShotPower changed, when the meter estimate lies more than
        // 0.5 from the followed position, or otherwise when the monitored cannon's Euler angles
        // changed by more than 0.01 between physics steps.
        if (GameSettings.ShotPower != null && shotValue != GameSettings.ShotPower)
        {
            shotValue = GameSettings.ShotPower;
            isCannonRotating = true;
        }
        else if (GameSettings.MeterShotPower != null && !stayAtFullPower)
        {
            isCannonRotating = Vector3.Distance(previousPosition, _estimatedShotLocation) > 0.5f;
        }
        else
        {
            if (CannonRotationMonitor.Instance != null)
            {
                isCannonRotating = (CannonRotationMonitor.Instance.CurrentRotation - CannonRotationMonitor.Instance.PreviousRotation).magnitude > 0.01f;
            }
        }

        // Only a moving aim updates the followed position. The green indicator and the marker's
        // children are kept opposite: landing on the green shows the indicator and hides the
        // children.
        if (previousPosition != _estimatedShotLocation && isCannonRotating)
        {
            previousPosition = _estimatedShotLocation;
            var hole = gameController.GetHole();
            if (hole != null)
            {
                var greenIndicator = hole.greenIndicator;
                if (greenIndicator != null)
                {
                    if (GameSettings.EstimantedOnGreen && !greenIndicator.activeInHierarchy)
                    {
                        greenIndicator.SetActive(true);
                        foreach (Transform child in transform)
                        {
                            if (child.gameObject.activeInHierarchy)
                                child.gameObject.SetActive(false);
                        }
                    }
                    else if (!GameSettings.EstimantedOnGreen && greenIndicator.activeInHierarchy)
                    {
                        greenIndicator.SetActive(false);
                        foreach (Transform child in transform)
                        {
                            if (!child.gameObject.activeInHierarchy)
                                child.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }

        // In stayAtFullPower mode the marker turns only while the estimated direction is within 75
        // degrees of up. The rotation points the marker's right axis along that direction.
        if (!stayAtFullPower || Vector3.Angle(_estimatedShotRotation, Vector3.up) <= 75.0f)
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.FromToRotation(Vector3.right, _estimatedShotRotation), _dynamicSpeed * Time.deltaTime);

        if (stayAtFullPower)
        {
            // The target point lies midway between the main camera and the followed position.
            var pos = ((previousPosition - MainCameraController.Instance.transform.position) * 0.5f) + MainCameraController.Instance.transform.position;
            // MoveTowards moves at most _dynamicSpeed*deltaTime units per frame and never
            // overshoots.
            transform.position = Vector3.MoveTowards(transform.position, pos, _dynamicSpeed * Time.deltaTime);
        }
        else
            transform.position = Vector3.MoveTowards(transform.position, previousPosition, _dynamicSpeed * Time.deltaTime);

    }
}
