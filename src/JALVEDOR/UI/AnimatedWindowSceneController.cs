using System;
using UnityEngine;

namespace JALVEDOR.UI
{

	/// <summary>
	/// Dialog scene controller with an animatedRoot member, which holds the part
	/// that is animated.
	/// </summary>
	public class AnimatedWindowSceneController : WindowSceneController
	{
		public GameObject animatedRoot;

		// --------------------------------------------------------------------

		public override void BeginShowAnimation(Action onAnimationFinished)
		{
			// The base class finishes at once with no animation: the hook runs first, then the
			// caller's callback, so subclass work is done before the window manager moves on.
			ShowAnimationFinished();
			onAnimationFinished();
		}

		public override void BeginHideAnimation(Action onAnimationFinished)
		{
			HideAnimationFinished();
			onAnimationFinished();
		}

		protected virtual void ShowAnimationFinished()
		{
		}

		protected virtual void HideAnimationFinished()
		{
		}
	}
}
