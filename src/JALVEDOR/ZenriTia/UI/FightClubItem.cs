/*
 * Shows one tile in the fight club list, either an opponent entity or a plain rank, icon and
 * quality. The tile toggles its own selection marker on click and reports its index and new state
 * through ItemGetClick.
 */
using System;
using UnityEngine;
using JALVEDOR.Core;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.UI{
	public class FightClubItem : MonoBehaviour
	{
		public RacingEnemyEntity	Data;

		public UILabel 				labelName; 
		public UILabel				labelLevel;
		public UISprite				spriteHero;
		public UISprite 			backing;

		public GameObject 			objectShowSelected;

		public Action<int, bool>	ItemGetClick;

		private int Id = -1;

		void Awake()
		{
			// Gives Data a default instance, so it is not null before InitData is called.
			Data = new RacingEnemyEntity();
		}
	
		void OnClick()
		{
			// Clicks do nothing until a callback is set. With one, the marker is flipped and its
			// new active state is reported with the tile's index.
			if(ItemGetClick != null)
			{
				NGUITools.SetActive(objectShowSelected, ! objectShowSelected.activeSelf);
				bool isActive = objectShowSelected.activeSelf;
				ItemGetClick.Invoke(Id, isActive);
			}
		}

		public void SetSelected(bool pSelected)
		{
			NGUITools.SetActive(objectShowSelected, pSelected);
		}
		
		/// <summary>
		/// Leaves Id and Data unchanged; the name is cleared and the rank is shown through text
		/// 1888.
		/// </summary>
		public void InitData(string pRankId, string pIcon, int pQuality)
		{
			labelName.text = string.Empty;
			labelLevel.text = TextHelper.GetFormattedText(1888, pRankId);
			spriteHero.spriteName = pIcon;
			spriteHero.MakePixelPerfect();
			backing.spriteName = UIUtil.getHeroColorInfoBackingSpriteName((HeroQuality)pQuality);
		}

		public void InitData(RacingEnemyEntity pData, int pId)
		{
			// Id is the tile's list index, which the owner uses to find the tile.
			Id = pId;
			Data = pData;
			UpdateUI();
		}

		private void UpdateUI()
		{
			labelName.text = Data.Name;
			labelLevel.text = Data.RankId.ToString();
			spriteHero.spriteName = Data.IconS;
			spriteHero.MakePixelPerfect();
			backing.spriteName = UIUtil.getHeroColorInfoBackingSpriteName((HeroQuality) Data.Quality);
		}
	}
}
