/*
 * Shows a ring of action buttons around the selected building and rebuilds it whenever that
 * building changes. Awake subscribes to building, wall-row, model, reload, move and trap
 * notifications and prepares a hidden cancel-move button. BuildingSelected then clears the old
 * buttons, picks new ones from the level's ButtonType codes and the building type, and lays them
 * out on an arc with SetButtonPositions. uniqueServerID ties incoming notifications to the shown
 * building, so only matching updates trigger a rebuild. Selecting anything, deselecting or
 * deleting this building, or a game reload calls Dispose, which removes the listeners and destroys
 * the menu object.
 */
namespace JALVEDOR.ZenriTia.UI
{
	using JALVEDOR.ZenriTia.Buildings;
	using JALVEDOR.ZenriTia.Data;
	using JALVEDOR.ZenriTia.SharedData;
	using JALVEDOR.ZenriTia.Tutorial;
	using JALVEDOR.DC;
	using JALVEDOR.NC;
	using JALVEDOR.NC.Manager;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// TargetFollowingMenu performs the behaviour for a following ui.
	/// The setup is done in the base class but the ui configuration is done here.
	/// </summary>
	public class TargetFollowingMenu : TargetFollowingUI
	{
		/// <summary>
		/// Button type code for the sell action in a level's ButtonType array; the other codes
		/// checked in BuildingSelected are written as plain numbers.
		/// </summary>
		public const int SELL_BUTTON = 7;

		/// <summary>
		/// Distance in local units from the menu centre to each button centre on the arc.
		/// </summary>
		private const int BUTTON_RADIUS = 200;
		private const int BUTTON_DEGREE_DIFFERENCE = 40;

		public UILabel MenuTitle;
		public GameObject CresentBacking;
		public GameObject MenuButtonPrefab;

		private BaseBuildingData buildingData;
		/// <summary>
		/// Level clamped to zero or more; it is used for the level-data lookup and, plus one, as
		/// the level shown in the title.
		/// </summary>
		private int buildingLevel;
		private BuildingManagerNotification.BuildingInfo buildingInfo;
		private DataContainer<PlayerHeroData> playerHeroDataContainer;
		private DataContainer<GangSharedData> GangDataContainer;
		private List<TargetFollowingMenuButton> buttonList = new List<TargetFollowingMenuButton>();
		/// <summary>
		/// Index id of the building the menu is shown for, compared against every incoming building
		/// notification; -1 while no building is bound.
		/// </summary>
		private int uniqueServerID = -1;
		/// <summary>
		/// True between MOVE_STARTED and MOVE_COMPLETED; only the two move handlers change it.
		/// </summary>
		protected bool playerIsCurrentlyMovingBuilding = false;
		/// <summary>
		/// Holds only the cancel-move button built in Awake, kept apart from buttonList so Clear
		/// never destroys it.
		/// </summary>
		private List<TargetFollowingMenuButton> buildingMoveButtonList = new List<TargetFollowingMenuButton>();

