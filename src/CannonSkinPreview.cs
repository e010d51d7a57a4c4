using UnityEngine;

/// <summary>
/// A cannon shown with a skin before it is chosen. Cannon carries the CannonMaterialController
/// that UpdateCannonMaterial gives the two materials to.
/// </summary>
public class CannonSkinPreview : MonoBehaviour
{
    public GameObject Cannon;
    public Material CannonBarrelMaterial;
    public Material CannonWheelMaterial;
    public bool isSelected;

    public void UpdateCannonMaterial()
    {
        Cannon.GetComponent<CannonMaterialController>().SetMaterial(CannonBarrelMaterial, CannonWheelMaterial);
    }
}
