/*
 * Shows a live debug readout of a FireController's rigidbodies in a UI Text. Update fetches the
 * shared instance each frame and, when one exists, starts logVelocity by name. logVelocity lists
 * the controller's rigidbodies by descending speed, appends the controller's own rigidbody, and
 * puts a header on top with the sampled move distance, the velocity angle and the contact flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class OnScreenTestController : MonoBehaviour
{

    private FireController fc = null;

    public Text velocityText;

    Vector3 previousPosition;

    float fixedUpdateElaspedTime = 0f;

    float moveDifference = 0f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Reading the instance every frame lets the readout follow whichever instance is current
        // and skip frames while it is null.
        this.fc = FireController.Instance;

        if (fc != null)
        {
            this.StartCoroutine("logVelocity");
        }
    }

    void logVelocity()
    {
        if (this.velocityText == null)
        {
            return;
        }

        var items = fc.GetRigidBodies();

        string text = string.Join("\n",
            items.OrderByDescending(rb => rb.velocity.magnitude).Select(rb =>
                String.Format("{0}\n** vel: {1}, aglVel: {2}, aglDrag: {3}; drag: {4}\n\n",
                    rb.gameObject.name,
                    rb.velocity.magnitude.ToString("0.00"),
                    rb.angularVelocity.magnitude.ToString("0.00"),
                    rb.angularDrag.ToString("0.00"),
                    rb.drag.ToString("0.00")
                )
            ).ToArray()
        );

        text = text + string.Join("\n",
            new List<Rigidbody>() { fc.GetRigidBody() }.Select(rb =>
                String.Format("{0}\n** vel: {1}, aglVel: {2}, aglDrag: {3}; drag: {4}\n\n",
                    rb.gameObject.name,
                    rb.velocity.magnitude.ToString("0.00"),
                    rb.angularVelocity.magnitude.ToString("0.00"),
                    rb.angularDrag.ToString("0.00"),
                    rb.drag.ToString("0.00")
                )
            ).ToArray()
        );

        this.fixedUpdateElaspedTime += Time.deltaTime;

        // The move distance is resampled only after more than 0.1 s of accumulated frame time at
        // normal time scale. At 60 fps this takes seven frames (about 0.117 s), and the last value
        // is shown in between. previousPosition starts at the origin, so the first sample measures
        // distance from there.
        if (fixedUpdateElaspedTime > 0.1f && Time.timeScale == 1f)
        {
            Vector3 currPosition = this.fc.GetRigidBody().transform.position;

            this.moveDifference = (currPosition - previousPosition).magnitude;

            this.previousPosition = currPosition;
            this.fixedUpdateElaspedTime = 0f;
        }

        // The angle is in degrees, 0 when the rigidbody moves straight up and 90 when it moves
        // horizontally.
        float angle = Vector3.Angle(fc.GetRigidBody().velocity.normalized, Vector3.up);

        text = String.Format("Move: {0}, Angle: {1}\n\nIn Contact: {2}\n\n{3}", this.moveDifference, angle, fc.isInContact, text);

        this.velocityText.text = text;
    }
}
