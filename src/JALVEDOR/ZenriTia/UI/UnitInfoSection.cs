/*
 * Builds the unit info dialog for one soldier type at a given level, optionally comparing it with
 * the next level for an upgrade. SetupDialog reads the soldier id, level and upgrade flag from the
 * parameters, and setData fills every panel in turn: star, stats, damage ratios, targeting, flavor
 * text, upgrade cost and title. It also subscribes to training center shared data, so each change
 * re-runs setData with the soldier's new level and may close the dialog. showAnimationDone and
 * needsToClose defer that close until the show animation has finished. OnDestroy removes the
 * subscription and releases the streamed pose texture.
 */
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.UI;

using System.Collections.Generic;
 
using UnityEngine;


namespace JALVEDOR.ZenriTia.UI
{
	public class UnitInfoSection : Subsection
	{
		private const string WINDOW_SCENE_NAME = "UnitInfo";
		
		private const string PARAM_SOLDIER_ID = "__soldier_id__";
		private const string PARAM_SOLDIER_LEVEL = "__soldier_level__";
		private const string PARAM_UPGRADE_FLAG = "__upgrade_flag__";
		
		private const string MELEE_ICON = "icon_stat_melee";
		private const string RANGED_ICON = "icon_stat_range";
		private const string MAGIC_ICON = "icon_stat_range";
		private const string DESTRUCTIVE_ICON = "icon_stat_melee";
		
		private const string LIGHT_ARMOR_ICON = "icon_stat_light_vest";
		private const string MEDIUM_ARMOR_ICON = "icon_stat_medium_vest";
		private const string HEAVY_ARMOR_ICON = "icon_stat_heavy_vest";
		
		public UITexture FullCharaterTexture;
		
		public UILabel StarLabel;
		public GameObject StarSprite;
		
		[SerializeField]
		private GameObject StarUIFXGlow;
		
		public UILabel AttackLabel;
		public UILabel HealthLabel;
		public UILabel CostLabel;
		
		public UILabel AttackTypeLabel;
		public UILabel ArmorTypeLabel;
		public UISprite AttackTypeSprite;
		public UISprite ArmorTypeSprite;
		
		public UILabel LightArmorDamageLabel;
		public UILabel MediumArmorDamageLabel;
		public UILabel HeavyArmorDamageLabel;
		public UILabel BuildingDamageLabel;
		public UILabel HeroDamageLabel;
		
		public UnitDamageInfo DamageInfo;
		
		public UILabel PriorityLabel;
		public UILabel TargetLabel;
		public UILabel SpaceLabel;
		public UILabel HireTimeLabel;
		public UILabel MoveSpeedLabel;
		
		public UILabel FlavorLabel;
		
		public GameObject UpgradeRoot;
		public UILabel UpgradeTimeLabel;
		public UILabel UpgradeCostLabel;
		
		private SoldierData soldierData;
		private SoldierLevelData levelData;
		private SoldierLevelData nextLevelData;
		
		DataContainer<TrainingCenterSharedData> trainingDataContainer;
		
		bool needsToClose;
		
		bool showAnimationDone;
		
		public override void SetupDialog(Dictionary<string, object> parameters, System.Action onSetupDone)
		{
			// The casts throw if any of the three keys is missing or holds another type;
			// OpenInfoWindow and OpenUpgradeWindow always supply all three.
			int soldierID = (int) parameters[PARAM_SOLDIER_ID];
			int level = (int) parameters[PARAM_SOLDIER_LEVEL];
			bool upgradeFlag = (bool) parameters[PARAM_UPGRADE_FLAG];
			
			setData(soldierID, level, upgradeFlag);
			
			// set texture
			TextureImageManager.Instance.SetSoldierPose(soldierID, level - 1, FullCharaterTexture);
			
			// The handler added here is removed in OnDestroy, so the container holds a reference
			// to this dialog only while the dialog exists.
			trainingDataContainer = DataCenter.Instance.GetData<TrainingCenterSharedData>("JALVEDOR.SharedData.TrainingCenterSharedData.Data");
			trainingDataContainer.OnDataChanged += TrainingDataChangeHandler;
			
			// The base call comes last, so every label is already filled when the base setup runs
			// and onSetupDone is passed on.
			base.SetupDialog(parameters, onSetupDone);
		}
		
		public override void BeginShowAnimation(System.Action onAnimationFinished)
		{
			base.BeginShowAnimation(onAnimationFinished);
		}
		
