/*
 * Drives a tank graphic across the grid and damages what it passes until the graphic starts ending
 * or the tank leaves the grid. The constructor resolves the configured building type list and
 * installs a TankMagicGraphic, which OnTick casts back to read its ending state and the buildings
 * it touches. Each tick moves WorldPosition and GridPosition with the tank, hits the affected
 * buildings and the in-range enemy ground units, and calls EndMagic once the run is over.
 */
using System;
using UnityEngine;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Magic;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.Util.ListExtensions;
using JALVEDOR.AI;

namespace JALVEDOR.ZenriTia.Magic
{
    public class TankAssaultMagic : TickingBattleMagic
    {
        private static readonly MagicID ID = MagicID.TANK_ASSAULT;
        protected float percentDamageToTargetBuilding;
        protected int fixedDamageToAllBuilding;
        protected float percentDamageToUnit;
        protected int fixedDamageToUnit;
        protected readonly int MagicRadius = 4;
        protected int[] buildTargetType;
        protected Point2D targetPosition;
        protected Func<IAttackableEntity, bool> IsGroundUnit;

        public TankAssaultMagic(MagicDataItem stats, TargetingHelper pTargetingHelper, JALVEDOR.Util.JalvedorBehaviourUpdateGroup pUpdater)
            : base(ID, stats, pTargetingHelper, pUpdater)
        {
            string targetType = stats.GetAttribute<string>(MagicDataItem.MagicAttribute.BuildAssaultTargetType);
            // Turns the attribute string into the building IDs that also take percent damage; all
            // other buildings take only the fixed damage.
            TargetingHelper.SetTargetBuildingType(ref buildTargetType, targetType);

            fixedDamageToAllBuilding = stats.GetAttribute<int>(MagicDataItem.MagicAttribute.FixedBuildAssault);
            percentDamageToTargetBuilding = stats.GetAttribute<float>(MagicDataItem.MagicAttribute.BuildAssault);
            fixedDamageToUnit = stats.GetAttribute<int>(MagicDataItem.MagicAttribute.FixedAssault);
            percentDamageToUnit = stats.GetAttribute<float>(MagicDataItem.MagicAttribute.Assault);
            Graphics = new TankMagicGraphic(ID, TargetingHelper.Grid);
            IsGroundUnit = CheckIsGroundUnit;
        }

        public override bool CheckMagic(Point2D pGridPoint)
        {
            // A defended tile is refused with an on-screen error, so the magic cannot start there.
            if (TargetingHelper.Grid.IsTileDefend(pGridPoint))
            {
                OverScreenText.Clear();
                OverScreenText.Push(TextHelper.GetText(34187), OverScreenText.Intention.Error);
                return false;
            }

            return true;
        }

        public override void StartMagic(Point2D pPosition)
        {
            base.StartMagic(pPosition);
            // Stores the tile under the graphic's target position, converted from world
            // coordinates.
            targetPosition = GridUtil.WorldPointToTileCoord(Graphics.GetTargetPosition(), TargetingHelper.Grid);
        }

        protected override void OnTick(float pElapsedTimeSinceLastTick, AStarList<IAttackableEntity> pAffectingTargets)
        {
            {
                Vector3 currentTankPosition = Graphics.GetCurrentPosition();
                WorldPosition = currentTankPosition;
            }
            bool inGrid = GridUtil.IsWorldPointInsideGrid(WorldPosition, TargetingHelper.Grid);
            // Damage is dealt only while the graphic is not ending and the tank is inside the
            // grid; if either condition fails, the magic ends on this tick.
            if (!((TankMagicGraphic)Graphics).IsEndingMagic && inGrid)
            {
                GridPosition = GridUtil.WorldPointToTileCoord(WorldPosition, TargetingHelper.Grid);
                foreach (BattleBuildingEntity iter in ((TankMagicGraphic)Graphics).GetAffectedBuildingCollection())
                {
                    var buildingEntity = iter;
                    // Percent damage applies only when this building's data ID appears in
                    // buildTargetType; a building not in the list takes just the fixed amount.
                    float buildingPercentDamage = Array.Exists(buildTargetType, id => id == buildingEntity.EntityData.ID) ? percentDamageToTargetBuilding : 0f;
                    // Unlike the other ticking magics, these amounts are not scaled by elapsed
                    // time, so each tick deals the full value; e.g. 50 fixed damage over 10 ticks
                    // gives 500.
                    ApplyMagicDamage(iter, fixedDamageToAllBuilding, buildingPercentDamage);
                }

                // The shared list is emptied first, so only this tick's query results are damaged.
                pAffectingTargets.Clear();
                TargetingHelper.GetAvailableTargets(pAffectingTargets, TargetPhysicalTypeFlags.Units, TargetFactionFlags.ENEMIES, EntityLivingStateFlags.ALIVE);
                pAffectingTargets.FastRemoveUnless(IsInRange);
                // Keeps only ground units, using the delegate cached in the constructor.
                pAffectingTargets.FastRemoveUnless(IsGroundUnit);
                foreach (IAttackableEntity target in pAffectingTargets)
                {
                    ApplyMagicDamage(target, fixedDamageToUnit, percentDamageToUnit);
                }
            }
            else
            {
                EndMagic();
            }
        }

        private bool CheckIsGroundUnit(IAttackableEntity pEntity)
        {
            AbstractBattleMobileUnit enemy = pEntity as AbstractBattleMobileUnit;
            return enemy.MoveType == UnitType.Ground;
        }
    }
}
