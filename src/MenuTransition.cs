/*
 * Slides a UI element toward onEnabledPosition each frame and snaps it to onDisabledPosition on
 * disable, so each re-enable replays the slide.
 */
using UnityEngine;

public class MenuTransition : MonoBehaviour {
    public Vector3 onEnabledPosition;
    public Vector3 onDisabledPosition;
    private RectTransform rectTransform;
    
	// Use this for initialization
	void Start () {
        rectTransform = GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	void Update () {
        // At speed 10 and 0.02s frames it moves at most 0.2 units, never overshooting.
        rectTransform.localPosition = Vector3.MoveTowards(rectTransform.localPosition, onEnabledPosition, speed * Time.deltaTime);
	}
    void OnDisable()
    {
       
        // The object can be disabled before Start has cached the component.
        if (rectTransform == null)
        {
            return;
        }
        rectTransform.localPosition = onDisabledPosition;
    }
   
    void OnEnable()
    {
    }

    public float speed = 10;

}
