/*
 * Parses a building-definition XML document and keeps one BaseBuildingData per building id for
 * lookup. LoadFromXML reads a few root attributes, then classifies each child element's Id with
 * GetBuildingType. It asks CreateBuildingData for a BuildingData<T> whose level type suits that
 * kind, lets it Load itself and stores it by id. Readers can get the untyped base record, a level
 * array that ExtractLevelInfo recovers with the same level type, or a typed record from the
 * accessors, which cast back to that type. Every lookup depends on the map, which stays null until
 * LoadFromXML has run once.
 */
using System.Collections.Generic;
using System.Xml;
namespace JALVEDOR.ZenriTia.Data{
    // Manager Class
    public class BuildingDataBag
    {
        /// <summary>
        /// Ids 1 to 23 name single buildings, while Decoration and Debris stand for whole id
        /// ranges, as GetBuildingType maps them.
        /// </summary>
        public enum BuildingType
        {
            TownHall = 1,
            HeroAltar = 2,
            Barrack = 3,
            GoldMine = 4,
            ManaMine = 5,
            GoldVault = 6,
            ManaVault = 7,
            WatchTower = 8,
            ArcherTower = 9,
            MagicTower = 10,
            Arena = 11,
            RelicHall = 12,
            Wall = 13,
            BombTrap = 14,
            HeroBase = 15,
            TrainingCenter = 16,
            Tombstone = 17,
            CannonTower = 18,
            CC_LEGACY_DATA = 19,
            HeroTrap = 20,
            GuildHall = 21,
            AirTrap = 22,
            HereBeGangsters = 23,
            Decoration = 101,
            Debris = 201,
            FightClub = 1000,
            Unkown = 9999
        }

        /// <summary>
        /// Null before the first LoadFromXML; afterwards the same instance is cleared and refilled
        /// on each load.
        /// </summary>
        private Dictionary<int, BaseBuildingData> buildingDataMap;

        /// <summary>
        /// True only for ids 22, 14 and 20.
        /// </summary>
        public static bool IsTrap(int id)
        {
            return (id == (int)BuildingType.AirTrap || id == (int)BuildingType.BombTrap || id == (int)BuildingType.HeroTrap);
        }

        /// <summary>
        /// Maps an id to its kind by range. Ids 1 to 23 map to themselves, 101 to 200 to
        /// Decoration, 201 to 299 to Debris and 1000 to FightClub. Anything else, such as 0, 24 or
        /// 300, maps to Unkown. For example 150 gives Decoration and 250 gives Debris.
        /// </summary>
        public static BuildingType GetBuildingType(int id)
        {
            if (id >= (int)BuildingType.TownHall && id <= (int)BuildingType.HereBeGangsters)
            {
                return (BuildingType)id;
            }
            else if (id >= (int)BuildingType.Decoration && id < (int)BuildingType.Debris)
            {
                return BuildingType.Decoration;
            }
            else if (id >= (int)BuildingType.Debris && id < 300)
            {
                return BuildingType.Debris;
            }
            else if (id == (int)BuildingType.FightClub)
            {
                return BuildingType.FightClub;
            }
            return BuildingType.Unkown;
        }

        /// <summary>
        /// Throws NullReferenceException if called before LoadFromXML, since the map is still null.
        /// </summary>
        public bool HasBuildingDataForId(int pId)
        {
            bool ret = buildingDataMap.ContainsKey(pId);

            return ret;
        }
        /// <summary>
        /// This function should be only used for getting the information about a building in the shopping list
        /// </summary>
        /// <param name="pId"></param>
        /// <returns></returns>
        public BaseBuildingData GetBaseBuildingDataById(int pId)
        {
            // Returns null rather than throwing for an id with no stored definition, including
            // legacy and unknown kinds that LoadFromXML drops.
            if (!buildingDataMap.ContainsKey(pId))
            {
                return null;
            }
            return buildingDataMap[pId];

        }

