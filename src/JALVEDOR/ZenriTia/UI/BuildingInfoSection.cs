/*
 * Fills a dialog with one building's name, description, stat rows and stat icons. It shows either
 * the building's current level or, in upgrade mode, current-to-next comparisons. The static
 * openers push the dialog with a parameter dictionary, and SetupDialog reads it back and
 * dispatches on the building type to a per-type setter. Each setter builds parallel arrays of row
 * labels, row values and icon kinds, and SetBasicInfo writes them to the labels. In info mode some
 * types add live extras (completed soldiers, stored resources or tower garrison meters), which
 * subscribe to shared data containers and refill a placeholder in the value column on each change.
 * An upgrade-request notification closes the dialog stack, and OnDestroy removes the subscriptions
 * and the listener.
 */
namespace JALVEDOR.ZenriTia.UI
{
    using System.Collections.Generic;
    using JALVEDOR.UI;
    using NC = JALVEDOR.NC;
    using NCMBM = JALVEDOR.NC.Manager.BuildingManagerNotification;
    using JALVEDOR.ZenriTia.Data;
    using JALVEDOR.DC;
    using JALVEDOR.ZenriTia.SharedData;
    using System;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Dialog section whose public and serialized fields are wired in the scene; every stat row is
    /// written through three parallel pieces (name label line, value label line, icon at the same
    /// index), so setters must keep their arrays in the same order.
    /// </summary>
    public class BuildingInfoSection : Subsection
    {
        /// <summary>
        /// Icon kinds for stat rows; GetIconSpriteName maps each one to a sprite name, and setters
        /// pass one entry per row in row order.
        /// </summary>
        private enum StatSprite
        {
            CASH,
            JUICE,
            CAPACITY,
            DAMAGE,
            DEFENSE,
            HP,
            LEVEL,
            RANGE,
            UNLOCK,
            REVIVETIME
        }

        /// <summary>
        /// Scene loaded by both openers through WindowSceneLoader.
        /// </summary>
        private const string WINDOW_SCENE_NAME = "BuildingInfo";
        /// <summary>
        /// Parameter keys written by OpenWindowInfo and OpenWindowUpgrade and read back in
        /// SetupDialog; both sides must use the same keys or the lookups there throw
        /// KeyNotFoundException.
        /// </summary>
        private const string PARAM_BUILDING_ID = "__building_id__";
        private const string PARAM_BUILDING_LEVEL = "__building_level__";
        private const string PARAM_BUILDING_SEQUENCE_ID = "__building_sequence_id__";
        private const string PARAM_UPGRADE_FLAG = "__upgrade_flag__";
        /// <summary>
        /// Cell width for town hall building items; the army camp list uses the narrower width
        /// below, and each extra sets its own width because both share the one ItemRoot grid.
        /// </summary>
        private const int HALL_GRID_WIDTH = 300;
        private const int ARMYCAMP_GRID_WIDTH = 270;

        public BuildingUI3DPerspectiveItem BuildingUI3DItem;
        public UILabel CommentLabel;
        public UILabel AttributeNameLabel;
        public UILabel AttributeValueLabel;
        /// <summary>
        /// Icons matched to stat rows by index; SetAttributeIcons hides any icon past the number of
        /// rows.
        /// </summary>
        public UISprite[] AttributeIcons;
        public UIScrollView ItemDragPanel;
        public UIGrid ItemRoot;
        public BuildingLevelUpUI BuildingLevelUpDisplay;
        /// <summary>
        /// Shown or hidden as a whole by InitAdvancedTowerExtra, which decides from upgrade mode
        /// and upgrade conditions.
        /// </summary>
        [SerializeField] GameObject GarrisonMeterRoot;
        /// <summary>
        /// Meter i shows garrisoned experience for hero quality (HeroQuality)i.
        /// </summary>
        [SerializeField] GarrisonMeter[] GarrisonMeters;
        /// <summary>
        /// The perspective camera is given a depth one above this camera in SetupDialog so the 3D
        /// building model draws over the orthographic UI.
        /// </summary>
        [SerializeField] Camera OrthoCamera;
        [SerializeField] Camera PerspectiveCamera;

        /// <summary>
        /// Copied from the parameters in SetupDialog and read later by the extras and data
        /// handlers, which run after the setter that started them.
        /// </summary>
        private int mSequenceID;
        private int mBuildingID;
        /// <summary>
        /// Zero-based level index into the Levels arrays; the number shown to the player is one
        /// higher.
        /// </summary>
        private int mLevel;
        private bool mIsUpgrade;
        /// <summary>
        /// Value column as last built by SetBasicInfo, one row per line; a row with a live value
        /// carries a {0} placeholder, so this string is kept unformatted and formatted again on
        /// each data change.
        /// </summary>
        private string baseValuesString;
        /// <summary>
        /// Values for that placeholder; stays null unless an info-mode barrack, mine or storage
        /// setter creates a one-slot array, and while null the value column is shown exactly as
        /// built.
        /// </summary>
        private string[] dynamicValues;
        /// <summary>
        /// Set when an upgrade request arrives; ShowAnimationFinished then closes every dialog and
        /// clears it.
        /// </summary>
        private bool needsClose = false;

        #region TownHall
        public GameObject AvailableBuildingItemPrefab;
        #endregion

        #region ArmyCamp
        /// <summary>
        /// Kept only so OnDestroy can unsubscribe; assigned only by InitArmyCampExtra, so it stays
        /// null for other buildings and in upgrade mode.
        /// </summary>
        private DataContainer<ArmyCampSharedData> campDataContainer;
        public GameObject CompletedUnitItemPrefab;
        /// <summary>
        /// Pool of list items reused across camp data changes instead of rebuilding the grid each
        /// time.
        /// </summary>
        private List<CompletedUnitItem> completeUnitList = new List<CompletedUnitItem>();
        #endregion

        #region Resource Building (Mines and Storages)
        /// <summary>
        /// Kept only so OnDestroy can unsubscribe; assigned only when a mine or storage is shown in
        /// info mode.
        /// </summary>
        private DataContainer<ResourcesBuildingSharedData> resourceBuildingDataContainer;
        #endregion


