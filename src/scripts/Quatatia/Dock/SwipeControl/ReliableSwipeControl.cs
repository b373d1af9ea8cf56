/*
 * Turns raw touch or mouse input into drag callbacks and a single swipe direction, using a
 * coroutine the caller starts and stops. SwipeInput polls once per fixed update: touches are
 * handled when any exist, otherwise mouse buttons 0 to 2. For each tracked finger or button it
 * keeps the start position, for the swipe test, and the last reported position, for drag deltas.
 * On release it calls onEndDrag and, if the total movement exceeds SwipeThreshold, maps that
 * movement through SwipeType to a SwipeTrigger.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    using Input = UnityEngine.Input;

    public class ReliableSwipeControl
    {
        private SwipeDirection _swipeType;

        /// <summary>
        /// Minimum total movement in pixels between press and release before a swipe is reported.
        /// </summary>
        public float SwipeThreshold = 10f;
        /// <summary>
        /// Minimum movement before the first drag callback after a press; later moves are reported
        /// at any size.
        /// </summary>
        private const float dragThreshold = 10f;

        /// <summary>
        /// Fingers found missing in a cleanup pass, collected so they can be removed after the
        /// enumeration over activeTouches ends.
        /// </summary>
        private Dictionary<int, Touch> touchesToRemove;

        public ReliableSwipeControl()
        {
        }

        public SwipeDirection SwipeType
        {
            get { return _swipeType; }
            set { _swipeType = value; }
        }

        /// <summary>
        /// Only the axis chosen by SwipeType counts; a delta of (-40, 0) in Horizontal mode gives
        /// Right, positive x gives Left, negative y gives Up. A zero component or any other
        /// SwipeType gives None.
        /// </summary>
        private SwipeTrigger GetSwipeTrigger(Vector2 delta)
        {
            switch (SwipeType)
            {
                case SwipeDirection.Horizontal:
                    if (delta.x < 0)
                    {
                        return SwipeTrigger.Right;
                    }
                    else if (delta.x > 0)
                    {
                        return SwipeTrigger.Left;
                    }
                    break;
                case SwipeDirection.Vertical:
                    if (delta.y < 0)
                    {
                        return SwipeTrigger.Up;
                    }
                    else if (delta.y > 0)
                    {
                        return SwipeTrigger.Down;
                    }
                    break;
            }
            return SwipeTrigger.None;
        }

        /// <summary>
        /// Every callback except checkPosition is invoked without a null check, so all must be set;
        /// a null checkPosition accepts every press. The loop never exits by itself.
        /// </summary>
        public IEnumerator SwipeInput(Action<SwipeTrigger> onSwipe, HitCheck checkPosition, BeginDragEvent onBeginDrag,
            DragEvent onDrag, EndDragEvent onEndDrag)
        {
            Dictionary<int, Touch> activeTouches = new Dictionary<int, Touch>();
            Dictionary<int, Vector2> deltaTouches = new Dictionary<int, Vector2>();
            Dictionary<int, Vector3> activeButtons = new Dictionary<int, Vector3>();
            Dictionary<int, Vector3> deltaButtons = new Dictionary<int, Vector3>();
            
            // One flag shared by all fingers and buttons: set on any press and cleared by the next
            // drag report, which therefore has to pass dragThreshold.
            bool dragStarted = false;
            while (true)
            {
                if (Input.touches.Length > 0)
                {
                    foreach (Touch t in Input.touches)
                    {
                        switch (t.phase)
                        {
                            case TouchPhase.Began:
                                // A press rejected by the hit check is never tracked, so its later
                                // Moved and Ended phases are ignored.
                                if (checkPosition != null && !checkPosition(t.position)) continue;
                                activeTouches[t.fingerId] = t;
                                deltaTouches[t.fingerId] = t.position;
                                dragStarted = true;
                                onBeginDrag(t.position);
                                break;
                            case TouchPhase.Ended:
                                if (activeTouches.ContainsKey(t.fingerId))
                                {
                                    onEndDrag();
                                    Vector2 deltaEnd = t.position - activeTouches[t.fingerId].position;
                                    // Uses the start position, so a finger that wanders and
                                    // returns near its origin yields no swipe: start (100,50) and
                                    // end (60,50) give magnitude 40, above 10, so a swipe is
                                    // reported.
                                    if (deltaEnd.magnitude > SwipeThreshold)
                                    {
                                        onSwipe(GetSwipeTrigger(deltaEnd));
                                    }
                                    activeTouches.Remove(t.fingerId);
                                    deltaTouches.Remove(t.fingerId);
                                }
                                break;
                            case TouchPhase.Moved:
                                if (activeTouches.ContainsKey(t.fingerId))
                                {
                                    Vector2 deltaDrag = t.position - deltaTouches[t.fingerId];
                                    // True when no press has occurred since the last report, or
                                    // when the move exceeds dragThreshold; only then is the last
                                    // position advanced, so small first moves accumulate.
                                    if ((dragStarted && deltaDrag.magnitude > dragThreshold) || !dragStarted)
                                    {
                                        deltaTouches[t.fingerId] = t.position;
                                        onDrag(t.position, deltaDrag);
                                        dragStarted = false;
                                    }
                                }
                                break;
                        }
                    }
                }
                else
                {
                    // The mouse path runs only in frames without touches, covering the left, right
                    // and middle buttons.
                    for (int i = 0; i <= 2; i++)
                    {
                        // Also begins a drag for a button already held but not tracked, for
                        // example one held while touches ended.
                        if (Input.GetMouseButtonDown(i) || (Input.GetMouseButton(i) && !activeButtons.ContainsKey(i)))
                        {
                            // A failed hit check skips the rest of this button's work for the
                            // frame, including the release test.
                            if (checkPosition != null && !checkPosition(Input.mousePosition)) continue;
                            activeButtons[i] = Input.mousePosition;
                            deltaButtons[i] = Input.mousePosition;
                            dragStarted = true;
                            onBeginDrag(Input.mousePosition);
                        }
                        if (activeButtons.ContainsKey(i))
                        {
                            Vector2 deltaDrag = Input.mousePosition - deltaButtons[i];
                            if ((dragStarted && deltaDrag.magnitude > dragThreshold) || !dragStarted)
                            {
                                deltaButtons[i] = Input.mousePosition;
                                onDrag(Input.mousePosition, deltaDrag);
                                dragStarted = false;
                            }
                        }
                        // Ends tracking either on the release frame or whenever the button is no
                        // longer held.
                        if (Input.GetMouseButtonUp(i) || !Input.GetMouseButton(i))
                        {
                            if (activeButtons.ContainsKey(i))
                            {
                                onEndDrag();
                                Vector2 deltaEnd = Input.mousePosition - activeButtons[i];
                                if (deltaEnd.magnitude > SwipeThreshold)
                                {
                                    onSwipe(GetSwipeTrigger(deltaEnd));
                                }
                                activeButtons.Remove(i);
                                deltaButtons.Remove(i);
                            }
                        }
                    }
                }

                // A count mismatch means a tracked finger vanished without an Ended phase being
                // seen; each such finger is ended here, after which onSwipe runs only when the
                // movement exceeds SwipeThreshold.
                if (Input.touches.Length != activeTouches.Count)
                {
                    touchesToRemove = new Dictionary<int, Touch>();
                    foreach (Touch t in activeTouches.Values)
                    {
                        if (!Input.touches.Any(x => x.fingerId == t.fingerId))
                        {
                            onEndDrag();
                            Vector2 deltaEnd = t.position - deltaTouches[t.fingerId];
                            if (deltaEnd.magnitude > SwipeThreshold)
                            {
                                onSwipe(GetSwipeTrigger(deltaEnd));
                            }
                            /*wollen eigentlich keine Removes während einer Enumerationsschleife.
                            * darum erstmal in Dictionary und dann nach der Schleife alle Einträge entfernen.*/
                            touchesToRemove[t.fingerId] = t;
                        }
                    }

                    foreach (Touch t in touchesToRemove.Values)
                    {
                        activeTouches.Remove(t.fingerId);
                        deltaTouches.Remove(t.fingerId);
                    }
                }

                // Waits for the next physics step, so polling follows the fixed timestep rather
                // than the frame rate.
                yield return new WaitForFixedUpdate();
            }
        }

        /// <summary>
        /// Returns whether a press at this screen position should start tracking.
        /// </summary>
        public delegate bool HitCheck(Vector2 input);

        public delegate void BeginDragEvent(Vector2 position);

        public delegate void DragEvent(Vector2 position, Vector2 deltaPosition);

        public delegate void EndDragEvent();
    }
}
