using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CollidingObject
{
    public GameObject gameObject;
    public GameObject hitGameObject;
    public Vector3 contactPoint;
    public Vector3 contactNormal;
    public Vector3 closestPointOnBounds;
    public Vector3 relativeVelocity;
}

/// <summary>
/// Each frame watches the FireController singleton. The first collision of a shot places a "Hit"
/// marker, and the last seen body position places an "End" marker once the instance is gone.
/// </summary>
public class FireTestController : QUARENEXBaseMonoBehaviour<FireTestController>
{
    public float waitTime = 1.0f;

    public float shotPower = 1f;

    public FireController.SpinData spinData;

    public float shotAccuracy = 0;

    public float cannonPitch = 0;

    public Transform shootPosition;

    FireController fc;

    public GameObject marker;

    public int shotIndex = 0;

    /// <summary>
    /// Local guard so each shot gets at most one Hit marker, even though fc.hasCollided stays true.
    /// </summary>
    public bool hasCollided = false;

    Vector3? lastPosition = null;

    public bool cancelSpin = false;

    public Color hitColor;

    public Color lastShotColor;

    public GameObject testPanel;

    public Text log;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // check if ui should be active && reset log
        if (testPanel.activeInHierarchy == false)
        {
            // The panel is forced visible, and the log is wiped only at that moment.
            testPanel.SetActive(true);
            log.text = string.Empty;
        }

        // if firecontroller is null but instance is not
        // then assign new instance to firecontroller
        if (fc == null && FireController.Instance != null)
        {
            // A newly appearing FireController instance counts as a new shot, so numbering starts
            // at 1.
            shotIndex++;
            // assign fireController reference
            fc = FireController.Instance;

            // waitTime is in seconds and is passed on in milliseconds: 1.0 becomes 1000.
            if (cancelSpin == false)
            {
                // Apply spin
                fc.setSpinData(spinData.value, spinData.magnitude, spinData.speed, waitTime * 1000);
            }
            // reset data
            hasCollided = false;
            // Cleared so an End marker can only come from positions recorded during this shot.
            lastPosition = null;
        }
        // if firecontroller is not null but instance is
        // then assign null to firecontroller
        else if (fc != null && FireController.Instance == null)
        {
            // set reference to null
            fc = null;
        }

        // if firecontroller is not null and collision has occured and has not collided was not
        // already verified to be true then assign true to has collided and handle it
        if (fc != null && fc.hasCollided == true && hasCollided == false)
        {
            // set hascollided to true because we got a hit in the current round
            hasCollided = true;

            // get position of last throw
            var position = fc.getBodyTransform().position;

            // create a instance of the trajectory marker
            var instance = Instantiate(marker, position, Quaternion.Euler(new Vector3(0, 0, 0)));
            // The name carries the marker kind and the shot number, e.g. "Hit3".
            instance.name = name + "Hit" + shotIndex.ToString();

            var textMeshes = instance.GetComponentsInChildren<TextMesh>();

            textMeshes.Where(x => x.name == "Index").ToList().ForEach(text =>
            {
                text.text = shotIndex.ToString();
                text.color = hitColor;
            });

            textMeshes.Where(x => x.name == "Distance").ToList().ForEach(text =>
            {
                // Measured from the body position in the frame the collision flag is seen, not
                // from a contact point.
                float distanceInMeters = Vector3.Distance(fc.getBodyTransform().position, shootPosition.position);
                // Metres to yards, rounded up: 45 m * 1.0936 = 49.21, shown as 50.
                text.text = Math.Ceiling(Convert.ToDouble(distanceInMeters) * 1.0936).ToString();
                text.color = hitColor;
            });
        }

        // if firecontroller is not null then
        // set last known position of ball
        if (fc != null)
        {
            // Recorded every frame so the rest position survives after the instance is destroyed.
            lastPosition = fc.getBodyTransform().position;
        }
        // if firecontroller is null then
        // we can assume that the ball has hit the ground
        // and the firecontroller container has been destroyed
        // and has been set to null during the update phase
        // we can then render the trajectory marker and add it to the
        // page
        else if (fc == null)
        {
            // lastPosition is cleared below, so each shot produces only one End marker.
            if (lastPosition != null)
            {
                var pos = lastPosition.GetValueOrDefault();

                // set last position to null
                lastPosition = null;

                // create a instance of the trajectory marker
                var instance = Instantiate(marker, pos, Quaternion.Euler(new Vector3(0, 0, 0)));
                instance.name = name + "End" + shotIndex.ToString();

                var textMeshes = instance.GetComponentsInChildren<TextMesh>();

                textMeshes.Where(x => x.name == "Index").ToList().ForEach(text =>
                {
                    text.text = shotIndex.ToString();
                    text.color = lastShotColor;
                });

                textMeshes.Where(x => x.name == "Distance").ToList().ForEach(text =>
                {
                    float distanceInMeters = Vector3.Distance(pos, shootPosition.position);
                    text.text = Math.Ceiling(Convert.ToDouble(distanceInMeters) * 1.0936).ToString();
                    text.color = lastShotColor;
                });
            }
        }

        // if shootposition is null and HoleController is accessible then
        // set shootposition to the position of the tee
        if (shootPosition == null && HoleController.Instance != null)
        {
            // The tee is used only while no shootPosition has been assigned.
            shootPosition = HoleController.Instance.tee;
        }

        // if shootposition is not null and CannonFireController.Instance is not null
        // then me maintain the cannon's position to match the shootposition
        if (shootPosition != null && CannonFireController.Instance != null)
        {
            // The cannon is pinned to shootPosition every frame, so any other movement of it is
            // overwritten.
            CannonFireController.Instance.transform.position = shootPosition.position;
            CannonFireController.Instance.transform.rotation = shootPosition.rotation;
        }

        // if firecontroller is not null then
        // then let's show the log
        if (fc != null)
            log.text = string.Format("v: {0}; contact: {1}", fc.getVelocity(), fc.isInContact) + "\n" +
                string.Join("\n", log.text.Split('\n').Take(10).ToArray());
    }
}
