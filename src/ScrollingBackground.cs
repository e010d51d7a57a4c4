/*
 * Scrolls a list of images sideways at a steady rate and wraps each image that passes plus or
 * minus offset to sit one offset behind the image processed before it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollingBackground : MonoBehaviour {
	//IMAGES MUST IN ORDER INDEXED SO FIRST IS FIRST TO LEAVE FIRST
	public List<Transform> Images = new List<Transform>();
	public enum ScrollDirection{Left, Right, None};
	public ScrollDirection direction = ScrollDirection.Right;
	public float speed = 5;
	public float offset = 10;

	// Use this for initialization
	void Start () {
		
	}

  

	void FixedUpdate () {
		if (direction == ScrollDirection.None) 
		{
			return;
		}
		// Speed is divided by 10, so a speed of 5 moves 0.5 units per second.
		var moveX = ((direction == ScrollDirection.Right) ? speed : speed * -1) / 10 * Time.deltaTime;
		// The first image in the list has no predecessor, so it wraps relative to 0.
		var prevX = 0f;
		Images.ForEach(x =>
		{
			var newX = x.localPosition.x + moveX;
			//GOING RIGHT
			if(direction == ScrollDirection.Right)
			{
				if(newX > offset)
				{
					// Example: with offset 10, the first image lands at -10 and each later image
					// lands 10 left of the one before it.
					newX = prevX - offset;
				}
			}else{
				if(newX < offset * -1)
				{
					newX = prevX + offset;
				}
			}

			x.localPosition = new Vector3(newX, x.localPosition.y, x.localPosition.z);
			prevX = newX;
		}
		);
	}
}
