/*
 * Drives the mission editor's side panel: it hides mission controls until a mission is loaded,
 * mirrors building and wall-row selection into an info label and context buttons, and turns popup
 * choices and button presses into calls on MissionEditor.Instance or NotificationCenter messages.
 * Awake subscribes to five selection notifications and OnDestroy unsubscribes the same five, so
 * the two lists must be kept in step. Selection state lives in selectedBuildingIndex and
 * selectedBuildingLevel, which the setup buttons hand to the dialog windows. Init must run after
 * MissionEditor has its data, because the group and mission popups are built from it.
 */
using UnityEngine;
using System;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.NC;

namespace JALVEDOR.ZenriTia.Tools.MissionEditor
{
	public class MissionEditorMenu : MonoBehaviour
	{
		/// <summary>
		/// Sentinel stored in selectedBuildingIndex whenever nothing is selected; it is also what
		/// the setup windows would receive if opened without a selection.
		/// </summary>
		private const int NO_BUILDING_SELECTED = -1;

		[SerializeField]
		public UILabel infoLabel;

		[SerializeField]
		public UIPopupList buildingPopup;

		[SerializeField]
		public UIInput levelInput;

		[SerializeField]
		public UIPopupList groupPopup;

		[SerializeField]
		public UIPopupList missionPopup;

		[SerializeField]
		public UIButton saveMissionButton;

		[SerializeField]
		public UIButton createBuildingButton;

		[SerializeField]
		public UIButton deleteBuildingButton;

		[SerializeField]
		public UIButton fullRowButton;

		[SerializeField]
		public UIButton rotateRowButton;

		[SerializeField]
		private UIButton bossSetupButton;

		[SerializeField]
		private UIButton soldierSetupButton;

		[SerializeField]
		private UIButton garrisonSetupButton;

		/// <summary>
		/// Set by BuildingSelectHandler and reset by ClearBuildingInfo; only the boss and soldier
		/// setup actions read it.
		/// </summary>
		private int selectedBuildingIndex = NO_BUILDING_SELECTED;
		private int selectedBuildingLevel;

		private void Awake()
		{
			// Each subscription here has a matching RemoveListener in OnDestroy with the same key
			// and handler; changing one without the other leaves a stale listener.
			NotificationCenter.Instance.AddListener<NC.Manager.BuildingManagerNotification.BuildingInfo>( "JALVEDOR.NC.Manager.Building.BUILDING_SELECTED", BuildingSelectHandler );
			NotificationCenter.Instance.AddListener<NC.Manager.BuildingManagerNotification.BuildingInfo>( "JALVEDOR.NC.Manager.Building.BUILDING_DESELECTED", BuildingDeselectHandler );
			NotificationCenter.Instance.AddListener<NC.Manager.BuildingManagerNotification.BuildingInfo>( "JALVEDOR.NC.Manager.Building.BUILDING_MOVED", BuildingMoveHandler );

			NotificationCenter.Instance.AddListener<NC.Manager.WallRowManagerNotification.WallRowInfo>( "JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_SELECTED", WallRowSelectHandler );
			NotificationCenter.Instance.AddListener<NC.Manager.WallRowManagerNotification.WallRowInfo>( "JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_DESELECTED", WallRowDeselectHandler );

			// Starts from the cleared state: context buttons hidden and the label showing mission
			// info, or empty if no mission is loaded.
			ClearBuildingInfo();

			// Without a loaded mission there is nothing to save or add buildings to, so these
			// controls stay hidden until OnLoadMission finds a mission.
			if( MissionEditor.Instance.CurrentMission == null )
			{
				saveMissionButton.gameObject.SetActive( false );

				createBuildingButton.gameObject.SetActive( false );
				buildingPopup.gameObject.SetActive( false );
				levelInput.gameObject.SetActive( false );
			}
		}

		private void OnDestroy()
		{
			NotificationCenter.Instance.RemoveListener<NC.Manager.BuildingManagerNotification.BuildingInfo>( "JALVEDOR.NC.Manager.Building.BUILDING_SELECTED", BuildingSelectHandler );
			NotificationCenter.Instance.RemoveListener<NC.Manager.BuildingManagerNotification.BuildingInfo>( "JALVEDOR.NC.Manager.Building.BUILDING_DESELECTED", BuildingDeselectHandler );
			NotificationCenter.Instance.RemoveListener<NC.Manager.BuildingManagerNotification.BuildingInfo>( "JALVEDOR.NC.Manager.Building.BUILDING_MOVED", BuildingMoveHandler );

			NotificationCenter.Instance.RemoveListener<NC.Manager.WallRowManagerNotification.WallRowInfo>( "JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_SELECTED", WallRowSelectHandler );
			NotificationCenter.Instance.RemoveListener<NC.Manager.WallRowManagerNotification.WallRowInfo>( "JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_DESELECTED", WallRowDeselectHandler );			
		}

