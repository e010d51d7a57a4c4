/*
 * Shrinks the object's local z scale by 0.15 per second from its starting scale until it reaches
 * 0.7; PlayAnimation starts this, and StopAnimation restores the scale and halts it.
 */
using UnityEngine;

public class CannonBodyAnimate : MonoBehaviour
{
	private void Start()
	{
		this.originalScale = base.transform.localScale;
	}

	public void PlayAnimation()
	{
		this.animate = true;
		base.transform.localScale = this.originalScale;
		this.currentState = 0;
	}

	public void StopAnimation()
	{
		this.animate = false;
		base.transform.localScale = this.originalScale;
		this.currentState = 1;
	}

	private void Update()
	{
		if (this.animate && this.currentState == 0)
		{
			base.transform.localScale = new Vector3(base.transform.localScale.x, base.transform.localScale.y, base.transform.localScale.z - 0.15f * Time.deltaTime);
			// Example: from z 1.0 this takes about 2 seconds, then currentState 1 stops further
			// shrinking.
			if (base.transform.localScale.z <= 0.7f)
			{
				this.currentState = 1;
			}
		}
	}

	public int currentState;

	private Vector3 originalScale;

	public bool animate;
}