        /// <summary>
        /// Reads the four parameters, shows or hides the level-up panel, fills the labels through
        /// the per-type setter, then sets the 3D model. Everything is filled before the base call,
        /// which is the only place onSetupDone is passed on.
        /// </summary>
        public override void SetupDialog(Dictionary<string, object> parameters, System.Action onSetupDone)
        {
            // These are unboxing casts, so the boxed values must be exactly int and bool as the
            // openers store them; a missing key throws KeyNotFoundException and any other type
            // throws InvalidCastException.
            mSequenceID = (int)parameters[PARAM_BUILDING_SEQUENCE_ID];
            mBuildingID = (int)parameters[PARAM_BUILDING_ID];
            mLevel = (int)parameters[PARAM_BUILDING_LEVEL];
            mIsUpgrade = (bool)parameters[PARAM_UPGRADE_FLAG];

            // Keeps the 3D building view drawn above the orthographic UI camera whatever depth
            // that camera has in the scene.
            PerspectiveCamera.depth = OrthoCamera.depth + 1;
            // Removed again in OnDestroy; while this dialog lives, any upgrade request closes it
            // through BuildConstructionHandler.
            NC.NotificationCenter.Instance.AddListener<NCMBM.BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_UPGRADE_BUILDING", BuildConstructionHandler);
            NGUITools.SetActive(BuildingLevelUpDisplay.gameObject, mIsUpgrade);

            // The integer type id is cast to the enum; ids with no case fall to default and leave
            // the title, comment and stat labels unset.
            switch ((BuildingDataBag.BuildingType)mBuildingID) //get building
            {
                case BuildingDataBag.BuildingType.TownHall:
                    this.SetTownHall(mLevel, mIsUpgrade);
                    break;

                case BuildingDataBag.BuildingType.HeroAltar:
                    this.SetHeroAltar(mLevel, mIsUpgrade);
                    break;

                case BuildingDataBag.BuildingType.Barrack:
                    this.SetBarrack(mLevel, mIsUpgrade);
                    break;

                case BuildingDataBag.BuildingType.GoldMine:
                    this.SetGoldMine(mLevel, mIsUpgrade);
                    break;

                case BuildingDataBag.BuildingType.ManaMine:
                    this.SetManaMine(mLevel, mIsUpgrade);
                    break;

                case BuildingDataBag.BuildingType.GoldVault:
                    this.SetGoldStorage(mLevel, mIsUpgrade);
                    break;

                case BuildingDataBag.BuildingType.ManaVault:
                    this.SetManaStorage(mLevel, mIsUpgrade);
                    break;

                case BuildingDataBag.BuildingType.WatchTower:
                    this.SetWatchTower(mLevel, mIsUpgrade);
                    break;

                // Only the three garrisonable tower types get the meter setup; WatchTower shares
                // SetTower but shows no meters.
                case BuildingDataBag.BuildingType.ArcherTower:
                    this.SetArcherTower(mLevel, mIsUpgrade);
                    InitAdvancedTowerExtra(mSequenceID, GarrisonSection.BuildingGarrisonType.ArrowTower);
                    break;

                case BuildingDataBag.BuildingType.MagicTower:
                    this.SetMagicTower(mLevel, mIsUpgrade);
                    InitAdvancedTowerExtra(mSequenceID, GarrisonSection.BuildingGarrisonType.MagicTower);
                    break;

                case BuildingDataBag.BuildingType.Arena:
                    this.SetArena(mLevel, mIsUpgrade);
                    break;

                case BuildingDataBag.BuildingType.RelicHall:
                    this.SetRelicHall(mLevel, mIsUpgrade);
                    break;

                case BuildingDataBag.BuildingType.Wall:
                    this.SetWall(mLevel, mIsUpgrade);
                    break;

                case BuildingDataBag.BuildingType.HeroBase:
                    this.SetHeroBase(mLevel, mIsUpgrade);
                    break;

                case BuildingDataBag.BuildingType.TrainingCenter:
                    this.SetTrainingCenter(mLevel, mIsUpgrade);
                    break;

                case BuildingDataBag.BuildingType.CannonTower:
                    this.SetCannonTower(mLevel, mIsUpgrade);
                    InitAdvancedTowerExtra(mSequenceID, GarrisonSection.BuildingGarrisonType.CannonTower);
                    break;

                case BuildingDataBag.BuildingType.GuildHall:
                    this.SetGuildHall(mLevel, mIsUpgrade);
                    break;

                case BuildingDataBag.BuildingType.HereBeGangsters:
                    this.SetHereBeGangsters(mLevel, mIsUpgrade);
                    break;

                default:
                    break;
            }

            // Runs for every building type, including ids that matched no case above.
            this.BuildingUI3DItem.SetBuilding(mBuildingID, mLevel);
            // The level-up panel is only active in upgrade mode, so its data is filled only then.
            if (mIsUpgrade)
            {
                BuildingLevelUpDisplay.SetData(mSequenceID, mBuildingID, mLevel);
            }

            // Hidden until ShowAnimationFinished turns it back on.
            NGUITools.SetActive(ItemDragPanel.gameObject, false);
            base.SetupDialog(parameters, onSetupDone);
        }


        /// <summary>
        /// Pops this dialog at once and sets needsClose, so the next ShowAnimationFinished also
        /// pops every remaining dialog.
        /// </summary>
        private void BuildConstructionHandler(NCMBM.BuildingInfo pInfo)
        {
            WindowManager.Instance.PopDialog();
            needsClose = true;
        }


#region classmethod

        /// <summary>
        /// Opens the dialog in info mode: current stats only, plus any live extras for the building
        /// type.
        /// </summary>
        public static void OpenWindowInfo(int pSequenceID, int pBuildingTypeID, int pBuildingLevel)
        {
            Dictionary<string, object> buildingInfo = new Dictionary<string, object>();
            buildingInfo[PARAM_BUILDING_ID] = pBuildingTypeID;
            buildingInfo[PARAM_BUILDING_LEVEL] = pBuildingLevel;
            buildingInfo[PARAM_BUILDING_SEQUENCE_ID] = pSequenceID;
            buildingInfo[PARAM_UPGRADE_FLAG] = false;
            // Using layoutLoader loader : layout path relative to the resources folder
            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), buildingInfo, null);
        }

        /// <summary>
        /// Opens the dialog in upgrade mode: rows show current-to-next values and the level-up
        /// panel is active; the caller must pass a level that has a following entry in that
        /// building's Levels data.
        /// </summary>
        public static void OpenWindowUpgrade(int pSequenceID, int pBuildingTypeID, int pBuildingLevel)
        {
            Dictionary<string, object> buildingInfo = new Dictionary<string, object>();
            buildingInfo[PARAM_BUILDING_ID] = pBuildingTypeID;
            buildingInfo[PARAM_BUILDING_LEVEL] = pBuildingLevel;
            buildingInfo[PARAM_BUILDING_SEQUENCE_ID] = pSequenceID;
            buildingInfo[PARAM_UPGRADE_FLAG] = true;
            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), buildingInfo, null);
        }
