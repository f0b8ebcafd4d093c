/*
 * Runs the dialog where the player picks up to five of their heroes to feed to a main hero for
 * skill experience. The player hero data container feeds OnHeroMapDataChangleHandler. It resets
 * the five slots, redraws the main hero and skill progress, and rebuilds the candidate list from
 * heroes that pass the consume filters. Clicking a candidate or a filled slot toggles that hero in
 * DevourHeroIDs while keeping the experience total, slot tiles, candidate gray look and progress
 * bar in step. The consume button may first ask for confirmation, then sends a notification
 * listing the chosen heroes and clears the selection.
 */
using UnityEngine;
using System.Collections.Generic;

using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using Audio=JALVEDOR.ZenriTia.Audio;

namespace JALVEDOR.ZenriTia.UI
{
    public class HeroConsumeSection : Subsection
    {
        public UILabel HeroSkillName;
        public UILabel HeroSkillExperience;
        public UILabel HeroSkillLevel;
        public UISprite HeroSkillIcon;

        public HeroConsumeItem[]				HeroBeConsumedList		= null;
        public HeroConsumeItem					HeroItemMain			= null;
        public HeroEntity						pMainHeroEntity			= null;
        public GameObject						gameObjectHeroItemPrefab= null;
        public UILabel							labelConsumeHeroExperience = null;
		public UIScrollView						heroConsumeItemPanel	= null;
		public UIGrid							consumeItemroot			= null;
		
		public UIProgressBar					skillProgress			= null;
		
        [SerializeField] private UIButton consumeButton;
		
        [SerializeField] private ParticleSystem UIFX;
        [SerializeField] private ParticleSystem UIFXLVLUP;
        /// <summary>
        /// Set when a consume is predicted to level the skill; PlayFX plays the level-up effect
        /// once and then clears it.
        /// </summary>
        private bool playUIFXLVLUP;
        /// <summary>
        /// Set when a consume was confirmed through the prompt, so the effects wait for
        /// ShowAnimationFinished instead of playing at once.
        /// </summary>
        private bool playUIFXonShow;

        private List<HeroConsumeItem>			consumeItemList = new List<HeroConsumeItem>();
        /// <summary>
        /// Server index ids of the heroes chosen for consumption, one per slot tile in
        /// HeroBeConsumedList; 0 marks an empty slot. The click handlers index both with the same
        /// five positions.
        /// </summary>
        private int[] DevourHeroIDs = new int[5];
        /// <summary>
        /// Sum of GetExperienceIfBeConsumed over the filled slots.
        /// </summary>
        private int DevourHeroExperience = 0;
        /// <summary>
        /// Current skill experience and the amount needed for the next skill level, both in display
        /// units from UIUtil. Both keep the values from the last UpdateHeroItemMainInfo call that
        /// set them.
        /// </summary>
        private int skillExperience = 0;
        private int skillExperienceMax = 0;

        private JALVEDOR.DC.DataContainer<PlayerHeroData> playerHeroDataContainer;
        private int HeroIndexID = 0;

        private const string WINDOW_SCENE_NAME = "HeroConsume";

        private const string PARAM_HERO_INDEX_ID = "__param_hero_index_id__";

        /// <summary>
        /// Reads the hero id that OpenWindow put in and wires every slot tile to the slot-click
        /// handler. It subscribes to hero data changes and runs the handler once, so the screen is
        /// filled before the base setup completes. The candidate panel stays hidden until the show
        /// animation ends.
        /// </summary>
        public override void SetupDialog(Dictionary<string, object> parameters, System.Action onSetupDone)
        {
            HeroIndexID = (int)parameters[PARAM_HERO_INDEX_ID];

            foreach (HeroConsumeItem heroItem in HeroBeConsumedList)
            {
                heroItem.DelegateGetClick = this.DelegateHeroItemSelectedGetClick;
            }
            playerHeroDataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");
			playerHeroDataContainer.OnDataChanged += OnHeroMapDataChangleHandler;
            OnHeroMapDataChangleHandler(playerHeroDataContainer.Data);
            
            NGUITools.SetActive(heroConsumeItemPanel.gameObject, false);
            SetTitle();

            base.SetupDialog(parameters, onSetupDone);
        }

        /// <summary>
        /// Passes the main hero's server index id to SetupDialog through the parameter dictionary.
        /// </summary>
        public static void OpenWindow(int pHeroIndexID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters[PARAM_HERO_INDEX_ID] = pHeroIndexID;

            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
        }

