/*
 * Spins this object about one local axis each physics step by the speed of the MoveObject
 * Rigidbody, turning backward while that body's MoveTowardsObstacle reports isReverse.
 */
using UnityEngine;

public class RotateByVelocity : MonoBehaviour
{
		MoveTowardsObstacle moveTowardsObstacle;
		public Rigidbody MoveObject;
		Vector3 previous = new Vector3 ();
		public float speed = 5;
		public RotateAxis rotateOn = RotateAxis.z;

		void Start ()
		{
				previous = transform.position;
				if (MoveObject != null) {
						// Looked up once, so later changes to MoveObject are not seen.
						moveTowardsObstacle = MoveObject.GetComponent<MoveTowardsObstacle> ();
				}
		}

		void FixedUpdate ()
		{
				Vector3 direction = transform.position.GetDirection (previous).normalized;
				if (direction.magnitude != 0) {
						float force = 1;
						if (moveTowardsObstacle != null) {
								// Magnitude carries no sign, so reversal comes from this flag: a
								// body speed of 2 with speed 5 gives 10 degrees a step, or -10
								// when reversing.
								force = moveTowardsObstacle.isReverse ? -1 : 1;
						}
						float velocity = MoveObject.velocity.magnitude;
						previous = transform.position;
						if (velocity != 0) {
								if(rotateOn == RotateAxis.x) {
									transform.Rotate (new Vector3 (velocity * speed * force, 0, 0));
								} else if (rotateOn == RotateAxis.y) {
									transform.Rotate (new Vector3 (0, velocity * speed * force, 0));
								} else if (rotateOn == RotateAxis.z) {
									transform.Rotate (new Vector3 (0, 0, velocity * speed * force));
								}
						}
				}
		}
}
