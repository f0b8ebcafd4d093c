using UnityEngine;

	/// <summary>
	/// Gesture that matches the tilt movement when 2 fingers are dragged in the same direction at the same time
	/// </summary>
	public class TiltGesture : GenericGesture
	{
		/// <summary>
		/// States advance WaitingTwoTouches -&gt; TwoTouchesDown -&gt; GestureDetected, and fall
		/// back one step when the fingers stop moving together.
		/// </summary>
		private enum InternalState
		{
			WaitingTwoTouches,
			TwoTouchesDown,
			GestureDetected
		}

	//------------------------------------------------------------------------------
	
		private float tiltStartTreshold;
		private InternalState state;
		private float lastYCoord;

	//------------------------------------------------------------------------------	
	
		public TiltGesture(float pTiltTreshold, int priority = 0)
		{
			tiltStartTreshold = pTiltTreshold;
			state = InternalState.WaitingTwoTouches;
			_priority = priority;
			Enabled = true;
		}

		public delegate void TiltGestureDelegate(float amount);
		public static TiltGestureDelegate TiltDetectedCallback = delegate (float amount) { };

	//------------------------------------------------------------------------------	
	
		public override void CancelGesture()
		{
			state = InternalState.WaitingTwoTouches;
		}

		/// <summary>
		/// Gesture detection is straightforward. It needs at least 2 finger touches in the same direction. Once it 
		/// detects so, the result should be given latter, as defined in the ProcessGestures.
		/// </summary>          
		public override bool WasDetected()
		{
			// Two fingers down or right mouse button pressed?
			bool bHasTouches = (Input.multiTouchEnabled && Input.touchCount > 1) || (Input.mousePresent && Input.GetMouseButton(1));
			
			// Check to see if we're tracking touches
			if( !bHasTouches )
			{
				// Releasing either finger or the right button always restarts detection from the
				// first state.
				state = InternalState.WaitingTwoTouches;
			}
			
			// First: check to see if two fingers are down and get position
			if( bHasTouches && state == InternalState.WaitingTwoTouches )
			{
				state = InternalState.TwoTouchesDown;
				// Seeds the reference height so the first ProcessGesture measures from the moment
				// both touches landed.
				lastYCoord = GetTouchesAvgYCoord();
			}
			
			// Second, are they moving in a tilting sense?
			if( state == InternalState.TwoTouchesDown )
			{
				bool bInSameDirection = IsTouchInSameDirection(false);
				
				if( bInSameDirection )
				{
					// Get average height
					float currentYCoord = GetTouchesAvgYCoord();
					// Resetting the reference here means the motion that triggered detection is
					// not also applied as tilt.
					lastYCoord = currentYCoord;
					
					// Saved 'unadjusted avg' height
					state = InternalState.GestureDetected;
				}
			}
			
			// Third, do they continue to tilt?
			if( state == InternalState.GestureDetected )
			{
				// Passing true keeps the gesture alive while one finger pauses, so a brief stop
				// does not drop the tilt.
				bool bInSameDirection = IsTouchInSameDirection(true);
				
				if( !bInSameDirection )
				{
					// Revert back to looking for two touches with movement
					state = InternalState.TwoTouchesDown;
				}
			}
			
			return (state == InternalState.GestureDetected);
		}
		
		/// <summary>
		/// Returns true if two touches exist and they are moving in the same direction (returns true if bCountStationaryAsTrue is true and either touch is not moving)
		/// </summary>
		/// <param name="bCountStationaryAsTrue"></param>
		/// <returns></returns>
		private bool IsTouchInSameDirection(bool bCountStationaryAsTrue)
		{
			// Return true to say they are tilting with mouse down
			if( Input.mousePresent && Input.GetMouseButton(1) ) 
			{
				// The right mouse button alone counts as a tilt, with no touch direction check.
				return true;
			}
			
			// Only works if two fingers are down
			if( Input.multiTouchEnabled && Input.touchCount < 2 ) 
			{
				// When multitouch is disabled this check is skipped and GetTouch below relies on
				// touches being present anyway.
				return false;
			}
			
			// Both same direction?
			Touch t1 = Input.GetTouch(0);
			Touch t2 = Input.GetTouch(1);
			Vector2 posDelta1 = t1.deltaPosition;
			Vector2 posDelta2 = t2.deltaPosition;
			
			// No Y difference? Return what user wants (if one touch has Y of zero, they are tilting)
			if( Mathf.Approximately(posDelta1.y, 0f) || Mathf.Approximately(posDelta2.y, 0f) ) 
			{
				// A zero Y delta on either touch has no sign to compare, so the caller decides
				// whether that still counts.
				return bCountStationaryAsTrue;
			}
			
			// Must be same direction
			bool bSameDir = (Mathf.Sign(posDelta1.y) == Mathf.Sign(posDelta2.y));
			
			// Mathf.Sign returns 1 for zero, but zeros were already handled above, so this
			// compares only real up/down motion.
			return bSameDir;
		}
		
		/// <summary>
		/// Get the avg Y coordinate of all the touches
		/// </summary>
		/// <returns></returns>
		private float GetTouchesAvgYCoord()
		{
			// With the mouse both samples are the pointer, so the average is just the pointer
			// height.
			Vector2 avgCoord1 = Input.mousePosition;
			Vector2 avgCoord2 = Input.mousePosition;
			
			if( Input.multiTouchEnabled && Input.touchCount > 1 )
			{
				avgCoord1 = Input.GetTouch(0).position;
				avgCoord2 = Input.GetTouch(1).position;
			}
			
			return (avgCoord1.y + avgCoord2.y) * 0.5f;
		}
		
		/// <summary>
		/// We call callback to set camera tilt amount
		/// </summary>
		/// <returns></returns>
		public override bool ProcessGesture()
		{
			float currentYCoord = GetTouchesAvgYCoord();
			
			// Moves of one pixel or less are ignored and lastYCoord is kept, so slow drags still
			// accumulate until they pass the threshold.
			if( Mathf.Abs(currentYCoord - lastYCoord) > 1f )
			{
				// Normalised by screen height and negated: dragging up by 108 px on a 1080 px
				// screen sends -0.1.
				TiltDetectedCallback(-(currentYCoord - lastYCoord) / Screen.height);
				lastYCoord = currentYCoord;
			}
			
			return true;
		}
	}
