/*
 * Builds the buttons of the menu that follows a selected building, each one a new instance of the
 * prefab added under the root object. The constructor fixes the building's unique ID, type ID and
 * level, and every Create method reads them to set an icon, an optional cost label and a click
 * callback. A click either opens a UI section or popup directly, or posts a NotificationCenter
 * message for a listener to handle. The factory keeps no list of the buttons it creates, so
 * placing and destroying the returned buttons is up to the caller.
 */
using UnityEngine;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC.Context;

namespace JALVEDOR.ZenriTia.UI
{
	public class TargetFollowingMenuButtonFactory
	{
		// icon names
		private const string INFO_ICON					= "button_menu_info";
		private const string LEVEL_UP_ICON				= "button_menu_levelup";
		private const string COLLECT_MONEY_ICON			= "button_menu_cash";
		private const string COLLECT_BOOZE_ICON			= "button_menu_booze";
		private const string ENTER_ICON					= "button_menu_enter";
		private const string SELL_ICON					= "button_menu_sell";
		private const string HIRE_ICON					= "button_menu_hire";
		private const string CANCEL_BUILD_ICON			= "button_menu_cancel";
		private const string FINISH_BUILD_ICON			= "button_menu_finish_now";
		private const string TRAIN_ICON					= "button_menu_training";
		private const string FULL_ROW_ICON				= "button_menu_row";
		private const string ROTATE_ROW_ICON			= "button_menu_rotate";
		private const string GARRISON_ICON				= "button_menu_garisson";
		private const string MAGIC_ICON					= "button_menu_blackmarket";
	    private const string SWAP_ICON					= "button_menu_upgrade";
		private const string TRAP_RELOAD_ICON			= "button_menu_rearm_trap";
		private const string TRAP_RELOAD_ALL_ICON		= "button_menu_rearm_all_traps";
		private const string REVIVE_ICON				= "button_menu_revive";
		
		/// <summary>
		/// The gang buttons reuse the sprite names of the building buttons, so changing one of
		/// those sprites changes both.
		/// </summary>
		private const string JOIN_GANG_ICON				= "button_menu_hire";
		private const string ENTER_GANG_ICON			= "button_menu_enter";
		private const string GANG_FLAGS_ICON			= "button_menu_blackmarket";

		// cost icon names
		private const string MONEY_VALUE_ICON			= "icon_cash";
		private const string BOOZE_VALUE_ICON			= "icon_booze";
		private const string GOLD_VALUE_ICON			= "icon_gold";

		// button sizes
		private const float BIGGER_BUTTON_SCALE			= 1.25f;
		/// <summary>
		/// Only the cancel button is shrunk. The bigger scale goes to the finish-now and full-row
		/// buttons, and to the collect, enter, hire, train and magic buttons when the building is
		/// not upgrading.
		/// </summary>
		private const float SMALLER_BUTTON_SCALE		= 0.75f;

//-----------------------------------------------------------------------------
		
		// existing parameters
		private int uniqueID							= 0;
		/// <summary>
		/// These are set once by the constructor and never reassigned, so every button built by one
		/// factory acts on the same building.
		/// </summary>
		private int typeID								= 0;
		private int level								= 0;
		
		// references
		private GameObject prefab						= null;
		/// <summary>
		/// Every created button is added as a child of root. The prefab must carry a
		/// TargetFollowingMenuButton component, because CreateButton fetches it from the new
		/// instance.
		/// </summary>
		private GameObject root							= null;
		
//-----------------------------------------------------------------------------

		// constructor
		public TargetFollowingMenuButtonFactory( int pUniqueIndex, int pTypeID, int pLevel, GameObject pPrefab, GameObject pRoot )
		{
			uniqueID									= pUniqueIndex;
			typeID										= pTypeID;
			level										= pLevel;
			prefab										= pPrefab;
			root										= pRoot;
		}

//-----------------------------------------------------------------------------

		// create buttons
		public TargetFollowingMenuButton CreateInfoButton()
		{
			TargetFollowingMenuButton newButton			= CreateButton();
			
			newButton.SetupButton( INFO_ICON, () => { BuildingInfoSection.OpenWindowInfo( uniqueID, typeID, level ); } );
			
			return newButton;
		}
		