		private void Awake()
		{
			this.SpaceOffsetY = 1.0f;

			// Each listener added here must have a matching RemoveListener in Dispose; otherwise
			// the handler stays registered for a destroyed object.
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_UPGRADE_BUILDING", this.BuildingUpdateSelectedHandler);
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_CREATE_BUILDING", this.BuildingUpdateSelectedHandler);
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_COMPLETED", this.BuildingUpdateSelectedHandler);
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_CANCELLED", this.BuildingUpdateSelectedHandler);
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_DELETE_BUILDING", this.BuildingUpdateSelectedHandler);
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_SELECTED", this.BuildingSelectHandler);
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_DESELECTED", this.BuildingDeselectHandler);
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_DELETED", this.BuildingDeselectHandler);
			NotificationCenter.Instance.AddListener<WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_SELECTED", this.WallRowSelectHandler);
			NotificationCenter.Instance.AddListener<WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_DESELECTED", this.WallRowDeselectHandler);
			NotificationCenter.Instance.AddListener<int, Transform>("JALVEDOR.NC.Manager.Building.BUILDING_MODEL_CHANGED", this.ModelChangeHandler);
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", this.GameReloadHandler);
			NotificationCenter.Instance.AddListener<PlayerBuildingEntity>("MOVE_STARTED", this.BuildingMoveStartedHandler);
			NotificationCenter.Instance.AddListener("MOVE_COMPLETED", this.BuildingMoveCompletedHandler);
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.TrapManager.TRAP_REARMED", this.TrapRearmedHandler);


			// The ids are zero because the cancel-move button is not tied to any building; its
			// click only posts REQUEST_CANCEL_BUILDING_MOVE.
			TargetFollowingMenuButtonFactory factory = new TargetFollowingMenuButtonFactory(0, 0, 0, this.MenuButtonPrefab, this.gameObject);
			TargetFollowingMenuButton button = factory.CreateCancelButton(() =>
			{
				NotificationCenter.Instance.Notify("REQUEST_CANCEL_BUILDING_MOVE");
			});

			this.buildingMoveButtonList.Add(button);
			// A single button lands at angle 0, straight below the centre at (0, -200); it then
			// stays hidden until a move starts.
			SetButtonPositions(this.buildingMoveButtonList);
			this.buildingMoveButtonList[0].gameObject.SetActive(false);
		}

		/// <summary>
		/// Swaps the normal menu for the cancel-move button: every building button and the title
		/// are hidden, and the single entry of buildingMoveButtonList is shown.
		/// </summary>
		private void BuildingMoveStartedHandler(PlayerBuildingEntity e)
		{
			this.playerIsCurrentlyMovingBuilding = true;

			foreach (TargetFollowingMenuButton button in this.buttonList)
			{
				button.gameObject.SetActive(false);
			}

			this.MenuTitle.gameObject.SetActive(false);
			this.buildingMoveButtonList[0].gameObject.SetActive(true);
		}

		/// <summary>
		/// Reverses the move-start swap, showing every button in buttonList and the title again and
		/// hiding the cancel-move button.
		/// </summary>
		private void BuildingMoveCompletedHandler()
		{
			this.playerIsCurrentlyMovingBuilding = false;

			foreach (TargetFollowingMenuButton button in this.buttonList)
			{
				button.gameObject.SetActive(true);
			}

			this.MenuTitle.gameObject.SetActive(true);
			this.buildingMoveButtonList[0].gameObject.SetActive(false);
		}

