/*
 * Destroys its own game object once the time accumulated over physics steps reaches Seconds.
 */
using UnityEngine;

public class DestroyByTime : MonoBehaviour
{
    float elaspedTime = 0;
    public float Seconds = 1f;

    void FixedUpdate()
    {
        elaspedTime += Extensions.deltaTimeScaled();
        if (elaspedTime >= Seconds)
        {
            Destroy(gameObject);
        }
    }
}
