/*
 * Shows one hero as a deploy tile on the fight club defense screen and sends a deploy request when
 * the tile is tapped. The owning HUD calls InitData again on every data change. A deployed hero is
 * drawn grey and its tile ignores clicks.
 */
using UnityEngine;
using JALVEDOR.Core;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;

namespace JALVEDOR.ZenriTia.FightClub{
	public class FightClubDeployItem : MonoBehaviour
	{
		private FightClubBattleHeroEntity Data;

		public UILabel		labelLevel;
		public UILabel		labelStarLevel;
		public UISprite		spriteHero;
		public UISprite 	spriteBacking;

		public GameObject	objectSelected;
	
		public void InitData(FightClubBattleHeroEntity pData)
		{
			Data = pData;
			// The GameObject is renamed to the entity's sort string, so each tile's name in the
			// hierarchy follows the hero list's ordering.
			name = pData.GetSortString();
			UpdateUI();
		}

		void OnClick()
		{
			// Only heroes not yet deployed send the request, which carries the hero Id and a true
			// flag.
			if (!Data.Deployed)
			{
				NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.FightClubContext.DEPLOY_ITEM", Data.Id, true);
			}
		}

		private void UpdateUI()
		{
			spriteHero.IsGrayscaled = Data.Deployed;
			spriteBacking.IsGrayscaled = Data.Deployed;
			// The selection marker shows only for a selected hero that is not yet deployed.
			NGUITools.SetActive(objectSelected, (Data.Selected && ! Data.Deployed));
			spriteHero.spriteName = Data.Icon;
			spriteHero.MakePixelPerfect();
			spriteBacking.spriteName = UIUtil.getHeroColorInfoBackingSpriteName(Data.Quality);
			labelStarLevel.text = Data.Star.ToString();
			labelLevel.text = TextHelper.GetFormattedText(1888, Data.Level);
		}

	}
}
