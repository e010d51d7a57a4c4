/*
 * Flies the object toward a point 15 to 19 units above destination, steering around "Tree" objects
 * through DetectObjectsAround.MoveTowards while facing that point. The object is destroyed when
 * destination is gone or, if destroyAtDestination is set, when it comes within 1 unit of the
 * point.
 */
using UnityEngine;
using UnityEngine.UI;

public class BirdSpawnController : MonoBehaviour
{
    public Transform destination;
    public float speed = 20f;
    public bool destroyAtDestination = true;
    private float offset = 1f;
    public float maxObstacleDistance = 4f;

    // Use this for initialization
    void Start()
    {
        this.offset = UnityEngine.Random.Range(15, 20);
    }

    // Update is called once per frame
    void Update()
    {
        if (this.destination == null)
        {
            this.DestroyCompletely(this.gameObject);
            return;
        }

        // The integer Range leaves out its upper bound, so the height is 15 to 19, drawn again
        // each frame, which makes the target jitter.
        this.offset = UnityEngine.Random.Range(15, 20);
        Vector3 positionReal = this.destination.position + Vector3.up * offset;

        HitInfo.DirectionState[] directionStates = null;
        DetectObjectsAround.MoveTowards(this.transform, positionReal, this.maxObstacleDistance, this.maxObstacleDistance, speed, directionStates, "Tree");
        this.transform.LookAt(positionReal);

        if (this.destroyAtDestination && Vector3.Distance(this.transform.position, positionReal) < 1)
        {
            this.DestroyCompletely(this.gameObject);
            return;
        }
    }
}
