/*
 * While the accuracy meter's PowerControl is running and no FireController instance exists, shows
 * every child of this object and eases rotateObject about Z toward an angle set by the power
 * rating; otherwise it hides them. The child list is cached in Start, or on first use in OnAwake
 * and OnSetActive, both of which hide the children.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class AccuracyArc : QUARENEXBaseMonoBehaviour<AccuracyArc>
{
    public GameObject rotateObject;
    public float speed = 10.0f;
    private List<Transform> childrenObjects;
    public float maxArc = 21.5f;
    void Start()
    {
        childrenObjects = this.transform.getChildren();
    }
    protected override void OnAwake()
    {
        if (childrenObjects == null)
        {
            childrenObjects = this.transform.getChildren();
        }

        if (childrenObjects.Any(x => x.gameObject.activeInHierarchy))
        {
            childrenObjects.ForEach(x => x.gameObject.SetActive(false));
        }
    }

    protected override void OnSetActive(bool isActive)
    {
        if (childrenObjects == null)
        {
            childrenObjects = this.transform.getChildren();
        }

        if (childrenObjects.Any(x => x.gameObject.activeInHierarchy))
        {
            childrenObjects.ForEach(x => x.gameObject.SetActive(false));
        }
    }

    // Update is called once per frame
    void Update()
    {
        var accuracyControl = AccuracyControl.Instance;
        var controller = accuracyControl != null ? accuracyControl.powerControl : null;
        if (controller != null && controller.state == PowerControl.MeterState.Running && FireController.Instance == null)
        {
            // Checked first so SetActive is called only when a change is needed.
            if (childrenObjects.Any(x => !x.gameObject.activeInHierarchy))
            {
                childrenObjects.ForEach(x=>x.gameObject.SetActive(true));
            }
            
            var powerRating = controller.PowerRating;
            // Shifts the rating about its midpoint so the arc swings both ways: 0.8 becomes 0.3,
            // giving z = 21.5 × 0.3 = 6.45 degrees, and 0.2 becomes -0.3, giving -6.45.
            if (powerRating > 0.5f)
            {
                powerRating -= .5f;
            }
            else if (powerRating < 0.5f)
            {
                powerRating = -1f * ( 0.5f - powerRating) ;
            }

            var requiredAngle = new Vector3();
            
            requiredAngle.z += maxArc * powerRating;
            
            // Slerp moves a fraction of Time.deltaTime × speed toward the target each frame, so
            // the rotation eases in rather than snapping.
            rotateObject.transform.rotation = Quaternion.Slerp(rotateObject.transform.rotation,Quaternion.Euler(requiredAngle), Time.deltaTime * speed);
        }
        else
        {
            if (childrenObjects.Any(x => x.gameObject.activeInHierarchy))
            {
                childrenObjects.ForEach(x => x.gameObject.SetActive(false));
            }
        }
    }
}
