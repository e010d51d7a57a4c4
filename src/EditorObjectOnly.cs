/*
 * Keeps its GameObject active only in the editor outside play mode, and deactivates it everywhere
 * else.
 */
using UnityEngine;

public class EditorObjectOnly : MonoBehaviour
{
    void Start()
    {
        UpdateActive();
    }
    void OnValidate()
    {
        UpdateActive();
    }
    void Awake()
    {
        UpdateActive();
    }
    void UpdateActive()
    {
        if (Application.isEditor && !Application.isPlaying)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

}