#endregion

#region animation
        /// <summary>
        /// Turns the item list back on once the dialog has finished appearing.
        /// </summary>
        protected override void ShowAnimationFinished()
        {
            NGUITools.SetActive(ItemDragPanel.gameObject, true);

            // close window after showing anim because opening anim may cause a delay
            if (needsClose)
            {
                WindowManager.Instance.PopAllDialogs();
                needsClose = false;
            }
        }

        /// <summary>
        /// Hides the item list again once the dialog has finished disappearing.
        /// </summary>
        protected override void HideAnimationFinished()
        {
            NGUITools.SetActive(ItemDragPanel.gameObject, false);
        }
#endregion

#region townhall
        /// <summary>
        /// Town hall rows are level and HP. With pLevel 0 the level row reads 1, and in upgrade
        /// mode it becomes an arrow text from 1 to 2 (pLevel + 2); HP reads the next entry,
        /// Levels[pLevel + 1].
        /// </summary>
        private void SetTownHall(int pLevel, bool pIsUpgrade)
        {
            BuildingData<TownHallBuildingLevelData> data = GameData.Instance.BuildingData.GetTownHallData();

            string levelText = (pLevel + 1).ToString();
            string hpText = data.Levels[pLevel].Defense.HP.ToString();
            if (pIsUpgrade)
            {
                levelText = TextHelper.GetNextTextArrow(levelText, pLevel + 2);
                hpText = TextHelper.GetNextTextArrow(hpText, data.Levels[pLevel + 1].Defense.HP);
            }

            string[] attributes = new string[] { TextHelper.GetText((int)TextId.LabelLevel), TextHelper.GetText((int)TextId.LabelHP) };
            string[] values = new string[] { levelText, hpText };
            StatSprite[] attributeSprites = new StatSprite[] { StatSprite.LEVEL, StatSprite.HP };
            SetBasicInfo(GetComment((int)data.NameId), GetComment((int)data.TextId), attributes, values, attributeSprites);

            // The list of buildings this town hall level allows is shown only in info mode.
            if (!pIsUpgrade)
            {
                InitTownHallExtra(pLevel);
            }
        }

        /// <summary>
        /// Rebuilds the ItemRoot grid with one item per building quantity entry of the current
        /// level, destroying any existing children first.
        /// </summary>
        private void InitTownHallExtra(int pLevel)
        {
            ClearTransform(ItemRoot.transform);

            BuildingData<TownHallBuildingLevelData> data = GameData.Instance.BuildingData.GetTownHallData();

            // Reads mLevel, which SetupDialog set to the same value passed as pLevel.
            TownHallBuildingLevelData townhallLevelData = data.Levels[mLevel];
            foreach (BuildingQuantity buildingsQty in townhallLevelData.BuildingQty)
            {
                AvailableBuildingItem buildingItem = NGUITools.AddChild(ItemRoot.gameObject, AvailableBuildingItemPrefab).GetComponent<AvailableBuildingItem>();
                buildingItem.SetData(buildingsQty.BuildingId, buildingsQty.Amount);
            }

            // Width must be set before Reposition, which lays the items out using it.
            ItemRoot.cellWidth = HALL_GRID_WIDTH;
            ItemRoot.Reposition();
        }
#endregion

#region herotemple
        /// <summary>
        /// Hero altar rows are level, HP and revive gain; the revive text comes from a localized
        /// format string that takes the resurrection value.
        /// </summary>
        private void SetHeroAltar(int pLevel, bool pIsUpgrade)
        {
            BuildingData<HeroAltarBuildingLevelData> data = GameData.Instance.BuildingData.GetHeroAltarData();

            string levelText = (pLevel + 1).ToString();
            string hpText = data.Levels[pLevel].Defense.HP.ToString();
            // Format string holding a {0} slot for the resurrection value; in upgrade mode it is
            // formatted once per level and the two results are joined with an arrow.
            string statPrefix = TextHelper.GetText((int)TextId.LabelReviveHPGainWithValue);
            string reviveText = string.Format(statPrefix, data.Levels[pLevel].Resurrection.ToString());
            if (pIsUpgrade)
            {
                levelText = TextHelper.GetNextTextArrow(levelText, pLevel + 2);
                hpText = TextHelper.GetNextTextArrow(hpText, data.Levels[pLevel + 1].Defense.HP);
                string nextText = string.Format(statPrefix, data.Levels[pLevel + 1].Resurrection.ToString());
                reviveText = TextHelper.GetNextTextArrow(reviveText, nextText);
            }

            string[] attributes = new string[] { TextHelper.GetText((int)TextId.LabelLevel), TextHelper.GetText((int)TextId.LabelHP), TextHelper.GetText((int)TextId.LabelRevivalHPGain) };
            string[] values = new string[] { levelText, hpText, reviveText };
            StatSprite[] attributeSprites = new StatSprite[] { StatSprite.LEVEL, StatSprite.HP, StatSprite.REVIVETIME };
            SetBasicInfo(GetComment((int)data.NameId), GetComment((int)data.TextId), attributes, values, attributeSprites);
        }
#endregion

#region HeroBase
        /// <summary>
        /// Hero base rows are level, HP, range and defense bonus; the defense text is the localized
        /// format string with the hero bonus value inserted.
        /// </summary>
        private void SetHeroBase(int pLevel, bool pIsUpgrade)
        {
            BuildingData<HeroBaseBuildingLevelData> data = GameData.Instance.BuildingData.GetHeroBaseData();

            string levelText = (pLevel + 1).ToString();
            string hpText = data.Levels[pLevel].Defense.HP.ToString();
            string statText = TextHelper.GetText((int)TextId.LabelDefenseAdd);
            string addDefText = string.Format(statText, data.Levels[pLevel].HeroAddin.ToString());
            string rangeText = data.Levels[pLevel].Defense.Range.ToString();

            if (pIsUpgrade)
            {
                levelText = TextHelper.GetNextTextArrow(levelText, pLevel + 2);
                hpText = TextHelper.GetNextTextArrow(hpText, data.Levels[pLevel + 1].Defense.HP);
                string nextText = string.Format(statText, data.Levels[pLevel + 1].HeroAddin.ToString());
                addDefText = TextHelper.GetNextTextArrow(addDefText, nextText);
                rangeText = TextHelper.GetNextTextArrow(rangeText, data.Levels[pLevel + 1].Defense.Range.ToString());
            }

            string[] attributes = new string[] { TextHelper.GetText((int)TextId.LabelLevel), TextHelper.GetText((int)TextId.LabelHP), TextHelper.GetText((int)TextId.LabelRange), TextHelper.GetText((int)TextId.LabelDefense) };
            // Values are listed in the same order as the row names and icons above: level, HP,
            // range, defense.
            string[] values = new string[] { levelText, hpText, rangeText, addDefText };
            StatSprite[] attributeSprites = new StatSprite[] { StatSprite.LEVEL, StatSprite.HP, StatSprite.RANGE, StatSprite.DEFENSE };
            SetBasicInfo(GetComment((int)data.NameId), GetComment((int)data.TextId), attributes, values, attributeSprites);
        }
