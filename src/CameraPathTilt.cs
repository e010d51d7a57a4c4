using UnityEngine;

/**
* an extension of CameraPathPoint altering tilt (rotation around local Z-axis)
*/
public class CameraPathTilt : CameraPathPoint {
	
	/** the rotation of the camera around it's local Z-axis at this point in the path */
	public float tilt	=	60f;

}
