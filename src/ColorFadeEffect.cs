/*
 * Each frame while isActive is set, fades the color of an Image and a Text on the same object back
 * and forth between color1 and color2.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorFadeEffect : MonoBehaviour
{
    private Image image;

    private Text text;
    
    public Color color1 = Color.white;
    public Color color2 = Color.green;
    public float speed = 10.0f;
    public Color lerpedColor = Color.white;
    public bool isActive = true;

    void Start()
    {
        image = GetComponent<Image>();
        text = GetComponent<Text>();

        lerpedColor = color1;
    }

    void Update()
    {
        if (!isActive)
            return;
        
        // PingPong runs t from 0 to 1 and back, so at speed 10 t reaches 1 at 0.1 s and returns to
        // 0 at 0.2 s, one full cycle.
        lerpedColor = Color.Lerp(color1, color2, Mathf.PingPong(speed * Time.time, 1));
        
        if (image != null )
        {
            image.color = lerpedColor;
        }
        
        if (text != null)
        {
            text.color = lerpedColor;
        }
    }
}