		public TargetFollowingMenuButton CreateLevelUpButton()
		{
			TargetFollowingMenuButton newButton			= CreateButton();
			// The cost is looked up for level + 1, so a level 3 building shows the price of level
			// 4. The currency picks the small cost sprite, and a currency outside the three listed
			// cases leaves the sprite empty.
			BuildingUpgradeCost cost					= UIUtil.GetBuildingUpgradeCost( typeID, (level + 1) );
			string costIcon								= string.Empty;
			switch( cost.Currency )
			{
			case BuildingUpgradeCost.CurrencyType.Gold:
				costIcon								= MONEY_VALUE_ICON;
				break;
			case BuildingUpgradeCost.CurrencyType.Crystal:
				costIcon								= BOOZE_VALUE_ICON;
				break;
			case BuildingUpgradeCost.CurrencyType.Point:
				costIcon								= GOLD_VALUE_ICON;
				break;
			}
			// The cast to int drops any fractional part of the amount shown on the label.
			newButton.SetupButton( LEVEL_UP_ICON, costIcon, (int)cost.Amount, () => { BuildingInfoSection.OpenWindowUpgrade(  uniqueID, typeID, level ); } );
			
			return newButton;
		}

		public TargetFollowingMenuButton CreateRowLevelUpButton(int pAmount)
		{
			TargetFollowingMenuButton newButton			= CreateButton();
			
			newButton.SetupButton(LEVEL_UP_ICON, MONEY_VALUE_ICON, pAmount, () => {
				{
					// Gold is read when the button is clicked, not when it is built. Asking 500
					// while holding 300 opens the gem prompt for the missing 200; holding 500 or
					// more opens the plain upgrade prompt.
					int _gold = UIUtil.getPlayerGold();
					if(pAmount <= _gold)
						CostPromptPopup.OpenUpgradeWallSectionWindow(pAmount);
					else
						CostPromptPopup.OpenUpgradeWallSectionWindowWithGems(pAmount-_gold);
				}
			});
			
			return newButton;
		}
		
		public TargetFollowingMenuButton CreateFinishNowButton( int pTimeToFinish, int pBuildingLevel )
		{
			TargetFollowingMenuButton newButton			= CreateButton();
			
			// The gem price is converted once, when the button is built. The label and the
			// speed-up prompt both show the price for the time left at that moment, not at the
			// moment of the click.
			int gemsAmount								= UIUtil.ConvertBuildingTimeToGems( pTimeToFinish );
			newButton.SetupButton( FINISH_BUILD_ICON, GOLD_VALUE_ICON, gemsAmount, () => { CostPromptPopup.OpenSpeedUpWindow( uniqueID, pBuildingLevel, typeID, gemsAmount ); }, true );
			
			SetScale( newButton, BIGGER_BUTTON_SCALE );
			
			return newButton;
		}
		
		public TargetFollowingMenuButton CreateCancelButton( System.Action pOverrideCallback = null )
		{
			TargetFollowingMenuButton newButton = CreateButton();
			// A non-null override replaces the confirmation prompt entirely. Otherwise the
			// prompt's OK button runs CancelCallback for this building.
			newButton.SetupButton( CANCEL_BUILD_ICON, pOverrideCallback ?? 
				( () => { PromptPopup.OpenWindow( TextHelper.GetText( (int)TextEvents.EVENT_ZENRITIA_TARGETMENUSECTION.SECTION_TITLE ), 
					TextHelper.GetText( (int)TextEvents.EVENT_ZENRITIA_TARGETMENUSECTION.CANCEL_CONFORMAION ),
					TextHelper.GetText( (int)TextEvents.EVENT_BUTTON_LABEL.OK_BUTTON ), CancelCallback ); } ) );
			SetScale( newButton, SMALLER_BUTTON_SCALE );
			
			return newButton;
		}
		
		public TargetFollowingMenuButton CreateCollectButton( int pType, bool isUpgrading )
		{
			TargetFollowingMenuButton newButton = CreateButton();
				
			// Only the gold-collection product value selects the cash sprite. Any other pType,
			// including unexpected values, gets the booze sprite.
			string icon = pType == (int)PlayerManagerNotification.ProductPurchasedWithGold.CollectGold ? COLLECT_MONEY_ICON : COLLECT_BOOZE_ICON;
			
			newButton.SetupButton( icon,
				() => { NotificationCenter.Instance.Notify<int>( PlayerManagerNotification.FACTORY_RESOURCES_COLLECTION_REQUEST, uniqueID ); } );
			
			// An upgrading building keeps the prefab's scale instead of being enlarged. The enter,
			// hire, train and magic buttons follow the same rule.
			if( !isUpgrading )
			{
				SetScale( newButton, BIGGER_BUTTON_SCALE );
			}

			newButton.SetName( TextHelper.GetText( (int)TextEvents.EVENT_ZENRITIA_TARGETMENUSECTION.COLLECT_BUTTON ) );
			
			return newButton;
		}
		