#endregion

#region Barrack
        /// <summary>
        /// Barrack rows are level, HP, capacity and range. In info mode the capacity row gets a
        /// live placeholder filled with the space used by completed soldiers.
        /// </summary>
        private void SetBarrack(int pLevel, bool pIsUpgrade)
        {
            BuildingData<BarrackBuildingLevelData> data = GameData.Instance.BuildingData.GetBarrackData();

            string levelText = (pLevel + 1).ToString();
            string hpText = data.Levels[pLevel].Defense.HP.ToString();
            string capText = data.Levels[pLevel].SoldiersTotalNumber.ToString();
            string rangeText = data.Levels[pLevel].Defense.Range.ToString();

            if (pIsUpgrade)
            {
                levelText = TextHelper.GetNextTextArrow(levelText, pLevel + 2);
                hpText = TextHelper.GetNextTextArrow(hpText, data.Levels[pLevel + 1].Defense.HP);
                capText = TextHelper.GetNextTextArrow(capText, data.Levels[pLevel + 1].SoldiersTotalNumber);
                rangeText = TextHelper.GetNextTextArrow(rangeText, data.Levels[pLevel + 1].Defense.Range);
            }
            else
            {
                // Passes the literal {0} so the value column later goes through string.Format with
                // dynamicValues[0] as the live number.
                capText = TextHelper.GetDividedText("{0}", capText);
                // Starts the live value at 0 until InitArmyCampExtra computes the real total;
                // SetBasicInfo formats with this array right away.
                dynamicValues = new string[1] { "0" };
            }

            string[] attributes = new string[] { TextHelper.GetText((int)TextId.LabelLevel), TextHelper.GetText((int)TextId.LabelHP), TextHelper.GetText((int)TextId.LabelCapacity), TextHelper.GetText((int)TextId.LabelRange) };
            string[] values = new string[] { levelText, hpText, capText, rangeText };
            StatSprite[] attributeSprites = new StatSprite[] { StatSprite.LEVEL, StatSprite.HP, StatSprite.CAPACITY, StatSprite.RANGE };
            SetBasicInfo(GetComment((int)data.NameId), GetComment((int)data.TextId), attributes, values, attributeSprites);

            // The soldier list and live capacity value are set up only in info mode; in upgrade
            // mode dynamicValues is left null.
            if (!pIsUpgrade)
            {
                InitArmyCampExtra();
            }
        }
#endregion

#region StorageBuilding
        /// <summary>
        /// Gold and mana mines share SetMine and differ only in their data and resource icon.
        /// </summary>
        private void SetGoldMine(int pLevel, bool pIsUpgrade)
        {
            SetMine(pLevel, pIsUpgrade, StatSprite.CASH, GameData.Instance.BuildingData.GetGoldMineData());
        }

        private void SetManaMine(int pLevel, bool pIsUpgrade)
        {
            SetMine(pLevel, pIsUpgrade, StatSprite.JUICE, GameData.Instance.BuildingData.GetManalMineData());
        }

        /// <summary>
        /// Mine rows are level, HP, storage and production. In info mode the storage row carries a
        /// {0} placeholder that the shared resource data fills with this building's stored amount.
        /// </summary>
        private void SetMine(int pLevel, bool pIsUpgrade, StatSprite pResourceSprite, BuildingData<MineBuildingLevelData> pData)
        {
            BuildingData<MineBuildingLevelData> data = pData;

            string levelText = (pLevel + 1).ToString();
            string hpText = data.Levels[pLevel].Defense.HP.ToString();
            string storageText = data.Levels[pLevel].StorageAmount.ToString();
            string resourceText = data.Levels[pLevel].Productivity.ToString();

            if (pIsUpgrade)
            {
                levelText = TextHelper.GetNextTextArrow(levelText, pLevel + 2);
                hpText = TextHelper.GetNextTextArrow(hpText, data.Levels[pLevel + 1].Defense.HP);
                storageText = TextHelper.GetNextTextArrow(storageText, data.Levels[pLevel + 1].StorageAmount);
                resourceText = TextHelper.GetNextTextArrow(resourceText, data.Levels[pLevel + 1].Productivity);
            }
            else
            {
                // Same placeholder scheme as the barrack capacity row, starting at 0 until the
                // resource data is read.
                storageText = TextHelper.GetDividedText("{0}", storageText);
                dynamicValues = new string[1] { "0" };
            }

            string[] attributes = new string[] { TextHelper.GetText((int)TextId.LabelLevel), TextHelper.GetText((int)TextId.LabelHP), TextHelper.GetText((int)TextId.LabelStorage), TextHelper.GetText((int)TextId.LabelProduction) };
            string[] values = new string[] { levelText, hpText, storageText, resourceText };
            // The resource icon (cash or juice) marks both the storage row and the production row.
            StatSprite[] attributeSprites = new StatSprite[] { StatSprite.LEVEL, StatSprite.HP, pResourceSprite, pResourceSprite };
            SetBasicInfo(GetComment((int)data.NameId), GetComment((int)data.TextId), attributes, values, attributeSprites);

            if (!pIsUpgrade)
            {
                InitResourceBuildingExtra();
            }
        }

        /// <summary>
        /// Gold and mana storages share SetResourceStorage and differ only in their data and
        /// resource icon.
        /// </summary>
        private void SetGoldStorage(int pLevel, bool pIsUpgrade)
        {
            SetResourceStorage(pLevel, pIsUpgrade, StatSprite.CASH, GameData.Instance.BuildingData.GetGoldStorageData());
        }

        private void SetManaStorage(int pLevel, bool pIsUpgrade)
        {
            SetResourceStorage(pLevel, pIsUpgrade, StatSprite.JUICE, GameData.Instance.BuildingData.GetManaStorageData());
        }

        /// <summary>
        /// Storage rows are level, HP and storage, with the same live stored-amount placeholder in
        /// info mode as the mines.
        /// </summary>
        private void SetResourceStorage(int pLevel, bool pIsUpgrade, StatSprite pResourceSprite, BuildingData<StorageBuildingLevelData> pData)
        {
            BuildingData<StorageBuildingLevelData> data = pData;

            string levelText = (pLevel + 1).ToString();
            string hpText = data.Levels[pLevel].Defense.HP.ToString();
            string storageText = data.Levels[pLevel].StorageAmount.ToString();

            if (pIsUpgrade)
            {
                levelText = TextHelper.GetNextTextArrow(levelText, pLevel + 2);
                hpText = TextHelper.GetNextTextArrow(hpText, data.Levels[pLevel + 1].Defense.HP);
                storageText = TextHelper.GetNextTextArrow(storageText, data.Levels[pLevel + 1].StorageAmount);
            }
            else
            {
                storageText = TextHelper.GetDividedText("{0}", storageText);
                dynamicValues = new string[1] { "0" };
            }

            string[] attributes = new string[] { TextHelper.GetText((int)TextId.LabelLevel), TextHelper.GetText((int)TextId.LabelHP), TextHelper.GetText((int)TextId.LabelStorage) };
            string[] values = new string[] { levelText, hpText, storageText };
            StatSprite[] attributeSprites = new StatSprite[] { StatSprite.LEVEL, StatSprite.HP, pResourceSprite };
            SetBasicInfo(GetComment((int)data.NameId), GetComment((int)data.TextId), attributes, values, attributeSprites);

            if (!pIsUpgrade)
            {
                InitResourceBuildingExtra();
            }
        }
