// Stand-in for the iTween tweening asset: MoveTo, LookTo and RotateTo add a component that moves or turns its object linearly over the given time, then destroys itself.
using UnityEngine;

public class iTween : MonoBehaviour
{
    private enum Kind
    {
        Move,
        Look,
        Rotate
    }

    private Kind kind;
    private Vector3 goal;
    private float duration;
    private float elapsed;
    private Vector3 startPosition;
    private Quaternion startRotation;
    private bool finished;

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        Launch(target, Kind.Move, position, time);
    }

    // Turns the object to face the point.
    public static void LookTo(GameObject target, Vector3 looktarget, float time)
    {
        Launch(target, Kind.Look, looktarget, time);
    }

    // rotation is the world Euler angles to end at.
    public static void RotateTo(GameObject target, Vector3 rotation, float time)
    {
        Launch(target, Kind.Rotate, rotation, time);
    }

    // A new tween replaces a running one of the same kind on the object.
    private static void Launch(GameObject target, Kind kind, Vector3 goal, float time)
    {
        foreach (iTween running in target.GetComponents<iTween>())
        {
            if (running.kind == kind && !running.finished)
            {
                running.finished = true;
                Destroy(running);
            }
        }
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.goal = goal;
        tween.duration = time;
        tween.startPosition = target.transform.position;
        tween.startRotation = target.transform.rotation;
    }

    private void Update()
    {
        if (finished)
        {
            return;
        }
        elapsed += Time.deltaTime;
        float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
        if (kind == Kind.Move)
        {
            transform.position = Vector3.Lerp(startPosition, goal, t);
        }
        else
        {
            Quaternion end = kind == Kind.Rotate ? Quaternion.Euler(goal) : Quaternion.LookRotation(goal - transform.position);
            transform.rotation = Quaternion.Slerp(startRotation, end, t);
        }
        if (t >= 1f)
        {
            finished = true;
            Destroy(this);
        }
    }
}
