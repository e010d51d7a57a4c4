/*
 * Spins this object about one chosen local axis every frame by Speed times
 * Extensions.deltaTimeScaled() degrees, negated when isClockWise is false; Enabled pauses it.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour {
	
	public  float Speed = 5f;
	public  bool Enabled = true;
	public bool isClockWise = true;
	public RotateAxis rotateOn = RotateAxis.z;

	void LateUpdate ()
	{
		if (!Enabled) {
			return;
		}

		if(rotateOn == RotateAxis.x) {
			transform.Rotate (new Vector3(Extensions.deltaTimeScaled() * Speed * (isClockWise ? 1 : -1), 0, 0));
		} else if (rotateOn == RotateAxis.y) {
			transform.Rotate (new Vector3(0, Extensions.deltaTimeScaled() * Speed * (isClockWise ? 1 : -1), 0));
		} else if (rotateOn == RotateAxis.z) {
			transform.Rotate (new Vector3(0, 0, Extensions.deltaTimeScaled() * Speed * (isClockWise ? 1 : -1)));
		}
	}
}
