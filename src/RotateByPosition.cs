/*
 * Spins this object about one local axis in proportion to how far it moved since the last frame,
 * like a wheel rolling along its path.
 */
using UnityEngine;

public class RotateByPosition : MonoBehaviour
{

		Vector3 previous = new Vector3 ();
		public float speed = 5;
		public RotateAxis rotateOn = RotateAxis.z;

		void Start ()
		{
				previous = transform.position;
		}

		void LateUpdate ()
		{
				Vector3 direction = transform.position.GetDirection (previous).normalized;
				if (direction.magnitude != 0) {
						float force = 1;
						// Moving 0.2 units with speed 5 turns it 1 degree; previous is only
						// updated when the direction is non-zero.
						float distance = Vector3.Distance (previous, transform.position);
						previous = transform.position;
						if (distance > 0) {
								if(rotateOn == RotateAxis.x) {
									transform.Rotate (new Vector3 (distance * speed * force, 0, 0));
								} else if (rotateOn == RotateAxis.y) {
									transform.Rotate (new Vector3 (0, distance * speed * force, 0));
								} else if (rotateOn == RotateAxis.z) {
									transform.Rotate (new Vector3 (0, 0, distance * speed * force));
								}
						}
				}
		}
}
