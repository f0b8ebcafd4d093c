/*
 * Dialog controller that slides its animatedRoot in from a screen edge and back out. SetupDialog
 * records the root's local position, measures the visible screen in the parent's local units, and
 * reads the start, end and exit edges from the parameters. Both animations use these cached
 * values, so SetupDialog must run before either. Each animation is a 0.3 second TweenPosition
 * whose finish delegate fires once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace JALVEDOR.UI
{
	/// <summary>
	/// Dialog scene controller that implements the sliding animation of dialogs.
	/// The animatedRoot GameObject is moved in and out of the screen using 
	/// this animation.
	/// </summary>
	public class SlidingWindowSceneController : AnimatedWindowSceneController
	{
		/// <summary>
		/// Side a dialog enters from or exits to; Center means no offset.
		/// </summary>
		protected enum SlidePosition
		{
			Center,
			Right,
			Top,
			Left,
			Bottom
		}

		/// <summary>
		/// Parameter values are unboxed to SlidePosition, so a value that cannot be unboxed to it
		/// makes SetupDialog throw.
		/// </summary>
		protected const string PARAM_SLIDE_START = "__slide_start__";
		protected const string PARAM_SLIDE_END = "__slide_end__";
		protected const string PARAM_SLIDE_EXIT = "__slide_exit__";

		/// <summary>
		/// Rest position of animatedRoot captured at setup; every tween target is this position or
		/// an offset from it.
		/// </summary>
		Vector3 originalPanelPosition;

		/// <summary>
		/// Visible screen extent in animatedRoot's parent space, so it can be added directly to a
		/// local position.
		/// </summary>
		float screenHeight;

		float screenWidth;

		SlidePosition startPosition;
		SlidePosition endPosition;
		SlidePosition exitPosition;

		// --------------------------------------------------------------------

		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			originalPanelPosition = animatedRoot.transform.localPosition;

			screenHeight = CalculateScreenHeight();
			screenWidth = CalculateScreenWidth();

			// Defaults: enter from Bottom and rest at Center; the exit edge falls back to the
			// start edge.
			startPosition = parameters.ContainsKey(PARAM_SLIDE_START) ? (SlidePosition)parameters[PARAM_SLIDE_START] : SlidePosition.Bottom;
			endPosition = parameters.ContainsKey(PARAM_SLIDE_END) ? (SlidePosition)parameters[PARAM_SLIDE_END] : SlidePosition.Center;
			exitPosition = parameters.ContainsKey(PARAM_SLIDE_EXIT) ? (SlidePosition)parameters[PARAM_SLIDE_EXIT] : startPosition; // if not set, exit to where it started

			onSetupDone();
		}

		public override void BeginShowAnimation(System.Action onAnimationFinished)
		{
			TweenPosition displayTween = TweenPosition.Begin<TweenPosition>(animatedRoot, 0.3f);

			// Example: start edge Bottom with screenHeight 10 gives a start 11 units below the
			// rest position, a tenth beyond a full screen.
			displayTween.from = GetOffScreenPosition(startPosition);
			displayTween.to = GetOnScreenPosition(endPosition);
			animatedRoot.transform.position = displayTween.from;
			displayTween.method = UITweener.Method.EaseIn;
			EventDelegate onShowFinishedAction = new EventDelegate(() =>
			{
				onAnimationFinished();
				ShowAnimationFinished();
			});
			// oneShot removes the delegate once it has fired, so a later play of the same tween
			// does not repeat these callbacks.
			onShowFinishedAction.oneShot = true;
			displayTween.onFinished.Add(onShowFinishedAction);
			displayTween.Play(true);
		}

		public override void BeginHideAnimation(Action onAnimationFinished)
		{
			TweenPosition displayTween = TweenPosition.Begin<TweenPosition>(animatedRoot, 0.3f);

			// The hide starts at the rest position and ends past the exit edge, mirroring the
			// show.
			displayTween.from = GetOnScreenPosition(endPosition);
			displayTween.to = GetOffScreenPosition(exitPosition);
			animatedRoot.transform.position = displayTween.from;
			displayTween.method = UITweener.Method.EaseOut;
			EventDelegate onHideFinishedAction = new EventDelegate(() =>
			{
				HideAnimationFinished();
				onAnimationFinished();
			});
			onHideFinishedAction.oneShot = true;
			displayTween.onFinished.Add(onHideFinishedAction);
			displayTween.Play(true);
		}

		Vector3 GetOffScreenPosition(SlidePosition pSlidePosition)
		{
			switch (pSlidePosition)
			{
				case SlidePosition.Center:
					//Center shouldn't really be used like this, but I'll allow it anyway
					return originalPanelPosition;

				case SlidePosition.Right:
					return originalPanelPosition + new Vector3(screenWidth * 1.1f, 0, 0);

				case SlidePosition.Top:
					return originalPanelPosition + new Vector3(0, screenHeight * 1.1f, 0);

				case SlidePosition.Left:
					return originalPanelPosition - new Vector3(screenWidth * 1.1f, 0, 0);

				case SlidePosition.Bottom:
					return originalPanelPosition - new Vector3(0, screenHeight * 1.1f, 0);

				default:
					return originalPanelPosition;
			}
		}

		/// <summary>
		/// Every edge gives the rest position, so a slide always ends where the root was at setup.
		/// </summary>
		Vector3 GetOnScreenPosition(SlidePosition pSlidePosition)
		{
			switch (pSlidePosition)
			{
				case SlidePosition.Center:
					return originalPanelPosition;

				case SlidePosition.Right:
					return originalPanelPosition;

				case SlidePosition.Top:
					return originalPanelPosition;

				case SlidePosition.Left:
					return originalPanelPosition;

				case SlidePosition.Bottom:
					return originalPanelPosition;

				default:
					return originalPanelPosition;
			}
		}

		/// <summary>
		/// Calculates the screen height.
		/// </summary>
		/// <returns>The screen height.</returns>
		float CalculateScreenHeight()
		{
			// Casts camera rays through two screen points onto the plane through animatedRoot
			// facing its forward axis, converts both hits into the parent's space, and returns the
			// distance between them.
			Plane screenPlane = new Plane(animatedRoot.transform.forward, animatedRoot.transform.position);

			Ray upperLeftRay = camera.ScreenPointToRay(new Vector3(0, 0, 0));
			// Screen points (0,0) and (0,Screen.height) span the whole left edge of the screen.
			Ray bottomLeftRay = camera.ScreenPointToRay(new Vector3(0, Screen.height, 0));

			float raycastDistance = 0;

			screenPlane.Raycast(upperLeftRay, out raycastDistance);
			Vector3 upperLeftWorldPosition = upperLeftRay.GetPoint(raycastDistance);

			screenPlane.Raycast(bottomLeftRay, out raycastDistance);
			Vector3 bottomLeftWorldPosition = bottomLeftRay.GetPoint(raycastDistance);

			// Without a parent, the world-space distance is used as it is.
			Matrix4x4 parentMatrix = Matrix4x4.identity;
			if (animatedRoot.transform.parent != null)
			{
				parentMatrix = animatedRoot.transform.parent.worldToLocalMatrix;
			}

			return (parentMatrix * upperLeftWorldPosition - parentMatrix * bottomLeftWorldPosition).magnitude;
		}

		/// <summary>
		/// Calculates the screen width.
		/// </summary>
		/// <returns>The screen width.</returns>
		float CalculateScreenWidth()
		{
			// Same method as CalculateScreenHeight, but between screen points (0,0) and
			// (Screen.width,0).
			Plane screenPlane = new Plane(animatedRoot.transform.forward, animatedRoot.transform.position);

			Ray upperLeftRay = camera.ScreenPointToRay(new Vector3(0, 0, 0));
			Ray upperRightRay = camera.ScreenPointToRay(new Vector3(Screen.width, 0, 0));

			float raycastDistance = 0;

			screenPlane.Raycast(upperLeftRay, out raycastDistance);
			Vector3 upperLeftWorldPosition = upperLeftRay.GetPoint(raycastDistance);

			screenPlane.Raycast(upperRightRay, out raycastDistance);
			Vector3 upperRightWorldPosition = upperRightRay.GetPoint(raycastDistance);

			Matrix4x4 parentMatrix = Matrix4x4.identity;
			if (animatedRoot.transform.parent != null)
			{
				parentMatrix = animatedRoot.transform.parent.worldToLocalMatrix;
			}

			return (parentMatrix * upperLeftWorldPosition - parentMatrix * upperRightWorldPosition).magnitude;
		}
	}
}
