using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts a skin on a cannon: the barrel material on the barrel's renderers and the wheel material
/// on the wheels'.
/// </summary>
public class CannonMaterialController : MonoBehaviour
{
    public List<Renderer> barrelRenderers = new List<Renderer>();
    public List<Renderer> wheelRenderers = new List<Renderer>();

    /// <summary>
    /// A null material leaves those renderers as they are.
    /// </summary>
    public void SetMaterial(Material barrel, Material wheel)
    {
        if (barrel != null)
        {
            barrelRenderers.ForEach(x => x.material = barrel);
        }

        if (wheel != null)
        {
            wheelRenderers.ForEach(x => x.material = wheel);
        }
    }
}
