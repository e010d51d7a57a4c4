/*
 * Holds a cannon skin's barrel and wheel materials, title and IAPId; getTitle falls back to the
 * barrel material's name, then to empty.
 */
using UnityEngine;

public class CannonSkinData : MonoBehaviour {
    public Material CannonBarrelMaterial;
    public Material CannonWheelMaterial;
    public string title = string.Empty;
    public string IAPId = string.Empty;

    public string getTitle() {
        return !string.IsNullOrEmpty(title) ? title : CannonBarrelMaterial != null ? CannonBarrelMaterial.name : string.Empty;
    }
}