		/// <summary>
		/// Rebuilds the menu for pInfo. Old buttons are destroyed first, then buttons are added in
		/// a fixed order, which is also their order along the arc. A positive remainingUpgradeTime
		/// means an upgrade is running, a negative one stops after the info and full-row buttons,
		/// and a negative level stops after the upgrade-related buttons.
		/// </summary>
		public void BuildingSelected(BuildingManagerNotification.BuildingInfo pInfo)
		{
			Clear();
			buildingInfo = pInfo;
			uniqueServerID = pInfo.indexId;
			buildingData = pInfo.data;
			// A negative level becomes 0 here, so the level-data lookup below uses the first level
			// while pInfo.level keeps the raw value for the early return.
			buildingLevel = Mathf.Max(0, pInfo.level);

			// Only buildings with more than one level show a level number in the title.
			if (GameData.Instance.BuildingData.GetBuildingLevelCount(this.buildingData.ID) > 1)
			{
				this.setTitle(GameData.Instance.Textdata.GetTextEntry(buildingData.NameId).Text, buildingLevel);
			}
			else
			{
				this.setTitle(GameData.Instance.Textdata.GetTextEntry(buildingData.NameId).Text);
			}

			// ButtonType holds the integer codes that decide most of the buttons below; Contains
			// scans it once per code.
			int[] buttonsTypes = GameData.Instance.BuildingData.GetBuildingLevelData(this.buildingData.ID, buildingLevel).ButtonType;

			TargetFollowingMenuButtonFactory factory = new TargetFollowingMenuButtonFactory(buildingInfo.indexId, buildingInfo.data.ID, buildingLevel, this.MenuButtonPrefab, this.gameObject);
			TargetFollowingMenuButton menuButton;

			bool isUnderConstruction = pInfo.remainingUpgradeTime > 0;

			if (Contains(buttonsTypes, 1))
			{
				menuButton = factory.CreateInfoButton();
				this.buttonList.Add(menuButton);
			}

			if (this.buildingData.ID == (int)BuildingDataBag.BuildingType.Wall)
			{
				menuButton = factory.CreateFullRowButton();
				this.buttonList.Add(menuButton);
			}

			// This return comes before the backing visibility is set, so CresentBacking keeps
			// whatever state it had on this path.
			if (pInfo.remainingUpgradeTime < 0)
			{
				this.SetButtonPositions(this.buttonList);
				return;
			}

			// Level-up is offered only when no upgrade is running; the cancel and finish-now pair
			// below covers the case where one is.
			if (Contains(buttonsTypes, 2) && !isUnderConstruction)
			{
				menuButton = factory.CreateLevelUpButton();
				this.buttonList.Add(menuButton);
			}

			if (isUnderConstruction && Contains(buttonsTypes, 9))
			{
				menuButton = factory.CreateCancelButton(null);
				this.buttonList.Add(menuButton);

				// Finish-now receives the remaining time and the raw, unclamped level.
				menuButton = factory.CreateFinishNowButton(pInfo.remainingUpgradeTime, pInfo.level);
				this.buttonList.Add(menuButton);
			}

			if (pInfo.level < 0)
			{
				this.SetButtonPositions(this.buttonList);
				return;
			}

			// Code 3 adds a building-specific entry button; a building type not listed below adds
			// nothing for this code.
			if (Contains(buttonsTypes, 3))
			{
				if (this.buildingData.ID == (int)BuildingDataBag.BuildingType.Arena)
				{
					menuButton = factory.CreateFightClubDefenseButton();
					this.buttonList.Add(menuButton);

					menuButton = factory.CreateEnterFightClubButton(isUnderConstruction);
					this.buttonList.Add(menuButton);
				}

				if (this.buildingData.ID == (int)BuildingDataBag.BuildingType.Barrack)
				{
					menuButton = factory.CreateHireButton(isUnderConstruction);
					this.buttonList.Add(menuButton);

					// The tutorial hook is only wired when the tutorial UI exists; the hire button
					// is tagged for the HIRE step until that step is completed, then for HIRE2.
					if (TutorialUICollector.Instance != null)
					{
						var button = menuButton.GetComponentInChildren<TutorialStepItem>();
						if (!TutorialManager.Instance.IsStepCompleted(TutorialManager.GameTutorial.HIRE))
						{
							button.SetGuideStep(TutorialManager.GameTutorial.HIRE, 2);
						}
						else
						{
							button.SetGuideStep(TutorialManager.GameTutorial.HIRE2, 2);
						}
					}
				}

				if (this.buildingData.ID == (int)BuildingDataBag.BuildingType.RelicHall)
				{
					menuButton = factory.CreateMagicButton(isUnderConstruction);
					this.buttonList.Add(menuButton);
				}

				if (this.buildingData.ID == (int)BuildingDataBag.BuildingType.HereBeGangsters)
				{
					menuButton = factory.CreateEnterHereBeGangstersButton();
					this.buttonList.Add(menuButton);
				}
			}

			if (Contains(buttonsTypes, 4))
			{
				// The first argument is 0 for a gold mine and 1 for every other building with the
				// collect code.
				menuButton = factory.CreateCollectButton(this.buildingData.ID == (int)BuildingDataBag.BuildingType.GoldMine ? 0 : 1, isUnderConstruction);
				this.buttonList.Add(menuButton);
			}

			if (Contains(buttonsTypes, 5))
			{
				// Swap needs no pending upgrade, while the garrison entry is added for every
				// code-5 building except the watch tower, even during an upgrade.
				if (pInfo.remainingUpgradeTime <= 0)
				{
					menuButton = factory.CreateSwapButton();
					this.buttonList.Add(menuButton);
				}

				if (this.buildingData.ID != (int)BuildingDataBag.BuildingType.WatchTower)
				{
					menuButton = factory.CreateEnterGarrisonButton();
					this.buttonList.Add(menuButton);
				}
			}

			if (Contains(buttonsTypes, 6))
			{
				menuButton = factory.CreateTrainButton(isUnderConstruction);
				this.buttonList.Add(menuButton);
			}

			if (Contains(buttonsTypes, SELL_BUTTON))
			{
				menuButton = factory.CreateSellButton();
				this.buttonList.Add(menuButton);
			}

			if (Contains(buttonsTypes, 8) && pInfo.remainingUpgradeTime <= 0)
			{
				menuButton = factory.CreateRemoveButton();
				this.buttonList.Add(menuButton);
			}

			if (this.buildingData.ID == (int)BuildingDataBag.BuildingType.HeroAltar)
			{
				menuButton = factory.CreateEnterAltarButton(isUnderConstruction);
				this.buttonList.Add(menuButton);
			}

			if (this.buildingData.ID == (int)BuildingDataBag.BuildingType.HeroBase)
			{
				// BuildingSelected runs again on every update, so any earlier subscription is
				// removed before the container is fetched again, keeping at most one
				// HeroRevivedChangeHandler attached.
				if (this.playerHeroDataContainer != null)
				{
					this.playerHeroDataContainer.OnDataChanged -= this.HeroRevivedChangeHandler;
					this.playerHeroDataContainer = null;
				}

				menuButton = factory.CreateEnterHeroBaseButton(isUnderConstruction);
				this.buttonList.Add(menuButton);
				this.playerHeroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");

				HeroEntity heroEntity = this.playerHeroDataContainer.Data.GetHeroInfoByHeroBaseId(this.uniqueServerID);

				// The revive button appears only while the hero's DeathEndTime is still in the
				// future; only then does the menu listen for hero data changes, which rebuild it
				// on any change, such as the revive.
				if (heroEntity != null && heroEntity.DeathEndTime > JALVEDOR.Time.GetCurrentTimeStampSec())
				{
					menuButton = factory.CreateReviveButton(heroEntity.ServerIndexId);
					this.buttonList.Add(menuButton);
					this.playerHeroDataContainer.OnDataChanged += this.HeroRevivedChangeHandler;
				}
			}

			if (this.buildingData.ID == (int)BuildingDataBag.BuildingType.AirTrap || this.buildingData.ID == (int)BuildingDataBag.BuildingType.BombTrap || this.buildingData.ID == (int)BuildingDataBag.BuildingType.HeroTrap)
			{
				if (TrapsManager.Instance.GetPlayerTrapState(this.uniqueServerID) == TrapState.Triggered)
				{
					this.buttonList.Add(factory.CreateTrapReloadButton(this.uniqueServerID));
				}

				// The rearm-all button depends only on the total costs, not on this trap's state;
				// for example 0 cash and 50 juice still show it.
				var trapAllCostData = TrapsManager.Instance.GetRearmAllCostData();
				int cashCost = trapAllCostData.RearmTrapCashCost;
				int juiceCost = trapAllCostData.RearmTrapJuiceCost;
				if (cashCost > 0 || juiceCost > 0)
				{
					this.buttonList.Add(factory.CreateTrapReloadAllButton(cashCost, juiceCost));
				}

			}

			if (this.buildingData.ID == (int)BuildingDataBag.BuildingType.GuildHall)
			{
				// Unlike the hero container, the gang container is fetched and subscribed only
				// once per menu instance, so GangChangeHandler is never attached twice.
				if (this.GangDataContainer == null)
				{
					this.GangDataContainer = DataCenter.Instance.GetData<GangSharedData>("JALVEDOR.SharedData.GangSharedData");
					this.GangDataContainer.OnDataChanged += this.GangChangeHandler;
				}

				if (this.GangDataContainer.Data.PlayerGangInfo.GangID <= 0)
				{
					// player doesn't belong to a gang, so show the join gang button
					menuButton = factory.CreateJoinGangButton();
					this.buttonList.Add(menuButton);
				}
				else
				{
					menuButton = factory.CreateEnterGangButton();
					this.buttonList.Add(menuButton);

					menuButton = factory.CreateGangFlagsButton();
					this.buttonList.Add(menuButton);
				}
			}

			// hide the backing if there are no buttons
			NGUITools.SetActive(this.CresentBacking, this.buttonList.Count > 0);

			this.SetButtonPositions(this.buttonList);
		}

