using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One touch (or the mouse/keyboard motion posing as one) from its start to its end: the positions
/// it went through and the objects under it when it began, moved and ended.
/// </summary>
public class TouchDetail
{
    public int touchId;
    public List<GameObject> beginCollidingObject;
    public List<GameObject> moveCollidingObjects;
    public List<GameObject> endCollidingObjects;
    /// <summary>
    /// Set when the touch ends; until then the touch is still in progress.
    /// </summary>
    public Vector2? endPosition;
    /// <summary>
    /// When set, deltaPosition is given as a fraction of the screen's larger side instead of in
    /// pixels.
    /// </summary>
    public bool averageMoveByMaxWidth;

    private List<Vector2> positions = new List<Vector2>();

    /// <summary>
    /// The first position; setting it starts the list of positions again.
    /// </summary>
    public Vector2 startPosition
    {
        set
        {
            positions = new List<Vector2>() { value };
        }
    }

    public void AddPosition(Vector2 position)
    {
        positions.Add(position);
    }

    /// <summary>
    /// Counts the start position too.
    /// </summary>
    public int NumberOfPosition
    {
        get
        {
            return positions.Count;
        }
    }

    /// <summary>
    /// The oldest first, starting with the start position.
    /// </summary>
    public IEnumerable<Vector2> GetPositions()
    {
        return positions;
    }

    /// <summary>
    /// The last move: the last position less the one before it, or zero before the touch has
    /// moved.
    /// </summary>
    public Vector2 deltaPosition
    {
        get
        {
            if (positions.Count < 2)
            {
                return new Vector2(0, 0);
            }
            var delta = positions[positions.Count - 1] - positions[positions.Count - 2];
            if (averageMoveByMaxWidth)
            {
                float maxWidth = Mathf.Max(Screen.width, Screen.height);
                delta = new Vector2(delta.x / maxWidth, delta.y / maxWidth);
            }
            return delta;
        }
    }

    /// <summary>
    /// Ended once it has an end position, Moved once a position was added after the start, else
    /// Began.
    /// </summary>
    public TouchEventType EventType
    {
        get
        {
            if (endPosition != null)
            {
                return TouchEventType.Ended;
            }
            return positions.Count > 1 ? TouchEventType.Moved : TouchEventType.Began;
        }
    }
}