        /// <summary>
        /// Picks the same level type that CreateBuildingData used for this kind, so the two
        /// switches must stay in step. A mismatch makes the as-cast in ExtractLevelInfo yield null,
        /// and its Levels read then throws NullReferenceException. Legacy and unknown ids leave the
        /// result null.
        /// </summary>
        private GeneralBuildingLevelData[] GetBuildingLevelDataArray(int pId) {
            BaseBuildingData baseData = GetBaseBuildingDataById(pId);
            BuildingType type = GetBuildingType(pId);
            GeneralBuildingLevelData[] levelData=null;
            switch( type) {
                case BuildingType.TownHall:
                levelData = ExtractLevelInfo<TownHallBuildingLevelData>(baseData);                    
                    break;
                case BuildingType.HeroAltar:
                    levelData = ExtractLevelInfo<HeroAltarBuildingLevelData>(baseData);
                    break;
                case BuildingType.Barrack:
                    levelData = ExtractLevelInfo<BarrackBuildingLevelData>(baseData);
                    break;
                
                case BuildingType.GoldMine:
                case BuildingType.ManaMine:
                    levelData = ExtractLevelInfo<MineBuildingLevelData>(baseData);
                    break;
                
                case BuildingType.BombTrap:
                case BuildingType.HeroTrap:
                case BuildingType.AirTrap:
                    levelData = ExtractLevelInfo<TrapBuildingLevelData>(baseData);
                    break;
                case BuildingType.WatchTower:
                case BuildingType.ArcherTower:
                case BuildingType.MagicTower:
                case BuildingType.CannonTower:
                levelData = ExtractLevelInfo<TowerBuildingLevelData>(baseData);                    
                    break;
                case BuildingType.HeroBase:
                levelData = ExtractLevelInfo<HeroBaseBuildingLevelData>(baseData);                    
                    break;
                case BuildingType.Arena:
                case BuildingType.Wall:
                case BuildingType.TrainingCenter:
                case BuildingType.HereBeGangsters:
                case BuildingType.FightClub:
                levelData = ExtractLevelInfo<DefendableBuildingLevelData>(baseData);                    
                    break;
                case BuildingType.RelicHall:
                levelData = ExtractLevelInfo<MagicStoreBuildingLevelData>(baseData);                    
                    break;
                case BuildingType.Tombstone:
                // Decoration covers the whole 101 to 200 range, but baseData was fetched by the
                // exact id, so each decoration keeps its own definition.
                case BuildingType.Decoration:
                levelData = ExtractLevelInfo<GeneralBuildingLevelData>(baseData);                    
                    break;
                case BuildingType.GuildHall:
                levelData = ExtractLevelInfo<GuildHallBuildingLevelData>(baseData);                    
                    break;
                case BuildingType.Debris:
                    levelData = ExtractLevelInfo<DebrisBuildingLevelData>(baseData);
                    break;
                
                case BuildingType.GoldVault:
                case BuildingType.ManaVault:
                    levelData = ExtractLevelInfo<StorageBuildingLevelData>(baseData);
                    break;
                case BuildingType.CC_LEGACY_DATA:{
                    // we don't need those data, we don't parse it.
                    break;
                }
                default: {
                    break;  
                }
            } 
            // The typed array comes back through array covariance as GeneralBuildingLevelData[],
            // so storing a different level subtype into it throws ArrayTypeMismatchException.
            return levelData;
        }


        /// <summary>
        /// pLvl is a zero-based index, so level 1 is pLvl 0, because BuildingData.Load stores each
        /// level at Level minus 1. An index at or past the level count throws
        /// IndexOutOfRangeException, and a kind with no typed array throws NullReferenceException.
        /// </summary>
        public GeneralBuildingLevelData GetBuildingLevelData(int pId, int pLvl) {

            BaseBuildingData baseData = GetBaseBuildingDataById(pId);
            GeneralBuildingLevelData[] levelData = this.GetBuildingLevelDataArray(pId);
            return levelData[pLvl];

    
        }

        /// <summary>
        /// Ids whose kind yields no array throw NullReferenceException here instead of returning 0.
        /// </summary>
        public int GetBuildingLevelCount(int pId) {
            return this.GetBuildingLevelDataArray(pId).Length;
        }

        #region Extract Methods

        /// <summary>
        /// Uses as, so a null record, or one built with a different level type, leaves ret null and
        /// the Levels read throws NullReferenceException. The type argument must match the one
        /// CreateBuildingData chose for that id.
        /// </summary>
        public static LvlInfo[] ExtractLevelInfo<LvlInfo>(BaseBuildingData pBaseData) where LvlInfo : GeneralBuildingLevelData ,new(){
            
            //cast the pBaseData to the generic type $BuildingData
            BuildingData<LvlInfo> ret = pBaseData as BuildingData<LvlInfo>;
            
            ////then return its lvlinfo
            return ret.Levels;
        }

