/*
 * Orbits this object around the target about the world up axis each frame by Speed times
 * Extensions.deltaTimeScaled() degrees, negated when isClockWise is false.
 */
using UnityEngine;

public class MoveAroundObject : MonoBehaviour {
	
	public Transform target;
	public float Speed = 5f;
	public bool Enabled = true;
	public bool isClockWise = true;
	
	void LateUpdate () 
	{
		if (target == null) {
			return;
		}
		
		if (!Enabled) {
			return;
		}
		
		transform.RotateAround (target.position, Vector3.up, Speed*Extensions.deltaTimeScaled() * (isClockWise ? 1 : -1));
	}
}
