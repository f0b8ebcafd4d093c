using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Data;
using UnityEngine;

namespace JALVEDOR.ZenriTia.FightClub
{
    /// <summary>
    /// A team's base in the fight club arena. It has no level HP of its own: the battle
    /// controller sets it from the team's heroes when the fight starts (SetBaseHP).
    /// </summary>
    public class FightClubBuildingEntity : BattleBuildingEntity
    {
        public FightClubBuildingEntity(int pIndexId, FightClubBuildingManager pBuildingManager, BaseBuildingData pEntityData, int pLevel, Point2D pTopLeftCoord, GameObject pSceneObject) :
            base(pIndexId, pBuildingManager, pEntityData, pLevel, pTopLeftCoord, pSceneObject)
        {
        }

        /// <summary>
        /// Sets both the limit and the current health; a base given 0 counts as destroyed.
        /// </summary>
        public void SetBaseHP(float pHP)
        {
            MaxHealth = Mathf.Max(0, pHP);
            CurrentHealth = MaxHealth;

            if (battleSharedData.BuildingData.ContainsKey(IndexId))
            {
                battleSharedData.BuildingData[IndexId].Health = CurrentHealth;
                battleSharedDataContainer.ScheduledNotificationRequested = true;
            }
        }
    }
}
