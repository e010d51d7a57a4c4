using UnityEngine;
using UnityEngine.UI;
using System; //for Math

public class iPhoneXAdjustment : MonoBehaviour
{
    /// <summary>
    /// Both start at 0, so the first FixedUpdate sees a change and applies offsets.
    /// </summary>
    float width;
    float height;

    void Start()
    {
        

    }

    /// <summary>
    /// Polls the screen size each physics step and sets offsets only when the size changes, such as
    /// after a rotation.
    /// </summary>
    void FixedUpdate()
    {
        bool deviceDimensionsChanged = false;

        //checks to see if dimentions have changed
        if (width != Screen.width || height != Screen.height)
        {
            width = Screen.width;
            height = Screen.height;

            deviceDimensionsChanged = true;
        }
            

        

        //portrait mode
        if (deviceDimensionsChanged && height > width)
        {

            //ratio = height / width
            float ratio = height / width;

            //round(19.5/ratio,1), result 9 for bangs
            double result = Math.Round(19.5 / ratio, 1);

            // Rounding to one decimal means any quotient from 8.95 to 9.05 counts as 9.
            if (result == 9)
            {
                // The portrait inset lowers the top edge by 100 units.
                GetComponent<RectTransform>().offsetMax = new Vector2(0, -100); //right, top
                GetComponent<RectTransform>().offsetMin = new Vector2(0, 0); //left, bottom
            }
            else
            {
                GetComponent<RectTransform>().offsetMax = new Vector2(0, 0); //right, top
                GetComponent<RectTransform>().offsetMin = new Vector2(0, 0); //left, bottom
            }

        }
        //landscape mode
        else if (deviceDimensionsChanged && height < width)
        {

            //ratio = width / height
            float ratio = width / height;

            //round(19.5/ratio,1), result 9 for bangs
            double result = Math.Round(19.5 / ratio, 1);

            if (result == 9)
            {
                // The landscape inset trims 100 units from both the left and right edges.
                GetComponent<RectTransform>().offsetMax = new Vector2(-100, 0); //right, top
                GetComponent<RectTransform>().offsetMin = new Vector2(100, 0); //left, bottom
            }
            else
            {
                GetComponent<RectTransform>().offsetMax = new Vector2(0, 0); //right, top
                GetComponent<RectTransform>().offsetMin = new Vector2(0, 0); //left, bottom
            }
            
        }
        else if (deviceDimensionsChanged)
        {
            // A square screen clears all offsets.
            GetComponent<RectTransform>().offsetMax = new Vector2(0, 0); //right, top
            GetComponent<RectTransform>().offsetMin = new Vector2(0, 0); //left, bottom
        }
    }
}
