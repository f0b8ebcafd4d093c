/*
 * For each building, sums the binding experience of the heroes bound to it, grouped by hero
 * quality, and turns each quality's total into a buff rank through GameData's building-bind table.
 * GarrisonInfo does this for one building, looking heroes up in the PlayerHeroData container named
 * by the reference string it is given. BuildingBindHeroesData maps building ids to GarrisonInfo
 * objects and hands the same reference to all of them. ModifyBuildingBindHero creates or
 * recomputes one entry, and Refresh recomputes every entry from its stored bind list, picking up
 * current hero levels and skills.
 */
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.UI;
using JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.SharedData
{
    public class GarrisonInfo
    {
        /// <summary>
        /// One slot per HeroQuality value, indexed by (int)quality, which needs the enum values to
        /// run 0, 1, 2 and so on with no gaps.
        /// </summary>
        List<int> experience = new List<int>(System.Enum.GetValues(typeof(HeroQuality)).Length);
        /// <summary>
        /// Starts empty and is filled only by InitializeFromBindHeroList, which the constructor
        /// calls.
        /// </summary>
        List<int> rank = new List<int>(System.Enum.GetValues(typeof(HeroQuality)).Length);
        MSG_BUILDINGBINDHERO heroList;
        string heroDataListReference;

        public GarrisonInfo(MSG_BUILDINGBINDHERO pData, string pHeroDataListReference)
        {
            heroDataListReference = pHeroDataListReference;
        
            for(int i = 0; i < System.Enum.GetValues(typeof(HeroQuality)).Length; ++i)
            {
                experience.Add(0);
            }

            InitializeFromBindHeroList(pData);
        }

        public int AssociatedBuildingId
        {
            get;
            private set;
        }

        public MSG_BUILDINGBINDHERO HeroList
        {
            get
            {
                return heroList;
            }

            set
            {
                InitializeFromBindHeroList(value);
            }
        }

        public void InitializeFromBindHeroList(MSG_BUILDINGBINDHERO pData)
        {
            heroList = pData;

            DataContainer<PlayerHeroData> heroListReference = DataCenter.Instance.GetData<PlayerHeroData>(heroDataListReference);
            for(int i = 0; i < experience.Count; ++i)
            {
                experience[i] = 0;
            }

            // Example: two bound heroes of the same quality worth 100 and 50 binding exp leave 150
            // in that quality's slot, and rank then gets GetEffectLevelFromEXP(150) for it.
            for (int i = 0; i < pData.HeroLen; i++)
            {
                HeroEntity heroEntity = heroListReference.Data.GetHeroInfoByID(pData.HeroIndexId[i]);
                if (heroEntity != null)
                {
                    HeroData augmentedHeroData = GameData.Instance.HeroData.GetHeroData(heroEntity.HeroID);
                    int heroExperience = UIUtil.GetBindingExp(heroEntity.Lvl, heroEntity.CalculateSkillLevel());
                    experience[(int)augmentedHeroData.Quality] += heroExperience;
                }
                else 
                {
                    // A bound id with no hero entry stops here in debug builds. Otherwise it
                    // simply adds no experience.
                    System.Diagnostics.Debug.Assert(false);
                }
            }

            // Rebuilt in quality order so rank[i] matches experience[i].
            rank.Clear();
            foreach(int i in experience)
            {
                rank.Add(GameData.Instance.BuildingBindHeroData.GetEffectLevelFromEXP(i));
            }
        }

        public void RefreshData()
        {
            InitializeFromBindHeroList(heroList);
        }

        public int GetGarrisonedExperience(HeroQuality pCategory)
        {
            return experience[(int)pCategory];
        }

        public int GetGarrisonBuffRank(HeroQuality pCategory)
        {
            return rank[(int)pCategory];
        }
    }

    public class BuildingBindHeroesData
    {
        const string PREFIX = "JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.";
        const string SUFFIX = "BUILDING_BIND_HERO";

        public const string PLAYER_BINDINGS = PREFIX + "Player." + SUFFIX;
        
        public const string OPPONENT_BINDINGS = PREFIX + "Opponent." + SUFFIX;

        public BuildingBindHeroesData(string pHeroesListReference)
        {
            heroesListReference = pHeroesListReference;
        }

        public void Clear()
        {
            buildingGarrisonInfoMap.Clear();
        }

        public GarrisonInfo GetGarrisonInfoById(int pBuildingIndexID)
        {
            // Returns null for a building with no garrison entry, unlike
            // GetBuildingBindHeroInfoByID.
            if (buildingGarrisonInfoMap.ContainsKey(pBuildingIndexID))
            {
                return buildingGarrisonInfoMap[pBuildingIndexID];
            }
            
            return null;
        }

        public IEnumerable<int> GetTowerServerIds()
        {
            // Returns the map's live key view, so entries added later show up in it.
            return buildingGarrisonInfoMap.Keys;
        }


        /// <summary>
        /// An unknown id gets a blank Init() record carrying the id cut to ushort, so 70000 becomes
        /// 4464.
        /// </summary>
        public MSG_BUILDINGBINDHERO GetBuildingBindHeroInfoByID(int pBuildingIndexID)
        {
            MSG_BUILDINGBINDHERO data = new MSG_BUILDINGBINDHERO();
            data.Init();

            if (buildingGarrisonInfoMap.ContainsKey(pBuildingIndexID))
            {
                data = buildingGarrisonInfoMap[pBuildingIndexID].HeroList;
                return data;
            }

            data.BuildingIndexId = (ushort)pBuildingIndexID;
            return data;
        }

        public void ModifyBuildingBindHero(int pBuildingIndexID, MSG_BUILDINGBINDHERO pData)
        {
            UpdateGarrisonInfoMap(pBuildingIndexID, pData);
        }

        /// <summary>
        /// Keeps one GarrisonInfo per building. An existing one is recomputed in place, so
        /// references held elsewhere see the new values.
        /// </summary>
        void UpdateGarrisonInfoMap(int pBuildingIndexID, MSG_BUILDINGBINDHERO pData)
        {
            if (buildingGarrisonInfoMap.ContainsKey(pBuildingIndexID))
            {
                buildingGarrisonInfoMap[pBuildingIndexID].InitializeFromBindHeroList(pData);
            }
            else
            {
                buildingGarrisonInfoMap[pBuildingIndexID] = new GarrisonInfo(pData, heroesListReference);
            }
        }

        public void Refresh()
        {
            List<GarrisonInfo> garrisonInfoList = new List<GarrisonInfo>(buildingGarrisonInfoMap.Values);
            for (int i = 0; i < garrisonInfoList.Count; ++i)
            {
                garrisonInfoList[i].RefreshData();
            }
        }

        string heroesListReference;
        Dictionary<int, GarrisonInfo> buildingGarrisonInfoMap = new Dictionary<int, GarrisonInfo>();
    }
}