		public TargetFollowingMenuButton CreateFullRowButton()
		{
			TargetFollowingMenuButton newButton			= CreateButton();
			
			// The notification carries no building ID, so the listener decides which row to
			// select.
			newButton.SetupButton( FULL_ROW_ICON, () => { NotificationCenter.Instance.Notify( WallRowManagerNotification.DO_SELECT_WALL_ROW ); } );
			
			SetScale( newButton, BIGGER_BUTTON_SCALE );
			
			newButton.SetName( TextHelper.GetText( (int)TextEvents.EVENT_ZENRITIA_TARGETMENUSECTION.ENTIRE_ROW_BUTTON ) );
			
			return newButton;
		}
		
		public TargetFollowingMenuButton CreateRotateButton()
		{
			TargetFollowingMenuButton newButton			= CreateButton();
			
			newButton.SetupButton( ROTATE_ROW_ICON, () => { NotificationCenter.Instance.Notify( WallRowManagerNotification.DO_ROTATE_WALL_ROW ); } );
			
			return newButton;
		}
		
		public TargetFollowingMenuButton CreateEnterAltarButton( bool isUpgrading )
		{
			TargetFollowingMenuButton newButton = CreateButton();
			
			newButton.SetupButton( ENTER_ICON, () => { HeroBagSection.OpenWindow( level ); } );
			
			if( !isUpgrading )
			{
				SetScale( newButton, BIGGER_BUTTON_SCALE );
			}

			newButton.SetName( TextHelper.GetText( (int)TextEvents.EVENT_ZENRITIA_TARGETMENUSECTION.ENTER_ALTAR_BUTTON ) );
			
			return newButton;
		}
		
		public TargetFollowingMenuButton CreateEnterFightClubButton( bool isUpgrading )
		{
			TargetFollowingMenuButton newButton = CreateButton();
			
			newButton.SetupButton( ENTER_ICON, () => { FightClubSection.OpenWindow(); } );
			
			if( !isUpgrading )
			{
				SetScale( newButton, BIGGER_BUTTON_SCALE );
			}

			// This button reuses the altar's enter label, as do the hero base and gangster enter
			// buttons.
			newButton.SetName( TextHelper.GetText( (int)TextEvents.EVENT_ZENRITIA_TARGETMENUSECTION.ENTER_ALTAR_BUTTON ) );
			
			return newButton;
		}
		
		public TargetFollowingMenuButton CreateFightClubDefenseButton()
		{
			TargetFollowingMenuButton newButton					= CreateButton();
			
			newButton.SetupButton( GARRISON_ICON, () => 
				{
					NotificationCenter.Instance.Notify( FightClubContextNotification.REQUEST_RACING_INFO );
					// passed -1 since we don't have the opponent id, it'll be taken care of in the notification process
					NotificationCenter.Instance.Notify<long, uint>( FightClubContextNotification.ENTER, -1, 0 ); // we can pass 0 because we don't know the score
				} );
			
			return newButton;
		}
		
		public TargetFollowingMenuButton CreateSellButton()
		{
			TargetFollowingMenuButton newButton			= CreateButton();
			
			newButton.SetupButton( SELL_ICON, () => { PromptPopup.OpenSellWindow( uniqueID ); } );
			
			return newButton;
		}

