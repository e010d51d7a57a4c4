/*
 * Drives a Rigidbody with forces each physics step. While moveTowards is set, it turns the body to
 * face the direction from that target toward itself and pushes along its local forward. With no
 * target, it pushes backward when within 50 units of CannonFireController.Instance. isReverse
 * reports the backward case to readers such as RotateByVelocity.
 */
using UnityEngine;

public class MoveTowardsObstacle : MonoBehaviour
{
    public bool isEnabled = true;
    public Transform moveTowards;
    Rigidbody _rigidBody;
    public ForceMode foreMode;
    public float moveSpeed = 5f;
    public float rotationSpeed = 5f;

    void Start()
    {
        _rigidBody = GetComponent<Rigidbody>();
    }

    public bool isReverse { get; private set; }
    void FixedUpdate()
    {
        // Reset every step, so isReverse is true only on steps where the backward push ran.
        isReverse = false;
        if (moveTowards != null && moveTowards.ToString() != "null" && _rigidBody != null && isEnabled)
        {
            Vector3 target = moveTowards.position;
            Vector3 direction = (target - transform.position);
            direction = direction.normalized * -1;
            direction.y = 0;

            Quaternion rotation = Quaternion.LookRotation(direction);
            _rigidBody.MoveRotation(Quaternion.Slerp(transform.rotation, rotation, Extensions.deltaTimeScaled() * rotationSpeed));

            // Scaling by mass makes the resulting acceleration independent of mass when foreMode
            // is Force or Impulse.
            Vector3 move = Vector3.forward * (moveSpeed * _rigidBody.mass);
            _rigidBody.AddRelativeForce(move, foreMode);
        }
        else if(moveTowards == null || moveTowards.ToString() == "null")
        {
            if (_rigidBody != null && CannonFireController.Instance != null)
            {
                float distance = Vector3.Distance(CannonFireController.Instance.transform.position, _rigidBody.transform.position);
                if(distance < 50)
                {
                    isReverse = true;
                    Vector3 move = Vector3.forward * (moveSpeed * _rigidBody.mass) * -1;
                    _rigidBody.AddRelativeForce(move, foreMode);
                }
            }
        }
    }
}
