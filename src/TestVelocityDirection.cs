using UnityEngine;

public class TestVelocityDirection : MonoBehaviour
{
    private Rigidbody _rigidBody;
    
    // Start is called before the first frame update
    void Start()
    {
        _rigidBody = GetComponent<Rigidbody>();
        this.transform.position = new Vector3(0.0f, 200.0f, 0.0f);
    }

    // Update is called once per frame
    void Update()
    {
        // Each angle is in degrees, 0 to 180, between the direction of travel and one world axis.
        var angleX = Vector3.Angle(_rigidBody.velocity.normalized, Vector3.right);
        var angleZ = Vector3.Angle(_rigidBody.velocity.normalized, Vector3.forward);
        var angleY = Vector3.Angle(_rigidBody.velocity.normalized, Vector3.up);
    }
}
