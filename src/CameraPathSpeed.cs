using UnityEngine;

/**
* an extension of CameraPathPoint storing speed for points on the path
*/
public class CameraPathSpeed : CameraPathPoint {

	/** speed at this position on the path */
	public float _speed			=	1.0f;

	/**
	 * setter and getter for _speed, safeguards with a minimum value of 0.0000001
	 */
	public float speed {
		
		get { return _speed; }
		
		// Clamped so a zero or negative value is stored as 0.0000001, keeping speed above zero.
		set { 
			
			// set speed
			_speed	=	Mathf.Max(value, 0.0000001f);
			
		}
		
	}			

}
