using System.Collections.Generic;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;

namespace JALVEDOR.UI
{
    /// <summary>
    /// UIUtil members that read the game data or the player's army and heroes.
    /// </summary>
    public static partial class UIUtil
    {
        /// <summary>Text "Your hero bag is full."</summary>
        private const int TEXT_HERO_BAG_FULL = 34203;
        /// <summary>Text "Buy one more hero slot?"</summary>
        private const int TEXT_BUY_HERO_SLOT = 91001;

        /// <summary>
        /// The cost in the level entry pLevel (0-based, as buildings count levels): the entry a
        /// building reaches by an upgrade (level + 1), or its current one (an obstacle's removal, a
        /// trap's re-arm). No data for the level gives a cost of 0 gold.
        /// </summary>
        public static BuildingUpgradeCost GetBuildingUpgradeCost(int pBuildingID, int pLevel)
        {
            GeneralBuildingLevelData levelData = GetLevelData(pBuildingID, pLevel);
            if (levelData == null)
            {
                BuildingUpgradeCost none = new BuildingUpgradeCost();
                none.Currency = BuildingUpgradeCost.CurrencyType.Gold;
                none.Amount = 0;
                return none;
            }
            return levelData.UpgradeCost;
        }

        /// <summary>
        /// A level exists for the building and the building its condition names has reached the
        /// level it asks for (read from the player's building level table).
        /// </summary>
        public static bool CheckBuildingUpgradeConditions(int pBuildingID, int pLevel)
        {
            GeneralBuildingLevelData levelData = GetLevelData(pBuildingID, pLevel);
            if (levelData == null)
            {
                return false;
            }
            BuildingUpgradeCondition condition = levelData.UpgradeCondition;
            if (condition == null || condition.BuildingId <= 0)
            {
                return true;
            }
            DataContainer<Dictionary<int, int>> levels = DataCenter.Instance.GetData<Dictionary<int, int>>(BuildingManagerData.BUILDINGS_LEVEL_TABLE);
            int reached;
            if (levels == null || !levels.Data.TryGetValue(condition.BuildingId, out reached))
            {
                return false;
            }
            return reached >= condition.BuildingLevel;
        }

        /// <summary>
        /// Analytics context of a building upgrade: "BuildingName_Level".
        /// </summary>
        public static string GetBuildingUpgradeContextString(int pBuildingID, int pLevel)
        {
            BuildingDataBag bag = GameData.Instance.BuildingData;
            string name = bag.HasBuildingDataForId(pBuildingID) ? bag.GetBaseBuildingDataById(pBuildingID).Name : pBuildingID.ToString();
            return name + "_" + pLevel;
        }

        private static GeneralBuildingLevelData GetLevelData(int pBuildingID, int pLevel)
        {
            BuildingDataBag bag = GameData.Instance.BuildingData;
            if (!bag.HasBuildingDataForId(pBuildingID) || pLevel < 0 || pLevel >= bag.GetBuildingLevelCount(pBuildingID))
            {
                return null;
            }
            return bag.GetBuildingLevelData(pBuildingID, pLevel);
        }

        /// <summary>
        /// Experience a hero gives when bound into another: its skill level's BindExp (HeroSkillLevels),
        /// times its hero level.
        /// </summary>
        public static int GetBindingExp(int pHeroLevel, int pSkillLevel)
        {
            HeroSkillLevelsData skill = GameData.Instance.HeroSkillLevelsData.GetSkillLevelsDataByIndex(pSkillLevel);
            int bindExp = (skill != null) ? skill.BindExp : 0;
            return bindExp * (pHeroLevel < 1 ? 1 : pHeroLevel);
        }

        /// <summary>
        /// Hero experience gained inside the current level (HeroLevels Exp is the total at each level).
        /// </summary>
        public static int GetDisplayXP(int pLevel, int pExp)
        {
            return pExp - GetHeroLevelExp(pLevel);
        }

        /// <summary>
        /// Experience from the current level to the next; 0 at the last level.
        /// </summary>
        public static int GetDisplayMaxXP(int pLevel)
        {
            HeroLevelsDataBag bag = GameData.Instance.HeroLevelsData;
            if (pLevel >= bag.GetHeroLevelsCount())
            {
                return 0;
            }
            return GetHeroLevelExp(pLevel + 1) - GetHeroLevelExp(pLevel);
        }

        private static int GetHeroLevelExp(int pLevel)
        {
            HeroLevelsDataBag bag = GameData.Instance.HeroLevelsData;
            for (int i = 0; i < bag.GetHeroLevelsCount(); i++)
            {
                HeroLevelsDataBag.HeroLevelsData data = bag.GetHeroLevelsData(i);
                if (data.Level == pLevel)
                {
                    return data.Exp;
                }
            }
            return 0;
        }

        /// <summary>
        /// Skill experience needed for the next skill level: the level's Exp, scaled for blue and
        /// purple heroes (Quality_Blue, Quality_Purple).
        /// </summary>
        public static int GetSkillDisplayMaxXP(int pSkillLevel, HeroQuality pQuality)
        {
            HeroSkillLevelsData skill = GameData.Instance.HeroSkillLevelsData.GetSkillLevelsDataByIndex(pSkillLevel);
            return (skill != null) ? (int)(skill.Exp * GetSkillQualityFactor(pQuality)) : 0;
        }

