using UnityEngine;

/// <summary>
/// Has no behavior, since Start and Update are empty.
/// </summary>
public class iTweenTransformAnimate : MonoBehaviour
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