        #endregion GetLevelInfo

        // ---- Constructors -------------------------------------------
        #region Constructors
        public BuildingDataBag() { }
        #endregion Constructors


        #region Properties
        public string XXName {
            get;
            protected set;
        }
        public int Thread1 {
            get;
            protected set;
        }
        public int Thread2 {
            get;
            protected set;
        }
        public int Thread3 {
            get;
            protected set;
        }
        #endregion

        /// <summary>
        /// LoadXml throws XmlException on malformed text before the map is touched. An exception
        /// after the map is cleared leaves it partly filled.
        /// </summary>
        public void LoadFromXML(string pXmlString) {
            // -- Parsing Attributes
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(pXmlString);

            XmlElement root = (XmlElement)xmlDoc.DocumentElement;
            XXName = XmlHelper.ReadStringAttribute(root, "XXName");
            Thread1 = XmlHelper.ReadIntegerAttribute(root, "Thread1");
            Thread2 = XmlHelper.ReadIntegerAttribute(root, "Thread2");
            Thread3 = XmlHelper.ReadIntegerAttribute(root, "Thread3");

            // Only direct children of the root are walked, and the is-check below skips
            // non-element nodes such as comments.
            XmlNodeList lBuildingListNode = ((XmlNode)root).ChildNodes;

            // Clearing the existing dictionary instead of replacing it keeps the key collection
            // handed out by GetBuildingIds bound to the new contents.
            if (buildingDataMap != null)
            {
                buildingDataMap.Clear();
            }
            else
            {

                buildingDataMap = new Dictionary<int, BaseBuildingData>();
            }


            foreach (XmlNode entryKey in lBuildingListNode)
            {

                // -- Parsing Children
                if (entryKey is XmlElement)
                {

                    XmlElement lBuildingElem = (XmlElement)entryKey;
                    int lBuildingId = XmlHelper.ReadIntegerAttribute(lBuildingElem, "Id");

                    BuildingType btype = GetBuildingType(lBuildingId);

                    // Legacy and unknown ids give null here, so their elements are dropped without
                    // being parsed.
                    BaseBuildingData data = CreateBuildingData(btype);

                    if (data != null)
                    {
                            data.Load(lBuildingElem);
                            // Keyed by the ID that Load reads from the same Id attribute; a later
                            // element with a repeated id replaces the earlier one.
                            buildingDataMap[data.ID] = data;
                    }
                }
            }                  
        }

        /// <summary>
        /// Lists the indices whose GetBuildingQuantity value rises between town hall level records
        /// pLevel and pLevel + 1, both zero-based. For example pLevel 2 compares Levels[3] with
        /// Levels[2], and if index 9 goes from 2 to 3, then 9 is added. Only indices 0 to 20 are
        /// checked. The TownHall record must be loaded, or ExtractLevelInfo throws.
        /// </summary>
        public List<int> GetNewBuildingsListForNextTownHallLevel(int pLevel)
        {
            List<int> iniated = new List<int>(20);
            BaseBuildingData townHallData = GetBaseBuildingDataById((int)BuildingType.TownHall);
            TownHallBuildingLevelData[] data = ExtractLevelInfo<TownHallBuildingLevelData>(townHallData);
            int[] earlyQuantities = new int[21];
            int[] curQuantities = new int[21];
            // A negative level or the last record has nothing after it to compare, so an empty
            // list is returned; with 10 levels, pLevel 9 returns empty.
            if (pLevel < 0 || pLevel + 1 >= data.Length)
            {
                return iniated;
            }
            for (int i = 0; i < earlyQuantities.Length && i < curQuantities.Length; ++i)
            {
                earlyQuantities[i] = data[pLevel].GetBuildingQuantity(i);
                curQuantities[i] = data[pLevel + 1].GetBuildingQuantity(i);
                if (curQuantities[i] > earlyQuantities[i])
                {
                    iniated.Add(i);
                }
            }
            return iniated;
        }

