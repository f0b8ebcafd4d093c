/*
 * Shows one hero candidate in the base defence list and, when clicked, asks either to place that
 * hero on the target site or to clear that site. InitHeroItemData must run first, because it fills
 * the display and stores the hero's server id, its current site and the target site that OnClick
 * uses.
 */
using UnityEngine;
using JALVEDOR.UI;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Hero;
using JALVEDOR.ZenriTia.UI;
namespace JALVEDOR.ZenriTia.UI
{	
	public class HeroBaseDefenceItem : MonoBehaviour
	{
		/// <summary>
		/// hero avatar sprite
		/// </summary>
        public UISprite HeroIcon;
		/// <summary>
		/// coloredBacking
		/// </summary>
        public UISprite ColoredBacking;
		/// <summary>
		/// hero level
		/// </summary>
        public UILabel LevelLabel;
		/// <summary>
		/// 英雄星级
		/// </summary>
        public UILabel StarLabel;
		/// <summary>
		/// 英雄星级icon
		/// </summary>
		public UISprite StarIcon;
		/// <summary>
		/// career sprite
		/// </summary>
        public UISprite CareerIcon;
		/// <summary>
		/// Lock icon
		/// </summary>
		public GameObject LockIcon;
		/// <summary>
		/// 选中框
		/// </summary>
		public GameObject SelectSprite;
		/// <summary>
		/// 颜色显示
		/// </summary>
        [SerializeField]
        private GameObject[] UIFX;//绿、蓝、紫、橙、红、金
		/// <summary>
		/// 英雄id
		/// </summary>
		private int heroId;
		/// <summary>
		/// 英雄当前坐位id，若heroCurrentSite == 0代表该英雄不在base
		/// </summary>
		private int heroCurrentSite;
		/// <summary>
		/// 准备放入英雄的位置
		/// </summary>
		private int siteID;
        /// <summary>
		/// 初始化hero信息
		/// </summary>
		public void InitHeroItemData(HeroEntity pHeroEntity, int pSiteID, bool pIsSelected)
		{
			HeroData heroData = GameData.Instance.HeroData.GetHeroData(pHeroEntity.HeroID);

			// The object name is built for ordering: higher quality and higher level give smaller
			// strings. For quality 3 and level 25 the prefix is 6_974_, followed by the hero's
			// name text.
			name = (9 - (int)heroData.Quality).ToString("D1") + 
				"_" + 
				(999 - pHeroEntity.Lvl).ToString("D3") +
				"_" + 
				GameData.Instance.Textdata.GetTextEntry(heroData.NameId);
			
			heroId = pHeroEntity.ServerIndexId;
			heroCurrentSite = pHeroEntity.HeroSiteID;
			siteID = pSiteID;

			HeroIcon.spriteName = heroData.IconS;
            HeroIcon.MakePixelPerfect();
            ColoredBacking.spriteName = UIUtil.getHeroColorInfoBackingSpriteName(heroData.Quality);
			
            LevelLabel.text = TextHelper.GetFormattedText(1888, pHeroEntity.Lvl);
			StarLabel.text = heroData.Star.ToString();
            CareerIcon.spriteName = UIUtil.GetHeroCareerSpriteName(heroData.Career);

			NGUITools.SetActive(SelectSprite, pIsSelected);
			NGUITools.SetActive(LockIcon, pHeroEntity.Lock);

			// Only the effect whose index equals the quality value is active; a quality beyond the
			// array length leaves all of them off.
			for (int i = 0; i < UIFX.Length; ++i)
			{
				NGUITools.SetActive(UIFX[i].gameObject, (i == (int)heroData.Quality));
			}
		}
		public int getID()
		{
			return heroId;
		}
		void OnClick()
		{
			// The defence section lists only heroes that are unplaced or placed on its own site,
			// so a non-zero site here means the hero already stands on siteID and a click clears
			// it. Otherwise the click requests placement with the hero's server id.
			if (heroCurrentSite == 0)
			{
				NotificationCenter.Instance.Notify<int , int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_SET_BASE", siteID, heroId);
			}
			else
			{
				HeroManager.Instance.RequestSetHeroBaseCancel(siteID);
			}
		}
	    
	}
}