        /// <summary>
        /// Shows the candidate panel and repositions the grid now that the dialog is visible, then
        /// plays any effects deferred by a confirmed consume.
        /// </summary>
        protected override void ShowAnimationFinished()
        {
            NGUITools.SetActive(heroConsumeItemPanel.gameObject, true);
            consumeItemroot.Reposition();

            if (playUIFXonShow)
            {
                PlayFX();
                playUIFXonShow = false;
            }
        }
        protected override void HideAnimationFinished()
        {
            NGUITools.SetActive(heroConsumeItemPanel.gameObject, false);
        }

        /// <summary>
        /// Runs on setup and on every hero data change, so any pending selection is discarded
        /// whenever the data changes. If the main hero is not found, no candidates are listed.
        /// </summary>
        private void OnHeroMapDataChangleHandler(PlayerHeroData pPlayerHeroData)
        {       
            ClearDevourList();
            pMainHeroEntity = pPlayerHeroData.GetHeroInfoByID(HeroIndexID);
			if( pMainHeroEntity != null)
			{
            	HeroItemMain.InitHeroData(pMainHeroEntity, pMainHeroEntity.HeroID, HeroConsumeItem.HeroItemType.None);
            	UpdateHeroItemMainInfo(pMainHeroEntity);
			}
            labelConsumeHeroExperience.text = "+0";

            List<HeroEntity> consumableList = new List<HeroEntity>();
            foreach (KeyValuePair<int, HeroEntity> entry in pPlayerHeroData.GetHeroMap())
            {
                HeroData heroData = GameData.Instance.HeroData.GetHeroData(entry.Value.HeroID);
                
                bool isSelf = (entry.Value.ServerIndexId == HeroIndexID);
                bool locked = (entry.Value.HeroSiteID > 0); //死守很重要，所以不允许吃
                bool bindingTower = (entry.Value.HeroTowerID > 0); //绑定防御塔的英雄不允许吃
                
                // Candidates exclude the main hero itself, heroes flagged Lock, heroes with a site
                // or tower assigned, and hero types not marked consumable.
                if (pMainHeroEntity != null && !isSelf && !entry.Value.Lock && !locked && !bindingTower && heroData.IsConsumable)
                {
                    consumableList.Add(entry.Value);
                }
            }
            BuildConsumableHeroList(consumableList);
        }

        private void ClearDevourList()
        {
            for (int indexForHeros = 0; indexForHeros < HeroBeConsumedList.Length; indexForHeros++)
            {
                NGUITools.SetActive(HeroBeConsumedList[indexForHeros].gameObject, false);
            }
            for (int i = 0; i < DevourHeroIDs.Length; i++)
            {
                DevourHeroIDs[i] = 0;
            }
            DevourHeroExperience = 0;
            UpdateProgressBar();
        }

        void BuildConsumableHeroList(List<HeroEntity> pConsumableList)
        {
            JALVEDOR.UI.UIUtil.TrimList<HeroConsumeItem>(consumeItemList, pConsumableList.Count);

            for (int i = 0; i < pConsumableList.Count; i++)
            {
                SetConsumeItem(pConsumableList[i], i, consumeItemList, consumeItemroot.gameObject, gameObjectHeroItemPrefab);
            }
            heroConsumeItemPanel.ResetPosition();
            consumeItemroot.Reposition();
        }

        /// <summary>
        /// Each candidate receives the main hero's id, so its consume experience is measured
        /// against the main hero's Mark. Its clicks go to the candidate handler.
        /// </summary>
        private void SetConsumeItem(HeroEntity pHeroEntity, int pIndex, List<HeroConsumeItem> pList,GameObject pItemRoot, GameObject pPrefab)
        {
            HeroConsumeItem item = JALVEDOR.UI.UIUtil.GetItem<HeroConsumeItem>(pList, pIndex, pItemRoot, pPrefab);
			item.name = GetHeroItemName(pHeroEntity);
			item.DelegateGetClick = this.DelegateHeroItemConsumedGetClick;
			item.InitHeroData(pHeroEntity,pMainHeroEntity.HeroID,HeroConsumeItem.HeroItemType.Consumed);
        }