        /// <summary>
        /// Returns the dictionary's live key view, not a copy. Enumerating it while LoadFromXML
        /// refills the map throws InvalidOperationException.
        /// </summary>
        public System.Collections.Generic.ICollection<int> GetBuildingIds()
        {
            return this.buildingDataMap.Keys;
        }
        #region
        /// <summary>
        /// Each kind here fixes the level type that GetBuildingLevelDataArray and the typed
        /// accessors below must cast back to. FightClub shares DefendableBuildingLevelData with
        /// Arena, Wall, TrainingCenter and HereBeGangsters.
        /// </summary>
        private BaseBuildingData CreateBuildingData(BuildingType bType)
        {
            BaseBuildingData data = null;
            switch (bType)
            {
                case BuildingType.TownHall:
                    {
                        data = new BuildingData<TownHallBuildingLevelData>();
                        break;
                    }
                case BuildingType.HeroAltar:
                    {
                        data = new BuildingData<HeroAltarBuildingLevelData>();
                        break;
                    }
                case BuildingType.Barrack:
                    {
                        data = new BuildingData<BarrackBuildingLevelData>();
                        break;
                    }
                case BuildingType.GoldMine:
                case BuildingType.ManaMine:
                    {
                        data = new BuildingData<MineBuildingLevelData>();
                        break;
                    }
                case BuildingType.BombTrap:
                case BuildingType.HeroTrap:
                case BuildingType.AirTrap:
                    {
                        data = new BuildingData<TrapBuildingLevelData>();
                        break;
                    }
                case BuildingType.WatchTower:
                case BuildingType.ArcherTower:
                case BuildingType.MagicTower: 
                case BuildingType.CannonTower:

                    {
                        data = new BuildingData<TowerBuildingLevelData>();
                        break;
                    }
                case BuildingType.HeroBase:
                    {
                        data = new BuildingData<HeroBaseBuildingLevelData>();
                        break;
                    }
                case BuildingType.Arena:
                case BuildingType.Wall:
                case BuildingType.TrainingCenter:
                case BuildingType.HereBeGangsters:
                    {
                        data = new BuildingData<DefendableBuildingLevelData>();
                        break;
                    }
                case BuildingType.RelicHall:
                    {
                        data = new BuildingData<MagicStoreBuildingLevelData>();
                        break;
                    }
                case BuildingType.Tombstone:
                case BuildingType.Decoration:
                    {
                        data = new BuildingData<GeneralBuildingLevelData>();
                        break;
                    }
                case BuildingType.GuildHall:
                    {
                        data = new BuildingData<GuildHallBuildingLevelData>();
                        break;
                    }
                case BuildingType.Debris:
                    {
                        data = new BuildingData<DebrisBuildingLevelData>();
                        break;
                    }
                case BuildingType.GoldVault:
                case BuildingType.ManaVault:
                    {
                        data = new BuildingData<StorageBuildingLevelData>();
                        break;
                    }
                case BuildingType.FightClub:
                    {
                        data = new BuildingData<DefendableBuildingLevelData>();
                        break;
                    }
                // Returning null makes LoadFromXML skip the element, so these ids never reach the
                // map.
                case BuildingType.CC_LEGACY_DATA:{
                    // we don't need those data
                    break;
                }
                default:{

                } break;
            }
            return data;
        }

        #region Data Accessors
        /// <summary>
        /// Each accessor indexes the map directly. A missing id throws KeyNotFoundException, and a
        /// record of another level type throws InvalidCastException, unlike
        /// GetBaseBuildingDataById, which returns null.
        /// </summary>
        public BuildingData<TownHallBuildingLevelData> GetTownHallData() {
            return (BuildingData<TownHallBuildingLevelData>) this.buildingDataMap[(int)BuildingType.TownHall];
        }
        public BuildingData<HeroAltarBuildingLevelData> GetHeroAltarData() {
            return (BuildingData<HeroAltarBuildingLevelData>) this.buildingDataMap[(int)BuildingType.HeroAltar];
        }
        public BuildingData<BarrackBuildingLevelData> GetBarrackData() {
            return (BuildingData<BarrackBuildingLevelData>) this.buildingDataMap[(int)BuildingType.Barrack];
        }
        public BuildingData<MineBuildingLevelData> GetGoldMineData() {
            return (BuildingData<MineBuildingLevelData>) this.buildingDataMap[(int)BuildingType.GoldMine];
        }

        public BuildingData<MineBuildingLevelData> GetManalMineData() {
            return (BuildingData<MineBuildingLevelData>) this.buildingDataMap[(int)BuildingType.ManaMine];
        }
        public BuildingData<TrapBuildingLevelData> GetHeroTrapData() {
            return (BuildingData<TrapBuildingLevelData>) this.buildingDataMap[(int)BuildingType.HeroTrap];
        }


