using UnityEngine;

/// <summary>
/// One player's cannon in the hole: the strokes played, the time from the tee to holing out, and
/// the parent the cannon rides on once its bullet stuck to a moving object (AttachToObject).
/// </summary>
public class CannonPlayerState : MonoBehaviour
{
    public bool isOnlinePlayer;
    public int Stroke;

    public Transform MoveToParent { get; set; }

    private float startTime;
    private float? completeTime;

    void Start()
    {
        startTime = Time.time;
    }

    public bool isHoleComplete
    {
        get
        {
            return completeTime.HasValue;
        }
        set
        {
            if (value != isHoleComplete)
            {
                completeTime = value ? Time.time : (float?)null;
            }
        }
    }

    /// <summary>
    /// Seconds from the start of the hole until it was completed; null while it is being played.
    /// </summary>
    public float? getTotalHoleElaspedTime()
    {
        return completeTime - startTime;
    }

    public GameObject GetCannonBody()
    {
        var body = transform.Find("Cannon");
        return body != null ? body.gameObject : null;
    }

    public CannonFireController GetCannonFireController()
    {
        return GetComponent<CannonFireController>();
    }

    public bool isFiring()
    {
        var fireController = GetCannonFireController();
        return fireController != null && fireController.IsFiring();
    }
}
