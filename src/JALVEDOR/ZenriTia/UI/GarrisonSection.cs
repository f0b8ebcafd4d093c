/*
 * Shows a tower's garrison dialog and sends bind requests for it. OpenWindow packs the building
 * id, type and level into a parameter dictionary and pushes the scene. SetupDialog reads them
 * back, sets the title, meters and 3D model, then subscribes to two data containers and calls each
 * handler once with the current data. One handler fills a grid with heroes that can still be
 * bound. The other fills the fixed slots and experience meters from the building's garrison.
 * Clicking a grid hero or a slotted hero builds the building's full new hero id list and sends it
 * as a bind request notification; OnDestroy unsubscribes both handlers.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using JALVEDOR.UI;
using JALVEDOR.DC;
using JALVEDOR.NC;

using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Audio;

namespace JALVEDOR.ZenriTia.UI
{
    public class GarrisonSection : Subsection
    {
        private const string WINDOW_SCENE_NAME       = "TowerGarrison";
        /// <summary>
        /// The parameter values are boxed ints, and SetupDialog reads them with direct (int) casts,
        /// so a missing key or a value of another type throws there.
        /// </summary>
        private const string PARAM_BUILDING_ID       = "__building_id__";  //In:  (int)
        private const string PARAM_BUILDING_TYPE     = "__building_type__";  //In:  (int)
        private const string PARAM_BUILDING_LEVEL    = "__building_level__";  //In:  (int)
        private DataContainer<PlayerHeroData> playerHeroDataContainer;
        private DataContainer<BuildingBindHeroesData> buildingBindHeroDataContainer;
        /// <summary>
        /// Used to look up this building's garrison entry and sent as the first argument of every
        /// bind request.
        /// </summary>
        private int buildingID;
        private BuildingGarrisonType buildingType;

        /// <summary>
        /// Fixed slots for heroes already in the tower; their count is the size of every request
        /// array and the most heroes a request can hold.
        /// </summary>
        [SerializeField]
        private HeroConsumeItem[] HeroBindingItem;

        [SerializeField]
        private GameObject gameObjectHeroItemPrefab;

        [SerializeField]
        private UIGrid gridUIPanel;

        [SerializeField]
        private GameObject gameObjectHeroListPanel;

        [SerializeField]
        private UILabel labelBindingExperienceGreen;

        [SerializeField]
        private UILabel labelBindingExperienceBlue;

        [SerializeField]
        private UILabel labelBindingExperiencePurple;

        [SerializeField]
        private BindingMeter GreenBindingMeter;

        [SerializeField]
        private BindingMeter BlueBindingMeter;

        [SerializeField]
        private BindingMeter PurpleBindingMeter;

        [SerializeField]
        private BindingEffectInfoDisplay InfoDisplay;

        [SerializeField]
        private BuildingUI3DPerspectiveItem Building3DItem;

        /// <summary>
        /// Pool of grid items, trimmed and refilled through UIUtil on every hero data change, so
        /// items are reused across refreshes.
        /// </summary>
        private List<HeroConsumeItem> BindableHeros = new List<HeroConsumeItem>();

        /// <summary>
        /// Set only when a grid hero is added; the next bind-data refresh plays the drop sound once
        /// and then clears the flag.
        /// </summary>
        private bool playPlacementSound = false;

        //PUBLIC
        public static void OpenWindow(int pBuildingID, int pBuildingType, int pLevel)
        {
            Dictionary<string, object> parameters               = new Dictionary<string, object>();
            parameters[PARAM_BUILDING_ID]                       = pBuildingID;
            parameters[PARAM_BUILDING_LEVEL]                    = pLevel;
            parameters[PARAM_BUILDING_TYPE]                     = pBuildingType;

            // The building type travels as an int and is cast back to BuildingGarrisonType in
            // SetupDialog.
            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters, null); //non-blocking call
        }

        public override void SetupDialog(Dictionary<string, object> parameters, System.Action onSetupDone)
        {
            buildingID = (int)parameters[PARAM_BUILDING_ID];
            // Any int casts to the enum, so a type outside the three members passes here and
            // simply leaves the title unchanged, since the switch below has no default.
            buildingType = (BuildingGarrisonType)(int)parameters[PARAM_BUILDING_TYPE];
            int level = (int)parameters[PARAM_BUILDING_LEVEL];

            switch ( buildingType )
            {
                case BuildingGarrisonType.ArrowTower:   { mSectionWindow.SetTitleToTextEntry(10009); } break;
                case BuildingGarrisonType.CannonTower:  { mSectionWindow.SetTitleToTextEntry(10018); } break;
                case BuildingGarrisonType.MagicTower:   { mSectionWindow.SetTitleToTextEntry(10010); } break;
            }

            GreenBindingMeter.SetIcon(buildingType);
            BlueBindingMeter.SetIcon(buildingType);
            PurpleBindingMeter.SetIcon(buildingType);

            Building3DItem.SetBuilding((int)buildingType, level);

            // item from HeroManage sections
            for (int i = 0; i < HeroBindingItem.Length; ++i)
            {
                // Slot clicks go to the removal handler, while grid items get the adding handler
                // in OnHeroMapDataChangeHandler.
                HeroBindingItem[i].DelegateGetClick = DelegateHeroItemBoundGetClick;
            }

            // all hero
            playerHeroDataContainer         = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");
            // Calling the handler right after subscribing fills the grid with the current data.
            // This must come before the bind-data handler runs, because that handler reads
            // playerHeroDataContainer.Data to resolve slot heroes.
            playerHeroDataContainer.OnDataChanged += OnHeroMapDataChangeHandler;
            OnHeroMapDataChangeHandler(playerHeroDataContainer.Data);

            // award
            buildingBindHeroDataContainer       = DataCenter.Instance.GetData<BuildingBindHeroesData>("JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Player.BUILDING_BIND_HERO");
            buildingBindHeroDataContainer.OnDataChanged += OnBuildingBindHeroesDataChangeHandler;
            OnBuildingBindHeroesDataChangeHandler(buildingBindHeroDataContainer.Data);

            // All three meters share one callback, which receives the clicked meter's quality and
            // level.
            GreenBindingMeter.ClickedCallback = OnMeterClicked;
            BlueBindingMeter.ClickedCallback = OnMeterClicked;
            PurpleBindingMeter.ClickedCallback = OnMeterClicked;

            InfoDisplay.LoadLocalizedDefaultText();
            // Hide sets Quality to -1, so no meter starts greyed out.
            InfoDisplay.Hide();

            base.SetupDialog(parameters, onSetupDone);
        }

        private void OnBuildingBindHeroesDataChangeHandler(BuildingBindHeroesData pPlayerHeroData)
        {
            // A null entry means the building has no garrison yet: every slot is hidden and all
            // three meters show 0.
            GarrisonInfo GarrisonInfo = pPlayerHeroData.GetGarrisonInfoById(buildingID);
            MSG_BUILDINGBINDHERO HerosInSite = new MSG_BUILDINGBINDHERO();
            int heroLen = 0;
            int totalGreenExp = 0;
            int totalBlueExp = 0;
            int totalPurpleExp = 0;

            if (GarrisonInfo != null) 
            {
                HerosInSite = GarrisonInfo.HeroList;
                heroLen = HerosInSite.HeroLen;
                totalGreenExp = GarrisonInfo.GetGarrisonedExperience(HeroQuality.Green);
                totalBlueExp  = GarrisonInfo.GetGarrisonedExperience(HeroQuality.Blue);
                totalPurpleExp = GarrisonInfo.GetGarrisonedExperience(HeroQuality.Purple);
            }

            for (int i = 0; i < HeroBindingItem.Length; ++i )
            {
                // Slots past the garrison's hero count are hidden and their entity is cleared,
                // which keeps them out of the id lists the click handlers build. With 3 slots and
                // heroLen 2, only slot 2 is cleared.
                if ( i >= heroLen || GarrisonInfo == null)
                {
                    HeroBindingItem[i].pMainHeroEntity = null;
                    HeroBindingItem[i].gameObject.SetActive(false);
                }
                else
                {
                    // The id from the garrison list is resolved against the player's hero data. If
                    // no hero is found, the slot is hidden instead of shown.
                    HeroEntity Entity = playerHeroDataContainer.Data.GetHeroInfoByID(HerosInSite.HeroIndexId[i]);

                    if (Entity != null)
                    {
                        // Show items
                        HeroBindingItem[i].gameObject.SetActive(true);
                        HeroBindingItem[i].InitHeroDataInTower(Entity, HeroConsumeItem.HeroItemType.BindingTower);
                    }
                    else
                    {
                        // Hide items
                        HeroBindingItem[i].gameObject.SetActive(false);
                    }
                }
            }

            // Exp Display
            GreenBindingMeter.SetExp(totalGreenExp);
            BlueBindingMeter.SetExp(totalBlueExp);
            PurpleBindingMeter.SetExp(totalPurpleExp);

            // Only a grid click sets this flag, so removals and outside data changes refresh
            // without the sound.
            if (playPlacementSound)
            {
                if (SoundFXManager.Instance != null)
                {
                    SoundFXManager.Instance.PlaySoundFX("Battle_Drop_Boss", 0);
                }
                playPlacementSound = false;
            }
        }

        private void OnHeroMapDataChangeHandler(PlayerHeroData pPlayerHeroData)
        {
            Dictionary<System.Int32, HeroEntity> heroMap = pPlayerHeroData.GetHeroMap();
            // The grid order follows the dictionary's enumeration order, because conforming heroes
            // are collected in that order.
            Dictionary<System.Int32, HeroEntity>.Enumerator itor = heroMap.GetEnumerator();

            List<HeroEntity> conformingEntities = new List<HeroEntity>();

            while (itor.MoveNext())
            {
                if (CanBindEntity(itor.Current.Value))
                {
                    conformingEntities.Add(itor.Current.Value);
                }
            }

            // Shrinks the pool to the new count; GetItem below then supplies item i, using the
            // prefab under the grid.
            UIUtil.TrimList(BindableHeros, conformingEntities.Count);

            HeroConsumeItem item;
            for (int i = 0; i < conformingEntities.Count; i++)
            {
                item = UIUtil.GetItem<HeroConsumeItem>(BindableHeros, i, gridUIPanel.gameObject, gameObjectHeroItemPrefab);
                item.DelegateGetClick = DelegateHeroItemBindingGetClick;
                item.InitHeroDataInTower(conformingEntities[i], HeroConsumeItem.HeroItemType.BindingTower);
            }

            // Hero Scrollpanel calc unchanged when creat herocard dynamic, 
            // so set repositionNow True for recalculate next run Reposition().
            gridUIPanel.repositionNow = true;
            gridUIPanel.Reposition();
        }

        /// <summary>
        /// True only for a hero with site id 0 and tower id 0 whose hero data has UnFight other
        /// than 1. The hero data lookup result is used without a null check.
        /// </summary>
        private bool CanBindEntity(HeroEntity pEntity)
        {
            HeroData heroData = GameData.Instance.HeroData.GetHeroData(pEntity.HeroID);

            if (pEntity.HeroSiteID == 0 && pEntity.HeroTowerID == 0 && heroData.UnFight != 1)
            {// hero not bound yet and able to fight
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Builds the full replacement list: the positive server ids of the current slot heroes,
        /// with the clicked hero appended. With 3 slots holding 11 and 12, clicking hero 15 sends
        /// [11, 12, 15] with count 3.
        /// </summary>
        private void DelegateHeroItemBindingGetClick(HeroConsumeItem pHeroConsumeItem)
        {
            ResetInfo();
            int[] exchanged;

            exchanged = new int[HeroBindingItem.Length];
            int exchangedIndex = 0;

            for (int i = 0; i < HeroBindingItem.Length; i++)
            {
                if (HeroBindingItem[i].pMainHeroEntity != null
                    && HeroBindingItem[i].pMainHeroEntity.ServerIndexId > 0)
                {
                    exchanged[exchangedIndex] = HeroBindingItem[i].pMainHeroEntity.ServerIndexId;
                    exchangedIndex++;
                }
            }

            // When every slot holds a hero, exchangedIndex equals the slot count, so nothing is
            // sent and a no-room message is shown.
            if (exchangedIndex < HeroBindingItem.Length)
            {
                exchanged[exchangedIndex] = pHeroConsumeItem.pMainHeroEntity.ServerIndexId;
                exchangedIndex++;
                playPlacementSound = true;
                // The count goes with the array because unfilled trailing entries stay 0.
                NotificationCenter.Instance.Notify<int, int[], int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_BUILDING_BIND_HERO", buildingID, exchanged, exchangedIndex);
            }
            else
            {
                OverScreenText.Push(TextHelper.GetText(34184), OverScreenText.Intention.Error); //no room
            }
        }

        /// <summary>
        /// Sends the slot heroes minus the clicked one as the new list. With slots 11, 12 and 15,
        /// clicking 12 sends [11, 15, 0] with count 2.
        /// </summary>
        private void DelegateHeroItemBoundGetClick(HeroConsumeItem pHeroConsumeItem)
        {
            ResetInfo();
            int[] exchanged;
            exchanged = new int[HeroBindingItem.Length];
            int exchangedIndex = 0;

            for (int i = 0; i < HeroBindingItem.Length; i++)
            {
                if (HeroBindingItem[i].pMainHeroEntity != null
                    && HeroBindingItem[i].pMainHeroEntity.ServerIndexId > 0
                    && HeroBindingItem[i].pMainHeroEntity.ServerIndexId != pHeroConsumeItem.pMainHeroEntity.ServerIndexId)
                {
                    exchanged[exchangedIndex] = HeroBindingItem[i].pMainHeroEntity.ServerIndexId;
                    exchangedIndex++;
                }
            }

            NotificationCenter.Instance.Notify<int, int[], int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_BUILDING_BIND_HERO", buildingID, exchanged, exchangedIndex);
        }

        /// <summary>
        /// Closes the info panel and ungreys all meters, because Hide leaves Quality at -1.
        /// </summary>
        private void ResetInfo()
        {
            InfoDisplay.Hide();
            GreenBindingMeter.SetSelected(InfoDisplay.Quality);
            BlueBindingMeter.SetSelected(InfoDisplay.Quality);
            PurpleBindingMeter.SetSelected(InfoDisplay.Quality);
        }

        /// <summary>
        /// Acts as a toggle: clicking the meter whose quality is already shown hides the panel, and
        /// any other meter shows its effect. The meters are then greyed to match.
        /// </summary>
        private void OnMeterClicked(int pQuality, int pLevel)
        {
            if (InfoDisplay.Quality == pQuality)
            {
                InfoDisplay.Hide();
            }
            else
            {
                // The building type's int value is passed in the parameter Show names pBuildingID.
                InfoDisplay.Show((int)buildingType, pQuality, pLevel);
            }
            GreenBindingMeter.SetSelected(InfoDisplay.Quality);
            BlueBindingMeter.SetSelected(InfoDisplay.Quality);
            PurpleBindingMeter.SetSelected(InfoDisplay.Quality);
        }

        //called by UI events
        public void OnGreenMeterClicked()
        {
            GreenBindingMeter.OnClicked();
        }

        public void OnBlueMeterClicked()
        {
            BlueBindingMeter.OnClicked();
        }

        public void OnPurpleMeterClicked()
        {
            PurpleBindingMeter.OnClicked();
        }

        /// <summary>
        /// Removes the handlers added in SetupDialog, so the shared containers stop calling into
        /// this destroyed section.
        /// </summary>
        private void OnDestroy()
        {
            playerHeroDataContainer.OnDataChanged -= OnHeroMapDataChangeHandler;
            buildingBindHeroDataContainer.OnDataChanged -= OnBuildingBindHeroesDataChangeHandler;
        }

        #region Data Mediators

        /// <summary>
        /// Serializable wrapper so each meter is set in the inspector, exposing its quality and
        /// level through ClickedCallback.
        /// </summary>
        [System.Serializable]
        private class BindingMeter
        {
            [SerializeField]
            private GarrisonMeter Meter;

            /// int pQuality, int pLevel
            public System.Action<int, int> ClickedCallback;

            public void SetIcon(BuildingGarrisonType pType)
            {
                Meter.SetIcon(pType);
            }

            public void SetExp(int pTotalExp)
            {
                Meter.SetValue(pTotalExp);
            }

            public void SetSelected(int pSelected)
            {
                // A meter is greyed only while some quality is selected and it is not that one.
                // With 1 selected, the meter of quality 2 is greyed; with -1, none are.
                bool greyScaled = pSelected >= 0 && Meter.EffectQuality != pSelected;
                Meter.SetIconGreyScaled(greyScaled);
            }

            public void OnClicked()
            {
                if (ClickedCallback != null)
                {
                    // Reports the meter's own effect quality and level, which OnMeterClicked uses
                    // to toggle the info panel.
                    ClickedCallback(Meter.EffectQuality, Meter.EffectLevel);
                }
            }
        }

        [System.Serializable]
        private class BindingEffectInfoDisplay
        {
            [SerializeField]
            private GameObject DisplayRoot;
            [SerializeField]
            private UILabel CurrentLabel;
            [SerializeField]
            private UILabel NextLabel;
            [SerializeField]
            private UILabel DefaultTextLabel;

            public int Quality  { get; private set; }

            public void LoadLocalizedDefaultText()
            {
                // The leading tag colours the text; the appended empty string adds nothing.
                DefaultTextLabel.text = "[FFA50F]" + TextHelper.GetText(34131) + ""; //Tap to learn more about Binding Towers.
            }

            /// <summary>
            /// At level 1 or above, the current effect is that level's name and the next is its
            /// next name. At level 0, the current text is a fixed no-effect entry and the next text
            /// is the level 1 effect's name.
            /// </summary>
            public void Show(int pBuildingID, int pEffectQuality, int EffectLevel)
            {
                Quality = pEffectQuality;
                BuildingBindHeroLevelData curtData;
                int curtTextID, nextTextID;

                if (EffectLevel > 0)
                {// already has a level effect
                    curtData = GameData.Instance.BuildingBindHeroData.GetTowerBindHeroEffectByLevel(pBuildingID, pEffectQuality, EffectLevel);
                    curtTextID = curtData.NameId;
                    nextTextID = curtData.NextNameId;
                }
                else
                {// level 0
                    curtData = GameData.Instance.BuildingBindHeroData.GetTowerBindHeroEffectByLevel(pBuildingID, pEffectQuality, 1);
                    curtTextID = 34146; //No effect applied yet.
                    nextTextID = curtData.NameId;
                }

                // "[-]" ends the colour from the leading tag, so only the heading line is coloured
                // and the effect text below it is not.
                CurrentLabel.text = "[FFA50F]" + TextHelper.GetFormattedText(61, TextHelper.GetText(34145), EffectLevel) + "[-]" + "\n" +
                                                 TextHelper.GetText(curtTextID);
                NextLabel.text = "[FFA50F]" + TextHelper.GetText(34147) + "[-]" + "\n" +
                                                 TextHelper.GetText(nextTextID);

                UIUtil.SetActive(DisplayRoot, true);
                UIUtil.SetActive(DefaultTextLabel.gameObject, false);
            }

            public void Hide()
            {
                // -1 marks that no quality is shown. OnMeterClicked's equality check and
                // BindingMeter.SetSelected's >= 0 test both depend on this value.
                Quality = -1;
                UIUtil.SetActive(DisplayRoot, false);
                UIUtil.SetActive(DefaultTextLabel.gameObject, true);
            }
        }

        /// <summary>
        /// These numeric values are what OpenWindow receives as pBuildingType and what SetBuilding
        /// and InfoDisplay.Show are given.
        /// </summary>
        public enum BuildingGarrisonType
        {
            ArrowTower      = 9, 
            CannonTower     = 18,
            MagicTower      = 10
        }

        #endregion
    }
}