		/// <summary>
		/// pLevel is one-based, and 0 means the soldier is locked. For example, with 5 entries in
		/// LevelData, pLevel 3 and pIsUpgrading true give levelData = LevelData[2] and
		/// nextLevelData = LevelData[3]. pLevel 5 gives LevelData[4] and no next level. pLevel 0
		/// shows LevelData[0] with no next level.
		/// </summary>
		private void setData(int pSoldierID, int pLevel, bool pIsUpgrading)
		{
			soldierData = GameData.Instance.SoldierData.GetSoldierData(pSoldierID);

			if(pLevel <= 0)
			{
				levelData = soldierData.LevelData[0];
				nextLevelData = null;
			}
			else
			{
				if(pLevel >= soldierData.LevelData.Length)
				{
					levelData = soldierData.LevelData[pLevel-1];
					nextLevelData = null;
				}
				else 
				{
					if(pIsUpgrading)
					{
						levelData = soldierData.LevelData[pLevel - 1];
						nextLevelData = soldierData.LevelData[pLevel];
					}
					else
					{
						levelData = soldierData.LevelData[pLevel - 1];
						nextLevelData = null;
					}
				}
			}

			// Locked soldiers draw the full pose at 127/255 (about half) alpha; unlocked ones draw
			// it fully opaque.
			FullCharaterTexture.alpha = pLevel <= 0 ? (127f / 255f) : 1f;
			
			SetStar(pLevel);
			
			// Every later section reads the levelData and nextLevelData chosen above, so they must
			// be set before these calls.
			SetBasicInfo(soldierData, levelData, nextLevelData);
			
			SetDamageInfo(soldierData);
			
			SetAdditionalInfo(soldierData, levelData);
			
			SetFlavorComment(soldierData, levelData, nextLevelData, pLevel);
			
			SetUpgradeInfo(levelData, nextLevelData);
			
			SetTitle();
			
			// The star glow shows only when the level equals the number of level entries, that is,
			// at the top level.
			NGUITools.SetActive(StarUIFXGlow, pLevel == soldierData.LevelData.Length);
		}
		
		/// <summary>
		/// The stored level is zero-based, hence the + 1. canUpgrade reads nextLevelData before
		/// setData replaces it, so it tells whether the dialog was showing an upgrade comparison.
		/// The dialog closes when it was showing an upgrade and SoldierBeingUpgraded is now 0 or
		/// more.
		/// </summary>
		private void TrainingDataChangeHandler(TrainingCenterSharedData pData)
		{
			int soldierID = soldierData.Id;
			int level = pData.GetLevelForSoldier(soldierData.Id) + 1;
			bool canUpgrade = nextLevelData != null;
			bool isUpgrading = canUpgrade && pData.SoldierBeingUpgraded < 0;
						
			setData(soldierID, level, isUpgrading);
			
			if(canUpgrade && !isUpgrading)
			{
				if(showAnimationDone)
				{
					WindowManager.Instance.PopDialog();
				}
				else
				{
					// needsToClose lets ShowAnimationFinished pop the dialog if the change
					// arrives while the show animation is still running.
					needsToClose = true;
				}
			}
		}

		/// <summary>
		/// This also runs when a close was requested before the animation ended, so the pop happens
		/// only once the dialog is fully shown.
		/// </summary>
		protected override void ShowAnimationFinished()
		{
			showAnimationDone = true;
			if(needsToClose)
			{
				WindowManager.Instance.PopDialog();
				needsToClose = false;
			}
		}
		