#endregion

#region TowerBuilding
        /// <summary>
        /// All four tower types share SetTower; only the garrisonable three get garrison bonuses
        /// added in info mode.
        /// </summary>
        private void SetWatchTower(int pLevel, bool pIsUpgrade)
        {
            this.SetTower(pLevel, pIsUpgrade, GameData.Instance.BuildingData.GetWatchTowerData());
        }

        private void SetArcherTower(int pLevel, bool pIsUpgrade)
        {
            this.SetTower(pLevel, pIsUpgrade, GameData.Instance.BuildingData.GetArcherTowerData());
        }

        private void SetMagicTower(int pLevel, bool pIsUpgrade)
        {
            this.SetTower(pLevel, pIsUpgrade, GameData.Instance.BuildingData.GetMagicTowerData());
        }

        private void SetCannonTower(int pLevel, bool pIsUpgrade)
        {
            this.SetTower(pLevel, pIsUpgrade, GameData.Instance.BuildingData.GetCannonTowerData());
        }

        /// <summary>
        /// Tower rows are level, HP, damage and range. Upgrade mode shows arrow comparisons; info
        /// mode for archer, cannon and magic towers appends the bonuses from garrisoned heroes to
        /// HP, damage and range.
        /// </summary>
        private void SetTower(int pLevel, bool pIsUpgrade, BuildingData<TowerBuildingLevelData> pData)
        {
            BuildingData<TowerBuildingLevelData> data = pData;

            string levelText = (pLevel + 1).ToString();
            string hpText = data.Levels[pLevel].Defense.HP.ToString();
            string damageText = data.Levels[pLevel].DefenseAttack.ToString();
            string rangeText = data.Levels[pLevel].Defense.Range.ToString();

            if (pIsUpgrade)
            {
                levelText = TextHelper.GetNextTextArrow(levelText, pLevel + 2);
                hpText = TextHelper.GetNextTextArrow(hpText, data.Levels[pLevel + 1].Defense.HP);
                damageText = TextHelper.GetNextTextArrow(damageText, data.Levels[pLevel + 1].DefenseAttack);
                rangeText = TextHelper.GetNextTextArrow(rangeText, data.Levels[pLevel + 1].Defense.Range);
            }
            else if (mBuildingID == (int)BuildingDataBag.BuildingType.ArcherTower || //archer
                     mBuildingID == (int)BuildingDataBag.BuildingType.CannonTower || //cannon
                     mBuildingID == (int)BuildingDataBag.BuildingType.MagicTower)  //magic
            {
                // Float scales use 1 as the neutral base and the range bonus uses 0, so a tower
                // with no garrison returns exactly those values and shows no bonus.
                float hpScale = GetGarrisonAttribute(mSequenceID, mBuildingID, BuildingBindHeroLevelData.FloatAttribute.HpScale, 1f);
                float damageScale = GetGarrisonAttribute(mSequenceID, mBuildingID, BuildingBindHeroLevelData.FloatAttribute.DamageScale, 1f);
                float heroDamageScale = GetGarrisonAttribute(mSequenceID, mBuildingID, BuildingBindHeroLevelData.FloatAttribute.HeroDamageScale, 1f);
                int extraAttackRange = GetGarrisonAttribute(mSequenceID, mBuildingID, BuildingBindHeroLevelData.IntAttribute.ExtraAttackRange, 0);

                // Converts a scale into a whole percent above 1: a scale of 1.15 gives
                // RoundToInt(0.15 * 100) = 15, shown as an added 15 percent; a scale of 1.0 gives
                // 0.
                int hpScalePercent = Mathf.RoundToInt((hpScale - 1f) * 100f);
                int damageScalePercent = Mathf.RoundToInt((damageScale - 1f) * 100f);
                int heroDamageScalePercent = Mathf.RoundToInt((heroDamageScale - 1f) * 100f);

                // Only positive bonuses are appended; zero or a scale below 1 leaves the row
                // unchanged.
                if (hpScalePercent > 0)
                {
                    hpText = TextHelper.GetNextTextAdd(hpText, TextHelper.AddPercentSign(hpScalePercent));
                }

                if (damageScalePercent > 0)
                {
                    damageText = TextHelper.GetNextTextAdd(damageText, TextHelper.AddPercentSign(damageScalePercent));
                }

                // Hero damage bonus is appended to the same damage row, after any tower damage
                // bonus, with a localized label after the percent.
                if (heroDamageScalePercent > 0)
                {
                    damageText = TextHelper.GetNextTextAdd(damageText,
                        TextHelper.AddPercentSign(heroDamageScalePercent) + " " + TextHelper.GetText((int)TextId.LableHeroesAttack));
                }

                // Range bonus is a plain added number, not a percent.
                if (extraAttackRange > 0)
                    rangeText = TextHelper.GetNextTextAdd(rangeText, extraAttackRange);
            }


            string[] attributes = new string[] { TextHelper.GetText((int)TextId.LabelLevel), TextHelper.GetText((int)TextId.LabelHP), TextHelper.GetText((int)TextId.LabelDamage), TextHelper.GetText((int)TextId.LabelRange) };
            string[] values = new string[] { levelText, hpText, damageText, rangeText };
            StatSprite[] attributeSprites = new StatSprite[] { StatSprite.LEVEL, StatSprite.HP, StatSprite.DAMAGE, StatSprite.RANGE };
            SetBasicInfo(GetComment((int)data.NameId), GetComment((int)data.TextId), attributes, values, attributeSprites);
        }
