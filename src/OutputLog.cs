using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds no logic yet; the empty Start only makes the component attachable.
/// </summary>
public class OutputLog : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }
}
