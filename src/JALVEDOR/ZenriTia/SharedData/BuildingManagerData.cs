/*
 * Groups four string keys sharing the class prefix and two plain value structs for building shop
 * and upgrade entries. The class holds no state or methods.
 */
namespace JALVEDOR.ZenriTia.SharedData
{
    public class BuildingManagerData
    {
        const string PREFIX = "JALVEDOR.ZenriTia.SharedData.BuildingManagerData.";

        public const string AVAILABLE_STORE_BUILDINGS = PREFIX + "AVAILABLE_STORE_BUILDINGS";
        public const string BUILDINGS_LEVEL_TABLE = PREFIX + "BUILDINGS_LEVEL_TABLE";
        public const string NEXT_BUILDING_TO_BE_COMPLETED = PREFIX + "NEXT_BUILDING_TO_BE_COMPLETED";
        public const string PLAYERS_ARMY_CAMP_IDS = PREFIX + "PLAYERS_ARMY_CAMP_IDS";

        /// <summary>
        /// Per building type: how many are built, the maximum allowed, and whether the next one's
        /// prerequisite is met.
        /// </summary>
        public struct ShopBuildingInfo
        {
            public int builtCount;
            public int buildingMax;
            public bool hasMetPrerequisiteForNextBuilding;
        }

        public struct BuildingUpgradeInfo
        {
            public int indexId;
            public int completedTimeStamp;
        }
    }
}
