/*
 * Shows a fill bar and an icon that follow one building on screen. For gold and mana mines and
 * storages the bar shows the stored amount, and for barracks it shows the troop space in use.
 * SetToBuilding binds the meter to a building, subscribes to the matching shared data container
 * and fills the bar at once. Later data changes update the current amount, and each completion of
 * the building raises the level and reloads the maximum. Selecting and deselecting that building
 * shows and hides the meter, and a game reload destroys it.
 */
using UnityEngine;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.UI
{
	public class TargetFollowingMeter : TargetFollowingUI
	{
		//icon names
		private const string COLLECT_MONEY_ICON		= "button_menu_cash";
		private const string COLLECT_BOOZE_ICON		= "button_menu_booze";
		private const string HIRE_ICON				= "button_menu_hire";
		
		//references
		[SerializeField]
		private UIProgressBar AmountBar				= null;
		[SerializeField]
		private UISprite Icon						= null;
		[SerializeField]
		private UISprite BarSprite					= null;
		
		//existing parameters
		private int uniqueID						= 0;
		private int typeID							= 0;
		[SerializeField]
		private int level							= 0;
		/// <summary>
		/// The defaults of 1 for the maximum and 0 for the current amount give an empty bar, with a
		/// nonzero divisor, until SetToBuilding loads real values.
		/// </summary>
		[SerializeField]
		private float maxAmount						= 1.0f;
		[SerializeField]
		private float currentAmount					= 0.0f;
		
		//data tracking
		private DataContainer<ArmyCampSharedData> campDataContainer									= null;
		/// <summary>
		/// SetToBuilding assigns at most one of these per call, depending on the building type.
		/// OnDestroy null-checks both before unsubscribing.
		/// </summary>
		private DataContainer<ResourcesBuildingSharedData> resourceBuildingDataContainer			= null;
		
//-----------------------------------------------------------------------------

		void Awake()
		{
			//setting the offset to the default as something gets awake AFTER the window gets opened
			SpaceOffsetY								= 1.0f;
			ScreenOffsetY								= 40.0f;
			
			// The meter starts hidden, and only a BUILDING_SELECTED notification for its own
			// building shows it.
			Show( false );
			
			// All five listeners added here are removed in OnDestroy.
			NotificationCenter.Instance.AddListener < int, Transform >( BuildingManagerNotification.BUILDING_MODEL_CHANGED, ModelChangeHandler );
			
			NotificationCenter.Instance.AddListener< BuildingManagerNotification.BuildingInfo >( BuildingManagerNotification.BUILDING_COMPLETED, BuildCompleteHandler );
			
			NotificationCenter.Instance.AddListener< BuildingManagerNotification.BuildingInfo >( BuildingManagerNotification.BUILDING_SELECTED, BuildingSelectHandler );
			
			NotificationCenter.Instance.AddListener< BuildingManagerNotification.BuildingInfo >( BuildingManagerNotification.BUILDING_DESELECTED, BuildingDeselectHandler );
			
			NotificationCenter.Instance.AddListener( GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME, GameReloadHandler );
		}

//-----------------------------------------------------------------------------
		
		private void GameReloadHandler()
		{
			// Destroying the object triggers OnDestroy, which drops the listeners and the data
			// subscriptions.
			Destroy( gameObject );
		}
		
//-----------------------------------------------------------------------------

		public void SetToBuilding( int pUniqueServerID, int pBuildingType, int pLevel )
		{
			uniqueID									= pUniqueServerID;
			typeID										= pBuildingType;
			// Negative levels are clamped to 0 because the level indexes the Levels tables in
			// UpdateMax.
			level										= Mathf.Max( 0, pLevel );
			
			// UpdateMax runs before the data handlers so that the first fill ratio uses this
			// level's maximum.
			UpdateMax();
			
			//setup info and data tracking
			switch( typeID )
			{
			case (int)DataManager.BuildingTypes.GoldMine:
			case (int)DataManager.BuildingTypes.ManaMine:
			case (int)DataManager.BuildingTypes.GoldStorage:
			case (int)DataManager.BuildingTypes.ManaStorage:
				resourceBuildingDataContainer			= DataCenter.Instance.GetData< ResourcesBuildingSharedData >( ResourcesBuildingSharedData.SHARED_DATA );
				resourceBuildingDataContainer.OnDataChanged += ResourceBuildingDataChangeHandler;
				
				// The handler is called once by hand so the bar shows the stored amount now rather
				// than after the next change.
				ResourceBuildingDataChangeHandler( resourceBuildingDataContainer.Data );
				
				// Gold mines and gold storages get the cash sprite and a green bar. The mana types
				// get the booze sprite and a blue bar.
				Icon.spriteName							= typeID == (int)DataManager.BuildingTypes.GoldMine || typeID == (int)DataManager.BuildingTypes.GoldStorage ? 
					COLLECT_MONEY_ICON : COLLECT_BOOZE_ICON;
				BarSprite.color							= typeID == (int)DataManager.BuildingTypes.GoldMine || typeID == (int)DataManager.BuildingTypes.GoldStorage ? 
					Color.green : Color.blue;
				break;
			case (int)DataManager.BuildingTypes.Barrack:
				// Barrack data is held per building, under an ID derived from uniqueID, unlike the
				// single shared resource container.
				campDataContainer						= DataCenter.Instance.GetData< ArmyCampSharedData >( ArmyCampSharedData.GetCompletedSoldierSharedDataId( uniqueID ) );
				
				campDataContainer.OnDataChanged			+= CampDataChangeHandler;
				
				CampDataChangeHandler( campDataContainer.Data );
				
				Icon.spriteName							= HIRE_ICON;
				
				BarSprite.color							= Color.red;
				break;
			}
		}

//-----------------------------------------------------------------------------

		private void Show( bool pIsShow )
		{
			// The inherited position-update flag is switched together with the bar and icon
			// visibility.
			isUpdatingPosition							= pIsShow;
			NGUITools.SetActive( AmountBar.gameObject, pIsShow );
			NGUITools.SetActive( Icon.gameObject, pIsShow );
		}

		private void BuildingSelectHandler( BuildingManagerNotification.BuildingInfo pInfo )
		{
			if( uniqueID == pInfo.indexId )
			{
				Show( true );
			}
		}

		private void BuildingDeselectHandler( BuildingManagerNotification.BuildingInfo pInfo )
		{
			if( uniqueID == pInfo.indexId )
			{
				Show( false );
			}
		}
		
		private void ModelChangeHandler( int pUniqueID, Transform pSceneObjectTransform )
		{
			if( uniqueID == pUniqueID )
			{
				// When the building's scene model is replaced, the inherited follow target moves
				// to the new transform.
				followingData.target					= pSceneObjectTransform;
			}
		}
		
		private void CampDataChangeHandler( ArmyCampSharedData pCampData )
		{
			int totalSpace								= 0;
			SoldierData soldierData						= null;
			// Space times quantity is summed over the completed soldiers. For example, 3 soldiers
			// of space 5 plus 2 of space 1 give 17. Soldiers with no entry in the game data add
			// nothing.
			foreach( ArmyCampSharedData.SoldierCompleted soldier in pCampData.GetCompletedSoldiers() )
			{
				soldierData								= GameData.Instance.SoldierData.GetSoldierData( soldier.SoldierId );
				if( soldierData != null )
				{
					totalSpace += soldierData.Space * soldier.Quantity;
				}
			}
			currentAmount								= totalSpace;
			
			UpdateBar();
		}
		
		private void ResourceBuildingDataChangeHandler( ResourcesBuildingSharedData pData )
		{
			if( pData.HasBuildingStoredAmount( uniqueID ) )
			{
				// A building with no entry in the shared data counts as empty.
				currentAmount							= pData.GetBuildingStoredAmount( uniqueID );
			}
			else
			{
				currentAmount							= 0;
			}
			
			UpdateBar();
		}
		
		private void BuildCompleteHandler( BuildingManagerNotification.BuildingInfo pInfo )
		{
			if( uniqueID == pInfo.indexId )
			{
				// Each completion of this building raises the level by one, and the new level's
				// capacity is then loaded.
				++level;
				UpdateMax();
			}
		}
		
		private void UpdateMax()
		{
			switch( typeID )
			{
			case (int)DataManager.BuildingTypes.GoldMine:
				BuildingData<MineBuildingLevelData> goldMineData	= GameData.Instance.BuildingData.GetGoldMineData();
				// Levels is indexed directly by level, so each table needs an entry for the
				// building's level.
				maxAmount											= goldMineData.Levels[ level ].StorageAmount;
				break;
			case (int)DataManager.BuildingTypes.GoldStorage:
				BuildingData<StorageBuildingLevelData> goldStorageData	= GameData.Instance.BuildingData.GetGoldStorageData();
				maxAmount											= goldStorageData.Levels[ level ].StorageAmount;
				break;
			case (int)DataManager.BuildingTypes.ManaMine:
				BuildingData<MineBuildingLevelData> manaMineData	= GameData.Instance.BuildingData.GetManalMineData();
				maxAmount											= manaMineData.Levels[ level ].StorageAmount;
				break;
			case (int)DataManager.BuildingTypes.ManaStorage:
				BuildingData<StorageBuildingLevelData> manaStorageData	= GameData.Instance.BuildingData.GetManaStorageData();
				maxAmount											= manaStorageData.Levels[ level ].StorageAmount;
				break;
			case (int)DataManager.BuildingTypes.Barrack:
				BuildingData<BarrackBuildingLevelData> barrackData	= GameData.Instance.BuildingData.GetBarrackData();
				// For barracks the maximum is the soldier total, while the current amount is the
				// summed space, so the bar compares those two values.
				maxAmount											= barrackData.Levels[ level ].SoldiersTotalNumber;
				break;
			}
			
			UpdateBar();
		}
		
		private void UpdateBar()
		{
			// The bar value is the current amount divided by the maximum. For example, 17 of 20
			// gives 0.85.
			AmountBar.value								= currentAmount / maxAmount;
		}

//-----------------------------------------------------------------------------
		
		override protected void OnDestroy()
		{
			//remove the data container handle
			if( campDataContainer != null )
			{
				// Removing the handlers keeps the data containers from calling into this destroyed
				// meter.
				campDataContainer.OnDataChanged			-= CampDataChangeHandler;
			}
			
			if( resourceBuildingDataContainer != null )
			{
				resourceBuildingDataContainer.OnDataChanged	-= ResourceBuildingDataChangeHandler;
			}
			
			//remove notification listeners
			NotificationCenter.Instance.RemoveListener<int, Transform>( BuildingManagerNotification.BUILDING_MODEL_CHANGED, ModelChangeHandler );
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>( BuildingManagerNotification.BUILDING_COMPLETED, BuildCompleteHandler );
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>( BuildingManagerNotification.BUILDING_SELECTED, BuildingSelectHandler );
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>( BuildingManagerNotification.BUILDING_DESELECTED, BuildingDeselectHandler );
			NotificationCenter.Instance.RemoveListener( GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME, GameReloadHandler );
			
			base.OnDestroy();
		}
	}
}
