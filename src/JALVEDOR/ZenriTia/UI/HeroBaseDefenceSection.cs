/*
 * Runs the defence window for one base site: it lists the heroes that may be placed there and
 * shows the stats, skill and talent of the hero currently on the site. Both parts are refreshed
 * whenever the player's hero data changes. OnHeroMapDataChange filters the hero map, refills the
 * item list, and then calls UpdateHeroInfo with the hero that HeroManager reports for
 * BuildingIndexID. Placement itself happens through the items' clicks; this section only redraws
 * when the data container reports the result. OnDestroy removes the data subscription and releases
 * the streamed hero texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.ZenriTia.Hero;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.UI;
using JALVEDOR.NC;
namespace JALVEDOR.ZenriTia.UI
{
    /// <summary>
    /// 英雄基地防守
    /// </summary>
    public class HeroBaseDefenceSection : Subsection
    {
        private const string WINDOW_SCENE_NAME = "HeroBaseDefence";
		private const string PARAM_BUILDING_INDEX_ID = "__building_index_id__";
		/// <summary>
		/// 英雄管理 data container
		/// </summary>
        private  DataContainer<PlayerHeroData> heroDataContainer;

        /// <summary>
        /// 英雄选择
        /// </summary>
        public UITexture HeroTexture;
		/// <summary>
		/// 星级
		/// </summary>
        public UILabel StarLabel;

        public UILabel HeroNameLabel;
        public UILabel HeroLevelLabel;
		/// <summary>
		/// 攻击
		/// </summary>
        public UILabel AttackLabel;
		/// <summary>
		/// 攻速
		/// </summary>
        public UILabel AttackSpeedLabel;
		/// <summary>
		/// 生命值
		/// </summary>
        public UILabel HPLabel;
		/// <summary>
		/// 移动速度
		/// </summary>
        public UILabel MoveSpeedLabel;
		/// <summary>
		/// 最大等级
		/// </summary>
        public UILabel MaxLevelLabel;
        /// <summary>
        /// 声望
        /// </summary>
        public UILabel HeroRepLabel;
        /// <summary>
        /// 稀有度
        /// </summary>
        public UISprite ColoredBacking;
        /// <summary>
        /// 稀有度 Corner
        /// </summary>
        public UISprite ColoredCorner;

        /// <summary>
        /// 技能
        /// </summary>
        public UILabel SkillLabel;
        public UILabel TalentLabel;
        public UISprite SkillIcon;
        public UISprite TalentIcon;
        [SerializeField]
        private UILabel SkillLevelLabel;
        [SerializeField]
        private UILabel TalentLevelLabel;
		/// <summary>
		/// 颜色显示
		/// </summary>
        [SerializeField]
        private GameObject[] UIFXs;//绿、蓝、紫、橙、红、金

		public GameObject HeroDefenceItemPrefab;

        public UIGrid ItemRoot;

        public UIScrollView ItemScrollView;

        /// <summary>
        /// Site id of the base being edited, read from the window parameters in SetupDialog; heroes
        /// whose HeroSiteID equals it count as placed here.
        /// </summary>
        private int BuildingIndexID;
        /// <summary>
        /// UI特效
        /// </summary>
        [SerializeField]
        private SpriteUIFXPlayer UIFXStarPulse;

        private List<HeroBaseDefenceItem> itemList = new List<HeroBaseDefenceItem>();

		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{	
			// The parameter must be a boxed int, as stored by OpenWindow.
			BuildingIndexID = (int)parameters[PARAM_BUILDING_INDEX_ID];
			
			heroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");
			heroDataContainer.OnDataChanged += OnHeroMapDataChange;
			// Runs once right away, so the list and the info panel show current data before the
			// window appears.
			OnHeroMapDataChange(heroDataContainer.Data);

			SetTitle();
			// The scroll view is activated here and again in ShowAnimationFinished, and
			// deactivated in HideAnimationFinished.
			NGUITools.SetActive(ItemScrollView.gameObject, true);
			base.SetupDialog(parameters, onSetupDone);
		}
		public static void OpenWindow(int pIndexID)
		{
			Dictionary<string, object> windowParams = new Dictionary<string, object>();
			
			windowParams[PARAM_BUILDING_INDEX_ID] = pIndexID;

			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), windowParams);
		}
		protected override void ShowAnimationFinished()
		{
			NGUITools.SetActive(ItemScrollView.gameObject, true);
		}
		
		protected override void HideAnimationFinished ()
		{
			NGUITools.SetActive(ItemScrollView.gameObject, false);
		}
		private void OnHeroMapDataChange(PlayerHeroData pPlayerHeroData)
		{
			List<HeroEntity> heroEntityUnassigned = new List<HeroEntity>();
            List<HeroEntity> alreadyAssigned = GetAssignedHeroes(pPlayerHeroData);
			Dictionary<int, HeroEntity> heroMap = pPlayerHeroData.GetHeroMap();
			Dictionary<int, HeroEntity>.Enumerator heroEnumerator = heroMap.GetEnumerator();
			while (heroEnumerator.MoveNext())
			{
				HeroEntity heroEntity = heroEnumerator.Current.Value;
				// A hero is listed only when all of these hold: it is not on another site, not on
				// a tower, allowed to fight (UnFight is 0), and no placed hero shares its Mark
				// unless the hero itself is on this site. alreadyAssigned includes heroes on this
				// site, so a hero placed here hides every free hero of the same Mark while staying
				// listed itself. For example, with a Mark 4 hero on this site, another free Mark 4
				// hero is left out.
				bool isHeroAssigned = heroEntity.HeroSiteID != 0;
				bool isHeroAssignedToThisSite = heroEntity.HeroSiteID == BuildingIndexID;
				bool isHeroAssignedToDifferentSite = isHeroAssigned && !isHeroAssignedToThisSite;
                bool isHeroTypeAlreadyAssigned = IsHeroTypeAlreadyAssigned(heroEntity, alreadyAssigned);
                bool isHeroTypeAlreadyAssignedToUnassignedSlot = isHeroTypeAlreadyAssigned && !isHeroAssignedToThisSite;

				bool isHeroAssignedToTower = heroEntity.HeroTowerID != 0;
				bool isCandidateForAssignment = GameData.Instance.HeroData.GetHeroData(heroEntity.HeroID).UnFight == 0;
				
				if( isHeroAssignedToDifferentSite == false &&
					isHeroAssignedToTower == false && 
					isCandidateForAssignment && 
                    isHeroTypeAlreadyAssignedToUnassignedSlot == false)
				{
					heroEntityUnassigned.Add(heroEntity);
				}
			}
            UIUtil.TrimList(itemList, heroEntityUnassigned.Count);
			// Candidates are written by index in dictionary enumeration order, and each item
			// starts selected when its hero already stands on this site.
			for (int i = 0; i < heroEntityUnassigned.Count; ++i)
			{
				SetHeroBaseItem(heroEntityUnassigned[i], BuildingIndexID, i, itemList, ItemRoot.gameObject, HeroDefenceItemPrefab);
			}
			
			// The info panel shows the hero HeroManager reports for this site, or resets to empty
			// values when that is null.
			UpdateHeroInfo(HeroManager.Instance.getHeroEntityByHeroBaseId(BuildingIndexID));
			{
				ItemRoot.Reposition();
			}
		}
		
		/// <summary>
		/// 获取已经分配的他种的英雄
		/// </summary>
		private List<HeroEntity> GetAssignedHeroes(PlayerHeroData pPlayerHeroData)
		{
			List<HeroEntity> returnList = new List<HeroEntity>();
			Dictionary<int, HeroEntity> heroMap = pPlayerHeroData.GetHeroMap();
			Dictionary<int, HeroEntity>.Enumerator heroEnumerator = heroMap.GetEnumerator();
			while (heroEnumerator.MoveNext())
			{
				HeroEntity heroEntity = heroEnumerator.Current.Value;
				// Every hero with a non-zero site counts, including heroes on this section's own
				// site.
				if (heroEntity.HeroSiteID != 0)
				{
					returnList.Add(heroEntity);
				}
			}
			
			return returnList;
		}
        // you can't have 2 heroes of the same Mark assigned to slots

        private bool IsHeroTypeAlreadyAssigned(HeroEntity candidate, List<HeroEntity> alreadyAssignedHeroes)
        {
            bool result = false;
            HeroData candidateData = GameData.Instance.HeroData.GetHeroData(candidate.HeroID);

            // The loop stops at the first placed hero with the same Mark; an empty list gives
            // false.
            for (int i = 0; i < alreadyAssignedHeroes.Count && result == false; i++)
            {
                HeroData assignedData = GameData.Instance.HeroData.GetHeroData(alreadyAssignedHeroes[i].HeroID);

                if (candidateData.Mark == assignedData.Mark)
                {
                    result = true;
                }
            }

            return result;
        }
		

		
		/// <summary>
		/// 设置Item［根据index第几个hero处理，index=2的，列表中第三个hero处理］
		/// </summary>
		private void SetHeroBaseItem(HeroEntity pData, int pSiteID, int pIndex, List<HeroBaseDefenceItem> pList, GameObject pItemRoot, GameObject pPrefab)
		{
			bool isSelected = pData.HeroSiteID == pSiteID;
			UIUtil.GetItem(pList, pIndex, pItemRoot, pPrefab).InitHeroItemData(pData, pSiteID, isSelected);
		}

		/// <summary>
		/// 设置英雄信息
		/// </summary>
		private void UpdateHeroInfo(HeroEntity pHeroEntity)
		{
			if (pHeroEntity != null)
			{
				int heroId = pHeroEntity.HeroID;
				HeroData originalData = GameData.Instance.HeroData.GetHeroData(heroId);
				// Stats come from the base data scaled to the hero's current level through
				// HeroData.AtLevel, while the pose texture is chosen by the hero id.
				HeroData heroData = HeroData.AtLevel(originalData, pHeroEntity.Lvl);

				NGUITools.SetActive(HeroTexture.gameObject, true);
				TextureImageManager.Instance.SetHeroBasePose(heroId, HeroTexture);

				HeroNameLabel.text = GameData.Instance.Textdata.GetTextEntry(heroData.NameId).Text;
                HeroLevelLabel.text = TextHelper.GetFormattedText(1887, pHeroEntity.Lvl);
				StarLabel.text = heroData.Star.ToString();

				AttackLabel.text = heroData.Attack.ToString("N0");
				AttackSpeedLabel.text = heroData.AttackSpeed.ToString();
				HPLabel.text = heroData.HP.ToString("N0");
				MoveSpeedLabel.text = heroData.MoveSpeed.ToString();
				MaxLevelLabel.text = heroData.MaxLvl.ToString();
                HeroRepLabel.text = UIUtil.GetHeroReputation(pHeroEntity).ToString();

				SetTalentInfo(pHeroEntity.TalentId);
                SetSkillInfo(pHeroEntity, heroData);
                ColoredBacking.spriteName = UIUtil.getHeroColorInfoBackingSpriteName(heroData.Quality);
                ColoredCorner.spriteName = UIUtil.getHeroColorCornerSpriteName(heroData.Quality);
                for (int i = 0; i < UIFXs.Length; ++i)
                {
                    NGUITools.SetActive(UIFXs[i], (int)heroData.Quality == i);
                }

                // The star pulse plays when the hero has reached its level cap and its data has a
                // next id other than -1; HeroItem uses the same rule.
                if (pHeroEntity.Lvl >= heroData.MaxLvl && heroData.NextId != -1)
                {
                    UIFXStarPulse.Play();
                }
                else
                {
                    UIFXStarPulse.Stop();
                }
			}
            else
            {
                // With no hero on the site the panel is reset: texture hidden, labels emptied or
                // zeroed, skill and talent cleared, Green backing and corner, and every quality
                // effect off.
                NGUITools.SetActive(HeroTexture.gameObject, false);

                HeroNameLabel.text = string.Empty;
                StarLabel.text = "0";
                HeroLevelLabel.text = string.Empty;
                AttackLabel.text = "0";
                AttackSpeedLabel.text = "0";
                HPLabel.text = "0";
                MoveSpeedLabel.text = "0";
                MaxLevelLabel.text = "0";
                HeroRepLabel.text = "0";

                ClearSkillInfo();
                ClearTalentInfo();

                ColoredBacking.spriteName = UIUtil.getHeroColorInfoBackingSpriteName(HeroQuality.Green);
                ColoredCorner.spriteName = UIUtil.getHeroColorCornerSpriteName(HeroQuality.Green);
                for (int i = 0; i < UIFXs.Length; ++i)
                {
                    NGUITools.SetActive(UIFXs[i], false);
                }
            }
		}
		private void SetSkillInfo(HeroEntity pHeroEntity, HeroData pHeroData)
		{
			// The skill level is derived from accumulated skill experience and quality, then
			// combined with the Skill1 mark to find the concrete skill id; the level label is
			// formatted against 9.
			int skillLevel = HeroSkillLevelsDataBag.GetSkillLevel(pHeroEntity.SkillExp, pHeroData.Quality);
			int skillID = HeroManager.Instance.GetSkillIDByMarkAndLevel(pHeroData.Skill1, skillLevel);
			HeroSkillData heroSkillData = GameData.Instance.HeroSkillData.GetSkillData(skillID);
			if (heroSkillData != null)
			{
                NGUITools.SetActive(SkillIcon.gameObject, true);
				SkillIcon.spriteName = heroSkillData.Icon;
                SkillLabel.text = GameData.Instance.Textdata.GetTextEntry(heroSkillData.NameId).Text;
				SkillLevelLabel.text = TextHelper.GetDividedText(skillLevel, 9);
			}
		}
		private void ClearSkillInfo()
        {
            NGUITools.SetActive(SkillIcon.gameObject, false);
            SkillLabel.text = string.Empty;
			SkillLevelLabel.text = TextHelper.GetDividedText(0, 9);
		}
		
		private void SetTalentInfo(int pTalentID)
		{
			// Talent data is looked up by the server talent id. A missing entry clears the talent
			// widgets, and the level label is formatted against 5.
			HeroTalentData heroTalentData = GameData.Instance.HeroTalentData.GetHeroTalentDataByIdFromServer(pTalentID);
			if (heroTalentData != null)
			{
                NGUITools.SetActive(TalentIcon.gameObject, true);
				TalentIcon.spriteName = heroTalentData.Icon;
                TalentLabel.text = GameData.Instance.Textdata.GetTextEntry(heroTalentData.NameId).Text;
				TalentLevelLabel.text = TextHelper.GetDividedText(heroTalentData.Level, 5);
			}
			else
			{
				ClearTalentInfo();
			}
		}
		private void ClearTalentInfo()
		{
            NGUITools.SetActive(TalentIcon.gameObject, false);
            TalentLabel.text = string.Empty;
			TalentLevelLabel.text = TextHelper.GetDividedText(0, 5);
		}
		public void OnToHeroBagButtonClick()
		{
			// Reads the hero altar's level from the shared building level table and opens the hero
			// bag at that level; the dictionary indexer throws if the altar's key is absent.
			int heroBagBuildingLevel = DataCenter.Instance.GetData<Dictionary<int, int>>("JALVEDOR.ZenriTia.SharedData.BuildingManagerData.BUILDINGS_LEVEL_TABLE").Data[(int)BuildingDataBag.BuildingType.HeroAltar];
			HeroBagSection.OpenWindow(heroBagBuildingLevel);
		}
        void OnDestroy()
        {
            // Removes the handler added in SetupDialog and releases the streamed pose texture set
            // by UpdateHeroInfo.
            heroDataContainer.OnDataChanged -= OnHeroMapDataChange;
			TextureImageManager.DisposeStreamedTexture(HeroTexture);
        }
    }
}
