/*
 * Keeps the attached Rigidbody's centerOfMass equal to the inspector-set point, writing it at
 * Start and again in any physics step after point changes.
 */
using UnityEngine;

public class CenterOfMassControl : MonoBehaviour
{
	public Vector3 point;
	Vector3 _appliedPoint;
	Rigidbody _rigidBody;

	// Use this for initialization
	void Start() {
		_appliedPoint = point;
		_rigidBody = GetComponent<Rigidbody>();
		_rigidBody.centerOfMass = point;
	}

	void FixedUpdate() {
		if (point != _appliedPoint)
		{
			_appliedPoint = point;
			_rigidBody.centerOfMass = point;
		}
	}
}