        public BuildingData<TrapBuildingLevelData> GetAirTrapData()
        {
            return (BuildingData<TrapBuildingLevelData>)this.buildingDataMap[(int)BuildingType.AirTrap];
        }

        public BuildingData<TrapBuildingLevelData> GetBombTrapData() {
            return (BuildingData<TrapBuildingLevelData>) this.buildingDataMap[(int)BuildingType.BombTrap];
        }
        public BuildingData<TowerBuildingLevelData> GetMagicTowerData() {
            return (BuildingData<TowerBuildingLevelData>) this.buildingDataMap[(int)BuildingType.MagicTower];
        }

        public BuildingData<TowerBuildingLevelData> GetArcherTowerData() {
            return (BuildingData<TowerBuildingLevelData>) this.buildingDataMap[(int)BuildingType.ArcherTower];
        }

        public BuildingData<TowerBuildingLevelData> GetWatchTowerData() {
            return (BuildingData<TowerBuildingLevelData>) this.buildingDataMap[(int)BuildingType.WatchTower];
        }

        public BuildingData<TowerBuildingLevelData> GetCannonTowerData() {
            return (BuildingData<TowerBuildingLevelData>) this.buildingDataMap[(int)BuildingType.CannonTower];
        }


        public BuildingData<DefendableBuildingLevelData> GetTrainingCenterData() {
            return (BuildingData<DefendableBuildingLevelData>) this.buildingDataMap[(int)BuildingType.TrainingCenter];
        }

        public BuildingData<HeroBaseBuildingLevelData> GetHeroBaseData() {
            return (BuildingData<HeroBaseBuildingLevelData>) this.buildingDataMap[(int)BuildingType.HeroBase];
        }

        public BuildingData<DefendableBuildingLevelData> GetWallData() {
            return (BuildingData<DefendableBuildingLevelData>) this.buildingDataMap[(int)BuildingType.Wall];
        }
        public BuildingData<DefendableBuildingLevelData> GetArenaData() {
            return (BuildingData<DefendableBuildingLevelData>) this.buildingDataMap[(int)BuildingType.Arena];
        }
        public BuildingData<MagicStoreBuildingLevelData> GetRelicHallhData() {
            return (BuildingData<MagicStoreBuildingLevelData>) this.buildingDataMap[(int)BuildingType.RelicHall];
        }

        /// <summary>
        /// Takes the decoration's own id, such as 150, not the Decoration enum value, since each
        /// decoration is stored under its exact id.
        /// </summary>
        public BuildingData<GeneralBuildingLevelData> GetDecorationData(int pPropId) {
            return (BuildingData<GeneralBuildingLevelData>) this.buildingDataMap[pPropId];
        }

        public BuildingData<GeneralBuildingLevelData> GetTombstoneData() {
            return (BuildingData<GeneralBuildingLevelData>) this.buildingDataMap[(int)BuildingType.Tombstone];
        }

        public BuildingData<GuildHallBuildingLevelData> GetGuildData() {
            return (BuildingData<GuildHallBuildingLevelData>) this.buildingDataMap[(int)BuildingType.GuildHall];
        }
        /// <summary>
        /// Likewise takes the actual debris id in the 201 to 299 range.
        /// </summary>
        public BuildingData<DebrisBuildingLevelData> GetDebrisData(int pDebrisData) {
            return (BuildingData<DebrisBuildingLevelData>) this.buildingDataMap[(int)pDebrisData];
        }

        public BuildingData<StorageBuildingLevelData> GetGoldStorageData() {
            return (BuildingData<StorageBuildingLevelData>)this.buildingDataMap[(int)BuildingType.GoldVault];
        }
        public BuildingData<StorageBuildingLevelData> GetManaStorageData() {
            return (BuildingData<StorageBuildingLevelData>)this.buildingDataMap[(int)BuildingType.ManaVault];
        }

        public BuildingData<DefendableBuildingLevelData> GetHereBeGangstersData() {
            return (BuildingData<DefendableBuildingLevelData>) this.buildingDataMap[(int)BuildingType.HereBeGangsters];
        }
        #endregion Data Accessors
        #endregion

    }
}
