/*
 * Base class for defensive buildings. It holds the set of attacking units in sight, the building's
 * center tile, its defendable level data and the unit manager. It raises AttackersOnSightChanged
 * with the live set whenever a subclass refreshes that set. Subclasses use the interval constant
 * and the timestamp to limit how often they refresh.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.Buildings
{
    public class BattleDefensiveBuildingEntity : BuffableBattleBuildingEntity
    {
        protected const float ATTACKERS_CHECK_INTERVAL = 0.5f;

        // Non-serialized fields
        protected HashSet<AbstractBattleMobileUnit> attackersOnSight;
        protected Point2D buildingCenter;
        protected DefendableBuildingLevelData levelData;
        protected float attackersCheckedTimestamp;

        public BattleDefensiveBuildingEntity(int pIndexId,
                                             BuildingManager pBuildingMan,
                                             BattleMobileUnitManager pUnitManager,
                                             BaseBuildingData pEntityData,
                                             int pLevel,
                                             Point2D pTopLeftCoord,
                                             GameObject pInstantiatedObject)
            : base(pIndexId, pBuildingMan, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
        {
            attackersOnSight = new HashSet<AbstractBattleMobileUnit>();
            mobileUnitManager = pUnitManager;
            // The cast gives null when the level data is not DefendableBuildingLevelData.
            levelData = GameData.Instance.BuildingData.GetBuildingLevelData(pEntityData.ID, pLevel) as DefendableBuildingLevelData;
            // Half the size, in integer terms, is added to the top-left corner, so a 3x3 building
            // gets a center offset of (1,1).
            buildingCenter = TopLeftCoords + new Point2D(Size.x >> 1, Size.y >> 1);
            attackersCheckedTimestamp = float.MinValue; // Don't want the first check interval to fail
        }

        public event System.Action<ICollection<AbstractBattleMobileUnit>> AttackersOnSightChanged;
        /// <summary>
        /// Returns the live set, not a copy, so holders see later refreshes.
        /// </summary>
        public ICollection<AbstractBattleMobileUnit> AttackersOnSight { get { return attackersOnSight; } }
        public BattleMobileUnitManager mobileUnitManager { get; private set;}

        public virtual void AddDefender(AbstractBattleMobileUnit pBattleDefenderUnit)
        {
            // Overriding in subclass
        }

        protected void OnAttackersOnSightChanged()
        {
            // Handlers receive the same set object, not a snapshot; nothing happens when no
            // handler is attached.
            if (AttackersOnSightChanged != null)
            {
                AttackersOnSightChanged(attackersOnSight);
            }
        }
    }
}
