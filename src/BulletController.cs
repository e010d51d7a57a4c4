using UnityEngine;

/// <summary>
/// Has no fields, and both of its callbacks are empty.
/// </summary>
public class BulletController : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