		public TargetFollowingMenuButton CreateRemoveButton()
		{
			TargetFollowingMenuButton newButton			= CreateButton();
			
			// Unlike the level-up button, the cost here is read at the current level. Any non-gold
			// currency is treated as mana, both for the sprite and for the balance check.
			BuildingUpgradeCost cost					= UIUtil.GetBuildingUpgradeCost( typeID, level );
			string costIconName							= cost.Currency == BuildingUpgradeCost.CurrencyType.Gold ? COLLECT_MONEY_ICON : COLLECT_BOOZE_ICON;
			
			// The resource sprite is passed as the main icon and the cost icon is left empty.
			newButton.SetupButton( costIconName, string.Empty, (int)cost.Amount, () => { 
				{
					// The balance and the worker queue are both read at click time. With a free
					// worker and enough of the resource, the delete is posted without gems.
					// Otherwise one of three prompts opens, and each prompt hands OnRemoveGems in
					// as its gem path.
					int currentResource					= ( ( cost.Currency == BuildingUpgradeCost.CurrencyType.Gold ) ? UIUtil.getPlayerGold() : UIUtil.getPlayerMana() );
					if( QueueHasRoom() && ( currentResource >= (int)cost.Amount ) )
					{
						BuildingManagerNotification.TransactionInfo info = new BuildingManagerNotification.TransactionInfo();
						info.buildingId						= uniqueID;
						info.useGems						= false;
						NotificationCenter.Instance.Notify<BuildingManagerNotification.TransactionInfo>( BuildingManagerNotification.DO_DELETE_BUILDING, info );
					}
					else
					{
						// For example, a cost of 1000 with a balance of 400 gives 600 to buy. With
						// no free worker and too little resource, the combined prompt opens. With
						// no free worker alone, the builders prompt opens. With a free worker but
						// too little resource, the resources prompt opens for the 600.
						int costToBuy						= (int)cost.Amount - currentResource;
						if( !QueueHasRoom() && ( currentResource < (int)cost.Amount ) )
						{
							CostPromptPopup.OpenBuildNeedResourcesAndBuilders( uniqueID, costToBuy, cost.Currency, OnRemoveGems, false, PlayerManagerNotification.ProductPurchasedWithGold.ObstacleRemoveCost, string.Empty );
						}
						else if( !QueueHasRoom() )
						{
							CostPromptPopup.OpenBuildNeedBuildersWindow( uniqueID, OnRemoveGems, false, PlayerManagerNotification.ProductPurchasedWithGold.ObstacleRemoveTime, string.Empty );
						}
						else
						{
							CostPromptPopup.OpenBuildNeedResourcesWindow( uniqueID, costToBuy, cost.Currency, OnRemoveGems, false, PlayerManagerNotification.ProductPurchasedWithGold.ObstacleRemoveCost, string.Empty );
						}
					}
				}
			});
			
			return newButton;
		}
		
		public TargetFollowingMenuButton CreateHireButton( bool isUpgrading )
		{
			TargetFollowingMenuButton newButton			= CreateButton();
			
			newButton.SetupButton( HIRE_ICON, () => { HireUnitSection.OpenWindow( uniqueID, level ); } );
			
			if( !isUpgrading )
			{
				SetScale( newButton, BIGGER_BUTTON_SCALE );
			}

			newButton.SetName( TextHelper.GetText( (int)TextEvents.EVENT_ZENRITIA_TARGETMENUSECTION.HIRE_BUTTON ) );
			
			return newButton;
		}
		
		public TargetFollowingMenuButton CreateTrainButton( bool isUpgrading )
		{
			TargetFollowingMenuButton newButton			= CreateButton();
			
			newButton.SetupButton( TRAIN_ICON, () => { UnitUpgradeSection.OpenWindow(); } );
			
			if( !isUpgrading )
			{
				SetScale( newButton, BIGGER_BUTTON_SCALE );
			}

			newButton.SetName( TextHelper.GetText( (int)TextEvents.EVENT_ZENRITIA_TARGETMENUSECTION.TRAIN_BUTTON ) );
			
			return newButton;
		}		
		
		public TargetFollowingMenuButton CreateEnterHeroBaseButton( bool isUpgrading )
		{
			TargetFollowingMenuButton newButton = CreateButton();
			
			newButton.SetupButton( ENTER_ICON, () => { HeroBaseDefenceSection.OpenWindow( uniqueID ); } );
			
			if( !isUpgrading )
			{
				SetScale( newButton, BIGGER_BUTTON_SCALE );
			}

			newButton.SetName( TextHelper.GetText( (int)TextEvents.EVENT_ZENRITIA_TARGETMENUSECTION.ENTER_ALTAR_BUTTON ) );
			
			return newButton;
		}
		
		public TargetFollowingMenuButton CreateEnterGarrisonButton()
		{
			TargetFollowingMenuButton newButton			= CreateButton();
			
			newButton.SetupButton( GARRISON_ICON, () => { GarrisonSection.OpenWindow( uniqueID, typeID, level ); } );
			
			return newButton;
		}
	
