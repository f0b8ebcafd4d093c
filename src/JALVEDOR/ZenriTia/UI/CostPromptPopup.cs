/*
 * Shows a confirmation popup that asks the player to pay a cost in one of four currencies, then
 * runs a confirm handler for the action that was asked for. Each static Open method puts title,
 * text, cost, currency index and handler into a parameter dictionary via OpenWindow and pushes the
 * dialog; SetupDialog reads that dictionary back into labels, sprites and fields. Per-prompt
 * context (ids, callbacks, gem cost, product and context for spend reports) sits in static fields
 * and the static dataCache, so only the most recently opened prompt's context is kept. On confirm,
 * OnConfirmButton pops the dialog, checks the player's balance and passes the result to the
 * handler, which either posts GOLD_SPENT plus an action notification or opens the need-more-gems
 * window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using JALVEDOR.DC;
using JALVEDOR.UI;
using JALVEDOR.Utilities;

using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Tutorial;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.ZenriTia.Utilities;

using NC = JALVEDOR.NC;

using PlayerMNData = JALVEDOR.NC.Manager.PlayerManagerNotification;

namespace JALVEDOR.ZenriTia.UI
{
	/// <summary>
	/// Instance members drive one pushed popup; the static members open prompts and handle their
	/// confirmations, sharing state through static fields.
	/// </summary>
	public class CostPromptPopup : PopupWindowSceneController
	{
		private const string WINDOW_SCENE_NAME = "CostPromptPopup";
		
		/// <summary>
		/// Keys of the parameter dictionary that OpenWindow fills and SetupDialog reads;
		/// SetupDialog casts each value, so every key must be present with the matching type.
		/// </summary>
		private const string PARAM_PROMPT_TITLE = "__prompt_title__";
		private const string PARAM_PROMPT_CONTENTS = "__prompt_contents__";
		private const string PARAM_PROMPT_COST = "__prompt_cost__";
		private const string PARAM_PROMPT_CURRENCY = "__prompt_currency__";
		private const string PARAM_PROMPT_CONFIRM_CALLBACK = "__prompt_confirm_callback__";
		
		/// <summary>
		/// Keys into dataCache for context a confirm handler needs later; they are never removed,
		/// so a newer prompt overwrites older values under the same key.
		/// </summary>
		private const string DATA_BUILDING_FINISH_ID = "__building_finish_id__";
		private const string DATA_BUILDING_LEVEL = "__building_level__";
		private const string DATA_BUILDING_TYPE = "__building_type__";
		
		private const string DATA_BUILDING_ID = "__building_id__";
		/// <summary>
		/// Called by OnBuildWithGemsConfirm with the building id stored under DATA_BUILDING_ID.
		/// </summary>
		public delegate void BuildCallback(int id);
		
		private const string DATA_SOLDIER_ID = "__soldier_id__";
		private const string DATA_HERO_ID = "__hero_id__";
		private const string DATA_BUILD_CALLBACK = "__build_callback__";
		
		
		private const string DATA_SHIELD_ID = "__shield_id__";
		
		private const string DATA_RESOURCE_AMOUNT = "__resource_amount__";
		
		private const string DATA_PVP_TARGET = "__pvp_target__";
		private const string DATA_PVP_CALLBACK = "__pvp_callback__";
		
		private const string DATA_TRAP_CALLBACK = "__trap_callback__";
		
		/// <summary>
		/// Receives whether the balance covered the cost at confirm time and the cost itself, which
		/// handlers report as the spent quantity.
		/// </summary>
		public delegate void ClickCallback( bool pHasResource, int pResourceQuantity );
		
		/// <summary>
		/// Handler copied from the parameters in SetupDialog; OnConfirmButton invokes it only when
		/// it is not null.
		/// </summary>
		private ClickCallback confirmCallback;
		
		public PromptBackWindow PopupFrame;
		public UILabel ContentsLabel;
		public UILabel ConfirmLabel;
		
		/// <summary>
		/// Indexed by currency type: SetupDialog shows only the sprite whose index equals
		/// promptCostType.
		/// </summary>
		public UISprite[] CurrencySprites;
		
		private int promptCost;
		/// <summary>
		/// Currency index: 0 checks gold, 1 mana, 2 gems, 3 shards in HasEnoughResource; any other
		/// value never counts as enough.
		/// </summary>
		private int promptCostType;
		
		/// <summary>
		/// Read only in OnConfirmButton; when true every dialog is closed instead of just the top
		/// one.
		/// </summary>
		private static bool isPopAll = false;
		/// <summary>
		/// Spend-report details for OnBuildWithGemsConfirm, written by the three build openers
		/// before the popup opens.
		/// </summary>
		private static PlayerMNData.ProductPurchasedWithGold productLackingFunding;
		private static string productLackingFundingContext;
		private static bool productLackingFundingHasSoftCurrencyAlternative;
		/// <summary>
		/// Formatted protection time kept so the confirm handler can report the same text the
		/// prompt showed.
		/// </summary>
		private static string shieldProtectionTime;
		
		/// <summary>
		/// Gem amount from the last opener that set it; several handlers send GOLD_SPENT only when
		/// it is above zero.
		/// </summary>
		private static int gemCost = 0;
		
		/// <summary>
		/// Shared by every prompt; values are boxed, so handlers cast them back to the exact type
		/// stored (int, long or a delegate).
		/// </summary>
		private static Hashtable dataCache = new Hashtable();
		/// <summary>
		/// During a tutorial, darkens and disables the popup's animated root through the collector;
		/// outside a tutorial, or with no collector, the popup is left as is.
		/// </summary>
		private void OnEnable()
		{
			if (!TutorialManager.Instance.IsTutorialInProgress() || TutorialUICollector.Instance == null)
			{
				return;
			}
			
			TutorialUICollector.Instance.DisableAndDarkenRecursively(this.animatedRoot);
		}
		
		/// <summary>
		/// Closes the popup first, then reports, so a handler that opens another window (such as
		/// the need-more-gems window) puts it on top of what remains.
		/// </summary>
		public void OnConfirmButton()
		{
			if (isPopAll)
			{
				WindowManager.Instance.PopAllDialogs();
			}
			else
			{
				WindowManager.Instance.PopDialog();
			}
			
			if (confirmCallback != null)
			{
				// The balance is read now, at confirm time, not when the prompt opened, so
				// spending elsewhere in between is reflected.
				bool hasResource = HasEnoughResource();
				confirmCallback(hasResource, this.promptCost);
			}
		}
		
		/// <summary>
		/// A cost equal to the balance counts as enough; for example a cost of 200 with 200 gems
		/// returns true, with 199 returns false.
		/// </summary>
		private bool HasEnoughResource()
		{
			if (this.promptCostType == 0)
			{
				return (this.promptCost <= UIUtil.getPlayerGold());
			}
			
			if (this.promptCostType == 1)
			{
				return (this.promptCost <= UIUtil.getPlayerMana());
			}
			
			if (this.promptCostType == 2)
			{
				return (this.promptCost <= UIUtil.getPlayerGems());
			}
			
			if (this.promptCostType == 3)
			{
				return (this.promptCost <= UIUtil.getPlayerShards());
			}
				
			return false;
		}
		
		/// <summary>
		/// Unboxing with (int) requires the stored values to be int exactly; a long or short would
		/// throw InvalidCastException.
		/// </summary>
		public override void SetupDialog( Dictionary<string, object> parameters, System.Action onSetupDone )
		{
			this.PopupFrame.SetTitle( (string) parameters[ PARAM_PROMPT_TITLE] );
			this.ContentsLabel.text = (string) parameters[ PARAM_PROMPT_CONTENTS ];
			// N0 adds group separators and no decimals, so 12500 is shown as 12,500 in an English
			// culture.
			this.ConfirmLabel.text = ((int) parameters[ PARAM_PROMPT_COST ]).ToString("N0");
			this.confirmCallback = (ClickCallback) parameters[ PARAM_PROMPT_CONFIRM_CALLBACK ];
			this.promptCost = (int) parameters[ PARAM_PROMPT_COST ];
			this.promptCostType = (int) parameters[ PARAM_PROMPT_CURRENCY ];
			
			// If promptCostType is outside the array, every currency sprite is hidden.
			for (int i = 0; i < this.CurrencySprites.Length; ++i)
			{
				NGUITools.SetActive(this.CurrencySprites[i].gameObject, i == this.promptCostType);
			}
			
			// Called last so the base controller finishes setup with labels and fields already
			// filled.
			base.SetupDialog( parameters, onSetupDone );
		}
		
		/// <summary>
		/// Common entry point of every opener; it resets isPopAll to false, so openers that want
		/// all dialogs closed set it after this call, which works because the flag is only read
		/// when the button is pressed.
		/// </summary>
		public static void OpenWindow(string pTitle, string pContents, int pCost, int pCurrencyType, ClickCallback pCallback)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();

			data[ PARAM_PROMPT_TITLE ] = pTitle;
			data[ PARAM_PROMPT_CONTENTS ] = pContents;
			data[ PARAM_PROMPT_COST ] = pCost;
			data[ PARAM_PROMPT_CONFIRM_CALLBACK ] = pCallback;
			data[ PARAM_PROMPT_CURRENCY ] = pCurrencyType;

			CostPromptPopup.isPopAll = false;
			WindowManager.Instance.PushDialog( WindowSceneLoader.Loader(WINDOW_SCENE_NAME), data);
		}
		
		/// <summary>
		/// Offers one more builder only while WorkersMax is below 5; otherwise nothing opens.
		/// </summary>
		public static void OpenAddBuildersWindow()
		{
			DataContainer<PlayerData> currPlayerDataContainer = DataCenter.Instance.GetData<PlayerData>( "JALVEDOR.SharedData.PlayerData" );
			PlayerData playerData = currPlayerDataContainer.Data;
			
			if (playerData.WorkersMax < 5)
			{
				// Cost doubles per builder: WorkersMax 2 gives 500, 3 gives 1000, 4 gives 2000;
				// the value is charged in currency index 2.
				int goldCost = (int)(500f * Mathf.Pow(2f, playerData.WorkersMax - 2));
				OpenWindow(TextHelper.GetText(1653), TextHelper.GetText(1654), goldCost, 2, OnAddBuildersConfirm);
			}
		}
		
		/// <summary>
		/// On success, reports the spend, asks for the worker increase and closes every dialog;
		/// otherwise opens the need-more-gems window.
		/// </summary>
		private static void OnAddBuildersConfirm(bool pHasResource, int pResourceQuantity)
		{
			if (pHasResource)
			{
				PlayerMNData.GoldSpentData goldSpentData = new PlayerMNData.GoldSpentData();
				
				goldSpentData.goldQuantity = pResourceQuantity;
				goldSpentData.isSoftCurrencyAlternative = false;
				goldSpentData.product = PlayerMNData.ProductPurchasedWithGold.BuilderRecruit;
				goldSpentData.context = string.Empty;
				
				NC.NotificationCenter.Instance.Notify<PlayerMNData.GoldSpentData>( PlayerMNData.GOLD_SPENT, goldSpentData );
				
				NC.NotificationCenter.Instance.Notify( PlayerMNData.DO_INCREASE_WORKERS );
				WindowManager.Instance.PopAllDialogs();
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		/// <summary>
		/// Plain variant charged in currency index 0; gemCost is zeroed so the shared handler skips
		/// the GOLD_SPENT report.
		/// </summary>
		public static void OpenUpgradeWallSectionWindow( int pCost )
		{
			gemCost = 0;
			OpenWindow( TextHelper.GetText(68), TextHelper.GetFormattedText( 1658,  TextHelper.addMoneyColorFormat(pCost.ToString("N0")) ), pCost, 0, OnRowUpgradeConfirm);
		}
		
		/// <summary>
		/// Gem variant: the missing amount is converted to gems, and that gem figure is both shown
		/// and charged in currency index 2.
		/// </summary>
		public static void OpenUpgradeWallSectionWindowWithGems( int pNeededAmount )
		{
			gemCost = UIUtil.ConvertResourceToGems( pNeededAmount, BuildingUpgradeCost.CurrencyType.Gold );
			OpenWindow( TextHelper.GetText(68), TextHelper.GetFormattedText( 1655, TextHelper.addMoneyColorFormat(pNeededAmount.ToString("N0")) ), gemCost, 2, OnRowUpgradeConfirm);
		}
		
		/// <summary>
		/// Shared by both wall-row openers; gemCost above zero marks the gem path, which alone
		/// posts GOLD_SPENT, while both paths ask for the upgrade.
		/// </summary>
		private static void OnRowUpgradeConfirm( bool pHasResources, int pResourceQuantity )
		{
			if (pHasResources)
			{
				if (gemCost > 0)
				{
					PlayerMNData.GoldSpentData goldSpentData = new PlayerMNData.GoldSpentData();
					
					goldSpentData.goldQuantity = pResourceQuantity;
					goldSpentData.isSoftCurrencyAlternative = true;
					goldSpentData.product = PlayerMNData.ProductPurchasedWithGold.BuildingUpgradeCost;
					goldSpentData.context = "Wall row";
					
					NC.NotificationCenter.Instance.Notify<PlayerMNData.GoldSpentData>( PlayerMNData.GOLD_SPENT, goldSpentData );
				}
				NC.NotificationCenter.Instance.Notify( NC.Manager.WallRowManagerNotification.DO_UPGRADE_WALL_ROW );
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		/// <summary>
		/// Converts the missing resource to gems and charges that in currency index 2; building id
		/// and callback go into dataCache for OnBuildWithGemsConfirm.
		/// </summary>
		public static void OpenBuildNeedResourcesWindow(int pBuildingId, int pNeededResource, BuildingUpgradeCost.CurrencyType pType, BuildCallback pCallback, bool pIsPopAll, PlayerMNData.ProductPurchasedWithGold pProduct, string pContext)
		{
			string prefix = string.Empty;
			gemCost = JALVEDOR.UI.UIUtil.ConvertResourceToGems( pNeededResource, pType );
			
			dataCache[DATA_BUILDING_ID] = pBuildingId;
			dataCache[DATA_BUILD_CALLBACK] = pCallback;
			
			// Only Gold and Crystal get a text; for any other type the prompt body stays empty.
			if (pType == BuildingUpgradeCost.CurrencyType.Gold)
			{
				prefix = TextHelper.GetText(1628) + " " + TextHelper.GetFormattedText( 1631, TextHelper.addMoneyColorFormat(pNeededResource.ToString("N0")) );
			}
			else if (pType == BuildingUpgradeCost.CurrencyType.Crystal)
			{
				prefix = TextHelper.GetText(1629) + " " + TextHelper.GetFormattedText( 1632, TextHelper.addJuiceColorFormat(pNeededResource.ToString("N0")) );
			}
			
			// The spend-report fields are only updated for Gold and Crystal; for other types they
			// keep what an earlier prompt stored.
			if (pType == BuildingUpgradeCost.CurrencyType.Crystal || pType == BuildingUpgradeCost.CurrencyType.Gold)
			{
				productLackingFunding = pProduct;
				productLackingFundingContext = pContext;
				productLackingFundingHasSoftCurrencyAlternative = true;
			}
			
			OpenWindow(TextHelper.GetText(68), prefix, gemCost, 2, OnBuildWithGemsConfirm);
			isPopAll = pIsPopAll;
		}
		
		/// <summary>
		/// Charges gems for the time left on the next building to finish, presumably freeing a
		/// builder; no resource conversion is involved.
		/// </summary>
		public static void OpenBuildNeedBuildersWindow(int pBuildingID, BuildCallback pCallback, bool pIsPopAll, PlayerMNData.ProductPurchasedWithGold pProduct, string pContext)
		{
			DataContainer<JALVEDOR.ZenriTia.SharedData.BuildingManagerData.BuildingUpgradeInfo> nextFinishBuildingData = DataCenter.Instance.GetData<JALVEDOR.ZenriTia.SharedData.BuildingManagerData.BuildingUpgradeInfo>("JALVEDOR.ZenriTia.SharedData.BuildingManagerData.NEXT_BUILDING_TO_BE_COMPLETED");
			
			dataCache[DATA_BUILDING_ID] = pBuildingID;
			dataCache[DATA_BUILD_CALLBACK] = pCallback;
			
			int currTime = Time.GetCurrentTimeStampSec();
			// Seconds left on the next completion, for example a completion stamp of 1000 with the
			// current stamp 400 gives 600 seconds to convert.
			int remainTime = nextFinishBuildingData.Data.completedTimeStamp - currTime;
			
			gemCost = JALVEDOR.UI.UIUtil.ConvertBuildingTimeToGems(remainTime);
			
			productLackingFunding = pProduct;
			productLackingFundingContext = pContext;
			
			// Marked false here because only time, not a missing resource, is being bought.
			productLackingFundingHasSoftCurrencyAlternative = false;
			
			OpenWindow(TextHelper.GetText(1636), TextHelper.GetText(1637), gemCost, 2, OnBuildWithGemsConfirm);
			isPopAll = pIsPopAll;
		}
		
		/// <summary>
		/// Combines both charges: gems for the missing resource plus gems for the next building's
		/// remaining time, for example 30 plus 12 shows and charges 42.
		/// </summary>
		public static void OpenBuildNeedResourcesAndBuilders(int pBuildingId, int pNeededResource, BuildingUpgradeCost.CurrencyType pType, BuildCallback pCallback, bool pIsPopAll, PlayerMNData.ProductPurchasedWithGold pProduct, string pContext)
		{
			string prefix = string.Empty;
			gemCost = JALVEDOR.UI.UIUtil.ConvertResourceToGems( pNeededResource, pType );
			
			DataContainer<JALVEDOR.ZenriTia.SharedData.BuildingManagerData.BuildingUpgradeInfo> nextFinishBuildingData = DataCenter.Instance.GetData<JALVEDOR.ZenriTia.SharedData.BuildingManagerData.BuildingUpgradeInfo>("JALVEDOR.ZenriTia.SharedData.BuildingManagerData.NEXT_BUILDING_TO_BE_COMPLETED");
			
			int currTime = Time.GetCurrentTimeStampSec();
			int remainTime = nextFinishBuildingData.Data.completedTimeStamp - currTime;
			int timerCost = JALVEDOR.UI.UIUtil.ConvertBuildingTimeToGems(remainTime);
			
			dataCache[DATA_BUILDING_ID] = pBuildingId;
			dataCache[DATA_BUILD_CALLBACK] = pCallback;
			
			if (pType == BuildingUpgradeCost.CurrencyType.Gold)
			{
				prefix = TextHelper.GetText(1628) + " " + TextHelper.GetFormattedText( 1655, TextHelper.addMoneyColorFormat(pNeededResource.ToString("N0")) );
			}
			else if (pType == BuildingUpgradeCost.CurrencyType.Crystal)
			{
				prefix = TextHelper.GetText(1629) + " " + TextHelper.GetFormattedText( 1656, TextHelper.addJuiceColorFormat(pNeededResource.ToString("N0")) );
			}
			
			productLackingFunding = pProduct;
			productLackingFundingContext = pContext;
			
			// Set to true whatever the currency type, unlike OpenBuildNeedResourcesWindow.
			productLackingFundingHasSoftCurrencyAlternative = true;
			
			OpenWindow(TextHelper.GetText(1638), prefix, gemCost + timerCost, 2, OnBuildWithGemsConfirm);
			isPopAll = pIsPopAll;
		}
		
		/// <summary>
		/// Shared by the three build openers: reports the spend with the stored product and
		/// context, then calls the cached BuildCallback with the cached building id if a callback
		/// was stored.
		/// </summary>
		private static void OnBuildWithGemsConfirm( bool pHasResources, int pResourceQuantity )
		{
			if (pHasResources)
			{
				PlayerMNData.GoldSpentData goldSpentData = new PlayerMNData.GoldSpentData();
				goldSpentData.goldQuantity = pResourceQuantity;
				goldSpentData.isSoftCurrencyAlternative = productLackingFundingHasSoftCurrencyAlternative;
				goldSpentData.product = productLackingFunding;
				goldSpentData.context = productLackingFundingContext;
				
				NC.NotificationCenter.Instance.Notify<PlayerMNData.GoldSpentData>( PlayerMNData.GOLD_SPENT, goldSpentData );
				
				BuildCallback callback = (BuildCallback)dataCache[DATA_BUILD_CALLBACK];
				if (callback != null)
				{
					callback( (int)dataCache[DATA_BUILDING_ID] );
				}
			}
			else
			{
					PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		
		/// <summary>
		/// Caches which build to finish plus its level and type (used for the report text); the gem
		/// cost comes from the caller.
		/// </summary>
		public static void OpenSpeedUpWindow(int pIndexID, int pLevel, int pBuildingType, int pCost)
		{
			dataCache[DATA_BUILDING_FINISH_ID] = pIndexID;
			dataCache[DATA_BUILDING_LEVEL] = pLevel;
			dataCache[DATA_BUILDING_TYPE] = pBuildingType;
			OpenWindow(TextHelper.GetText(1638), TextHelper.GetText(1639), pCost, 2, OnSpeedUpConfirm);
		}
		
		private static void OnSpeedUpConfirm( bool pHasResources, int pResourceQuantity )
		{
			if (pHasResources)
			{
				// Level and type only feed the context string of the spend report; the speed-up
				// itself is keyed by the cached finish id.
				int level = (int)dataCache[DATA_BUILDING_LEVEL];
				int buildingType = (int)dataCache[DATA_BUILDING_TYPE];
				
				PlayerMNData.GoldSpentData goldSpentData = new PlayerMNData.GoldSpentData();
				goldSpentData.goldQuantity = pResourceQuantity;
				goldSpentData.isSoftCurrencyAlternative = false;
				goldSpentData.product = PlayerMNData.ProductPurchasedWithGold.BuildingUpgradeTimer;
				goldSpentData.context = UIUtil.GetBuildingUpgradeContextString(buildingType, level);
				
				NC.NotificationCenter.Instance.Notify<PlayerMNData.GoldSpentData>( PlayerMNData.GOLD_SPENT, goldSpentData );
				
				NC.NotificationCenter.Instance.Notify<int>( NC.Manager.Building.DO_SPEED_BUILDING,
				                          (int)dataCache[DATA_BUILDING_FINISH_ID] );
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		/// <summary>
		/// The id is cached under DATA_BUILDING_ID and read back as the army camp id.
		/// </summary>
		public static void OpenSpeedUpHireWindow(int pIndexID, int pCost)
		{
			dataCache[DATA_BUILDING_ID] = pIndexID;
			OpenWindow(TextHelper.GetText(1638), TextHelper.GetText(1639), pCost, 2, OnSpeedUpHireConfirm);
		}
		
		private static void OnSpeedUpHireConfirm( bool pHasResources, int pResourceQuantity )
		{
			// Camp data is looked up before the balance check so an empty queue can stop the
			// handler first.
			int armyCampId = (int)dataCache[DATA_BUILDING_ID];
			
			ArmyCampSharedData armyCampData = DataCenter.Instance.GetData<ArmyCampSharedData>(
				                                  ArmyCampSharedData.GetCreatingSoldierSharedDataId(armyCampId) ).Data;
			
			// With no soldiers in creation, the handler returns without notifying and without the
			// need-more-gems window, even if the balance was short.
			if (armyCampData.GetCreatingSoldiers().Count == 0)
			{
				return;
			}
				
			if (pHasResources)
			{
				PlayerMNData.GoldSpentData goldSpentData = new PlayerMNData.GoldSpentData();
				goldSpentData.goldQuantity = pResourceQuantity;
				goldSpentData.isSoftCurrencyAlternative = false;
				goldSpentData.product = PlayerMNData.ProductPurchasedWithGold.SoldierRecruitTimer;
				goldSpentData.context = string.Empty; 
				
				NC.NotificationCenter.Instance.Notify<PlayerMNData.GoldSpentData>( PlayerMNData.GOLD_SPENT, goldSpentData );
				
				NC.NotificationCenter.Instance.Notify<int>( NC.Manager.ArmyCamp.ARMY_CAMP_SPEED_SOLDIERS,
				                          (int)dataCache[DATA_BUILDING_ID] );
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		/// <summary>
		/// Converts missing mana via the Crystal rate; camp id and soldier id are cached for the
		/// create-with-gems notification.
		/// </summary>
		public static void OpenHireWithGemsWindow(int pIndexID, int pSoldierID, int pNeededMana)
		{
			dataCache[DATA_BUILDING_ID] = pIndexID;
			dataCache[DATA_SOLDIER_ID] = pSoldierID;
			
			gemCost = JALVEDOR.UI.UIUtil.ConvertResourceToGems( pNeededMana, BuildingUpgradeCost.CurrencyType.Crystal );
			
			string contents = TextHelper.GetText(1629) + " " + TextHelper.GetFormattedText( 1632, TextHelper.addJuiceColorFormat(pNeededMana.ToString("N0")) );
			OpenWindow( TextHelper.GetText(68), contents, gemCost, 2, OnHireWithGemsConfirm);
		}
		
		private static void OnHireWithGemsConfirm( bool pHasResources, int pResourceQuantity )
		{
			if (pHasResources)
			{
				int soldierID = (int)dataCache[DATA_SOLDIER_ID];
				
				PlayerMNData.GoldSpentData goldSpentData = new PlayerMNData.GoldSpentData();
				goldSpentData.goldQuantity = pResourceQuantity;
				goldSpentData.isSoftCurrencyAlternative = true;
				goldSpentData.product = PlayerMNData.ProductPurchasedWithGold.SoldierRecruitCost;
				goldSpentData.context = GetSoldierRecruitmentContext(soldierID); 
				
				NC.NotificationCenter.Instance.Notify<PlayerMNData.GoldSpentData>( PlayerMNData.GOLD_SPENT, goldSpentData );
				// Sends camp id then soldier id, both taken from dataCache and the local
				// soldierID.
				NC.NotificationCenter.Instance.Notify<int, int>( NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_SOLDIER_WITH_GEMS,
				                               (int)dataCache[DATA_BUILDING_ID],
				                               soldierID );
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		/// <summary>
		/// Returns the soldier's display name, used as the report context.
		/// </summary>
		private static string GetSoldierRecruitmentContext(int pSoldierId)
		{
			SoldierData soldierData = GameData.Instance.SoldierData.GetSoldierData(pSoldierId);
			
			string nameKey = TextHelper.GetText(soldierData.NameId);
			
			return nameKey;
		}
		
		/// <summary>
		/// Converts missing money via the Gold rate; only the soldier id is cached, and the handler
		/// reads the training level itself.
		/// </summary>
		public static void OpenUpgradeUnitWithGemsWindow(int pSoldierID, int pNeededMoney)
		{
			dataCache[DATA_SOLDIER_ID] = pSoldierID;
			gemCost = JALVEDOR.UI.UIUtil.ConvertResourceToGems( pNeededMoney, BuildingUpgradeCost.CurrencyType.Gold );
			
			string contents = TextHelper.GetText(1628) + " " + TextHelper.GetFormattedText( 1631, TextHelper.addMoneyColorFormat(pNeededMoney.ToString("N0")) );
			OpenWindow(TextHelper.GetText(68), contents, gemCost, 2, OnUpgradeUnitWithGemsConfirm);
		}
		
		private static void OnUpgradeUnitWithGemsConfirm( bool pHasResources, int pResourceQuantity )
		{
			if (pHasResources)
			{
				int soldierID = (int)dataCache[DATA_SOLDIER_ID];
				
				PlayerMNData.GoldSpentData goldSpentData = new PlayerMNData.GoldSpentData();
				goldSpentData.goldQuantity = pResourceQuantity;
				goldSpentData.isSoftCurrencyAlternative = false;
				goldSpentData.product = PlayerMNData.ProductPurchasedWithGold.SoldierUpgradeCost;
				goldSpentData.context = GetContextStringForSoldierUpgrade(soldierID); 
				
				NC.NotificationCenter.Instance.Notify<PlayerMNData.GoldSpentData>( PlayerMNData.GOLD_SPENT, goldSpentData );
				
				NC.NotificationCenter.Instance.Notify<int>( NC.Manager.TrainingCenter.TRAINING_CENTER_UPGRADE_SOLDIER,
				                          soldierID );
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		/// <summary>
		/// Builds "Level N name" with N two above the soldier's current training level: current 0
		/// gives "Level 2", current 3 gives "Level 5".
		/// </summary>
		private static string GetContextStringForSoldierUpgrade(int pSoldierId)
		{
			SoldierData soldierData = GameData.Instance.SoldierData.GetSoldierData(pSoldierId);
			
			string nameKey = TextHelper.GetText(soldierData.NameId);
			
			TrainingCenterSharedData trainingCenterData = DataCenter.Instance.GetData<TrainingCenterSharedData>( "JALVEDOR.SharedData.TrainingCenterSharedData.Data" ).Data;
			
			int currentLevel = trainingCenterData.GetLevelForSoldier(pSoldierId);
			
			int nextLevel = currentLevel + 1;
			
			int nextLevelDecimal = nextLevel + 1;
			
			string contextString = "Level " + nextLevelDecimal + " " + nameKey;
			
			return contextString;
		}
		
		/// <summary>
		/// Cost comes from the caller; the handler finds the soldier from the training center's
		/// SoldierBeingUpgraded rather than from dataCache.
		/// </summary>
		public static void OpenSpeedUnitUpgradeWindow(int pGemCost)
		{
			OpenWindow(TextHelper.GetText(1638), TextHelper.GetText(1639), pGemCost, 2, OnSpeedUnitUpgradeConfirm);
		}
		
		private static void OnSpeedUnitUpgradeConfirm( bool pHasResources, int pResourceQuantity )
		{
			if (pHasResources)
			{
				PlayerMNData.GoldSpentData goldSpentData = new PlayerMNData.GoldSpentData();
				goldSpentData.goldQuantity = pResourceQuantity;
				goldSpentData.isSoftCurrencyAlternative = false;
				goldSpentData.product = PlayerMNData.ProductPurchasedWithGold.SoldierUpgradeTimer;
				
				TrainingCenterSharedData trainingCenterData = DataCenter.Instance.GetData<TrainingCenterSharedData>( "JALVEDOR.SharedData.TrainingCenterSharedData.Data" ).Data;
				goldSpentData.context = GetContextStringForSoldierUpgrade(trainingCenterData.SoldierBeingUpgraded);
				
				NC.NotificationCenter.Instance.Notify<PlayerMNData.GoldSpentData>( PlayerMNData.GOLD_SPENT, goldSpentData );
				NC.NotificationCenter.Instance.Notify( NC.Manager.TrainingCenter.TRAINING_CENTER_SPEED_UPGRADE_SOLDIER );
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		/// <summary>
		/// The cost shown in the text and the cost charged are both the dungeon data's Cash value.
		/// </summary>
		public static void OpenBuyMissionTryWindow()
		{
			OpenWindow(TextHelper.GetText(34019), TextHelper.GetFormattedText(34020, GameData.Instance.DungenData.Cash), GameData.Instance.DungenData.Cash, 2, OnBuyMissionTryConfirm);
		}
		
		private static void OnBuyMissionTryConfirm( bool pHasResources, int pResourceQuantity )
		{
			if (pHasResources)
			{
				PlayerMNData.GoldSpentData goldSpentData = new PlayerMNData.GoldSpentData();
				goldSpentData.goldQuantity = pResourceQuantity;
				goldSpentData.isSoftCurrencyAlternative = false;
				goldSpentData.product = PlayerMNData.ProductPurchasedWithGold.MissionAttempts;
				goldSpentData.context = string.Empty;
				
				NC.NotificationCenter.Instance.Notify<PlayerMNData.GoldSpentData>( PlayerMNData.GOLD_SPENT, goldSpentData );
				
				NC.NotificationCenter.Instance.Notify( NC.Manager.MissionManager.MISSION_MANAGER_RESET_MISSION_COUNT );
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		/// <summary>
		/// Cost comes from the caller; the handler derives the report context from the magic
		/// currently being upgraded.
		/// </summary>
		public static void OpenFinishMagicUpgradeWindow(int pGemCost)
		{
			OpenWindow(TextHelper.GetText(1638), TextHelper.GetText(1639), pGemCost, 2, OnFinishMagicUpgradeConfirm);
		}
		
		private static void OnFinishMagicUpgradeConfirm( bool pHasResources, int pResourceQuantity )
		{
			if (pHasResources)
			{
				PlayerMNData.GoldSpentData goldSpentData = new PlayerMNData.GoldSpentData();
				goldSpentData.goldQuantity = pResourceQuantity;
				goldSpentData.isSoftCurrencyAlternative = true;
				goldSpentData.product = PlayerMNData.ProductPurchasedWithGold.BackUpUpgradeTimer;
				goldSpentData.context = GetMagicContextString();
				
				NC.NotificationCenter.Instance.Notify<PlayerMNData.GoldSpentData>( PlayerMNData.GOLD_SPENT, goldSpentData );
				
				NC.NotificationCenter.Instance.Notify( NC.Manager.Magic.MAGIC_SPEED_UPGRADE_MAGIC );
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		/// <summary>
		/// Builds "Level N name" with N one above the current level, for example current 3 gives
		/// "Level 4"; the name comes from the item at level max(1, current), so level 0 still uses
		/// level 1's name, and unknown magic leaves the name empty.
		/// </summary>
		private static string GetMagicContextString()
		{
			MagicSharedData magicSharedData = DataCenter.Instance.GetData<MagicSharedData>( "JALVEDOR.SharedData.MagicSharedData.Data" ).Data;
			
			int magicBeingUpgraded = magicSharedData.MagicBeingUpgraded;
			
			int currentLevel = magicSharedData.GetMagicLevel(magicBeingUpgraded);
			
			MagicData magicDataList = GameData.Instance.MagicData.GetMagicData(magicBeingUpgraded);
			
			string nameKey = string.Empty;
			
			if (magicDataList != null)
			{
				MagicDataItem magicData = magicDataList.GetItemByLevel( Mathf.Max(1, currentLevel) );
				
				int nameId = magicData.GetAttribute<int>(MagicDataItem.MagicAttribute.NameId);
				nameKey = TextHelper.GetText(nameId);
			}
			
			int nextLevel = currentLevel + 1;
			
			string contextString = "Level " + nextLevel + " " + nameKey;
			
			return contextString;
		}
		
		/// <summary>
		/// pValue is scaled by 3600 before formatting, so 2 becomes 7200; the shield id is cached
		/// and every dialog is closed on confirm.
		/// </summary>
		public static void OpenBuyProtectionWindow(int pID, int pValue, int pGemCost) 
		{
			dataCache[DATA_SHIELD_ID] = pID;
			shieldProtectionTime = JALVEDOR.UI.UIUtil.GetTimeString( pValue * 3600 );
			
			OpenWindow(TextHelper.GetText(68), TextHelper.GetFormattedText(1641, shieldProtectionTime,
															TextHelper.GetText(1644)), pGemCost, 2, OnBuyProtectionConfirm);
			isPopAll = true;
		}
		
		/// <summary>
		/// The cached time string becomes the report context, matching what the prompt showed.
		/// </summary>
		private static void OnBuyProtectionConfirm( bool pHasResources, int pResourceQuantity )
		{
			if (pHasResources)
			{
				PlayerMNData.GoldSpentData goldSpentData = new PlayerMNData.GoldSpentData();
				goldSpentData.goldQuantity = pResourceQuantity;
				goldSpentData.isSoftCurrencyAlternative = false;
				goldSpentData.product = PlayerMNData.ProductPurchasedWithGold.Protection;
				goldSpentData.context = shieldProtectionTime; 
				
				NC.NotificationCenter.Instance.Notify<PlayerMNData.GoldSpentData>( PlayerMNData.GOLD_SPENT, goldSpentData );
				
				NC.NotificationCenter.Instance.Notify<int>( NC.Manager.Player.DO_BUY_PROTECTION, (int)dataCache[DATA_SHIELD_ID]);
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		/// <summary>
		/// The bought amount is cached so the handler can send it with DO_BUY_GOLD_WITH_GEMS.
		/// </summary>
		public static void OpenBuyCashWindow(int pValue, int pGemCost) 
		{
			dataCache[DATA_RESOURCE_AMOUNT] = pValue;
			OpenWindow(TextHelper.GetText(68), TextHelper.GetFormattedText(1641, TextHelper.addMoneyColorFormat(pValue.ToString("N0")),
															TextHelper.GetText(1643)), pGemCost, 2, OnBuyCashConfirm);
		}
		
		private static void OnBuyCashConfirm( bool pHasResources, int pResourceQuantity )
		{
			if (pHasResources)
			{
				PlayerMNData.GoldSpentData goldSpentData = new PlayerMNData.GoldSpentData();
				goldSpentData.goldQuantity = pResourceQuantity;
				goldSpentData.isSoftCurrencyAlternative = false;
				goldSpentData.product = PlayerMNData.ProductPurchasedWithGold.Cash;
				goldSpentData.context = string.Empty; 
				
				NC.NotificationCenter.Instance.Notify<PlayerMNData.GoldSpentData>( PlayerMNData.GOLD_SPENT, goldSpentData );
				
				NC.NotificationCenter.Instance.Notify<int>( NC.Manager.Player.DO_BUY_GOLD_WITH_GEMS,
				                              (int)dataCache[DATA_RESOURCE_AMOUNT] );
				// Closes the remaining dialogs after the purchase, then plays the purchase sound
				// only if a sound manager exists.
				WindowManager.Instance.PopAllDialogs();
				
				//For Purcharse Cash and Juice Sound FX
				if (SoundFXManager.Instance != null)
				{
					SoundFXManager.Instance.PlaySoundFX("UI_SFX_Purchase_Money");
				}
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		/// <summary>
		/// Same flow as OpenBuyCashWindow, using the juice text and DO_BUY_MANA_WITH_GEMS.
		/// </summary>
		public static void OpenBuyBoozeWindow(int pValue, int pGemCost) 
		{
			dataCache[DATA_RESOURCE_AMOUNT] = pValue;
			OpenWindow(TextHelper.GetText(68), TextHelper.GetFormattedText( 1641,
															TextHelper.addJuiceColorFormat(pValue.ToString("N0")),
															TextHelper.GetText(1642)), pGemCost, 2, OnBuyBoozeConfirm);
		}
		
		private static void OnBuyBoozeConfirm( bool pHasResources, int pResourceQuantity )
		{
			if (pHasResources)
			{
				PlayerMNData.GoldSpentData goldSpentData = new PlayerMNData.GoldSpentData();
				goldSpentData.goldQuantity = pResourceQuantity;
				goldSpentData.isSoftCurrencyAlternative = false;
				goldSpentData.product = PlayerMNData.ProductPurchasedWithGold.Juice;
				goldSpentData.context = string.Empty; 
				
				NC.NotificationCenter.Instance.Notify<PlayerMNData.GoldSpentData>( PlayerMNData.GOLD_SPENT, goldSpentData );
				
				NC.NotificationCenter.Instance.Notify<int>( NC.Manager.Player.DO_BUY_MANA_WITH_GEMS,
				                              (int)dataCache[DATA_RESOURCE_AMOUNT] );
				WindowManager.Instance.PopAllDialogs();
				
				//For Purcharse Cash and Juice Sound FX
				if (SoundFXManager.Instance != null)
				{
					SoundFXManager.Instance.PlaySoundFX("UI_SFX_Purchase_Juice");
				}
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}

		/// <summary>
		/// Revive uses a fixed cost of 10 in currency index 2; the hero id is cached for the revive
		/// request.
		/// </summary>
		public static void OpenReviveWindow( int pHeroID)
		{
			dataCache[DATA_HERO_ID] = pHeroID;
			OpenWindow(TextHelper.GetText(1860), TextHelper.GetText( 1820 ), 10, 2, OnReviveConfirm);
		}

		private static void OnReviveConfirm( bool pHasResources, int pResourceQuantity )
		{
			if (pHasResources)
			{
				PlayerMNData.GoldSpentData goldSpentData = new PlayerMNData.GoldSpentData();
				goldSpentData.goldQuantity               = pResourceQuantity;
				goldSpentData.isSoftCurrencyAlternative   = false;
				goldSpentData.product                     = PlayerMNData.ProductPurchasedWithGold.BossReviveTimer;
				goldSpentData.context                     = string.Empty;

				NC.NotificationCenter.Instance.Notify<PlayerMNData.GoldSpentData>( PlayerMNData.GOLD_SPENT, goldSpentData );

				NC.NotificationCenter.Instance.Notify<int>( JALVEDOR.NC.Manager.HeroManagerNotification.HERO_REQUEST_REVIVE_HERO,
				                                            (int)dataCache[DATA_HERO_ID] );
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		/// <summary>
		/// Converts the missing cash to gems and caches the target and the confirm action; the
		/// action runs after a successful confirm.
		/// </summary>
		public static void OpenPVPwithGoldWindow( int missingCash, long pvpTarget, System.Action pOnConfirmCallback )
		{
			gemCost = JALVEDOR.UI.UIUtil.ConvertResourceToGems( missingCash, BuildingUpgradeCost.CurrencyType.Gold );
			
			dataCache[DATA_PVP_TARGET] = pvpTarget;
			dataCache[DATA_PVP_CALLBACK] = pOnConfirmCallback;
			
			string contents = TextHelper.GetText(1628)
							+ " " + TextHelper.GetFormattedText( 1631, TextHelper.addMoneyColorFormat( missingCash ) );
			
			OpenWindow( TextHelper.GetText(68), contents, gemCost, 2, OnPVPwithGoldConfirm);
		}
		
		/// <summary>
		/// Posts GOLD_SPENT only when the converted gem cost is above zero, but runs the cached
		/// action whenever the balance was enough.
		/// </summary>
		private static void OnPVPwithGoldConfirm( bool pHasResources, int pResourceQuantity )
		{
			if (pHasResources)
			{
				if (gemCost > 0)
				{
					PlayerMNData.GoldSpentData goldSpentData = new PlayerMNData.GoldSpentData();
					goldSpentData.goldQuantity = pResourceQuantity;
					goldSpentData.isSoftCurrencyAlternative = true;
					goldSpentData.product = PlayerMNData.ProductPurchasedWithGold.StartPvp;
					goldSpentData.context = "Player is in their own base";
					
					NC.NotificationCenter.Instance.Notify<PlayerMNData.GoldSpentData>( PlayerMNData.GOLD_SPENT, goldSpentData );
				}
				
				var callback = (System.Action)dataCache[DATA_PVP_CALLBACK];
				if (callback != null)
				{
					callback();
				}
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		/// <summary>
		/// Passes the caller's handler straight through, so nothing is cached or reported here and
		/// the caller handles the outcome.
		/// </summary>
		public static void OpenPVPNextWithGemsWindow( int pNeededMoney, ClickCallback pCallback )
		{
			gemCost = JALVEDOR.UI.UIUtil.ConvertResourceToGems( pNeededMoney, BuildingUpgradeCost.CurrencyType.Gold );
			
			string contents = TextHelper.GetText(1628)
							+ " " + TextHelper.GetFormattedText( 1631, TextHelper.addMoneyColorFormat(pNeededMoney.ToString("N0")) );
			
			OpenWindow(TextHelper.GetText(68), contents, gemCost, 2, pCallback);
		}

		/// <summary>
		/// Like OpenBuildNeedResourcesWindow, but the cached action is a System.Action under
		/// DATA_TRAP_CALLBACK, and no spend-report fields are set.
		/// </summary>
		public static void OpenRearmTrapWithGemsWindow( int pBuildingId, int pNeededResource, BuildingUpgradeCost.CurrencyType pType, System.Action pCallback )
		{
			string prefix = string.Empty;
			gemCost = JALVEDOR.UI.UIUtil.ConvertResourceToGems( pNeededResource, pType );
			
			dataCache[DATA_BUILDING_ID] = pBuildingId;
			dataCache[DATA_TRAP_CALLBACK] = pCallback;
			
			if (pType == BuildingUpgradeCost.CurrencyType.Gold)
			{
				prefix = TextHelper.GetText(1628) + " " + TextHelper.GetFormattedText( 1631, TextHelper.addMoneyColorFormat(pNeededResource.ToString("N0")) );
			}
			else if (pType == BuildingUpgradeCost.CurrencyType.Crystal)
			{
				prefix = TextHelper.GetText(1629) + " " + TextHelper.GetFormattedText( 1632, TextHelper.addJuiceColorFormat(pNeededResource.ToString("N0")) );
			}
			
			OpenWindow(TextHelper.GetText(68), prefix, gemCost, 2, OnRearmWithGoldConfirm);
		}

		private static void OnRearmWithGoldConfirm( bool pHasResources, int pResourceQuantity )
		{
			if (pHasResources)
			{
				if (gemCost > 0)
				{
					PlayerMNData.GoldSpentData goldSpentData = new PlayerMNData.GoldSpentData();
					goldSpentData.goldQuantity               = pResourceQuantity;
					goldSpentData.isSoftCurrencyAlternative   = true;
					goldSpentData.product                     = PlayerMNData.ProductPurchasedWithGold.TrapRearm;
					goldSpentData.context                     = "Player is rearming a trap";
					
					NC.NotificationCenter.Instance.Notify<PlayerMNData.GoldSpentData>( PlayerMNData.GOLD_SPENT, goldSpentData );
				}
				
				// The trap reload is requested before the cached action runs, so the action sees
				// the request already made.
				int buildingID = (int)dataCache[DATA_BUILDING_ID];
				System.Action callback = (System.Action)dataCache[DATA_TRAP_CALLBACK];
				
				TrapsManager.Instance.RequestTrapReload(buildingID);
				callback();
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}

		/// <summary>
		/// The gem cost is taken directly from the cost data's GoldCost instead of being converted
		/// here.
		/// </summary>
		public static void OpenRearmAllTrapsWithGemsWindow( System.Action pCallback )
		{
			TrapsManager.RearmAllCostData costData = TrapsManager.Instance.GetRearmAllCostData();
				
			string contents = string.Empty;
			
			gemCost = costData.GoldCost;
			
			int missingCash = costData.GetInsufficentCash();
			int missingJuice = costData.GetInsufficentJuice();
			
			dataCache[DATA_TRAP_CALLBACK] = pCallback;
			
			// Adds a line for each missing resource; when both are missing, two newlines separate
			// them, and when neither is missing the body stays empty.
			if (missingCash > 0)
			{
				contents = contents + TextHelper.GetText(1628) + " " + TextHelper.GetFormattedText( 1631, TextHelper.addMoneyColorFormat(missingCash.ToString("N0")) );
			}
			
			if (missingJuice > 0)
			{
				if (!string.IsNullOrEmpty(contents))
				{
					contents += '\n';
					contents += '\n';
				}
				contents = contents + TextHelper.GetText(1629) + " " + TextHelper.GetFormattedText( 1632, TextHelper.addJuiceColorFormat(missingJuice.ToString("N0")) );
			}
			
			OpenWindow(TextHelper.GetText(68), contents, gemCost, 2, OnRearmAllWithGoldConfirm);
		}

		/// <summary>
		/// Posts GOLD_SPENT only when gemCost is above zero, then asks for all traps to be rearmed
		/// before running the cached action.
		/// </summary>
		private static void OnRearmAllWithGoldConfirm( bool pHasResources, int pResourceQuantity )
		{
			if (pHasResources)
			{
				if (gemCost > 0)
				{
					PlayerMNData.GoldSpentData goldSpentData = new PlayerMNData.GoldSpentData();
					goldSpentData.goldQuantity               = pResourceQuantity;
					goldSpentData.isSoftCurrencyAlternative   = true;
					goldSpentData.product                     = PlayerMNData.ProductPurchasedWithGold.TrapMultipleRearm;
					goldSpentData.context                     = "Player is rearming all traps";
					
					NC.NotificationCenter.Instance.Notify<PlayerMNData.GoldSpentData>( PlayerMNData.GOLD_SPENT, goldSpentData );
				}
				
				System.Action callback = (System.Action)dataCache[DATA_TRAP_CALLBACK];

				NC.NotificationCenter.Instance.Notify( NC.Manager.TrapManager.REARM_ALL_TRAPS );
				
				callback();
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
	}
}
