using System;

using JALVEDOR.UI;

using UnityEngine;

namespace JALVEDOR.ZenriTia.UI.ResultsFX
{
	[Serializable]
	public class ArenaResultsTitleAndBacking
	{
		[SerializeField]
		public UISprite TitleSprite;
		[SerializeField]
		public TweenPosition[] PositionTweens;
		[SerializeField]
		public TweenScale[] ScaleTweens;
		[SerializeField]
		public TweenAlpha LitSignTween;

		private string victorySpriteName = "win_title";
		private string defeatSpriteName = "lose_title";

		/// <summary>
		/// Kept from SetDisplay so Play can dim the lit sign on a loss.
		/// </summary>
		private bool isWinner;

		private float litSignTo;
		private bool litSignToKept;

		public void SetDisplay(bool pIsWinner)
		{
			TitleSprite.spriteName = pIsWinner ? victorySpriteName : defeatSpriteName;
			TitleSprite.MakePixelPerfect();
			TitleSprite.transform.localScale = Vector3.zero;

			isWinner = pIsWinner;
		}

		public void Play()
		{
			foreach(TweenScale lScaleTween in ScaleTweens)
			{
				lScaleTween.ResetToBeginning();
				lScaleTween.enabled = true;
			}
			foreach(TweenPosition lPosTween in PositionTweens)
			{
				lPosTween.ResetToBeginning();
				lPosTween.enabled = true;
			}
			// On a loss the sign fades almost out instead of lighting. The tween's own target is
			// kept on first play and restored on a win, so a later win on the same instance lights.
			if(!litSignToKept){litSignTo = LitSignTween.to; litSignToKept = true;}
			LitSignTween.to = isWinner ? litSignTo : 0.01f;
			LitSignTween.ResetToBeginning();
			LitSignTween.enabled = true;
		}
	}
}
