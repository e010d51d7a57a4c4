/*
 * Spins the object further in the direction it was already turned. On each frame where the
 * rotation differs from the stored one, the change in y and x Euler angles, each plus speed ×
 * deltaTime, is applied as a rotation about the local x axis. The result then becomes the stored
 * rotation.
 */
using UnityEngine;

public class WheelRotator : MonoBehaviour
{
    public bool reverseDirection;
    public float speed = 5;
    private Quaternion previousRotation;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (transform.rotation != this.previousRotation)
        {
            Vector3 curRotation = transform.rotation.eulerAngles.normalizeRotationVector();
            Vector3 prevRotation = previousRotation.eulerAngles.normalizeRotationVector();
            // A rising y gives +1 and a rising x gives -1, and reverseDirection flips only the y
            // term; y rising by 2 with speed 5 and deltaTime 0.02 gives +2.1.
            var direction = curRotation.y > prevRotation.y ? 1 : -1;

            if (this.reverseDirection)
            {
                direction = direction * -1;
            }

            float delta = 0;

            if (curRotation.y > prevRotation.y)
            {
                delta = (curRotation.y - prevRotation.y);
            }
            else
            {
                delta = (prevRotation.y - curRotation.y);
            }


            var rotationYFinal = ((delta + (this.speed * Time.deltaTime)) * direction);


            direction = curRotation.x > prevRotation.x ? -1 : 1;

            delta = 0;

            if (curRotation.x > prevRotation.x)
            {
                delta = (curRotation.x - prevRotation.x);
            }
            else
            {
                delta = (prevRotation.x - curRotation.x);
            }


            var rotationXFinal = ((delta + (this.speed * Time.deltaTime)) * direction);


            transform.Rotate(new Vector3(rotationYFinal + rotationXFinal, 0));
            previousRotation = transform.rotation;
        }
    }
}
