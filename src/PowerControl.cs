using UnityEngine;

/// <summary>
/// A meter whose rating sweeps from 0 to 1 and back while it runs, and stays where it was
/// stopped. The power meter (CannonPower) and the accuracy meter (AccuracyControl) are each one.
/// </summary>
public class PowerControl : MonoBehaviour
{
    public enum MeterState
    {
        Stopped,
        Running
    }

    /// <summary>
    /// Sweeps (0 to 1 or back) per second, before the bullet's meter speed multiplier.
    /// </summary>
    public float speed = 1f;

    public MeterState state { get; private set; }

    public float PowerRating { get; private set; }

    private float elapsedTime;
    private float speedMultiplier = 1f;

    internal void Run(float multiplier)
    {
        speedMultiplier = multiplier;
        elapsedTime = 0f;
        PowerRating = 0f;
        state = MeterState.Running;
    }

    internal void Stop()
    {
        state = MeterState.Stopped;
    }

    void Update()
    {
        if (state == MeterState.Running)
        {
            elapsedTime += Time.deltaTime;
            PowerRating = Mathf.PingPong(elapsedTime * speed * speedMultiplier, 1f);
        }
    }
}
