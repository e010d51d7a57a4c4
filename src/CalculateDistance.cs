/*
 * Each physics step, stores the straight-line distance between the two assigned objects; if either
 * is missing, distance keeps its last value.
 */
using UnityEngine;

public class CalculateDistance : MonoBehaviour {

    public GameObject object1;
    public GameObject object2;
    public float distance;

	void FixedUpdate () {

        if(object1 != null && object1.ToString() != "null" && object2 != null && object2.ToString() != "null")
        {
            distance = Vector3.Distance(object1.transform.position, object2.transform.position);
        }
	}
}
