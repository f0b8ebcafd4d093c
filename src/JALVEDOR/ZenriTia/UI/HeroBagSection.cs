/*
 * Runs the hero bag window: it reads the player's hero list and player data from DataCenter, then
 * builds a grid of HeroItem slots. The slot count is the hero altar allowance plus purchased
 * slots, and the grid is rebuilt whenever either container reports a change.
 * HandlerPlayerMapDataChange adds empty items up to the slot count, and HandlerHeroMapDataChange
 * fills items in hero-map order and sets the rest empty. The drag panel stays inactive until the
 * show animation ends, then is repositioned once. Buttons open the hire window in one of three
 * hire modes, or a gem cost prompt that, when paid, notifies a request for another slot.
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
using JALVEDOR.NC.Manager;
using JALVEDOR.NC.Core;

namespace JALVEDOR.ZenriTia.UI
{
    /// <summary>
    /// Hero工会
    /// </summary>
    public class HeroBagSection : Subsection
    {
        private const string WINDOW_SCENE_NAME = "HeroBag";

        private const string PARAM_BUILDING_LEVEL = "__param_building_level__";
        /// <summary>
        /// Its value becomes the x of DragPanel.relativePositionOnReset. It must be stored as a
        /// boxed float, because SetupDialog unboxes it with a float cast; OpenWindow stores 0 and
        /// OpenWindowToRoot stores 1.
        /// </summary>
        private const string PARAM_RESET_X = "__param_reset_x__";
        
        private const string COMPONENT_NAME = "HeroBagSection";

        /// <summary>
        /// 英雄管理 data container
        /// </summary>
        private DataContainer<PlayerHeroData> playerHeroDataContainer;
        /// <summary>
        /// 玩家基础属性
        /// </summary>
        private DataContainer<PlayerData> playerDataContainer;

        /// <summary>
        /// 英雄选择
        /// </summary>
        public GameObject HeroItemPrefab;

        public UIScrollView DragPanel;

        public UIGrid ItemRoot;
        public GameObject AddNewHeroGridItem;

        private int freeSlots;
        private int chargeHeroSlots;
        private int maxChargeHeroSlots;
        /// <summary>
        /// Set in SetupDialog and cleared by the first ShowAnimationFinished, so the scroll
        /// position is reset only once per opening.
        /// </summary>
        private bool panelNeedsReset;

        private List<HeroItem> heroItemList = new List<HeroItem>();
		
		/// <summary>
		/// 初始化界面
		/// </summary>
		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			playerHeroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");
			playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
			// The base slot count comes from the altar level table at the level passed by
			// OpenWindow; that parameter must be a boxed int.
			freeSlots = GameData.Instance.BuildingData.GetHeroAltarData().Levels[(int)parameters[PARAM_BUILDING_LEVEL]].HeroMaxNumber;
			chargeHeroSlots = playerDataContainer.Data.ChargeHeroNumber;
			maxChargeHeroSlots = GameData.Instance.HeroData.MaxChargeHeroNum;
            
			playerHeroDataContainer.OnDataChanged += HandlerHeroMapDataChange;
			playerDataContainer.OnDataChanged += HandlerPlayerMapDataChange;
			DragPanel.relativePositionOnReset = new Vector2((float)parameters[PARAM_RESET_X], DragPanel.relativePositionOnReset.y);

			// Player data is applied first, so the grid already has freeSlots + chargeHeroSlots
			// items before heroes are written into them.
			HandlerPlayerMapDataChange(playerDataContainer.Data);
			HandlerHeroMapDataChange(playerHeroDataContainer.Data);
			
			panelNeedsReset = true;
			// The drag panel stays hidden through setup and the show animation;
			// ShowAnimationFinished activates it again.
			NGUITools.SetActive(DragPanel.gameObject, false);

			SetTitle();
			base.SetupDialog(parameters, onSetupDone);
		}
		public static void OpenWindow(int pBuildingLevel)
		{
			Dictionary<string, object> windowParams = new Dictionary<string, object>();
			
			windowParams[PARAM_BUILDING_LEVEL] = pBuildingLevel;
			windowParams[PARAM_RESET_X] = 0.0f;
			
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), windowParams);
		}
		public static void OpenWindowToRoot(int pBuildingLevel)
		{
			Dictionary<string, object> windowParams = new Dictionary<string, object>();
			
			windowParams[PARAM_BUILDING_LEVEL] = pBuildingLevel;
			windowParams[PARAM_RESET_X] = 1.0f;
			
			WindowManager.Instance.PushDialogToRoot(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), windowParams);
		}
        
        protected override void ShowAnimationFinished()
        {
            NGUITools.SetActive(DragPanel.gameObject, true);
            
            ItemRoot.Reposition();
            if (panelNeedsReset)
            {
                DragPanel.ResetPosition();
                panelNeedsReset = false;
            }
        }
		
		protected override void HideAnimationFinished ()
		{
			NGUITools.SetActive(DragPanel.gameObject, false);
		}
		private void HandlerPlayerMapDataChange(PlayerData pPlayerData)
		{
			chargeHeroSlots = pPlayerData.ChargeHeroNumber;
			// The buy-slot entry stays visible only while purchased slots are below the configured
			// maximum.
			NGUITools.SetActive(AddNewHeroGridItem, chargeHeroSlots < maxChargeHeroSlots);
			// Adds empty items until the list reaches freeSlots + chargeHeroSlots; for example, 10
			// free and 2 purchased slots give 12 items. The loop ends only because each call at
			// index Count adds an item to heroItemList.
			while (GetHeroGridNumber() > heroItemList.Count)
			{
				SetHeroItem(null, heroItemList.Count, heroItemList, ItemRoot.gameObject, HeroItemPrefab);	
			}
			ItemRoot.Reposition();
		}
		
		private void HandlerHeroMapDataChange(PlayerHeroData pPlayerHeroData)
		{
			Dictionary<int, HeroEntity> heroMap = pPlayerHeroData.GetHeroMap();
			Dictionary<int, HeroEntity>.Enumerator heroEnumerator = heroMap.GetEnumerator();
			// Runs to the larger of the hero count and the item count. With 7 heroes and 12 items,
			// indices 0 to 6 get heroes in dictionary enumeration order and indices 7 to 11 are
			// set empty.
			for (int i = 0; i < heroMap.Count || i < heroItemList.Count; ++i)
			{
				if (heroEnumerator.MoveNext())
				{
					//重新为每个HERO ITEM赋值
					SetHeroItem(heroEnumerator.Current.Value, i, heroItemList, ItemRoot.gameObject, HeroItemPrefab);
				}
				else
				{
					SetHeroItem(null, i, heroItemList, ItemRoot.gameObject, HeroItemPrefab);
				}
			}
			ItemRoot.Reposition();
		}
		
		/// <summary>
		/// 设置Item［根据index第几个hero处理，index=2的，列表中第三个hero处理］
		/// </summary>
		private void SetHeroItem(HeroEntity pData, int pIndex, List<HeroItem> pList, GameObject pItemRoot, GameObject pPrefab)
		{
			UIUtil.GetItem(pList, pIndex, pItemRoot, pPrefab).InitHeroItemData(pData);
		}
		
		/// <summary>
		/// This total is also passed to HeroHireSection.OpenWindow by each hire button.
		/// </summary>
		private int GetHeroGridNumber()
		{
			return freeSlots + chargeHeroSlots;	
		}
		
		/// <summary>
		/// 使用Gem购买hero格子
		/// </summary>
		public void ButtonAddNewHeroGridGetClick()
		{	
			CostPromptPopup.OpenWindow(TextHelper.GetText((int)TextId.TEXT_NEWB_GEM_COST_TITLE), TextHelper.GetText(91001),  
				50, (int)JALVEDOR.ZenriTia.Data.SoftCurrency.Gem, OnCallbackForAddingNewHeroGrid );
		}
		
		/// <summary>
		/// On success, it first publishes a gold-spent notification with the charged quantity and
		/// then requests the extra hero slot; otherwise it opens the prompt asking for more gems.
		/// </summary>
		private void OnCallbackForAddingNewHeroGrid(bool pHasEnoughResources, int pResourceQuantity)
		{
			if (pHasEnoughResources)
			{
				PlayerManagerNotification.GoldSpentData goldSpentData;
				goldSpentData = new PlayerManagerNotification.GoldSpentData();
				
				goldSpentData.goldQuantity = pResourceQuantity;
				goldSpentData.isSoftCurrencyAlternative = false;
				goldSpentData.product = PlayerManagerNotification.ProductPurchasedWithGold.BossSlot;
				goldSpentData.context = string.Empty;
				NotificationCenter.Instance.Notify<PlayerManagerNotification.GoldSpentData>("JALVEDOR.NC.Manager.Player.GOLD_SPENT", goldSpentData);
				
				NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_ADD_NEW_HERO_GRID");
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();	
			}
		}
        
        /// <summary>
        /// 点击花gold招募
        /// </summary>
        public void OnButtonHireWithGoldGetClick()
		{
			// The three hire buttons differ only in the mode written into the shared hero data
			// before the hire window opens.
			playerHeroDataContainer.Data.hireModel = HeroConsts.Hero_Hire_Model.Gold;
			HeroHireSection.OpenWindow( GetHeroGridNumber() );	
		}
		
        /// <summary>
        /// 点击花praise招募
        /// </summary>
		public void OnButtonHireWithStreetCredGetClick()
		{
            playerHeroDataContainer.Data.hireModel = HeroConsts.Hero_Hire_Model.Cred;
			HeroHireSection.OpenWindow( GetHeroGridNumber() );
		}
		
        /// <summary>
        /// 点击花coin招募
        /// </summary>
		public void OnButtonHireWithCoinsGetClick()
		{
            playerHeroDataContainer.Data.hireModel = HeroConsts.Hero_Hire_Model.Coin;
			HeroHireSection.OpenWindow( GetHeroGridNumber() );
		}

        void OnDestroy()
        {
			// Both containers are null-checked because they are assigned only in SetupDialog.
			if(playerDataContainer != null)
			{
				playerDataContainer.OnDataChanged -= HandlerPlayerMapDataChange;
			}
            if (playerHeroDataContainer != null)
            {
                playerHeroDataContainer.OnDataChanged -= HandlerHeroMapDataChange;
            }
        }
    }
}