		/// <summary>
		/// Lays buttons on an arc below the centre, spacing neighbours by 40 degrees times the mean
		/// of their two x scales. The first pass sums those spacings, starting at 1, and halves the
		/// total to centre the arc. Example: two buttons at scale 1 sum to 3, giving a start of -60
		/// degrees, then -20 and +20, so they sit near (-68, -188) and (68, -188). An empty list
		/// places nothing.
		/// </summary>
		private void SetButtonPositions(List<TargetFollowingMenuButton> pList)
		{
			float buttonDegrees = 1;
			float x, y;
			float scaleX = 1;

			for (int i = 0; i < pList.Count; i++)
			{
				// average the buttons widths (relative to local scale)
				buttonDegrees += (pList[i].transform.localScale.x + scaleX) / 2;
				scaleX = pList[i].transform.localScale.x;
			}

			buttonDegrees = 40 * (-buttonDegrees / 2);
			scaleX = 1;

			for (int i = 0; i < pList.Count; i++)
			{
				buttonDegrees += 40 * ((pList[i].transform.localScale.x + scaleX) / 2);

				x = Mathf.Sin(buttonDegrees * Mathf.Deg2Rad) * BUTTON_RADIUS;
				// Angle 0 points straight down: the sine gives the sideways offset and the negated
				// cosine keeps buttons below the centre.
				y = Mathf.Cos(buttonDegrees * Mathf.Deg2Rad) * -BUTTON_RADIUS;

				pList[i].transform.localPosition = new Vector3(x, y, 0);
				scaleX = pList[i].transform.localScale.x;
			}
		}

