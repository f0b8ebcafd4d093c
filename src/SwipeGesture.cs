/*
 * Recognises a one-finger or left-mouse drag once it travels past a start threshold, then
 * broadcasts the per-frame movement through the static SwipeDetectedCallback. Lifting the input or
 * adding a second touch resets it, leaving two-finger input to the pinch.
 */
using UnityEngine;

public class SwipeGesture : GenericGesture
{
    public delegate void SwipeGestureDelegate(Vector2 swipe);

    public static SwipeGestureDelegate SwipeDetectedCallback = delegate(Vector2 amount) { };

    float swipeStartTreshold;

    public float StartTreshold
    {
        get { return swipeStartTreshold; }
        set { swipeStartTreshold = value; }
    }

    InternalState state;

    enum InternalState
    {
        WaitingTouch,
        TouchDown,
        GestureDetected
    }

    public SwipeGesture(float treshold, int priority = 0)
    {
        swipeStartTreshold = treshold;
        state = InternalState.WaitingTouch;
        _priority = priority;
		Enabled = true;
	}

    public override void CancelGesture()
    {
        state = InternalState.WaitingTouch;
    }

    Vector3 lastSwipePoint;

    public override bool WasDetected()
    {
        bool active = (Input.mousePresent && Input.GetMouseButton(0)) ||
						      (Input.multiTouchEnabled && Input.touchCount > 0);
		if (Input.touchCount > 1)
		{
			active = false;
		}

		if (!active)
		{
			state = InternalState.WaitingTouch;
		}
		else if (state == InternalState.WaitingTouch && active)
		{
			state = InternalState.TouchDown;
			lastSwipePoint = GetSwipePoint();
		}

        if (state == InternalState.TouchDown)
        {
            Vector3 swipePoint = GetSwipePoint();

            // Comparing squared distances avoids a square root: with a threshold of 10, a move of
            // (6, 8) is exactly 100 and not enough, while (6, 9) gives 117 and starts the swipe.
            if ((swipePoint - lastSwipePoint).sqrMagnitude > swipeStartTreshold * swipeStartTreshold)
            {
				state = InternalState.GestureDetected;

				// keep start of swipe motion for next process-gesture() call
				lastSwipePoint = swipePoint;
            }
        }

        return (state == InternalState.GestureDetected);
    }

    Vector3 GetSwipePoint()
    {
        if (Input.multiTouchEnabled && Input.touchCount > 0)
        {
            return Input.GetTouch(0).position;
        }

        return Input.mousePosition;
    }

    public override bool ProcessGesture()
    {
        Vector3 swipePoint = GetSwipePoint();

        // The vector points from the current point back to the previous one, opposite to the
        // finger's motion; sub-pixel moves are not sent and keep building up, since lastSwipePoint
        // stays put.
        Vector2 swipe = lastSwipePoint - swipePoint;

        if (swipe.sqrMagnitude > 1.0f)
        {
            // broadcast swipe gesture
            SwipeDetectedCallback(swipe);

            lastSwipePoint = swipePoint;
        }

        return true;
    }
}