		/// <summary>
		/// This opens the dialog with the upgrade flag false, so no next-level comparison or
		/// upgrade panel is shown.
		/// </summary>
		public static void OpenInfoWindow(int pSoldierID, int pLevel)
		{
			Dictionary<string, object> openParameters = new Dictionary<string, object>();
			
			openParameters[PARAM_SOLDIER_ID] = pSoldierID;
			openParameters[PARAM_SOLDIER_LEVEL] = pLevel;
			openParameters[PARAM_UPGRADE_FLAG] = false;
				
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), openParameters, null);
		}
		
		/// <summary>
		/// This is the same as OpenInfoWindow except for the upgrade flag. setData still drops the
		/// comparison when the level is 0 or already at the top.
		/// </summary>
		public static void OpenUpgradeWindow(int pSoldierID, int pLevel)
		{
			Dictionary<string, object> openParameters = new Dictionary<string, object>();
			
			openParameters[PARAM_SOLDIER_ID] = pSoldierID;
			openParameters[PARAM_SOLDIER_LEVEL] = pLevel;
			openParameters[PARAM_UPGRADE_FLAG] = true;
				
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), openParameters, null);
		}
		
		protected override void SetTitle()
		{
			TitleName = TextHelper.GetText(soldierData.NameId);
			
			base.SetTitle();
		}
		
		private void SetStar(int pLevel)
		{
			if(pLevel > 0)
			{
				StarLabel.text = pLevel.ToString();
				NGUITools.SetActive(StarSprite, true);
			}
			else 
			{
				StarLabel.text = string.Empty;
				NGUITools.SetActive(StarSprite, false);
			}
		}
		
		private void SetBasicInfo(SoldierData pData, SoldierLevelData pLevelData, SoldierLevelData pNextLevelData)
		{
			// The N0 format adds group separators and no decimals, e.g. 12345 becomes "12,345".
			AttackLabel.text = pLevelData.Attack.ToString("N0");
			HealthLabel.text = pLevelData.HP.ToString("N0");
			CostLabel.text = pLevelData.BuildCrystal.ToString("N0");
			
			if(pNextLevelData != null)
			{
				// The differences are taken as ints. For example, Attack 40 at this level and 52
				// at the next pass "12" to GetNextTextAdd along with the current text.
				AttackLabel.text = TextHelper.GetNextTextAdd(AttackLabel.text, ((int) pNextLevelData.Attack - (int) pLevelData.Attack).ToString("N0"));
				HealthLabel.text = TextHelper.GetNextTextAdd(HealthLabel.text, ((int) pNextLevelData.HP - (int) pLevelData.HP).ToString("N0"));
				CostLabel.text = TextHelper.GetNextTextAdd(CostLabel.text, ((int) pNextLevelData.BuildCrystal - (int) pLevelData.BuildCrystal).ToString("N0"));
			}
			
			// Attack Type
			switch((AttackType) pData.Attack_Type)
			{
				case AttackType.Melee:
					AttackTypeLabel.text = TextHelper.GetText(60101);
					AttackTypeSprite.spriteName = MELEE_ICON;
					break;
				
				case AttackType.Ranged:
					AttackTypeLabel.text = TextHelper.GetText(60102);
					AttackTypeSprite.spriteName = RANGED_ICON;
					break;
				
				case AttackType.Magic:
					AttackTypeLabel.text = TextHelper.GetText(60103);
					AttackTypeSprite.spriteName = MAGIC_ICON;
					break;
				
				case AttackType.Destructive:
					AttackTypeLabel.text = TextHelper.GetText(60104);
					AttackTypeSprite.spriteName = DESTRUCTIVE_ICON;
					break;
				
			}

			// Defense Type
			switch((DefenseType) pData.Defense_Type)
			{
				case DefenseType.Thin:
					ArmorTypeLabel.text = TextHelper.GetText(60106);
					ArmorTypeSprite.spriteName = LIGHT_ARMOR_ICON;
					break;
				
				case DefenseType.Medium:
					ArmorTypeLabel.text = TextHelper.GetText(60107);
					ArmorTypeSprite.spriteName = MEDIUM_ARMOR_ICON;
					break;
				
				case DefenseType.Heavy:
					ArmorTypeLabel.text = TextHelper.GetText(60108);
					ArmorTypeSprite.spriteName = HEAVY_ARMOR_ICON;
					break;
			}
		}
		
		private void SetDamageInfo(SoldierData pData)
		{
			// Categories 1 to 5 are, in order, light, medium and heavy armor, buildings and
			// heroes, matching the labels they fill.
			LightArmorDamageLabel.text = UIUtil.getAttackRatioString((int) pData.Attack_Type, 1);
			MediumArmorDamageLabel.text = UIUtil.getAttackRatioString((int) pData.Attack_Type, 2);
			HeavyArmorDamageLabel.text = UIUtil.getAttackRatioString((int) pData.Attack_Type, 3);
			BuildingDamageLabel.text = UIUtil.getAttackRatioString((int) pData.Attack_Type, 4);
			HeroDamageLabel.text = UIUtil.getAttackRatioString((int) pData.Attack_Type, 5);
			
			// Ratios become floored percentages, e.g. 1.255 becomes 125 and 0.5 becomes 50.
			DamageInfo.Set
			(
				Mathf.FloorToInt(GameData.Instance.AttackRatio.GetRatio((int) pData.Attack_Type, 1) * 100f),
				Mathf.FloorToInt(GameData.Instance.AttackRatio.GetRatio((int) pData.Attack_Type, 2) * 100f),
				Mathf.FloorToInt(GameData.Instance.AttackRatio.GetRatio((int) pData.Attack_Type, 3) * 100f),
				Mathf.FloorToInt(GameData.Instance.AttackRatio.GetRatio((int) pData.Attack_Type, 4) * 100f),
				Mathf.FloorToInt(GameData.Instance.AttackRatio.GetRatio((int) pData.Attack_Type, 5) * 100f)
			);
		}
		
		private void SetAdditionalInfo(SoldierData pData, SoldierLevelData pLevelData)
		{
			// Any value outside the listed cases falls back to the same text as Any.
			switch((AttackPriority) pData.Range_Target)
			{
				case AttackPriority.Any:
					PriorityLabel.text = TextHelper.GetText(60121);
					break;
				
				case AttackPriority.DefenceBuilding:
					PriorityLabel.text = TextHelper.GetText(60125);
					break;
				
				case AttackPriority.ResourceBuilding:
					PriorityLabel.text = TextHelper.GetText(60124);
					break;
				
				case AttackPriority.AirUnit:
					PriorityLabel.text = TextHelper.GetText(60128);
					break;
				
				default:
					PriorityLabel.text = TextHelper.GetText(60121);
					break;
			}

			// Unlike the priority switch, this one has no default, so an unknown target type keeps
			// the previous label text.
			switch((UnitType) pData.Attack_Target)
			{
				case UnitType.Ground:
					TargetLabel.text = TextHelper.GetText(60131);
					break;
				
				case UnitType.Air:
					TargetLabel.text = TextHelper.GetText(60132);
					break;
				
				case UnitType.Any:
					TargetLabel.text = TextHelper.GetText(60133);
					break;
			}
			
			SpaceLabel.text = pData.Space.ToString();
			HireTimeLabel.text = UIUtil.GetTimeString((int) pLevelData.BuildTime);
			MoveSpeedLabel.text = pData.Move_Speed.ToString("N0");
		}
		
		/// <summary>
		/// The flavor text is empty while an upgrade comparison is shown. A locked soldier (level
		/// 0) shows which soldier, at what level, unlocks it, using format text 1609. Otherwise it
		/// shows the current level's own text.
		/// </summary>
		private void SetFlavorComment(SoldierData pData, SoldierLevelData pLevelData, SoldierLevelData pNextLevelData, int pLevel)
		{
			if(pNextLevelData != null)
			{
				FlavorLabel.text = string.Empty;
			}
			else 
			{
				if(pLevel == 0)
				{
					SoldierData dependedData = GameData.Instance.SoldierData.GetSoldierData(pData.SoldierDependency.SoldierId);
					
					string n1 = GameData.Instance.Textdata.GetTextEntry(dependedData.NameId).Text;
					string n2 = pData.SoldierDependency.SoldierLevel.ToString();
					
					FlavorLabel.text = TextHelper.GetFormattedText(1609, n1, n2);
				}
				else 
				{
					FlavorLabel.text = GameData.Instance.Textdata.GetTextEntry(pLevelData.TextId).Text;
				}
			}
		}
		
		/// <summary>
		/// The time and cost come from the current level's entry, since that entry holds the price
		/// of moving to the next level.
		/// </summary>
		private void SetUpgradeInfo(SoldierLevelData pLevelData, SoldierLevelData pNextLevelData)
		{
			if(pNextLevelData != null)
			{
				NGUITools.SetActive(UpgradeRoot, true);
				
				UpgradeTimeLabel.text = UIUtil.GetTimeString((int) pLevelData.UpgradeTime);
				UpgradeCostLabel.text = pLevelData.UpgradeMoney.ToString("N0");
				
				if(UIUtil.getPlayerGold() < (int) pLevelData.UpgradeMoney)
				{
					// The NGUI color tag turns the cost reddish when the player's gold is below
					// the price.
					UpgradeCostLabel.text = string.Format("[{0}]{1}[-]", "FF6666", UpgradeCostLabel.text);
				}
			}
			else 
			{
				NGUITools.SetActive(UpgradeRoot, false);
			}
		}
		
		/// <summary>
		/// With enough gold, the upgrade request goes out as a notification. Otherwise the gem
		/// prompt is given the shortfall, e.g. a price of 1000 with 600 gold asks to cover 400.
		/// </summary>
		public void OnUpgradeUnitButtonPress()
		{
			if((int) levelData.UpgradeMoney <= UIUtil.getPlayerGold())
			{
				JALVEDOR.NC.NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.TrainingCenter.TRAINING_CENTER_UPGRADE_SOLDIER", soldierData.Id);
			}
			else 
			{
				CostPromptPopup.OpenUpgradeUnitWithGemsWindow(soldierData.Id, (int) levelData.UpgradeMoney - UIUtil.getPlayerGold());
			}
		}
		
		void OnDestroy()
		{
			trainingDataContainer.OnDataChanged -= TrainingDataChangeHandler;
			
			TextureImageManager.DisposeStreamedTexture(FullCharaterTexture);
		}
	}
}
