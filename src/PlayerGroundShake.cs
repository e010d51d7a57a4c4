/*
 * Knocks the current cannon player up along its own up axis with an impulse when it is closer than
 * maxDistance.
 */
using UnityEngine;

public class PlayerGroundShake : TransformAction
{
	public bool Enabled = false;
	public float maxDistance = 100f;
	public float maxForce = 10f;
	public float minForce = 10f;

	protected override void OnRun ()
	{
		if (Enabled) {
			var player = GameController.GetCurrentCannonPlayer();
			if(player != null && player.GetComponent<Rigidbody>() != null) {
				float dist = Vector3.Distance(transform.position,player.transform.position);
				if(dist < maxDistance) {
					// Force falls linearly from maxForce to minForce with distance; with maxForce
					// 20, minForce 10 and dist 50 of 100, 10 × 0.5 + 10 = 15.
					float force = maxForce == minForce ? maxForce : (maxForce - minForce) * (1 - (dist/maxDistance)) + minForce;
					Rigidbody rb = player.GetComponent<Rigidbody> ();
					rb.AddForce (rb.transform.up * force, ForceMode.Impulse);
				}
			}
		}
	}
}
