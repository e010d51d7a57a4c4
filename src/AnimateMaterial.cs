/*
 * Scrolls one material's texture offset along X or Y every physics step, moving it by speed per
 * second from offsetMin toward offsetMax and jumping back to offsetMin once it passes offsetMax.
 * Start picks the material by name prefix or takes the renderer's main material, and turns the
 * component off for one particular name.
 */
using System.Linq;
using UnityEngine;

public class AnimateMaterial : MonoBehaviour
{
    Material _material = null;
    public enum OffsetOn { X, Y }
    public OffsetOn offsetOn = OffsetOn.Y;
    public float offsetMin = 0;
    public float offsetMax = 1000;
    public float speed = 1;
    private int direction = 1;
    public string marterialName = string.Empty;
    // Start is called before the first frame update
    void Start()
    {
        if (marterialName == "SetA-WaterTexture")
        {
            this.enabled = false;
            return;
        }
        if (!string.IsNullOrEmpty(marterialName))
        {
            // Renderer materials come back as instances whose names carry an added suffix, so
            // matching is by case-insensitive prefix; with no match the field stays null.
            _material = GetComponent<Renderer>().materials.FirstOrDefault(x => x.name.ToLower().StartsWith(marterialName.ToLower()));
        }
        else
        {
            _material = GetComponent<Renderer>().material;
        }
    }

    void FixedUpdate()
    {

        // Example: offsetMin 1 and offsetMax 0 scroll downward and reset to 1 once the value drops
        // below 0.
        direction = (offsetMin < offsetMax ? 1 : -1);
        if (_material.IsNullOrEmpty()) return;
        var offset = _material.mainTextureOffset;
        float value = offset.y;

        if (offsetOn == OffsetOn.X)
        {
            value = offset.x;
        }
        value += (speed * Time.deltaTime * direction);
        if (direction > 0 && value > this.offsetMax)
        {
            value = this.offsetMin;
        }
        else if (direction < 0 && value < this.offsetMax)
        {
            value = this.offsetMin;
        }
        if (offsetOn == OffsetOn.X)
        {
            offset.x = value;
        }
        else
        {
            offset.y = value;
        }

        _material.mainTextureOffset = offset;

    }
}