		public TargetFollowingMenuButton CreateMagicButton( bool isUpgrading )
		{
			TargetFollowingMenuButton newButton			= CreateButton();
			
			newButton.SetupButton( MAGIC_ICON, () => { MagicSection.OpenWindow( level ); } );
			
			if( !isUpgrading )
			{
				SetScale( newButton, BIGGER_BUTTON_SCALE );
			}

			newButton.SetName( TextHelper.GetText( (int)TextEvents.EVENT_ZENRITIA_TARGETMENUSECTION.MAGIC_BUTTON ) );
			
			return newButton;
		}
		
		public TargetFollowingMenuButton CreateReviveButton( int pHeroID )
		{
			TargetFollowingMenuButton newButton			= CreateButton();
			
			// The cost shown is the fixed literal 10 with the gold sprite, not a looked-up price.
			newButton.SetupButton( REVIVE_ICON, GOLD_VALUE_ICON, 10, () => { CostPromptPopup.OpenReviveWindow( pHeroID ); } );
			
			return newButton;
		}
		
		public TargetFollowingMenuButton CreateSwapButton()
		{
			TargetFollowingMenuButton newButton = CreateButton();
			
			newButton.SetupButton( SWAP_ICON, () => { TowerTypeSwapSection.OpenWindow( uniqueID, typeID, level ); } );

			return newButton;
		}
		
		public TargetFollowingMenuButton CreateTrapReloadButton( int pTrapId )
		{
			TargetFollowingMenuButton newButton							= CreateButton();
			
			// The cost uses the current level. The shortfall is computed once here and captured by
			// the callback, so a later change in balance does not change which branch a click
			// takes. For example, a cost of 300 with 250 gold gives 50 to cover with gems, while
			// 400 gold gives -100, which counts as enough. A currency other than gold or crystal
			// leaves the sprite empty and the shortfall at 0.
			BuildingUpgradeCost cost									= UIUtil.GetBuildingUpgradeCost( typeID, level );
			string costIcon												= string.Empty;
			int additionalNeeded										= 0;
			switch( cost.Currency )
			{
			case BuildingUpgradeCost.CurrencyType.Gold:
				costIcon												= MONEY_VALUE_ICON;
				additionalNeeded										= (int)cost.Amount - UIUtil.getPlayerGold();
				break;
			case BuildingUpgradeCost.CurrencyType.Crystal:
				costIcon												= BOOZE_VALUE_ICON;
				additionalNeeded										= (int)cost.Amount - UIUtil.getPlayerMana();
				break;
			}
			newButton.SetupButton( TRAP_RELOAD_ICON, costIcon, (int)cost.Amount, delegate() { if( additionalNeeded <= 0 ) 
			                                                                           		{
				                                                                           		TrapsManager.Instance.RequestTrapReload( pTrapId );
				                                                                           		// DisableCallback runs right after the direct reload
				                                                                           		// request. On the gem path it runs only when the
				                                                                           		// popup invokes the callback passed to it.
				                                                                           		newButton.DisableCallback();
			                                                                           		}
			                                                                           		else
			                                                                           		{
				                                                                           		CostPromptPopup.OpenRearmTrapWithGemsWindow( pTrapId, additionalNeeded, cost.Currency, delegate() { newButton.DisableCallback(); } );
			                                                                          		}
			} );
			
			return newButton;
		}
	
		public TargetFollowingMenuButton CreateTrapReloadAllButton( int pCash, int pJuice )
		{
			TargetFollowingMenuButton newButton											= CreateButton();
			// Unlike the single-trap button, affordability is checked by TrapsManager at click
			// time rather than taken from the amounts passed in.
			System.Action pCallback														= delegate() { if( TrapsManager.Instance.HasEnoughResourcesToRearmAll() ) 
			                                                                           		{
				                                                                           		NotificationCenter.Instance.Notify( JALVEDOR.NC.Manager.TrapManagerNotification.REARM_ALL_TRAPS );
				                                                                           		newButton.DisableCallback();
			                                                                           		}
			                                                                           		else
			                                                                           		{
				                                                                           		CostPromptPopup.OpenRearmAllTrapsWithGemsWindow(() => { newButton.DisableCallback(); } );
			                                                                          		}
			                                                                         	};
			// The amounts only choose the label; the callback is the same in every case. Both
			// positive shows cash and juice, one positive shows just that one, and neither shows
			// no cost. For example, 200 and 0 shows only cash 200.
			if( ( pCash > 0 ) && ( pJuice > 0 ) )
			{
				newButton.SetupButton( TRAP_RELOAD_ALL_ICON, MONEY_VALUE_ICON, pCash, pCallback, false, BOOZE_VALUE_ICON, pJuice );
			} 
			else if( pCash > 0 ) 
			{
				newButton.SetupButton( TRAP_RELOAD_ALL_ICON, MONEY_VALUE_ICON, pCash, pCallback );
			} 
			else if( pJuice > 0 ) 
			{
				newButton.SetupButton( TRAP_RELOAD_ALL_ICON, BOOZE_VALUE_ICON, pJuice, pCallback );
			} 
			else
			{
				newButton.SetupButton( TRAP_RELOAD_ALL_ICON, pCallback );
			}
			
			return newButton;
		}

