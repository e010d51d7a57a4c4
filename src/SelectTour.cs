/*
 * Runs a horizontally dragged carousel of TourItem children and keeps GameSettings.tourIndex on
 * the tour nearest the panel's resting point. Start picks the furthest unlocked tour.
 * setPanelPosition turns each child into a panel position that centres it, and OnUpdate glides the
 * panel toward targetPosition every frame. Dragging pushes targetPosition sideways and reselects
 * the nearest tour, and releasing snaps to that tour's designated position. designatedPosition is
 * indexed by child order while selection uses tourNumber - 1, so the children must be ordered by
 * tourNumber.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SelectTour : QUARENEXTouchMonoBehaviour<SelectTour>
{
    private RectTransform panel;
    /// <summary>
    /// Panel position the carousel glides toward; null until Start or a touch sets it.
    /// </summary>
    private Vector3? targetPosition;

    public float moveSpeed = 10;
    private bool isTouchTarget;

    public Transform centerPosition;
    float tourWidth;
    public int tourIndex;
    /// <summary>
    /// One panel position per TourItem, in GetComponentsInChildren order, at which that tour sits
    /// over centerPosition; rebuilt by setPanelPosition.
    /// </summary>
    private List<Vector3> designatedPosition = new List<Vector3>();

    /// <summary>
    /// Last parent width seen by OnUpdate; together with tourWidth it detects layout changes.
    /// </summary>
    float screenWidth;

    public SelectTour()
    {
        base.averageMoveByMaxWidth = false;
    }

    void Start()
    {
        panel = GetComponent<RectTransform>();
        targetPosition = panel.position;
        var tours = GetComponentsInChildren<TourItem>().ToList();
        int currentTourIndex = 0;
        tours.ForEach(t =>
        {
            var tIndex = t.tourNumber - 1;
            // Tour 0 is always open. Any other tour is open when it is not forceLocked and the
            // previous tour has a complete record with a rating value of at least 0 among those
            // GetTourCourseScore returns for course 3.
            var isUnlock = tIndex == 0 ? true : (t.forceLocked ? false : GameSettings.GetTourCourseScore(tIndex - 1, 3).Any(x => x.Rating.GetHashCode() > -1 && x.isComplete));
            // Keeps the highest open index: with tours 0, 1 and 2 open and 3 locked, the carousel
            // starts on index 2.
            if (isUnlock && tIndex > currentTourIndex)
            {
                currentTourIndex = tIndex;
            }
        });
        tourIndex = currentTourIndex;
    }

    public void setTourPosition()
    {
        if (panel != null)
        {
            setPanelPosition();
        }
    }

    protected override void OnTouchMoved(IEnumerable<TouchDetail> touches)
    {
        if (GameSettings.isDialogOpen || panel == null)
            return;
        // The touch with the most recorded positions is followed, and fewer than 5 positions does
        // not yet count as a drag.
        var firstTouch = touches.OrderByDescending(x => x.NumberOfPosition).FirstOrDefault();
        if (firstTouch == null || firstTouch.NumberOfPosition < 5)
            return;
        if (targetPosition == null)
        {
            targetPosition = panel.position;
        }
        var t = targetPosition.Value;
        int slide = 1000;
        // Scaled by frame time: a 2-pixel move at 0.016 s per frame shifts the target by 2 × 1000
        // × 0.016 = 32 units.
        float touchingAmount = firstTouch.deltaPosition.x * (slide * Time.deltaTime);
        t.x += touchingAmount;
        targetPosition = t;
        isTouchTarget = true;
        StartCoroutine("updateTourIndex");
    }

    void updateTourIndex()
    {
        if (targetPosition == null)
        {
            targetPosition = panel.position;
        }
        int index = 0;
        var distancePoints = designatedPosition.Select(x => new { position = x, index = index++, distance = Vector3.Distance(targetPosition.Value, x) }).ToList();
        // The index is the position in designatedPosition of the point closest to the dragged
        // target; an empty list gives 0.
        tourIndex = distancePoints.OrderBy(x => x.distance).Select(x => x.index).FirstOrDefault();
        // Written to GameSettings too, so OnUpdate sees no mismatch and does not rebuild positions
        // during a drag, which would reset targetPosition.
        GameSettings.tourIndex = tourIndex;

        GetComponentsInChildren<TourItem>().ToList().ForEach(x =>
        {
            x.SetSelectionActive(x.tourNumber - 1 == tourIndex);

        });

    }

    void setPanelPosition()
    {
        // x is zeroed first so the item offsets below are measured from the same panel origin each
        // time.
        panel.localPosition = new Vector3(0, panel.localPosition.y, panel.localPosition.z);
        var tours = GetComponentsInChildren<TourItem>().ToList();
        designatedPosition = new List<Vector3>();
        tours.ForEach(x =>
        {
            var itemPanel = x.GetComponent<RectTransform>();
            var distance = centerPosition.position - itemPanel.position;
            // Example: centre at x 540, item at x 1340 and Screen.width 1080 give 540 - 1340 + 540
            // = -260; y and z follow the panel, so only x differs between entries.
            designatedPosition.Add(new Vector3(distance.x + Screen.width/2, panel.position.y, panel.position.z));
            if (x.tourNumber - 1 == tourIndex)
            {
                // Also aims the glide at the current tour, which is why calling this re-centres
                // the selection.
                targetPosition = designatedPosition.LastOrDefault();
            }

        });

        tours.ForEach(x =>
        {
            x.SetSelectionActive(x.tourNumber - 1 == tourIndex);
        });
    }

    protected override void OnTouchEnd(IEnumerable<TouchDetail> touches)
    {
        if (GameSettings.isDialogOpen)
            return;

        var firstTouch = touches.OrderByDescending(x => x.NumberOfPosition).FirstOrDefault();

        // The index guard keeps designatedPosition[tourIndex] in range, for example before
        // setPanelPosition has filled the list.
        if (firstTouch == null || firstTouch.NumberOfPosition < 5 || designatedPosition == null || designatedPosition.Count <= tourIndex || tourIndex < 0)
            return;
        isTouchTarget = false;
        targetPosition = designatedPosition[tourIndex];
    }

    protected override void OnUpdate()
    {
        var parent = ((RectTransform)transform.parent).GetComponent<RectTransform>();
        // Width of one child slot in world scale; a change here or in the parent's width means the
        // designated positions are stale.
        float newScreen = panel.rect.width * panel.localScale.x / transform.childCount;
        if (parent.rect.width != screenWidth || newScreen != tourWidth)
        {
            screenWidth = parent.rect.width;
            tourWidth = newScreen;
            if (panel != null)
            {
                setPanelPosition();
            }
            Extensions.Log("TourWidth: {0}", tourWidth);
        }
        else if (tourIndex != GameSettings.tourIndex)
        {
            // Reached when the index changed without updateTourIndex, such as after Start, so
            // positions and highlight are rebuilt.
            GameSettings.tourIndex = tourIndex;
            setPanelPosition();
        }

        if (targetPosition != null)
        {
            // Both branches give 100, so the panel moves at moveSpeed × 100 units per second (1000
            // with the default 10) and stops exactly on the target.
            panel.position = Vector3.MoveTowards(panel.position, (Vector3)targetPosition, moveSpeed * (isTouchTarget ? 100 : 100) * Time.deltaTime);

        }
    }

    public void setupCouseSelectPanel(GameObject coursePanel)
    {
        SelectCourseTour selectCourseTour = coursePanel.GetComponent<SelectCourseTour>();
        // The chosen tour, also when coming back from a course before this carousel has started.
        selectCourseTour.setupCourseSelect(GameSettings.tourIndex);
    }
}