#endregion

#region ArenaBulding
        /// <summary>
        /// Arena shows only level and HP through the shared general setter.
        /// </summary>
        private void SetArena(int pLevel, bool pIsUpgrade)
        {
            this.SetGeneralBuilding(pLevel, pIsUpgrade, GameData.Instance.BuildingData.GetArenaData());
        }
#endregion

#region MagicStoreBuilding
        /// <summary>
        /// Relic hall shows only level and HP, read from its own data type.
        /// </summary>
        private void SetRelicHall(int pLevel, bool pIsUpgrade)
        {
            BuildingData<MagicStoreBuildingLevelData> data = GameData.Instance.BuildingData.GetRelicHallhData();

            string levelText = (pLevel + 1).ToString();
            string hpText = data.Levels[pLevel].Defense.HP.ToString();

            if (pIsUpgrade)
            {
                levelText = TextHelper.GetNextTextArrow(levelText, pLevel + 2);
                hpText = TextHelper.GetNextTextArrow(hpText, data.Levels[pLevel + 1].Defense.HP);
            }

            string[] attributes = new string[] { TextHelper.GetText((int)TextId.LabelLevel), TextHelper.GetText((int)TextId.LabelHP) };
            string[] values = new string[] { levelText, hpText };
            StatSprite[] attributeSprites = new StatSprite[] { StatSprite.LEVEL, StatSprite.HP };
            SetBasicInfo(GetComment((int)data.NameId), GetComment((int)data.TextId), attributes, values, attributeSprites);
        }
#endregion

#region WallWarehouseBuilding
        /// <summary>
        /// Wall shows only level and HP through the shared general setter.
        /// </summary>
        private void SetWall(int pLevel, bool pIsUpgrade)
        {
            this.SetGeneralBuilding(pLevel, pIsUpgrade, GameData.Instance.BuildingData.GetWallData());
        }
#endregion

#region TrainingCenterBuilding
        /// <summary>
        /// Training center shows only level and HP through the shared general setter.
        /// </summary>
        private void SetTrainingCenter(int pLevel, bool pIsUpgrade)
        {
            this.SetGeneralBuilding(pLevel, pIsUpgrade, GameData.Instance.BuildingData.GetTrainingCenterData());
        }
#endregion

#region GuildHallBuilding
        /// <summary>
        /// Guild hall rows are level, HP and guild capacity; unlike the barrack, capacity has no
        /// live placeholder.
        /// </summary>
        private void SetGuildHall(int pLevel, bool pIsUpgrade)
        {
            BuildingData<GuildHallBuildingLevelData> data = GameData.Instance.BuildingData.GetGuildData();
            string levelText = (pLevel + 1).ToString();
            string hpText = data.Levels[pLevel].Defense.HP.ToString();
            string capText = data.Levels[pLevel].SoldiersTotalNumber.ToString();

            if (pIsUpgrade)
            {
                levelText = TextHelper.GetNextTextArrow(levelText, pLevel + 2);
                hpText = TextHelper.GetNextTextArrow(hpText, data.Levels[pLevel + 1].Defense.HP);
                capText = TextHelper.GetNextTextArrow(capText, data.Levels[pLevel + 1].SoldiersTotalNumber);
            }

            string[] attributes = new string[] { TextHelper.GetText((int)TextId.LabelLevel), TextHelper.GetText((int)TextId.LabelHP), TextHelper.GetText((int)TextId.LabelGuildCapacity) };
            string[] values = new string[] { levelText, hpText, capText };
            StatSprite[] attributeSprites = new StatSprite[] { StatSprite.LEVEL, StatSprite.HP, StatSprite.CAPACITY };
            SetBasicInfo(GetComment((int)data.NameId), GetComment((int)data.TextId), attributes, values, attributeSprites);
        }

        /// <summary>
        /// Shows only level and HP through the shared general setter.
        /// </summary>
        private void SetHereBeGangsters(int pLevel, bool pIsUpgrade)
        {
            this.SetGeneralBuilding(pLevel, pIsUpgrade, GameData.Instance.BuildingData.GetHereBeGangstersData());
        }
#endregion

#region generalbuilding
        /// <summary>
        /// Level and HP rows for any building whose level data is DefendableBuildingLevelData; in
        /// upgrade mode HP reads Levels[pLevel + 1].
        /// </summary>
        private void SetGeneralBuilding(int pLevel, bool pIsUpgrade, BuildingData<DefendableBuildingLevelData> pData)
        {
            BuildingData<DefendableBuildingLevelData> data = pData;

            string levelText = (pLevel + 1).ToString();
            string hpText = data.Levels[pLevel].Defense.HP.ToString();

            if (pIsUpgrade)
            {
                levelText = TextHelper.GetNextTextArrow(levelText, pLevel + 2);
                hpText = TextHelper.GetNextTextArrow(hpText, data.Levels[pLevel + 1].Defense.HP);
            }

            string[] attributes = new string[] { TextHelper.GetText((int)TextId.LabelLevel), TextHelper.GetText((int)TextId.LabelHP) };
            string[] values = new string[] { levelText, hpText };
            StatSprite[] attributeSprites = new StatSprite[] { StatSprite.LEVEL, StatSprite.HP };
            SetBasicInfo(GetComment((int)data.NameId), GetComment((int)data.TextId), attributes, values, attributeSprites);
        }
#endregion