        private void UpdateHeroItemMainInfo(HeroEntity pHeroEntity)
        {
            HeroData heroData = GameData.Instance.HeroData.GetHeroData(pHeroEntity.HeroID);
            if (heroData == null)
            {
                return;
            }
            // The skill is found from the hero's first skill Mark at its current skill level.
            int heroSkillLevel = pHeroEntity.CalculateSkillLevel();
            int skillID = GameData.Instance.HeroSkillData.GetSkillIDByMarkAndLevel(heroData.Skill1, heroSkillLevel);
            HeroSkillData skillData = GameData.Instance.HeroSkillData.GetSkillData(skillID);
            if (skillData == null)
            {
                return;
            }

            int skillMaxLevel = GameData.Instance.HeroSkillData.GetSkillLevelCountForMark(skillData.Mark);
            // At the top skill level the bar shows full, the experience text switches to a fixed
            // message and consuming is disabled.
            if (heroSkillLevel >= skillMaxLevel)
            {
                skillProgress.value = 1;
                HeroSkillExperience.text = TextHelper.GetText(167);
                consumeButton.isEnabled = false;
            }
            else
            {
                skillExperienceMax = JALVEDOR.UI.UIUtil.GetSkillDisplayMaxXP(heroSkillLevel, heroData.Quality);
                skillExperience = JALVEDOR.UI.UIUtil.GetSkillDisplayXP(pHeroEntity.SkillExp, heroData.Quality);
                HeroSkillExperience.text = TextHelper.GetDividedText(skillExperience, skillExperienceMax);
                UpdateProgressBar();
                consumeButton.isEnabled = true;
            }

            HeroSkillName.text = TextHelper.GetText(skillData.NameId);
            HeroSkillIcon.spriteName = skillData.Icon;
            HeroSkillLevel.text = TextHelper.GetDividedText(heroSkillLevel, skillMaxLevel);
        }

        private void UpdateProgressBar()
        {
            // Fill is pending plus current experience over what the level needs. For example, 30
            // pending and 40 current against 100 gives 0.7. A sum at or above the maximum is what
            // ConsumeHero treats as a level-up.
            skillProgress.value = (float)(DevourHeroExperience + skillExperience) / skillExperienceMax;
        }
        private string GetHeroItemName(HeroEntity pHeroEntity)
        {
            string resultStr = string.Empty;
            HeroData heroData = GameData.Instance.HeroData.GetHeroData(pHeroEntity.HeroID);
            // Heroes with UnFight equal to 1 get the prefix "1" and all others "2". Then 100000
            // minus the base Exp is appended, so compared as strings the UnFight group comes
            // first. Example: UnFight 0 and Exp 300 give "2heroItem99700".
            if (heroData.UnFight != 1)
            {
                resultStr = "2";
            }
            else
            {
                resultStr = "1";
            }
            resultStr += "heroItem";
            resultStr += (100000 - heroData.Exp).ToString();
            return resultStr;
        }

        /// <summary>
        /// Handles clicks on slot tiles. It empties the slot holding that hero and lowers the total
        /// without going below zero. It also ungrays the matching candidate if it is still in the
        /// list.
        /// </summary>
        void DelegateHeroItemSelectedGetClick(HeroConsumeItem pHeroConsumeItem)
        {
			for(int i=0;i<5;i++)
			{
				if(DevourHeroIDs[i] == pHeroConsumeItem.pMainHeroEntity.ServerIndexId)
				{
		            DevourHeroIDs[i] = 0;
		            NGUITools.SetActive(HeroBeConsumedList[i].gameObject, false);
		            DevourHeroExperience = Mathf.Max(0, DevourHeroExperience - pHeroConsumeItem.GetExperienceIfBeConsumed());
					
		            labelConsumeHeroExperience.text = "+" + (DevourHeroExperience).ToString();
		            UpdateProgressBar();
		            if(consumeItemList.Exists(  (HeroConsumeItem x) => { return x.pMainHeroEntity.ServerIndexId == pHeroConsumeItem.pMainHeroEntity.ServerIndexId; })		
					)
		            {
		                consumeItemList.Find((HeroConsumeItem x) => { return x.pMainHeroEntity.ServerIndexId == pHeroConsumeItem.pMainHeroEntity.ServerIndexId; }).SetSelected(false);
		            }
					break;
				}
			}
        }
		
		/// <summary>
		/// Handles clicks on candidates. A selected candidate is removed from its slot and its
		/// experience subtracted. An unselected one goes into the first empty slot with its
		/// experience added. When all five slots are full, the click does nothing.
		/// </summary>
		void DelegateHeroItemConsumedGetClick(HeroConsumeItem pHeroConsumeItem)
		{
			if(pHeroConsumeItem.IsSelected())
			{
				for(int index = 0; index < 5;index++)
				{
					if(DevourHeroIDs[index] == pHeroConsumeItem.pMainHeroEntity.ServerIndexId)
					{
						DevourHeroIDs[index] = 0;
						HeroBeConsumedList[index].gameObject.SetActive(false);
						DevourHeroExperience -=pHeroConsumeItem.GetExperienceIfBeConsumed();
						if( DevourHeroExperience < 0 )
						{
							DevourHeroExperience = 0;
						}
						labelConsumeHeroExperience.text = "+" + (DevourHeroExperience).ToString();
						UpdateProgressBar();
						pHeroConsumeItem.SetSelected(false);
						break;
					}
				}
			}
			else
			{
				for(int index = 0; index < 5; index++)
				{
					if(DevourHeroIDs[index] == 0)
					{
						DevourHeroIDs[index] = pHeroConsumeItem.pMainHeroEntity.ServerIndexId;

						HeroBeConsumedList[index].gameObject.SetActive(true);
						HeroBeConsumedList[index].SetHeroData(pHeroConsumeItem.pMainHeroEntity, pHeroConsumeItem.GetExperienceIfBeConsumed());

						DevourHeroExperience += pHeroConsumeItem.GetExperienceIfBeConsumed();
						labelConsumeHeroExperience.text = "+" + (DevourHeroExperience).ToString();

						UpdateProgressBar();

						pHeroConsumeItem.SetSelected(true);
						break;
					}
				}
			}
		}

