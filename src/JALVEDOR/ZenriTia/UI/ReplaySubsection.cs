/*
 * Tracks in a static flag whether a replay subsection is on screen: the flag is set once its show
 * animation finishes and cleared as soon as hiding begins.
 */
using System;
using UnityEngine;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI
{
	public class ReplaySubsection : Subsection
	{
		public static bool isShowingReplaySubsection { get; private set; }

		protected override void ShowAnimationFinished ()
		{
			base.ShowAnimationFinished ();
			isShowingReplaySubsection = true;
		}

		public override void BeginHideAnimation (Action onAnimationFinished)
		{
			isShowingReplaySubsection = false;
			base.BeginHideAnimation (onAnimationFinished);
		}
	}
}