#region extra

        /// <summary>
        /// Gets the completed-soldier data for this building by its sequence id, subscribes for
        /// changes, then calls the handler once so the list and live capacity are filled without
        /// waiting for a change.
        /// </summary>
        private void InitArmyCampExtra()
        {
            this.campDataContainer = DataCenter.Instance.GetData<ArmyCampSharedData>(ArmyCampSharedData.GetCompletedSoldierSharedDataId(mSequenceID));
            this.campDataContainer.OnDataChanged += this.CampDataChangeHandler;

            this.CampDataChangeHandler(this.campDataContainer.Data);
        }

        /// <summary>
        /// Brings the pooled item list to the current completed-soldier count, fills each item,
        /// then writes the total space used into the capacity placeholder and re-formats the value
        /// column.
        /// </summary>
        private void CampDataChangeHandler(ArmyCampSharedData pCampData)
        {
            ICollection<ArmyCampSharedData.SoldierCompleted> completedSoldiers = pCampData.GetCompletedSoldiers();

            // Shrinks the pool to the entry count before the loop, so items beyond it are dropped
            // and the loop below fills or creates the rest by index.
            UIUtil.TrimList(this.completeUnitList, completedSoldiers.Count);

            int i = 0;
            int totalAmountOfCompletedUnits = 0;
            // Training levels are read from shared data so each item can show the trained level of
            // its soldier type.
            TrainingCenterSharedData trainingSharedData =
                DataCenter.Instance.GetData<TrainingCenterSharedData>("JALVEDOR.SharedData.TrainingCenterSharedData.Data").Data;

            foreach (ArmyCampSharedData.SoldierCompleted completed in completedSoldiers)
            {
                SoldierData soldierData = GameData.Instance.SoldierData.GetSoldierData(completed.SoldierId);
                // Space used, not the soldier count: 3 soldiers of space 2 plus 4 of space 1 total
                // 3*2 + 4*1 = 10.
                totalAmountOfCompletedUnits += (int)soldierData.Space * completed.Quantity;

                // Returns the pooled item at index i, or adds one under ItemRoot from the prefab
                // when the pool is shorter.
                CompletedUnitItem item = JALVEDOR.UI.UIUtil.GetItem<CompletedUnitItem>(this.completeUnitList, i, this.ItemRoot.gameObject, this.CompletedUnitItemPrefab);
                item.SetData(soldierData, trainingSharedData.GetLevelForSoldier(completed.SoldierId), completed.Quantity, mSequenceID);
                i++;
            }

            // Width is set before Reposition so the camp items are laid out at their narrower
            // spacing.
            ItemRoot.cellWidth = ARMYCAMP_GRID_WIDTH;
            ItemRoot.Reposition();
            // dynamicValues was created by SetBarrack in info mode before this handler first runs,
            // so slot 0 exists here.
            dynamicValues[0] = totalAmountOfCompletedUnits.ToString();
            this.FormatToAttributeValueLabel(baseValuesString, dynamicValues);
        }

        /// <summary>
        /// Subscribes to the shared resource data and calls the handler once so the stored amount
        /// shows at once.
        /// </summary>
        private void InitResourceBuildingExtra()
        {
            this.resourceBuildingDataContainer =
                JALVEDOR.DC.DataCenter.Instance.GetData<ResourcesBuildingSharedData>("JALVEDOR.SharedData.ResourcesBuildingSharedData.Data");
            this.resourceBuildingDataContainer.OnDataChanged += this.ResourceBuildingDataChangeHandler;

            this.ResourceBuildingDataChangeHandler(this.resourceBuildingDataContainer.Data);
        }

        /// <summary>
        /// Puts this building's stored amount, looked up by sequence id, into the storage
        /// placeholder and re-formats the value column.
        /// </summary>
        private void ResourceBuildingDataChangeHandler(ResourcesBuildingSharedData pData)
        {
            dynamicValues[0] = pData.GetBuildingStoredAmount(mSequenceID).ToString();
            this.FormatToAttributeValueLabel(baseValuesString, dynamicValues);

        }

        /// <summary>
        /// Fills one meter per entry of GarrisonMeters with the tower icon type and the experience
        /// garrisoned at that hero quality, then decides whether the meters are shown.
        /// </summary>
        private void InitAdvancedTowerExtra(int pIndexID, GarrisonSection.BuildingGarrisonType pType)
        {
            BuildingBindHeroesData data = DataCenter.Instance.GetData<BuildingBindHeroesData>("JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Player.BUILDING_BIND_HERO").Data;
            GarrisonInfo garInfo = data.GetGarrisonInfoById(pIndexID);

            for (int i = 0; i < GarrisonMeters.Length; i++)
            {
                // No garrison record for this building means every meter shows 0.
                int exp = (garInfo == null ? 0 : garInfo.GetGarrisonedExperience((HeroQuality)i));

                GarrisonMeters[i].SetIcon(pType);
                GarrisonMeters[i].SetValue(exp);
            }

            bool showGarrisonMeters;
            // True when the next level would be past the last: with 10 levels and mLevel 9, 10 <=
            // 10 means the tower is already at its top level.
            bool pLevelExceedMax = GameData.Instance.BuildingData.GetBuildingLevelCount(mBuildingID) <= mLevel + 1;
            bool upgradable = false;

            // Upgrade conditions are checked only when a next level exists.
            if (!pLevelExceedMax)
                upgradable = UIUtil.CheckBuildingUpgradeConditions(mBuildingID, mLevel+1);

            // Meters always show in info mode; in upgrade mode they show only if the building can
            // be upgraded to mLevel + 1.
            showGarrisonMeters = !mIsUpgrade || upgradable;
            UIUtil.SetActive(GarrisonMeterRoot, showGarrisonMeters);
        }
