/*
 * Shows a building's effect experience as a row of fill fragments with an experience label and a
 * level label, plus an icon chosen from building type and effect quality. SetValue turns total
 * experience into an effect level capped at the fragment count, adds the fractional progress
 * toward the next level, and SetMeter spreads that value across fragments, one unit per fragment.
 */
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI {
	public class GarrisonMeter : MonoBehaviour {
		private const int TID_LEVEL_UPERCASE = 74;

		[SerializeField]
		UISprite MeterIcon;
		[SerializeField]
		UISprite[] MeterFragments;
		[SerializeField]
		UILabel ExpLabel;
		[HideInInspector]
		public int EffectQuality {
			get { return effectQuality; }
			private set { effectQuality = value; }
		}
		[HideInInspector]
		public int EffectLevel {
			get;
			private set;
		}

		[SerializeField]
		int effectQuality = 0;
		[SerializeField]
		UILabel LevelLabel;
		
		/// <summary>
		/// A quality outside 0 to 2, or a type with no case, leaves the current sprite unchanged.
		/// </summary>
		public void SetIcon(GarrisonSection.BuildingGarrisonType pType) {
			switch (pType) {
			case GarrisonSection.BuildingGarrisonType.ArrowTower:
				switch (effectQuality) {
				case 0:
					MeterIcon.spriteName = "icon_guardtower_green";
					break;
				case 1:
					MeterIcon.spriteName = "icon_guardtower_blue";
					break;
				case 2:
					MeterIcon.spriteName = "icon_guardtower_purple";
					break;
				}
				break;
			case GarrisonSection.BuildingGarrisonType.CannonTower:
				switch (effectQuality) {
				case 0:
					MeterIcon.spriteName = "icon_siegetank_green";
					break;
				case 1:
					MeterIcon.spriteName = "icon_siegetank_blue";
					break;
				case 2:
					MeterIcon.spriteName = "icon_siegetank_purple";
					break;
				}
				break;
			case GarrisonSection.BuildingGarrisonType.MagicTower:
				switch (effectQuality) {
				case 0:
					MeterIcon.spriteName = "icon_bunker_green";
					break;
				case 1:
					MeterIcon.spriteName = "icon_bunker_blue";
					break;
				case 2:
					MeterIcon.spriteName = "icon_bunker_purple";
					break;
				}
				break;
			}
		}

		public void SetValue(int pTotalExp) {
			int xEffectLevel = Mathf.Clamp(Data.GameData.Instance.BuildingBindHeroData.GetEffectLevelFromEXP(pTotalExp), 0, MeterFragments.Length);
			// Kept between 1 and the fragment count, so at the cap it equals the current level.
			int xExpNextLevel = Mathf.Clamp(xEffectLevel+1, 1, MeterFragments.Length);

			int xExpForCurrentEffectLevel = Data.GameData.Instance.BuildingBindHeroData.GetExpNeedForEffectLevel(xEffectLevel);
			int xExpForNonCapedEffectLevel = Data.GameData.Instance.BuildingBindHeroData.GetExpNeedForEffectLevel(xExpNextLevel);

			float xProgress = pTotalExp - xExpForCurrentEffectLevel;
			float xProgressMax = xExpForNonCapedEffectLevel - xExpForCurrentEffectLevel;
			// At the cap the max is 0, which is not greater than the progress, so the fraction is
			// 0 and no division happens. For example, thresholds 100 and 250 with 175 total exp
			// give 75 / 150 = 0.5.
			float xProgressLevel = xProgressMax > xProgress ? xProgress / xProgressMax : 0;

			EffectLevel = xEffectLevel;
			// Shows total experience over the threshold of the next level, or of the capped level
			// at max.
			ExpLabel.text = TextHelper.GetDividedText(pTotalExp, xExpForNonCapedEffectLevel);
			SetMeter(xEffectLevel + xProgressLevel);
			LevelLabel.text = TextHelper.GetFormattedText(TID_LEVEL_UPERCASE, EffectLevel);
		}

		private void SetMeter(float pValue) {
			float xFragmentFillValue;
			for (int i = 0; i < MeterFragments.Length; i++) {
				// Fragment i gets the part of the value above i, clamped to 0 to 1. For example,
				// 2.5 across four fragments fills 1, 1, 0.5 and 0.
				xFragmentFillValue = Mathf.Clamp01(pValue - i);
				MeterFragments[i].fillAmount = xFragmentFillValue;
			}
		}

		public int GetFragmentCount() {
			return MeterFragments.Length;
		}
		
		public void SetIconGreyScaled(bool pIsGreyScaled) {
			MeterIcon.IsGrayscaled = pIsGreyScaled;
		}
	}
}
