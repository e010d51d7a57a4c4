// Stand-in for the Unity engine's UI components (Graphic, Image, Text, Slider): they keep state only; nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Slider : Behaviour
    {
        private float max = 1f;
        private float current;

        // The setter is a host call: the scene wires the fill.
        public RectTransform fillRect { get; set; }

        // The value stays within 0..maxValue.
        public float maxValue
        {
            set { max = value; current = Mathf.Clamp(current, 0f, max); }
        }

        public float value
        {
            get { return current; }
            set { current = Mathf.Clamp(value, 0f, max); }
        }
    }
}
