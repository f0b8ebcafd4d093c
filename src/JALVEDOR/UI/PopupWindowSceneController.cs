/*
 * Popup dialog controller with no animation of its own: setup and both animations finish at once
 * and call their callbacks synchronously.
 */
using System;

namespace JALVEDOR.UI
{
	public class PopupWindowSceneController : AnimatedWindowSceneController
	{
		const float ANIMATION_DURATION = 0.1f;

		// --------------------------------------------------------------------

		public override void SetupDialog(System.Collections.Generic.Dictionary<string, object> parameters, Action onSetupDone)
		{
			onSetupDone();
		}

		public override void BeginShowAnimation(Action onAnimationFinished)
		{
			// On show, the caller's callback runs before the hook; on hide, the order is reversed.
			onAnimationFinished();
			ShowAnimationFinished();
		}

		public override void BeginHideAnimation(System.Action onAnimationFinished)
		{
			HideAnimationFinished();
			onAnimationFinished();
		}
	}
}