#endregion

        #region uihelper

        /// <summary>
        /// Returns the text entry for a text id; used both for building names and descriptions.
        /// </summary>
        private string GetComment(int pID)
        {
            return GameData.Instance.Textdata.GetTextEntry(pID).Text;
        }

        /// <summary>
        /// Sets the title, the comment and the two column labels. Name and value rows are joined
        /// with newlines up to the shorter of the two arrays, so a missing value drops its row name
        /// too.
        /// </summary>
        private void SetBasicInfo(string pTitle, string pComment, string[] pAttributeNames, string[] pAttributeValues, StatSprite[] pSprites)
        {
            // TitleName must be set before SetTitle, which applies it.
            TitleName = pTitle;
            SetTitle();

            this.CommentLabel.text = pComment;
            this.AttributeNameLabel.text = string.Empty;
            // Reset so rows from a previous call are not appended to.
            this.baseValuesString = string.Empty;

            for (int i = 0; i < pAttributeNames.Length && i < pAttributeValues.Length; i++)
            {
                this.AttributeNameLabel.text += pAttributeNames[i] + '\n';
                this.baseValuesString += pAttributeValues[i] + '\n';
            }

            // Formats with the current dynamicValues, so live rows show 0 until their data handler
            // runs.
            this.FormatToAttributeValueLabel(this.baseValuesString, this.dynamicValues);
            // Icons are set from the sprite array independently of the row loop, so its length
            // decides how many icons are shown.
            this.SetAttributeIcons(this.GetIconNamesFromStatSprites(pSprites));
        }

        /// <summary>
        /// With values, the base string is treated as a format string and its {0} is replaced; with
        /// null it is shown exactly as built.
        /// </summary>
        private void FormatToAttributeValueLabel(string pBaseString, string[] pValues)
        {
            if (pValues != null)
            {
                AttributeValueLabel.text = string.Format(pBaseString, pValues);
            }
            else
            {
                AttributeValueLabel.text = pBaseString;
            }
        }

        /// <summary>
        /// Enables the first n icons with the given names and hides the rest; names beyond the icon
        /// count are ignored.
        /// </summary>
        private void SetAttributeIcons(string[] pSpriteNames)
        {
            for (int i = 0; i < this.AttributeIcons.Length; i++)
            {
                if (i < pSpriteNames.Length)
                {
                    UIUtil.SetActive(this.AttributeIcons[i].gameObject, true);
                    this.AttributeIcons[i].spriteName = pSpriteNames[i];
                }
                else
                {
                    UIUtil.SetActive(this.AttributeIcons[i].gameObject, false);
                }
            }
        }

        /// <summary>
        /// Maps each icon kind to its sprite name in the same order.
        /// </summary>
        private string[] GetIconNamesFromStatSprites(StatSprite[] pSprites)
        {
            string[] names = new string[pSprites.Length];

            for (int i = 0; i < names.Length; i++)
            {
                names[i] = this.GetIconSpriteName(pSprites[i]);
            }

            return names;
        }

        /// <summary>
        /// An icon kind with no case gives an empty sprite name.
        /// </summary>
        private string GetIconSpriteName(StatSprite pSprite)
        {
            switch (pSprite)
            {
                case StatSprite.CASH:
                    return "icon_infostat_cash";
                case StatSprite.JUICE:
                    return "icon_infostat_booze";
                case StatSprite.CAPACITY:
                    return "icon_infostat_capacity";
                case StatSprite.DAMAGE:
                    return "icon_infostat_damage";
                case StatSprite.DEFENSE:
                    return "icon_infostat_defense";
                case StatSprite.HP:
                    return "icon_infostat_hp";
                case StatSprite.LEVEL:
                    return "icon_infostat_level";
                case StatSprite.RANGE:
                    return "icon_infostat_range";
                case StatSprite.UNLOCK:
                    return "icon_infostat_unlocks";
                case StatSprite.REVIVETIME:
                    return "icon_clock";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Collects the children first and destroys them afterwards, so destroying does not change
        /// the child list while it is being walked.
        /// </summary>
        private void ClearTransform(Transform pTransform)
        {
            List<GameObject> children = new List<GameObject>();
            foreach (Transform child in pTransform)
            {
                children.Add(child.gameObject);
            }

            foreach (GameObject child in children)
            {
                NGUITools.Destroy(child);
            }
        }
#endregion

		#region List Query
		/// <summary>
		/// Sums garrison effects for an integer attribute. Each of the three hero quality slots
		/// adds its effect minus the base, and the base is added back once: base 0 with slot
		/// effects 2 and 1 gives 0 + 2 + 1 = 3.
		/// </summary>
		private int GetGarrisonAttribute(int pIndexID, int pType, BuildingBindHeroLevelData.IntAttribute pAttribute, int pBaseValue = 0)
		{
			int value = 0;

			BuildingBindHeroesData data = DataCenter.Instance.GetData<BuildingBindHeroesData>("JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Player.BUILDING_BIND_HERO").Data;
			GarrisonInfo garInfo = data.GetGarrisonInfoById(pIndexID);

			if(garInfo != null)
			{
				// One pass per hero quality 0 to 2, each looking up the effect for this building
				// type at that slot's buff rank.
				for (int i = 0; i < 3; i++)
				{
					var bindHeroData = GameData.Instance.BuildingBindHeroData.GetTowerBindHeroEffectByLevel(pType, i, garInfo.GetGarrisonBuffRank((HeroQuality)i));

					// A slot with no effect entry adds nothing.
					if (bindHeroData != null)
					{
						value += (bindHeroData.GetIntAttribute(pAttribute) - pBaseValue);
					}
				}
			}

			// With no garrison record the loop is skipped and the base value is returned
			// unchanged.
			return pBaseValue + value;
		}

		/// <summary>
		/// Float form of the same sum, where the base is a neutral multiplier: base 1.0 with slot
		/// effects 1.10 and 1.05 and one empty slot gives 1.0 + 0.10 + 0.05 = 1.15, so bonuses add
		/// rather than multiply.
		/// </summary>
		private float GetGarrisonAttribute(int pIndexID, int pType, BuildingBindHeroLevelData.FloatAttribute pAttribute, float pPercentageBaseValue = 1.0f)
		{
			float value = 0f;

			BuildingBindHeroesData data = DataCenter.Instance.GetData<BuildingBindHeroesData>("JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Player.BUILDING_BIND_HERO").Data;
			GarrisonInfo garInfo = data.GetGarrisonInfoById(pIndexID);

			if (garInfo != null)
			{
				for (int i = 0; i < 3; i++)
				{
					var bindHeroData = GameData.Instance.BuildingBindHeroData.GetTowerBindHeroEffectByLevel(pType, i, garInfo.GetGarrisonBuffRank((HeroQuality)i));

					if (bindHeroData != null)
					{
						value += (bindHeroData.GetFloatAttribute(pAttribute) - pPercentageBaseValue);
					}
				}
			}

			return pPercentageBaseValue + value;
		}
		#endregion

		#region Event Handler
		

        /// <summary>
        /// Unsubscribes from whichever data containers were set up and removes the upgrade-request
        /// listener, so none of these handlers run on this destroyed dialog; the null checks cover
        /// buildings and modes that never subscribed.
        /// </summary>
        private void OnDestroy()
        {
            if (this.campDataContainer != null)
            {
                this.campDataContainer.OnDataChanged -= this.CampDataChangeHandler;
            }

            if (this.resourceBuildingDataContainer != null)
            {
                this.resourceBuildingDataContainer.OnDataChanged -= this.ResourceBuildingDataChangeHandler;
            }
            NC.NotificationCenter.Instance.RemoveListener<NCMBM.BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_UPGRADE_BUILDING", BuildConstructionHandler);
        }
#endregion
    }
}