		public TargetFollowingMenuButton CreateEnterHereBeGangstersButton()
		{
			TargetFollowingMenuButton newButton			= CreateButton();
			
			newButton.SetupButton( ENTER_ICON, () => { HBGSection.OpenWindow(); } );
			
			newButton.SetName( TextHelper.GetText( (int)TextEvents.EVENT_ZENRITIA_TARGETMENUSECTION.ENTER_ALTAR_BUTTON ) );
			
			return newButton;
		}

		public TargetFollowingMenuButton CreateJoinGangButton()
		{
			TargetFollowingMenuButton button = CreateButton();
			button.SetupButton( JOIN_GANG_ICON, () =>
			{
				// A player without a valid role is sent to the role window instead of the join
				// window.
				if(PlayerManager.Instance.IsPlayerRoleValid)
					GangJoinSection.OpenWindow();
				else
					RoleSection.OpenWindow();
			});
			return button;
		}
		
		public TargetFollowingMenuButton CreateEnterGangButton()
		{
			TargetFollowingMenuButton button = CreateButton();
			button.SetupButton( ENTER_GANG_ICON, () => { GangManagementSection.OpenWindow(); } );
			return button;
		}
		
		public TargetFollowingMenuButton CreateGangFlagsButton()
		{
			TargetFollowingMenuButton button = CreateButton();
			button.SetupButton( GANG_FLAGS_ICON, () => { GangFlagsSection.OpenWindow(); } );
			return button;
		}
		
//-----------------------------------------------------------------------------

		private TargetFollowingMenuButton CreateButton()
		{
			// Each call adds a new child instance of prefab under root. If the prefab lacks
			// TargetFollowingMenuButton, GetComponent returns null and the caller's SetupButton
			// call fails.
			TargetFollowingMenuButton button	= NGUITools.AddChild( root, prefab ).GetComponent< TargetFollowingMenuButton >();
			return button;
		}
		
//-----------------------------------------------------------------------------

		private void CancelCallback()
		{
			// This runs from the OK button of the cancel confirmation and sends this factory's
			// building ID.
			NotificationCenter.Instance.Notify< int >( BuildingManagerNotification.DO_CANCEL_BUILDING, uniqueID );
		}
		private void OnRemoveGems( int id )
		{
			// Every gem path of the remove button ends here. It posts the same delete message as
			// the direct path, but with useGems set to true and the ID handed back by the popup.
			BuildingManagerNotification.TransactionInfo info = new BuildingManagerNotification.TransactionInfo();
			info.buildingId						= id;
			info.useGems						= true;
			NotificationCenter.Instance.Notify<BuildingManagerNotification.TransactionInfo>( BuildingManagerNotification.DO_DELETE_BUILDING, info );
		}
		
		private bool QueueHasRoom()
		{
			// Workers in use are compared with the maximum from player data. For example, 2 used
			// of 2 gives false, while 1 of 2 gives true.
			int workersUsed								= DataCenter.Instance.GetData< PlayerData >( PlayerData.PLAYER_DATA_ID ).Data.WorkersUsed;
			int maxWorkers								= DataCenter.Instance.GetData< PlayerData >( PlayerData.PLAYER_DATA_ID ).Data.WorkersMax;
			
			return ( workersUsed < maxWorkers );
		}
		
//-----------------------------------------------------------------------------
		
		// we may need this later, but right now it's just to make the control buttons a bit more manageable
		private void SetScale( TargetFollowingMenuButton pButton, float pScale )
		{
			// All three axes are scaled equally. The ButtonPressScale is then refreshed so its
			// press effect works from the new size, which requires a ButtonPressScale on the
			// button or one of its children.
			pButton.transform.localScale								= new Vector3( pScale, pScale, pScale );
			pButton.gameObject.GetComponentInChildren< ButtonPressScale >().RefreshOriginalScale();
		}
	}
}
