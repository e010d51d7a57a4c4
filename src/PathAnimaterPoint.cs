/*
 * Only in the editor when not playing, on start and on inspector edits, this copies the object's
 * world position into its path point; with no path and no id, it takes an id from a count of
 * unassigned tagged points.
 */
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class PathAnimaterPoint : QUARENEXBaseMonoBehaviour<PathAnimaterPoint> {

	public int pointId = -1;
	public CameraPath sourcePath;
	public bool update;

	// Use this for initialization
	void Start () {
		UpdateActive ();	
	}

	void OnValidate()
	{
		UpdateActive ();	
	}

	private void UpdateActive ()
	{
		if (Application.isEditor && !Application.isPlaying) {
			if (sourcePath != null && sourcePath.ToString() != "null")
			{
				var point = sourcePath.GetPoint (pointId);
				point.localPosition = transform.position;
			}
			else if(pointId < 0)
			{
				var unassignedPointCount = GameObject.FindGameObjectsWithTag("PathPoint").Select(x => x.GetComponent<PathAnimaterPoint>()).Where(x => !x.IsNullOrEmpty() && x.sourcePath.IsNullOrEmpty()).Count();
				// For example, three tagged points with no path give pointId 2.
				pointId = unassignedPointCount - 1;
			}

		}
	}

}