		/// <summary>
		/// Order matters only for the last call: UpdateMissionPopup lists the missions of
		/// MissionEditor.Instance.GroupId.
		/// </summary>
		public void Init()
		{
			UpdateBuildingPopup();
			UpdateGroupPopup();
			UpdateMissionPopup();
		}

		private void BuildingSelectHandler( NC.Manager.BuildingManagerNotification.BuildingInfo pInfo )
		{
			// Kept so OnSetupBoss and OnSetupSoldiers can pass the selection to their windows
			// after this notification.
			selectedBuildingIndex = pInfo.indexId;
			selectedBuildingLevel = pInfo.level;
			UpdateBuildingInfo( pInfo );

			// Buttons are only switched on here; a building selected after another without a
			// deselect in between keeps any buttons the earlier one enabled, since only
			// ClearBuildingInfo hides them.
			deleteBuildingButton.gameObject.SetActive( true );
			if( pInfo.data.ID == 13 )
			{
				fullRowButton.gameObject.SetActive( true );
			}
			// The three setup buttons are optional serialized references, so each is null-checked
			// before use.
			if( bossSetupButton != null && pInfo.data.ID == 15 )
			{
				bossSetupButton.gameObject.SetActive( true );
			}
			if( soldierSetupButton != null && pInfo.data.ID == 3 )
			{
				soldierSetupButton.gameObject.SetActive( true );
			}
			
			bool isSmallWarHouse = pInfo.data.ID == 9;
			bool isMediumWarHouse = pInfo.data.ID == 18;
			bool isBigWarHouse = pInfo.data.ID == 10;
			// Any of the three war house IDs enables the garrison button.
			bool canEditGarrison = ( isSmallWarHouse || isMediumWarHouse || isBigWarHouse );
			if( garrisonSetupButton != null && canEditGarrison )
			{
				garrisonSetupButton.gameObject.SetActive( true );
			}
		}

		private void BuildingDeselectHandler( NC.Manager.BuildingManagerNotification.BuildingInfo pInfo )
		{
			ClearBuildingInfo();
		}

		private void BuildingMoveHandler( NC.Manager.BuildingManagerNotification.BuildingInfo pInfo )
		{
			UpdateBuildingInfo( pInfo );
		}

		/// <summary>
		/// Replaces the whole label with one line per field; a later RefreshMissionInfo overwrites
		/// it again with mission info.
		/// </summary>
		private void UpdateBuildingInfo( NC.Manager.BuildingManagerNotification.BuildingInfo pInfo )
		{
			string infoIndex = "Building Index " + pInfo.indexId;
			string infoId = "Building ID " + pInfo.data.ID;
			string infoName = "Building Name " + pInfo.data.Name;
			string infoLevel = "Building Level " + pInfo.level;
			string infoSize = "Building Size " + pInfo.data.Size;
			// Reported position is the top-left coordinate shifted by Lattice2 and truncated to
			// ushort, for example x 10 with Lattice2 2 shows 12.
			ushort posX = ( ushort )( pInfo.topLeftCoords.x + pInfo.data.Lattice2 );
			ushort posY = ( ushort )( pInfo.topLeftCoords.y + pInfo.data.Lattice2 );
			string infoPosition = "Building Position (" + posX + "," + posY + ")";
			infoLabel.text = infoIndex + "\n" + infoId + "\n" + infoName + "\n" + infoLevel + "\n" + infoSize + "\n" + infoPosition;
		}

		/// <summary>
		/// Unlike buildings, a selected wall row leaves the info label unchanged and only enables
		/// delete and rotate.
		/// </summary>
		private void WallRowSelectHandler( NC.Manager.WallRowManagerNotification.WallRowInfo pInfo )
		{
			deleteBuildingButton.gameObject.SetActive( true );
			rotateRowButton.gameObject.SetActive( true );
		}

		private void WallRowDeselectHandler( NC.Manager.WallRowManagerNotification.WallRowInfo pInfo )
		{
			ClearBuildingInfo();
		}

		/// <summary>
		/// Shared reset for both deselect notifications and Awake: clears the selection fields,
		/// restores mission info and hides every context button.
		/// </summary>
		private void ClearBuildingInfo()
		{
			selectedBuildingIndex = NO_BUILDING_SELECTED;
			selectedBuildingLevel = 0;
			RefreshMissionInfo();

			fullRowButton.gameObject.SetActive( false );
			deleteBuildingButton.gameObject.SetActive( false );
			rotateRowButton.gameObject.SetActive( false );
			if( bossSetupButton != null )
			{
				bossSetupButton.gameObject.SetActive( false );
			}
			if( soldierSetupButton != null )
			{
				soldierSetupButton.gameObject.SetActive( false );
			}
			if( garrisonSetupButton != null )
			{
				garrisonSetupButton.gameObject.SetActive( false );
			}
		}

		/// <summary>
		/// Shows the editor's mission summary, or an empty label when no mission is loaded.
		/// </summary>
		private void RefreshMissionInfo()
		{
			string missionInfo = string.Empty;
			if( MissionEditor.Instance.CurrentMission != null )
			{
				missionInfo = MissionEditor.Instance.GetCurrentMissionInfo();
			}
			infoLabel.text = missionInfo;
		}

