/*
 * On Start, creates one copy of spawnItemPrefab at this object's position and rotation and parents
 * it here.
 */
using UnityEngine;

public class SpawnItem : MonoBehaviour {
    public GameObject spawnItemPrefab;
    GameObject item;
	// Use this for initialization
	void Start () 
    {
        item = Instantiate<GameObject>(spawnItemPrefab, this.transform.position, this.transform.rotation);
        item.transform.parent = this.transform;
	}


}
