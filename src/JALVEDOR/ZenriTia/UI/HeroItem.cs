/*
 * Displays one slot of the hero bag grid, either a hero or an empty placeholder, and opens the
 * hero info window when a filled slot is clicked. InitHeroItemData switches between the two child
 * objects. For a hero it also fills the icon, career, lock, backing, level and star, decides
 * whether the upgrade pulse plays, and renames the object for ordering.
 */
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.UI;
using UnityEngine;
namespace JALVEDOR.ZenriTia.UI
{
	/// <summary>
	/// hero item是 hero bag界面上的一个格子，添加时为empty hero item 。
	/// </summary>
    public class HeroItem : MonoBehaviour
    {
        /// <summary>
        /// 主角数据
        /// </summary>
        public HeroEntity Data;
		/// <summary>
		/// hero avatar sprite
		/// </summary>
		public UISprite heroSprite;
		/// <summary>
		/// career sprite
		/// </summary>
		public UISprite heroWeaponSprite;
		/// <summary>
		/// hero level
		/// </summary>
		public UILabel heroLV;
		/// <summary>
		/// hero Star
		/// </summary>
		public UILabel heroStar;
        /// <summary>
        /// hero Rarity
        /// </summary>
        public UISprite coloredBacking;

		public UILabel testLabel;
		/// <summary>
		/// 没有英雄时显示
		/// </summary>
		public GameObject gameObjectEmptyItem;
		/// <summary>
		/// 有英雄时显示
		/// </summary>
		public GameObject gameObjectHeroItem;
		public GameObject gameObjectLock;
		/// <summary>
		/// UI特效
		/// </summary>
        [SerializeField]
        private SpriteUIFXPlayer UIFXStarPulse;

        /// <summary>
        /// Kept so that OnEnable can reapply the pulse state computed by the last InitHeroItemData.
        /// </summary>
        private bool canBeUpgraded;

        /// <summary>
        /// 设置Data
        /// </summary>
        public void InitHeroItemData(HeroEntity pHeroEntity)
		{
            Data = pHeroEntity;
            HeroData pHeroData = null;
			gameObjectHeroItem.SetActive(Data != null);
			gameObjectEmptyItem.SetActive(Data == null);
			if (Data != null)
			{
                pHeroData = GameData.Instance.HeroData.GetHeroData(Data.HeroID);
				heroSprite.spriteName = pHeroData.IconS;
				heroSprite.MakePixelPerfect();
				SetWeaponIcon(pHeroData.Career);
				NGUITools.SetActive(gameObjectLock, Data.Lock);
				SetBacking(pHeroData.Quality);
				heroLV.text = TextHelper.GetFormattedText(1888, Data.Lvl);
				heroStar.text = pHeroData.Star.ToString();

				// True when the hero is at or above its level cap and its data has a next id other
				// than -1; the pulse plays only then.
				canBeUpgraded = Data.Lvl >= pHeroData.MaxLvl && pHeroData.NextId != -1;
				SetUIFX(canBeUpgraded);
				testLabel.text = string.Empty;
			}

            // Runs for empty slots too, which get a fixed name.
            SetSortingName(Data, pHeroData);
		}
        void OnEnable()
        {
            SetUIFX(canBeUpgraded);
        }
        private void SetUIFX(bool pPlay)
        {
            if (pPlay)
            {
                UIFXStarPulse.Play();
            }
            else
            {
                UIFXStarPulse.Stop();
            }
        }
        /// <summary>
        /// Names the item so that heroes sort by lock state, rarity, fight state, level and then alphabetically
        /// </summary>
        private void SetSortingName(HeroEntity pData, HeroData pHeroData)
        {
            if (pData != null && pHeroData != null)
            {
                string rarityOrder = (9 - (int)pHeroData.Quality).ToString("D1") + "_";
                string lockedOrder = pData.Lock ? "0_" : "1_";
                // The fight-permission digit is read again from hero data by pHeroData.Id.
                string perma = GameData.Instance.HeroData.GetHeroData(pHeroData.Id).UnFight.ToString("D1") + "_";
                string levelOrder = (999 - pData.Lvl).ToString("D3") + "_";
                
                string heroName = TextHelper.GetDescription(pHeroData.NameId);
                
                // For example, a locked hero of quality 4, UnFight 0 and level 30 gets 0_5_0_969_
                // followed by its name. Empty slots are named 99_empty, which orders after every
                // hero name because those start with 0 or 1.
                name = lockedOrder + rarityOrder + perma + levelOrder + heroName;
            }
            else
            {
                name = "99_empty";
            }
        }
		private void SetWeaponIcon(int pCareer)
		{
            heroWeaponSprite.spriteName = UIUtil.GetHeroCareerSpriteName(pCareer);
			heroWeaponSprite.MakePixelPerfect();
		}
        private void SetBacking(HeroQuality pQuality)
        {
			coloredBacking.spriteName = UIUtil.getHeroColorBackingSpriteName( pQuality );
        }
		void OnClick()
		{
			// Empty slots ignore clicks; filled ones open the info window by the hero's server id.
			if(Data != null)
			{
				HeroInfoSection.OpenWindow(Data.ServerIndexId);
			}
		}
	}
}
