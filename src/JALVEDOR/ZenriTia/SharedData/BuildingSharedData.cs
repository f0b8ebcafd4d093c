namespace JALVEDOR.ZenriTia.SharedData
{
    /// <summary>
    /// Building facts shared between the base and the battle code.
    /// </summary>
    public class BuildingSharedData
    {
        /// <summary>
        /// Buildings that units do not interact with as targets, by building id
        /// (BuildingDataBag.BuildingType).
        /// </summary>
        public enum NonInteractiveBuildingType
        {
            WALL = 13
        }
    }
}
