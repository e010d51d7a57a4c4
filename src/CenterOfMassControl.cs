using UnityEngine;

public class CenterOfMassControl : MonoBehaviour
{
	public Vector3 point;
	Vector3 _original_point;
	Rigidbody _rigidBody;

	// Use this for initialization
	void Start() {
		_original_point = point;
		_rigidBody = GetComponent<Rigidbody>();
		// Runtime edits to point reach the body on the next physics step.
		_rigidBody.centerOfMass = point;
	}

	void FixedUpdate() {
		if (point != _original_point)
		{
			_original_point = point;
			_rigidBody.centerOfMass = point;
		}
	}
}