		/// <summary>
		/// Linear scan for pType; an empty array yields false, and a null array throws.
		/// </summary>
		private bool Contains(int[] buttonTypes, int pType)
		{
			for (int i = 0; i < buttonTypes.Length; i++)
			{
				if (buttonTypes[i] == pType)
				{
					return true;
				}
			}

			return false;
		}

		public void WallRowSelected(WallRowManagerNotification.WallRowInfo pInfo)
		{

		}

		/// <summary>
		/// Rebuilds only when the notification concerns the building currently shown; updates for
		/// other buildings are ignored.
		/// </summary>
		private void BuildingUpdateSelectedHandler(BuildingManagerNotification.BuildingInfo pInfo)
		{
			if (pInfo.indexId == uniqueServerID)
			{
				BuildingSelected(pInfo);
			}
		}

		private void BuildingDeselectHandler(BuildingManagerNotification.BuildingInfo pInfo)
		{
			// Only deselecting or deleting the shown building closes the menu.
			if (pInfo.indexId == uniqueServerID)
			{
				this.Dispose();
			}
		}

		/// <summary>
		/// Any building selection closes this menu, including a repeat selection of the same
		/// building.
		/// </summary>
		private void BuildingSelectHandler(BuildingManagerNotification.BuildingInfo pInfo)
		{
			this.Dispose();
		}

		private void WallRowSelectHandler(WallRowManagerNotification.WallRowInfo pInfo)
		{
			this.Dispose();
		}