        /// <summary>
        /// Skill experience inside the current skill level: what is left above the scaled thresholds
        /// of the levels already passed.
        /// </summary>
        public static int GetSkillDisplayXP(int pSkillExp, HeroQuality pQuality)
        {
            HeroSkillLevelsDataBag bag = GameData.Instance.HeroSkillLevelsData;
            int exp = pSkillExp;
            for (int level = 1; level <= bag.GetHeroSkillLevelsCount(); level++)
            {
                int needed = GetSkillDisplayMaxXP(level, pQuality);
                if (needed <= 0 || exp < needed)
                {
                    break;
                }
                exp -= needed;
            }
            return exp;
        }

        private static float GetSkillQualityFactor(HeroQuality pQuality)
        {
            HeroSkillLevelsDataBag bag = GameData.Instance.HeroSkillLevelsData;
            switch (pQuality)
            {
            case HeroQuality.Blue:
                return bag.QualityBlue;
            case HeroQuality.Purple:
                return bag.QualityPurple;
            default:
                return 1f;
            }
        }

        public static string GetHeroCareerName(int pCareer)
        {
            return TextHelper.GetText(HERO_CAREER_TEXT_BASE + pCareer);
        }

        /// <summary>Career names are texts 1600 + career.</summary>
        private const int HERO_CAREER_TEXT_BASE = 1600;

        /// <summary>
        /// A hero's reputation: its level times its star rating from the hero data.
        /// </summary>
        public static int GetHeroReputation(HeroEntity pHeroEntity)
        {
            HeroData data = GameData.Instance.HeroData.GetHeroData(pHeroEntity.HeroID);
            int star = (data != null) ? data.Star : 1;
            return pHeroEntity.Lvl * (star < 1 ? 1 : star);
        }

        /// <summary>
        /// Attack ratio against a defense type as a percent string, e.g. "150%".
        /// </summary>
        public static string getAttackRatioString(int pAttackType, int pDefenseType)
        {
            float ratio = GameData.Instance.AttackRatio.GetRatio(pAttackType, pDefenseType);
            return TextHelper.AddPercentSign((int)System.Math.Round(ratio * 100f));
        }

        /// <summary>
        /// A mission battle is open when every battle its LimitID names has been passed.
        /// </summary>
        public static bool isMissionBattleUnlocked(MissionSharedData pData, int pMissionBattleID)
        {
            EctypeItemData battle = GameData.Instance.DungenData.GetDungeonBattle(pMissionBattleID);
            if (battle == null)
            {
                return false;
            }
            foreach (int limitID in battle.GetAttribute<int[]>(EctypeItemData.EctypeItemAttribute.LimitID))
            {
                if (limitID > 0 && pData.GetStarCount(limitID) <= 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The player has a finished soldier in some army camp, or a living hero placed in a base.
        /// </summary>
        public static bool DoesPlayerHaveFighters()
        {
            DataContainer<ICollection<int>> campIds = DataCenter.Instance.GetData<ICollection<int>>(BuildingManagerData.PLAYERS_ARMY_CAMP_IDS);
            if (campIds != null && campIds.Data != null)
            {
                foreach (int campId in campIds.Data)
                {
                    DataContainer<ArmyCampSharedData> camp = DataCenter.Instance.GetData<ArmyCampSharedData>(ArmyCampSharedData.GetCompletedSoldierSharedDataId(campId));
                    if (camp == null || camp.Data == null)
                    {
                        continue;
                    }
                    foreach (ArmyCampSharedData.SoldierCompleted soldier in camp.Data.GetCompletedSoldiers())
                    {
                        if (soldier.Quantity > 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return DoesPlayerHaveHeroes(true, true);
        }

        /// <summary>
        /// The player has a hero; with pMustBeAssigned only heroes placed in a base count, with
        /// pMustBeAlive only heroes that are not waiting to revive.
        /// </summary>
        public static bool DoesPlayerHaveHeroes(bool pMustBeAssigned, bool pMustBeAlive)
        {
            DataContainer<PlayerHeroData> heroes = DataCenter.Instance.GetData<PlayerHeroData>(PlayerHeroData.PLAYER_HERO_INFO_LIST);
            if (heroes == null || heroes.Data == null)
            {
                return false;
            }
            int now = JALVEDOR.Util.Time.GetCurrentTimeStampSec();
            foreach (HeroEntity hero in heroes.Data.GetHeroMap().Values)
            {
                if (pMustBeAssigned && hero.HeroSiteID <= 0)
                {
                    continue;
                }
                if (pMustBeAlive && hero.DeathEndTime > now)
                {
                    continue;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// While paid hero slots can still be bought the text offers one; else the bag is full.
        /// </summary>
        public static int GetTextIndexForNotEnoughHeroSlots()
        {
            DataContainer<PlayerHeroData> heroes = DataCenter.Instance.GetData<PlayerHeroData>(PlayerHeroData.PLAYER_HERO_INFO_LIST);
            if (heroes != null && heroes.Data != null && heroes.Data.GetUnlockedPaidHeroSlotCount() < heroes.Data.GetMaxBuyableExtraHeroSlots())
            {
                return TEXT_BUY_HERO_SLOT;
            }
            return TEXT_HERO_BAG_FULL;
        }

        /// <summary>
        /// Gang rank title: Member, Leader, ViceLeader, Soldier, Elite (GangSharedData.GangJob).
        /// </summary>
        public static string GetGangMemberTitle(int pJobID)
        {
            return ((GangSharedData.GangJob)pJobID).ToString();
        }
    }
}