        /// <summary>
        /// Confirmation callback from the prompt; the effects are deferred until
        /// ShowAnimationFinished.
        /// </summary>
        private void callbackForConsumeHero()
        {
            ConsumeHero(true);
        }

        /// <summary>
        /// Asks for confirmation when any chosen hero is above level 1, has skill level above 1, or
        /// is Purple quality. The first such hero opens the prompt and ends the scan. Otherwise the
        /// consume runs at once with effects played immediately.
        /// </summary>
        public void OnButtonConsumeGetClick()
        {
            for (int i = 0; i < 5; i++)
            {
                HeroEntity pHeroEntity = playerHeroDataContainer.Data.GetHeroInfoByID(DevourHeroIDs[i]);
                if (pHeroEntity == null)
                {
                    continue;
                }

                if (pHeroEntity.Lvl > 1 || pHeroEntity.CalculateSkillLevel() > 1)
                {
                    PromptPopup.OpenWindow(TextHelper.GetText(68), 
                        TextHelper.GetText(1821), 
                        TextHelper.GetText(1), callbackForConsumeHero);

                    return;
                }

                HeroData heroData = JALVEDOR.ZenriTia.Data.GameData.Instance.HeroData.GetHeroData(pHeroEntity.HeroID);
                if (heroData != null && heroData.Quality == HeroQuality.Purple)
                {
                    PromptPopup.OpenWindow(TextHelper.GetText(68), 
                        TextHelper.GetText(1821), 
                        TextHelper.GetText(1), callbackForConsumeHero);

                    return;
                }
            }

            ConsumeHero(false);
        }

        /// <summary>
        /// Packs the non-empty slot ids to the front of a new array, with count telling how many
        /// are valid. For example, slots [7,0,9,0,0] give [7,9,0,0,0] and count 2. With nothing
        /// selected, no request is sent.
        /// </summary>
        private void ConsumeHero(bool pFXWaitForShow)
        {
            int count = 0;
            int[] heroIDs = new int[5];
            for (int i = 0; i < 5; i++)
            {
                if (DevourHeroIDs[i] != 0)
                {
                    heroIDs[count] = DevourHeroIDs[i];
                    count++;
                }
            }
            // Consume
            if (count > 0)
            {
                // The level-up is predicted from the display totals and sent along with the
                // request.
                playUIFXLVLUP = ((DevourHeroExperience + skillExperience) >= skillExperienceMax);
                if (pFXWaitForShow)
                {
                    playUIFXonShow = true;
                }
                else
                {
                    PlayFX();
                }
                
                HeroManagerNotification.HeroMeal hm = new HeroManagerNotification.HeroMeal();
                hm.consumingHeroIndexId = this.HeroIndexID;
                hm.consumedHeroIndexId = heroIDs;
                hm.consumedHeroCount = count;
                hm.shouldSkillLevelUp = this.playUIFXLVLUP;
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_CONSUME_HERO", hm);
                // Resets the slots and the pending total right after the request is sent.
                this.ClearDevourList();
            }
        }

        /// <summary>
        /// Restarts each effect from a cleared state so repeated consumes don't stack particles.
        /// The level-up effect plays only while playUIFXLVLUP is set and then resets it.
        /// </summary>
        private void PlayFX()
        {
            if (UIFX.isPlaying)
            {
                UIFX.Stop();
            }
            UIFX.Clear();
            UIFX.Play();
            if (playUIFXLVLUP)
            {
                if (UIFXLVLUP.isPlaying)
                {
                    UIFXLVLUP.Stop();
                }
                UIFXLVLUP.Clear();
                UIFXLVLUP.Play();
                playUIFXLVLUP=false;
            }

            // play sounds
            if (Audio.SoundFXManager.Instance != null)
                Audio.SoundFXManager.Instance.PlaySoundFX("UI_Boss_Consume", 0);
        }

        /// <summary>
        /// Unsubscribes from the shared data container so it stops calling into a destroyed dialog.
        /// </summary>
        private void OnDestroy()
        {
            this.playerHeroDataContainer.OnDataChanged -= this.OnHeroMapDataChangleHandler;
        }
    }
}
