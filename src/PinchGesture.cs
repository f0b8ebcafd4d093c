/*
 * Recognises a pinch from two or more touches or from a mouse scroll wheel and, while active,
 * broadcasts a signed zoom amount every frame through the static PinchDetectedCallback. Detection
 * has no start threshold. ProcessGesture always returns true, so the gesture ends only when
 * WasDetected finds the input gone.
 */
using UnityEngine;


public class PinchGesture : GenericGesture                                                                       
{
    public delegate void PinchGestureDelegate(float amount);

    public static PinchGestureDelegate PinchDetectedCallback = delegate(float amount) { };

    const float pinchAngleThreshold = 75f;
    const float pinchDeadZoneInPixels = 0f;

    InternalState state;
	public PinchGesture(int priority = 0)
	{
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



    static readonly float VERTICALITY_FACTOR = 2.5f;
    static readonly float VERTICALITY_TRESHOLD = 0.1f;

    bool IsMouseInput()
    {
		// The scroll axis is non-zero only on frames when the wheel turns, so a scroll pinch is
		// detected only on those frames.
		return Input.mousePresent && Input.GetAxis("Mouse ScrollWheel") != 0f;
    }
	public override bool WasDetected()
	{
		bool newTouchDown = ((Input.multiTouchEnabled && Input.touchCount > 1) || IsMouseInput());

		if (!newTouchDown)
		{
			state = InternalState.WaitingTwoTouches;
		}

		if (newTouchDown && state == InternalState.WaitingTwoTouches)
		{
			state = InternalState.GestureDetected;
			// skip the check for pinch start threshold, immediately go to detected state
		}

		return (state == InternalState.GestureDetected);        
    }

    float GetTouchMovement()
    {
		float amount = Input.GetAxis("Mouse ScrollWheel");

		if (Input.multiTouchEnabled && Input.touchCount > 1) //  has [two] touches
        {
			Touch t0 = Input.GetTouch(0);
			Touch t1 = Input.GetTouch(1);

			Vector2 delta0 = t0.deltaPosition;
			Vector2 delta1 = t1.deltaPosition;


            // http://www.theappguruz.com/blog/ios-touch-gesture-pinch-and-drag
            Vector2 touch_vector_diff = delta1 - delta0;

			Vector2 prev0 = t0.position;
			Vector2 prev1 = t1.position;
			Vector2 prev_vec = prev1 - prev0;

            // The fingers are separating if adding their relative motion lengthens the vector
            // between the two current touch positions; the amount is the length of that relative
            // motion, negated when they close.
            bool moving_apart = Vector2.SqrMagnitude(prev_vec + touch_vector_diff) > prev_vec.sqrMagnitude;

            amount = touch_vector_diff.magnitude; 

            if (!moving_apart)
            {
                amount = -amount;
            }


            //---------------------------
            // smarter pinch vs swipe detection
            // if both fingers move vertically together, decrease pinch amount
            //---------------------------

			float avg_vertical =
					Mathf.Abs(delta0.y + delta1.y) * VERTICALITY_FACTOR;

            // Damps pinches that are really a two-finger vertical drag. If both fingers move up 10
            // pixels while their gap changes by 2, avg_vertical is 50 and factor is (2 / 50)
            // squared, below 0.1, so the amount drops to 0. Opposite horizontal moves give a
            // vertical sum of 0, hit the floor of 1, and leave a factor capped at 1.
            avg_vertical = Mathf.Max(1f, avg_vertical);
            float factor = Mathf.Abs(amount) / avg_vertical;
            factor *= factor;
            factor = Mathf.Min(factor, 1f);

            if (factor < VERTICALITY_TRESHOLD)
                factor = 0f;
            amount *= factor;
            
        }

        return amount;
    }

    public override bool ProcessGesture()
    {        
        float amount = GetTouchMovement();

        // broadcast pinch gesture
        PinchDetectedCallback(amount);

        return true;
    }
}
