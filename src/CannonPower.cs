/*
 * Publishes this GameObject's PowerControl through the static Instance, assigned in Awake.
 */
using UnityEngine;

public class CannonPower : MonoBehaviour
{
    public static PowerControl Instance { get; set; }
    void Awake()
    {
        Instance = this.GetComponent<PowerControl>();
    }

    void Start()
    {

    }
    
    void FixedUpdate()
    {
 
    }

}
