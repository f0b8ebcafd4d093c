/*
 * Holds the loot labels and their entry tweens. SetDisplay writes numbers with group separators
 * ("N0"; 12345 shows as 12,345 under an English culture), and Play restarts every position and
 * fade tween.
 */
using System;

using UnityEngine;

namespace JALVEDOR.ZenriTia.UI.ResultsFX
{
	[Serializable]
	public class ResultsLoot
	{
		[SerializeField]
		public UILabel MoneyLabel;
		[SerializeField]
		public UILabel BoozeLabel;
		[SerializeField]
		public UILabel CredLabel;
		[SerializeField]
		public UILabel ShardLabel;
		[SerializeField]
		public UILabel ExpLabel;

		[SerializeField]
		public TweenPosition[] PositionTweens;
		[SerializeField]
		public TweenAlpha[] FadeInTweens;

		public void SetDisplay(int pMoney, int pBooze, int pCred, int pShards, int pExp)
		{
			MoneyLabel.text = pMoney.ToString("N0");
			BoozeLabel.text = pBooze.ToString("N0");
			CredLabel.text = pCred.ToString("N0");
			ShardLabel.text = pShards.ToString("N0");
			ExpLabel.text = pExp.ToString("N0");
		}

		/// <summary>
		/// The arena overload reuses the first two labels for rank and credit change and leaves the
		/// other three unchanged.
		/// </summary>
		public void SetDisplay(int pRank, int pCredChange)
		{
			MoneyLabel.text = pRank.ToString("N0");
			BoozeLabel.text = pCredChange.ToString("N0");
		}

		public void Play()
		{
			foreach(TweenPosition position in PositionTweens)
			{
				position.ResetToBeginning();
				position.enabled = true;
			}

			foreach(TweenAlpha fadeIn in FadeInTweens)
			{
				fadeIn.ResetToBeginning();
				fadeIn.enabled = true;
			}
		}
	}
}
