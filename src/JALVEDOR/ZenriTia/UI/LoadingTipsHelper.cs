/*
 * Builds a list of localized loading tips once, at construction, from a SeasonalTextDefinition,
 * and then hands out random tips from that list. Both constructors lead to the same fill step.
 * That step can add the regular tips, then adds the tips for the persisted season. GetRandomTip
 * reads only that list and the last index it returned.
 */
namespace JALVEDOR.ZenriTia.UI
{
	using System;
	using System.Collections.Generic;

	using UnityEngine;

	using Helpers = JALVEDOR.Helpers;

	using AnnualSeason = JALVEDOR.Helpers.AnnualSeason;

	public class LoadingTipsHelper
	{
		/// <summary>
		/// Starts at 0, so the first call skips index 0 unless the list holds a single tip.
		/// </summary>
		private int lastTipIndex = 0;
		private List<string> loadingTips = new List<string>();

		public LoadingTipsHelper(string pTextDefinitionResourcesPath, bool pAlwaysIncludeRegularText = true)
		{
			SeasonalTextDefinition definition = Resources.Load(pTextDefinitionResourcesPath) as SeasonalTextDefinition;

			this.FillLoadingTipsWithSeasonalDefinition(definition, pAlwaysIncludeRegularText);
		}

		public LoadingTipsHelper(SeasonalTextDefinition pTextDefinition, bool pAlwaysIncludeRegularText = true)
		{
			this.FillLoadingTipsWithSeasonalDefinition(pTextDefinition, pAlwaysIncludeRegularText);
		}

		private void FillLoadingTipsWithSeasonalDefinition(SeasonalTextDefinition pSeasonalDefinition, bool pAlwaysIncludeRegularText)
		{
			this.loadingTips.Clear();

			if (pAlwaysIncludeRegularText == true)
			{
				SeasonalTextDefinition.TextDefinition regularTip = pSeasonalDefinition.GetDefinition(AnnualSeason.Regular);
				this.FillLoadingTips(regularTip);
			}

			// get our special annual season if any
			AnnualSeason season = Helpers.GetPersistedSeason();

			// Seasonal tips are skipped only when the season is Regular and the regular tips were
			// already added, so Regular tips are never added twice.
			if (season != AnnualSeason.Regular || pAlwaysIncludeRegularText == false)
			{
				SeasonalTextDefinition.TextDefinition seasonalTips = pSeasonalDefinition.GetDefinition(season);
				this.FillLoadingTips(seasonalTips);
			}
		}

		private void FillLoadingTips(SeasonalTextDefinition.TextDefinition pSeason)
		{
			if (pSeason != null)
			{
				for (int i = 0; i < pSeason.TextEntries.Length; ++i)
				{
					this.loadingTips.Add(TextHelper.GetText(pSeason.TextEntries[i]));
				}
			}
		}

		public string GetRandomTip()
		{
			// get a random tip id
			int tip = UnityEngine.Random.Range(0, this.loadingTips.Count);

			// verify the new tip isn't the same as last time
			if (tip == this.lastTipIndex)
			{
				// Wraps to the next index instead of rolling again, e.g. with 3 tips and last
				// index 2, a roll of 2 becomes 0; with a single tip that tip is returned every
				// time.
				tip = (tip  + 1) % this.loadingTips.Count;
			}
			this.lastTipIndex = tip;

			// return the tip
			return this.loadingTips[this.lastTipIndex];
		}
	}
}
