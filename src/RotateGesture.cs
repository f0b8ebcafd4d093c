/*
 * Recognises a rotation from two touches, or from the right mouse button measured against the
 * screen centre, and reports angle changes through the static RotateDetectedCallback. WasDetected
 * records the start vector and waits until the unsigned angle from it exceeds the threshold.
 * ProcessGesture then turns later angles into signed deltas, using the cross product for
 * direction.
 */
using UnityEngine;

public class RotateGesture : GenericGesture
{
    public delegate void RotateGestureDelegate(float amount);

    public static RotateGestureDelegate RotateDetectedCallback = delegate(float amount) { };

    float rotateStartTreshold;

    InternalState state;

    float prevAngle;

    Vector2 initialTouchVector;

    Vector2 currentTouchVector;

    public RotateGesture(float treshold, int priority = 0)
    {
        rotateStartTreshold = treshold;
        state = InternalState.WaitingTwoTouches;
        _priority = priority;
        Enabled = true;
    }

    enum InternalState
    {
        WaitingTwoTouches,
        TwoTouchesDown,
        GestureDetected
    }

    public override void CancelGesture()
    {
        state = InternalState.WaitingTwoTouches;
    }

    public override bool WasDetected()
    {
        bool gestureDetected = false;
        switch (state)
        {
            case InternalState.WaitingTwoTouches:
                if (Input.mousePresent && Input.GetMouseButton(1))
                {
                    // The right mouse button records a start vector from the screen centre and
                    // moves on to TwoTouchesDown.
                    initialTouchVector = (Vector2)Input.mousePosition - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
                    state = InternalState.TwoTouchesDown;
                }
                else if (Input.touchCount == 2)
                {
                    initialTouchVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
                    state = InternalState.TwoTouchesDown;
                }
                break;

            case InternalState.TwoTouchesDown:
            case InternalState.GestureDetected:
                // Leaves this state once neither the right button is held nor two touches are
                // down.
                if (!Input.GetMouseButton(1) && (!Input.multiTouchEnabled || Input.touchCount < 2))
                {
                    state = InternalState.WaitingTwoTouches;
                    break;
                }

                if (state == InternalState.TwoTouchesDown)
                {
                    float angle = GetTouchRotationAngle();
                    if (Mathf.Abs(angle) > rotateStartTreshold)
                    {
                        // WasDetected returns true only on the frame this threshold is crossed;
                        // later calls in GestureDetected return false.
                        state = InternalState.GestureDetected;
                        prevAngle = angle;
                        gestureDetected = true;
                    }
                }
                break;
        }

        return gestureDetected;
    }

    float GetTouchRotationAngle()
    {
        if (Input.multiTouchEnabled && Input.touchCount > 1)
        {
            currentTouchVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
        }
        else
        {
            currentTouchVector = (Vector2)Input.mousePosition - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        }

        // Vector2.Angle is unsigned and limited to 0 to 180 degrees, so direction has to come from
        // the cross product.
        float angle = Vector2.Angle(initialTouchVector, currentTouchVector);

        return angle;
    }

    float GetDeltaAngle(float rotationAngle)
    {
        // Use cross product to detect rotation direction

        Vector3 cross = Vector3.Cross(initialTouchVector, currentTouchVector);

        // Both vectors lie in the xy plane, so only z of the cross product is non-zero, and its
        // sign tells which side of the start vector the current one is on; with prevAngle 20 and a
        // new angle of 25, this gives +5 on the positive side and -5 on the other.
        if (cross.z >= 0)
        {
            return rotationAngle - prevAngle;
        }
        else // clockwise rotation
        {
            return prevAngle - rotationAngle;
        }
    }


    public override bool ProcessGesture()
    {
        // Resets the state so that the next WasDetected records a fresh start vector.
        if ((!Input.multiTouchEnabled || Input.touchCount < 2) && !Input.GetMouseButton(1))
        {
			state = InternalState.WaitingTwoTouches;
            return false;
        }

        float absoluteAngle = GetTouchRotationAngle();
        float amount = GetDeltaAngle(absoluteAngle);

        // Changes of one degree or less are not sent and prevAngle is kept, so slow turns build up
        // until they exceed a degree.
        if (Mathf.Abs(amount) > 1.0f)
        {
            RotateDetectedCallback(amount);

            prevAngle = absoluteAngle;
        }

        return true;
    }
}