		public void ShowInfo( string pInfo )
		{
			infoLabel.text = pInfo;
		}

		public void UpdateBuildingPopup()
		{
			buildingPopup.items.Clear();
			// Items are the enum member names, which is what lets OnCreateBuilding turn the chosen
			// value back into the enum with Enum.Parse.
			foreach( string buildingType in Enum.GetNames( typeof( BuildingDataBag.BuildingType ) ) )
			{
				buildingPopup.items.Add( buildingType );
			}
			// Needs at least one item, so the popup always starts on the first entry.
			buildingPopup.value = buildingPopup.items[0];
		}

		public void UpdateGroupPopup()
		{
			groupPopup.items.Clear();
			// Entries follow the pattern "Group <KindID> <Name>"; OnGroupSelected relies on the id
			// being the second space-separated word.
			foreach( MissionGroupData missionGroup in MissionEditor.Instance.DungenData.groupDatas )
			{
				groupPopup.items.Add( "Group " + missionGroup.KindID + " " + missionGroup.Name );
			}
			groupPopup.value = groupPopup.items[ 0 ];
		}

		public void UpdateMissionPopup()
		{
			missionPopup.items.Clear();
			// Reads the group chosen in MissionEditor, so this must be called again after
			// SetMissionGroup to show that group's missions.
			MissionGroupData curGroup = MissionEditor.Instance.DungenData.GetMissionGroupDataById( MissionEditor.Instance.GroupId );
			foreach( MissionData mission in curGroup.missionDatas )
			{
				missionPopup.items.Add( "Mission " + mission.ID + " " + mission.Name );
			}
			missionPopup.value = missionPopup.items[0];
		}

		public void OnGroupSelected()
		{
			// For "Group 5 North Gate" the split gives tokens[1] = "5"; spaces in the name do not
			// matter because only the second word is read.
			string[] tokens = groupPopup.value.Split( ' ' );
			MissionEditor.Instance.SetMissionGroup( Convert.ToInt32( tokens[ 1 ] ) );
		}

		public void OnMissionSelected()
		{
			string[] tokens = missionPopup.value.Split( ' ' );
			MissionEditor.Instance.SetMission( Convert.ToInt32( tokens[ 1 ] ) );
		}

		public void OnSelectWallRow()
		{
			NotificationCenter.Instance.Notify( "JALVEDOR.NC.Manager.WallRowManager.DO_SELECT_WALL_ROW" );
		}

		public void OnRotateWallRow()
		{
			NotificationCenter.Instance.Notify( "JALVEDOR.NC.Manager.WallRowManager.DO_ROTATE_WALL_ROW" );
		}

		public void OnCreateBuilding()
		{
			// The popup value is an enum member name from UpdateBuildingPopup, and its integer
			// value is passed on as the building type.
			BuildingDataBag.BuildingType selectedBuildingType = ( BuildingDataBag.BuildingType )Enum.Parse( typeof( BuildingDataBag.BuildingType ), buildingPopup.value );
			int level = 0;
			// Non-numeric or empty level text leaves level at 0.
			int.TryParse( levelInput.value, out level );
			Datas.BuildingData buildingData = MissionEditor.Instance.CurrentMission.CreateBuildingData( ( int )selectedBuildingType, level );
			NotificationCenter.Instance.Notify<Datas.BuildingData>( "JALVEDOR.NC.Manager.Building.DO_CREATE_BUILDING", buildingData );

			// Refreshes the label so the mission summary reflects the new building.
			RefreshMissionInfo();
		}

		public void OnDeleteBuilding()
		{
			NotificationCenter.Instance.Notify( "JALVEDOR.NC.Manager.Building.DO_DELETE_BUILDING" );
			RefreshMissionInfo();
		}

		public void OnLoadMission()
		{
			MissionEditor.Instance.LoadMission();

			// LoadMission may leave no mission, so the controls hidden in Awake are shown only
			// when one exists.
			if( MissionEditor.Instance.CurrentMission != null )
			{
				saveMissionButton.gameObject.SetActive( true );

				createBuildingButton.gameObject.SetActive( true );
				buildingPopup.gameObject.SetActive( true );
				levelInput.gameObject.SetActive( true );
			}
			
			RefreshMissionInfo();
		}

		public void OnSaveMission()
		{
			MissionEditor.Instance.SaveMission();
		}

		public void OnSetupBoss()
		{
			// Passes the index of the building selected last; the button that calls this is
			// enabled only from BuildingSelectHandler.
			ZenriTia.Tools.MissionEditor.UI.SelectHeroForBaseSection.OpenWindow( selectedBuildingIndex );
		}
		
		public void OnSetupSoldiers()
		{
			ZenriTia.Tools.MissionEditor.UI.SelectSoldiersForBaseSection.OpenWindow( selectedBuildingIndex, selectedBuildingLevel );
		}
		
		public void OnSetupGarrison()
		{

		}
	}
}
