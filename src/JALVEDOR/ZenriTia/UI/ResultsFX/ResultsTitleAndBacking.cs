/*
 * Sets the battle title to victory or failure, restarts the title and backing tweens on Play, and
 * restarts the wall shake on its own through JiggleWall.
 */
using System;

using UnityEngine;

namespace JALVEDOR.ZenriTia.UI.ResultsFX
{
	[Serializable]
	public class ResultsTitleAndBacking
	{
		[SerializeField]
		public UISprite TitleSprite;
		[SerializeField]
		public TweenScale[] ScaleTweens;
		public TweenPosition TitlePositionTween;
		public TweenPosition WallJiggleTween;

		private string victorySpriteName = "victory";
		private string defeatSpriteName = "failure";

		public void SetDisplay(int pFlames, bool pIsDefending)
		{
			// Victory when the flame count and the defending flag disagree: an attacker with 2
			// flames wins, a defender with 0 flames wins, and an attacker with 0 flames loses.
			TitleSprite.spriteName = ((pFlames > 0) ^ pIsDefending) ? victorySpriteName : defeatSpriteName;
			TitleSprite.MakePixelPerfect();
			TitleSprite.transform.localScale = Vector3.zero;
		}

		public void Play()
		{
			foreach(TweenScale scaleTween in ScaleTweens)
			{
				scaleTween.ResetToBeginning();
				scaleTween.enabled = true;
			}
			TitlePositionTween.ResetToBeginning();
			TitlePositionTween.enabled = true;
		}

		public void JiggleWall()
		{
			WallJiggleTween.ResetToBeginning();
			WallJiggleTween.enabled = true;
		}
	}
}
