using System.Collections.Generic;
using System.Linq;

public class QUARENEXBaseMonoBehaviour<T> : UnityEngine.MonoBehaviour where T : UnityEngine.MonoBehaviour, new()
{
    /// <summary>
    /// Shared across every object of the same T; destroyed and repeated entries are pruned on read.
    /// </summary>
    private static List<T> _instances = new List<T>();

    public static List<T> Instances
    {
        get
        {
            if (_instances == null) _instances = new List<T>();

            // Unity's overloaded null check drops destroyed objects, an object added again (at
            // OnEnable or on regained focus) is kept once, and a new list is built on each read.
            _instances = _instances.Where(x => x != null).Distinct().ToList();

            return _instances;
        }
        set
        {
            _instances = value;
            _instances = _instances.Where(x => x != null).ToList();

            if (_instances == null) _instances = new List<T>();
        }
    }


    public static T Instance
    {
        get
        {
            // Prefers an object active in the hierarchy, else the first one; null when the list is
            // empty.
            var activeObject = Instances.FirstOrDefault(x => x.gameObject.activeInHierarchy);
            return activeObject != null ? activeObject : Instances.FirstOrDefault();
        }
    }

    void Awake()
    {
        Instances.Add(this as T);
        this.OnAwake();
    }

    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            Instances.Add(this as T);
            this.OnGotFocus();
        }
        else
        {
            this.OnLostFocus();
        }
    }

    protected virtual void OnAwake()
    {

    }

    protected virtual void OnGotFocus()
    {

    }

    protected virtual void OnLostFocus()
    {

    }

    void OnDisable()
    {
        this.OnSetActive(false);
    }

    void OnEnable()
    {
        Instances.Add(this as T);

        this.OnSetActive(true);
    }

    protected virtual void OnSetActive(bool isActive)
    {
    }
}
