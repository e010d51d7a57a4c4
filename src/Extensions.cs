using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Extensions
{
    public static Vector3 normalizeRotationVector(this Vector3 r)
    {
        if (r.x > 180f)
        {
            r.x -= 360f;
        }
        else if (r.x < -180f)
        {
            r.x += 360f;
        }

        if (r.y > 180f)
        {
            r.y -= 360f;
        }
        else if (r.y < -180f)
        {
            r.y += 360f;
        }

        if (r.z > 180f)
        {
            r.z -= 360f;
        }
        else if (r.z < -180f)
        {
            r.z += 360f;
        }
        return r;
    }

    public static T GetComponentAssociated<T>(this GameObject item)
    {
        var component = item.GetComponent<T>();
        var next = item.transform.parent;
        while (component.IsNullOrEmpty())
        {
            if (next == null)
            {
                break;
            }

            component = next.GetComponent<T>();
            next = next.transform.parent;
        }
        return component;
    }

    public static GameObject GetParent(this GameObject item)
    {
        var parent = item.transform;

        while (parent != null)
        {
            if (parent.parent == null)
            {
                break;
            }
            parent = parent.parent;
        }

        return parent.gameObject;
    }

    public static T GetComponentAssociated<T>(this MonoBehaviour item)
    {
        var component = item.GetComponent<T>();
        var next = item.transform.parent;
        while (component.IsNullOrEmpty())
        {
            if (next == null)
            {
                break;
            }
            component = next.GetComponent<T>();
            next = next.transform.parent;
        }
        return component;
    }

    public static IEnumerator SlowMotion(this MonoBehaviour item, float seconds, float timeScale)
    {
        Time.timeScale = timeScale;
        yield return new WaitForSeconds(seconds * Time.timeScale);
        Time.timeScale = 1f;
    }

    public static CannonPlayerState GetPlayerState(this GameObject item)
    {
        CannonPlayerState playerState = item.GetComponentAssociated<CannonPlayerState>();
        if (playerState != null) return playerState;

        AssociatedPlayerState associatedPlayerState = item.GetComponentAssociated<AssociatedPlayerState>();

        if (associatedPlayerState != null && associatedPlayerState.playerState != null)
        {
            return associatedPlayerState.playerState;
        }

        var next = item.transform.parent;
        while (next != null && playerState == null)
        {
            var associatedPlayerStateChild = next.GetComponent<AssociatedPlayerState>();
            if (associatedPlayerStateChild != null && associatedPlayerStateChild.playerState != null)
            {
                playerState = next.GetComponent<AssociatedPlayerState>().playerState;
                break;
            }

            playerState = next.GetComponent<CannonPlayerState>();
            if (playerState != null)
            {
                break;
            }
            next = next.parent;
        }
        return playerState;
    }

    public static CannonPlayerState GetPlayerState(this MonoBehaviour item)
    {
        CannonPlayerState playerState = item.GetComponentAssociated<CannonPlayerState>();

        if (playerState != null) return playerState;

        AssociatedPlayerState associatedPlayerState = item.GetComponentAssociated<AssociatedPlayerState>();
        if (associatedPlayerState != null && associatedPlayerState.playerState != null)
        {
            return associatedPlayerState.playerState;
        }

        var next = item.transform.parent;
        while (next != null && playerState == null)
        {
            if (next.GetComponent<AssociatedPlayerState>() != null && next.GetComponent<AssociatedPlayerState>().playerState != null)
            {
                playerState = next.GetComponent<AssociatedPlayerState>().playerState;
                break;
            }

            playerState = next.GetComponent<CannonPlayerState>();
            if (playerState != null)
            {
                break;
            }
            next = next.parent;
        }
        return playerState;
    }

    public static List<Transform> getAllChildrenByTag(this Transform parent, string tag)
    {
        List<Transform> objects = new List<Transform>();
        foreach (Transform child in parent)
        {
            if (child.tag == tag)
            {
                objects.Add(child.gameObject.transform);
                continue;
            }
            if (child.childCount > 0)
            {
                objects.AddRange(getAllChildrenByTag(child, tag));
            }
        }
        return objects;
    }

    public static List<Transform> getAllChildrenByName(this Transform parent, string name)
    {
        List<Transform> objects = new List<Transform>();
        foreach (Transform child in parent)
        {
            if (child.name == name)
            {
                objects.Add(child.gameObject.transform);
                continue;
            }
            if (child.childCount > 0)
            {
                objects.AddRange(getAllChildrenByName(child, name));
            }
        }
        return objects;
    }

    public static List<Transform> getChildren(this Transform parent)
    {
        List<Transform> objects = new List<Transform>();
        foreach (Transform child in parent)
        {
            objects.Add(child.gameObject.transform);
        }
        return objects;
    }

    public static List<UnityEngine.Object> getAllChildrenByType<T>(this GameObject parent)
    {
        List<UnityEngine.Object> objects = new List<UnityEngine.Object>();
        foreach (Transform child in parent.transform)
        {
            if (child.GetComponents<Component>().Any(c => c.GetType()==typeof(T)))
            {
                objects.Add(child.gameObject.transform);
            }
            if (child.childCount > 0)
            {
                objects.AddRange(getAllChildrenByType<T>(child.gameObject));
            }
        }
        return objects;
    }

    public static List<T> getAllChildComponents<T>(this GameObject parent)
    {
        List<T> objects = new List<T>();
        foreach (Transform child in parent.transform)
        {
            var component = child.GetComponent<T>();
            if (component != null && component.ToString() != "null")
            {
                objects.Add(component);
            }
            if (child.childCount > 0)
            {
                objects.AddRange(getAllChildComponents<T>(child.gameObject));
            }
        }
        return objects;
    }

    public static void DestroyCompletely<T>(this MonoBehaviour gameObject, T destroyObject) where T : UnityEngine.Object, new()
    {

        UnityEngine.Object.Destroy(destroyObject);
        destroyObject = new T();
        UnityEngine.Object.Destroy(destroyObject);
    }

    public static List<GameObject> CheckForCollision(this MonoBehaviour gameObject, Vector2 point)
    {
        List<GameObject> objects = new List<GameObject>();
        if (Camera.main == null)
        {
            return null;
        }
        var wPos = Camera.main.ScreenToWorldPoint(point);
        var wPos2 = new Vector2(wPos.x, wPos.y);
        var ray = Camera.main.ScreenPointToRay(point);
        var hit = Physics2D.Raycast(wPos2, Camera.main.transform.forward);
        if (hit.collider != null && hit.collider.transform != null)
        {
            objects.Add(hit.collider.transform.gameObject);
        }
        RaycastHit hit2;
        if (Physics.Raycast(ray, out hit2, 1000))
        {
            objects.Add(hit2.collider.transform.gameObject);
        }
        objects = objects.GroupBy(x => x.GetInstanceID()).Select(g => g.FirstOrDefault()).Where(x => x != null).ToList();
        return objects;
    }

    public static void Log(string format, params object[] args)
    {
        if (args == null || args.Length == 0)
            Debug.Log(format);
        else
            Debug.Log(string.Format(format, args));
    }

    public static bool IsNullOrEmpty(this object value)
    {
        return value == null || value.ToString() == "null";
    }

    public static Vector3 MoveTowards(Vector3 current, Vector3 destination, float speed, float distanceAtSpeed, float? maxSpeedPercentage = null)
    {
        float step = speed * deltaTimeScaled();

        float distance = Vector3.Distance(current, destination);
        float x = distance / distanceAtSpeed;
        if (maxSpeedPercentage != null)
        {
            if (maxSpeedPercentage != null && x > maxSpeedPercentage)
            {
                x = maxSpeedPercentage.Value;
            }
        }

        step *= (x);
        return Vector3.MoveTowards(current, destination, step);
    }

    public static void Vibrate()
    {
        if (!GameSettings.MuteVibrations)
        {
            #if UNITY_IOS || UNITY_ANDROID
            Handheld.Vibrate();

            #endif
        }
    }

    public static Vector3 GetDirection(this Vector3 from, Vector3 to)
    {
        Vector3 difference = to - from;
        float distance = difference.magnitude;
        return distance > 0f ? difference / distance : Vector3.zero;
    }

    public static float deltaTimeScaled()
    {
        return Time.deltaTime;
    }
}
