/*
 * Turns touches, or mouse and arrow-key motion when no touches are present, into TouchDetail
 * records and reports them each frame to the OnTouchBegan, OnTouchMoved and OnTouchEnd overrides
 * of subclasses. Update first toggles mouse (M) and keyboard (K) detection, then runs OnTouch.
 * Only when OnTouch found no touches does OnNonTouch build a single synthetic record with id 99.
 * Both paths call updateSubscribers, which notifies by each record's event type and then removes
 * completed records. The record list is reset on awake, focus changes and activation changes,
 * dropping any half-finished gesture.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QUARENEXTouchMonoBehaviour<T> : QUARENEXBaseMonoBehaviour<T> where T : MonoBehaviour, new()
{
    public bool detectMouseInput = false;
    private bool trackMouseInput = false;
    /// <summary>
    /// Real touches use their Unity fingerId; the mouse/keyboard record uses this fixed id so it
    /// can be found again in touchDetails.
    /// </summary>
    private const int keyboardId = 99;

    private List<TouchDetail> touchDetails = new List<TouchDetail>();

    public bool detectKeyboardInput = true;
    public float keyboardSpeed = 8f;
    public float mouseMoveSpeed = 12f;
    private Vector2 keyBoardMove;
    private Vector2 mouseMove;

    protected bool averageMoveByMaxWidth = false;

    protected override void OnAwake()
    {
        base.OnAwake();
        this.touchDetails = new List<TouchDetail>();
    }

    protected override void OnGotFocus()
    {
        base.OnGotFocus();
        this.touchDetails = new List<TouchDetail>();
    }

    protected override void OnLostFocus()
    {
        base.OnLostFocus();
        this.touchDetails = new List<TouchDetail>();
    }

    protected override void OnSetActive(bool isActive)
    {
        base.OnSetActive(isActive);
        this.touchDetails = new List<TouchDetail>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.M))
        {
            this.detectMouseInput = !this.detectMouseInput;
        }

        if (Input.GetKeyUp(KeyCode.K))
        {
            this.detectKeyboardInput = !this.detectKeyboardInput;
        }

        // Non-touch input is read only when touch is enabled but no touches arrived this frame;
        // with GameSettings.disableTouch set, neither path runs.
        if (!GameSettings.disableTouch && !OnTouch(Input.touches.ToList()))
        {
            if (this.detectMouseInput || this.detectKeyboardInput)
            {
                OnNonTouch();
            }
        }

        StartCoroutine("OnUpdate");
    }

    protected virtual void OnUpdate()
    {

    }

    void FixedUpdate()
    {
        StartCoroutine("OnFixedUpdate");
    }

    protected virtual void OnFixedUpdate()
    {

    }

    void LateUpdate()
    {
        StartCoroutine("OnLateUpdate");
    }

    protected virtual void OnLateUpdate()
    {

    }

    private bool OnTouch(List<Touch> touches)
    {
        // Returning false lets Update fall back to mouse and keyboard input.
        if (touches.Count == 0)
            return false;

        // begin
        this.touchDetails
            .AddRange(touches
                .Where(touch => touch.phase == TouchPhase.Began)
                .Select(touch => new TouchDetail
                {
                    touchId = touch.fingerId,
                    startPosition = touch.position,
                    beginCollidingObject = this.checkForCollision(touch),
                    averageMoveByMaxWidth = this.averageMoveByMaxWidth,
                }));

        // move
        touches
            .Where(touch => touch.phase == TouchPhase.Moved)
            .ToList()
            .ForEach(touch =>
            {
                // Moves and ends for fingers with no record, for example after a focus reset
                // cleared the list mid-gesture, are ignored.
                var index = this.touchDetails.FindIndex(x => x.touchId == touch.fingerId);
                if (index > -1)
                {
                    this.touchDetails[index].AddPosition(touch.position);
                    this.touchDetails[index].moveCollidingObjects = this.checkForCollision(touch);
                }
            });

        // handle end or cancelled
        var completedTouchIndexes = new List<int>();
        touches
            .Where(touch => touch.phase == TouchPhase.Ended)
            .ToList()
            .ForEach(touch =>
            {
                var index = this.touchDetails.FindIndex(x => x.touchId == touch.fingerId);
                if (index > -1)
                {
                    this.touchDetails[index].AddPosition(touch.position);
                    this.touchDetails[index].endPosition = touch.position;
                    this.touchDetails[index].endCollidingObjects = this.checkForCollision(touch);

                    // Ended records are only queued here; they stay in the list until
                    // updateSubscribers has reported them.
                    completedTouchIndexes.Add(index);
                }
            });

        touches
            .Where(touch => touch.phase == TouchPhase.Canceled)
            .ToList()
            .ForEach(touch =>
            {
                var index = this.touchDetails.FindIndex(x => x.touchId == touch.fingerId);
                if (index > -1)
                {
                    // Cancelled touches are removed without an end position or end collision
                    // check.
                    completedTouchIndexes.Add(index);
                }
            });

        updateSubscribers(completedTouchIndexes);

        return true;
    }

    private void OnNonTouch()
    {
        // Mouse deltas accumulate in mouseMove, so the point reported is a running offset from
        // where motion started, not a screen position.
        var mouseX = this.detectMouseInput ? Input.GetAxis("Mouse X") * mouseMoveSpeed : 0f;
        var mouseY = this.detectMouseInput ? Input.GetAxis("Mouse Y") * mouseMoveSpeed : 0f;
        this.mouseMove += this.detectMouseInput ? new Vector2(mouseX, mouseY) : new Vector2(0, 0);
        var point = this.mouseMove;

        if ((Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.DownArrow))
            && this.detectKeyboardInput)
        {
            var keyboardDistance = this.keyboardSpeed;
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                this.keyBoardMove.x += keyboardDistance * -1;
                mouseX = keyboardDistance * -1;
            }
            if (Input.GetKey(KeyCode.RightArrow))
            {
                this.keyBoardMove.x += keyboardDistance;
                mouseX = keyboardDistance;
            }
            if (Input.GetKey(KeyCode.UpArrow))
            {
                this.keyBoardMove.y += keyboardDistance;
                mouseY = keyboardDistance;
            }
            if (Input.GetKey(KeyCode.DownArrow))
            {
                this.keyBoardMove.y += keyboardDistance * -1;
                mouseY = keyboardDistance * -1;
            }

            // Arrow keys override the mouse point: while any arrow is held, point becomes the
            // accumulated keyboard offset, which grows by keyboardSpeed per held key per frame,
            // and releasing all arrows resets it. With keyboardSpeed 8 and Left held three frames,
            // keyBoardMove.x is -24.
            point = this.keyBoardMove;
        }
        else
        {
            this.keyBoardMove = new Vector2(0, 0);
        }

        // Any motion this frame starts or continues tracking. The first still frame after tracking
        // sends one last call with trackMouseInput false, which ends the id-99 record, and then
        // both accumulated offsets are cleared.
        if (mouseX != 0 || mouseY != 0)
        {
            this.trackMouseInput = true;
            this.OnMouseMove(point, new Vector2(mouseX, mouseY));
        }
        else if (this.trackMouseInput)
        {
            this.trackMouseInput = false;

            var index = this.touchDetails.FindIndex(k => k.touchId == keyboardId);
            // The record's deltaPosition is passed instead of zero because OnMouseMove returns
            // early on a zero vector and would not end the record.
            if (index > -1)
                this.OnMouseMove(point, this.touchDetails[index].deltaPosition);

            this.mouseMove = new Vector2(0, 0);
            this.keyBoardMove = new Vector2(0, 0);
        }
    }

    private void OnMouseMove(Vector2 point, Vector2 movement)
    {
        if (movement == new Vector2(0, 0))
        {
            // no reason to track state
            return;
        }

        var keyboardIndex = this.touchDetails.FindIndex(x => x.touchId == keyboardId);
        var completedTouchIndexes = new List<int>();

        // The three branches create the record on the first moving frame, add a position on later
        // moving frames, and finish it with an end position once tracking has stopped.
        if (this.trackMouseInput && keyboardIndex == -1)
        {
            var touchDetail = new TouchDetail
            {
                touchId = keyboardId,
                startPosition = point,
                beginCollidingObject = this.checkForCollision(point),
                averageMoveByMaxWidth = this.averageMoveByMaxWidth,
            };

            this.touchDetails.Add(touchDetail);
        }
        else if (this.trackMouseInput && keyboardIndex > -1)
        {
            this.touchDetails[keyboardIndex].AddPosition(point);
            this.touchDetails[keyboardIndex].moveCollidingObjects = this.checkForCollision(point);

            if (this.touchDetails[keyboardIndex].endPosition != null)
            {
                completedTouchIndexes.Add(keyboardIndex);
            }
        }
        else if (!this.trackMouseInput && keyboardIndex > -1)
        {
            this.touchDetails[keyboardIndex].AddPosition(point);
            this.touchDetails[keyboardIndex].endPosition = point;
            this.touchDetails[keyboardIndex].endCollidingObjects = this.checkForCollision(point);
            completedTouchIndexes.Add(keyboardIndex);
        }

        updateSubscribers(completedTouchIndexes);
    }

    private List<GameObject> checkForCollision(Touch touch)
    {
        return this.checkForCollision(touch.position);
    }

    private List<GameObject> checkForCollision(Vector2 point)
    {
        var collidingObjects = new List<GameObject>();

        // Returns null rather than an empty list when there is no main camera, so the stored
        // collision lists are null in that case.
        if (Camera.main == null)
        {
            return null;
        }

        // Two hits are gathered: a 2D raycast from the point's world x/y along the camera's
        // forward, and a 3D ray through the screen point up to 1000 units; either may add an
        // object.
        var worldPoint = Camera.main.ScreenToWorldPoint(point);

        var posInCam = new Vector2(worldPoint.x, worldPoint.y);
        Ray ray = Camera.main.ScreenPointToRay(point);
        RaycastHit2D hit2D = Physics2D.Raycast(posInCam, Camera.main.transform.forward);
        if (hit2D.collider != null && hit2D.collider.transform != null)
        {
            collidingObjects.Add(hit2D.collider.transform.gameObject);
        }

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 1000))
        {
            collidingObjects.Add(hit.collider.transform.gameObject);
        }

        // Grouping by instance id keeps one entry when both raycasts hit the same object.
        collidingObjects = collidingObjects
            .GroupBy(x => x.GetInstanceID())
            .Select(Enumerable.FirstOrDefault)
            .Where(x => x != null)
            .ToList();

        return collidingObjects;
    }

    private void updateSubscribers(List<int> completedTouchIndexes)
    {
        // Removal runs from the highest index down, so removing one entry does not shift the
        // indexes still waiting; Distinct stops a record being removed twice.
        completedTouchIndexes = completedTouchIndexes
            .Distinct()
            .OrderByDescending(x => x)
            .ToList();

        // Records are grouped by their current EventType, and a callback is skipped when its group
        // is empty. Completed records are removed only after all three callbacks have run.
        var touchesBegan = this.touchDetails.Where(x => x.EventType == TouchEventType.Began).ToList();
        if (touchesBegan.Count > 0)
        {
            this.OnTouchBegan(touchesBegan);
        }

        var touchesMoved = this.touchDetails.Where(x => x.EventType == TouchEventType.Moved).ToList();
        if (touchesMoved.Count > 0)
        {
            this.OnTouchMoved(touchesMoved);
        }

        var touchesEnded = this.touchDetails.Where(x => x.EventType == TouchEventType.Ended).ToList();
        if (touchesEnded.Count > 0)
        {
            this.OnTouchEnd(touchesEnded);
        }

        // remove touches that have been completed
        completedTouchIndexes
            .ForEach(x =>
            {
                this.touchDetails.RemoveAt(x);
            });
    }

    protected virtual void OnTouchEnd(IEnumerable<TouchDetail> touches)
    {

    }

    protected virtual void OnTouchBegan(IEnumerable<TouchDetail> touches)
    {

    }

    protected virtual void OnTouchMoved(IEnumerable<TouchDetail> touches)
    {

    }

    void OnDestroy()
    {
        this.touchDetails = null;
    }
}
