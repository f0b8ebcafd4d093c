/*
 * Turns press and release callbacks from a ground collider into tile-coordinate touch events, and
 * repeats them while the press is held. A press starts a 0.2 s wait. Releasing within it gives one
 * touch; holding past it gives a touch, then one every 0.1 s, with gestures ignored meanwhile. A
 * running gesture cancels the press, and OnBattleOver stops all output.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.Util;

namespace JALVEDOR.ZenriTia.Battle
{
	public class BattleGroundInputController
	{
		/// <summary>
		/// Two millimetres in pixels, from dpi divided by 25.4 mm per inch; at 326 dpi this is
		/// about 25.7. Dispose restores the saved threshold.
		/// </summary>
		private static readonly float SWIPE_GESTURE_TRESHOLD = 2f * Screen.dpi/25.4f;
		
		public delegate void GroundTouched(Point2D pPoint);
		public event GroundTouched GroundTouchedEvent;

		private const float FIRST_EVENT_DURATION = 0.2f;
		private const float SUBSEQUENTIAL_EVENT_DURATION = 0.1f;
		
		private enum InternalState
		{
			WaitingPressDown,
			WaitingFirstEvent,
			WaitingSubsequentialEvent,
			BattleOver,
		}

		private GroundCollider groundCollider;
		private float savedSwipeTreshold;
		private InternalState state;
		private float timestamp;
		
		public Grid WorldGrid { get; private set; }

		public BattleGroundInputController(Grid pWorldGrid)
		{
			WorldGrid = pWorldGrid;
			// Dispose must be called to unhook this.
			MonoBehaviourUtility.Instance.OnUpdateEvent += Update;
			state = InternalState.WaitingPressDown;
			var swipeGesture = FingerGesturesController.Instance.GetGesture<SwipeGesture>();
			savedSwipeTreshold = swipeGesture.StartTreshold;
			swipeGesture.StartTreshold = SWIPE_GESTURE_TRESHOLD;
		}

		private void DebugTouch(Point2D pPt)
		{
		}

		public void Dispose()
		{
			MonoBehaviourUtility.Instance.OnUpdateEvent -= Update;
			var swipeGesture = FingerGesturesController.Instance.GetGesture<SwipeGesture>();
			swipeGesture.StartTreshold = savedSwipeTreshold;
		}

		public void OnBattleOver()
		{
			if (this.state == InternalState.WaitingSubsequentialEvent)
			{
				FingerGesturesController.Instance.IgnoreGestures = false;
			}
			this.state = InternalState.BattleOver;
			this.GroundTouchedEvent = null;
		}

		public void UpdateGroundCollider(GroundCollider pGroundCollider)
		{
			DisposeCollider();
			groundCollider = pGroundCollider;
			groundCollider.GroundPressedCallback += OnGroundGridPressed;
		}

		private void DisposeCollider()
		{
			if (groundCollider != null)
			{
				groundCollider.GroundPressedCallback -= OnGroundGridPressed;
				groundCollider = null;
			}
		}

		private void OnGroundGridPressed(bool pIsDown)
		{
			if (state==InternalState.BattleOver)
			{
				return;
			}
			
			// A press starts only when no gesture is running; a press in any other state is
			// ignored.
			if (state==InternalState.WaitingPressDown && pIsDown)
			{
				if (!FingerGesturesController.Instance.CurrentGestureStatus)
				{
					state = InternalState.WaitingFirstEvent;
					timestamp = CurrentTime();
				}
			}
			else if (!pIsDown)
			{
				// Still waiting here means the press was released within 0.2 s, so it counts as a
				// single tap.
				if (state==InternalState.WaitingFirstEvent)
				{
					OnTouchEvent();
				}
				state = InternalState.WaitingPressDown;
				FingerGesturesController.Instance.IgnoreGestures = false;
			}
		}

		private void OnTouchEvent()
		{
			if (GroundTouchedEvent != null)
			{
				var point = UICamera.lastHit.point;
				var pt = GridUtil.WorldPointToTileCoord(point, WorldGrid, false, Vector3.zero);
				GroundTouchedEvent(pt);
			}
		}

		private void Update()
		{
			if (FingerGesturesController.Instance.CurrentGestureStatus)
			{
				if (state != InternalState.BattleOver)
				{
					state = InternalState.WaitingPressDown;
				}
				return;
			}
			if (state==InternalState.WaitingFirstEvent)
			{
				if (CurrentTime()-timestamp > FIRST_EVENT_DURATION)
				{
					OnTouchEvent();
					FingerGesturesController.Instance.IgnoreGestures = true;
					state = InternalState.WaitingSubsequentialEvent;
					// The timestamp advances by a fixed step rather than jumping to now, so
					// repeats keep a steady rhythm. Pressed at 1.0 s, the first touch fires after
					// 1.2 s and the next after 1.3 s.
					timestamp += FIRST_EVENT_DURATION;
				}
			}
			else if (state==InternalState.WaitingSubsequentialEvent)
			{
				if (CurrentTime()-timestamp > SUBSEQUENTIAL_EVENT_DURATION)
				{
					OnTouchEvent();
					timestamp += SUBSEQUENTIAL_EVENT_DURATION;
				}
			}
		}

		private float CurrentTime()
		{
			// Real time, unaffected by Time.timeScale.
			return Time.realtimeSinceStartup;
		}
	}
}