		private void WallRowDeselectHandler(WallRowManagerNotification.WallRowInfo pInfo)
		{
			this.Dispose();
		}

		private void GameReloadHandler()
		{
			this.Dispose();
		}

		private void ModelChangeHandler(int pUniqueID, Transform pSceneObjectTransform)
		{
			// Repoints the base class's follow target at the new model so the menu keeps tracking
			// the building after its model is replaced.
			if (this.uniqueServerID == pUniqueID)
			{
				followingData.target = pSceneObjectTransform;
			}
		}

		/// <summary>
		/// Rebuilds from the stored buildingInfo, so values such as remainingUpgradeTime come from
		/// the last building notification rather than fresh data.
		/// </summary>
		private void HeroRevivedChangeHandler(PlayerHeroData pData)
		{
			this.BuildingUpdateSelectedHandler(this.buildingInfo);
		}

		private void GangChangeHandler(GangSharedData pData)
		{
			this.BuildingUpdateSelectedHandler(this.buildingInfo);
		}

		private void TrapRearmedHandler()
		{
			this.BuildingUpdateSelectedHandler(this.buildingInfo);
		}

		private void setTitle(string pName, int pLevel)
		{
			// The name is followed by a line break and an NGUI colour tag that the trailing [-]
			// closes, so the level text after the name is coloured; the level is shown one-based,
			// level 0 as 1.
			string name = pName + '\n' + "[FF7200]";
			MenuTitle.text = TextHelper.GetFormattedText(61, new object[] { name, pLevel + 1 }) + "[-]";
		}

		private void setTitle(string pName)
		{
			MenuTitle.text = pName;
		}

		/// <summary>
		/// Destroys the building buttons and unbinds the building; the caller must set
		/// uniqueServerID again before notifications can match.
		/// </summary>
		private void Clear()
		{
			for (int i = 0; i < this.buttonList.Count; i++)
			{
				GameObject.Destroy(this.buttonList[i].gameObject);
			}

			this.buttonList.Clear();
			this.uniqueServerID = -1;
		}

		/// <summary>
		/// Tears the menu down by removing the listeners Awake added and the data-container
		/// subscriptions, then destroys the menu's GameObject, so this instance cannot be shown
		/// again.
		/// </summary>
		private void Dispose()
		{
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_UPGRADE_BUILDING", this.BuildingUpdateSelectedHandler);
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_CREATE_BUILDING", this.BuildingUpdateSelectedHandler);
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_COMPLETED", this.BuildingUpdateSelectedHandler);
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_CANCELLED", this.BuildingUpdateSelectedHandler);
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_DELETE_BUILDING", this.BuildingUpdateSelectedHandler);
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_SELECTED", this.BuildingSelectHandler);
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_DESELECTED", this.BuildingDeselectHandler);
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_DELETED", this.BuildingDeselectHandler);
			NotificationCenter.Instance.RemoveListener<WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_SELECTED", this.WallRowSelectHandler);
			NotificationCenter.Instance.RemoveListener<WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_DESELECTED", this.WallRowDeselectHandler);

			if (playerHeroDataContainer != null)
			{
				playerHeroDataContainer.OnDataChanged -= this.HeroRevivedChangeHandler;
			}

			if (GangDataContainer != null)
			{
				GangDataContainer.OnDataChanged -= this.GangChangeHandler;
			}

			NotificationCenter.Instance.RemoveListener<int, Transform>("JALVEDOR.NC.Manager.Building.BUILDING_MODEL_CHANGED", this.ModelChangeHandler);
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", this.GameReloadHandler);
			NotificationCenter.Instance.RemoveListener<PlayerBuildingEntity>("MOVE_STARTED", this.BuildingMoveStartedHandler);
			NotificationCenter.Instance.RemoveListener("MOVE_COMPLETED", this.BuildingMoveCompletedHandler);
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.TrapManager.TRAP_REARMED", this.TrapRearmedHandler);

			GameObject.Destroy(this.gameObject);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
	}
}
