/*
 * Resolves an air strike on enemy buildings and units. PreStartMagic picks a building near the
 * chosen tile, preferring one whose type is listed in BuildTargetType. It then moves the effect's
 * centre onto that building and hands StartMagic to the graphics as the callback. StartMagic
 * damages every enemy non-wall building and every enemy unit within GridAOE of that centre, in one
 * pass. It then ends the magic at once.
 */
using JALVEDOR.AI;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.Util;
using JALVEDOR.Util.ListExtensions;
using System;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Magic
{
    public class AirAssaultMagic : BattleMagic
    {
        private static readonly MagicID ID = MagicID.HELI_ASSAULT;

        /// <summary>
        /// Fraction of a building's current health added as damage, but only for buildings whose
        /// type ID is in BuildTargetType; other buildings take just the flat part.
        /// </summary>
        protected float percentDamageToTargetBuilding;
        /// <summary>
        /// Flat damage taken by every enemy non-wall building in range, whatever its type.
        /// </summary>
        protected int fixedDamageToAllBuilding;

        /// <summary>
        /// enemy units
        /// </summary>
        protected float percentDamageToUnit;
        /// <summary>
        /// Flat part of unit damage; percentDamageToUnit is applied to the unit's current health on
        /// top of it.
        /// </summary>
        protected int fixedDamageToUnit;

        protected AStarList<IAttackableEntity> targetList;
        protected BattleBuildingEntity targetBuilding;
        /// <summary>
        /// Building type IDs preferred as the strike centre and given the percentage damage; filled
        /// from a string attribute by TargetingHelper.SetTargetBuildingType.
        /// </summary>
        protected int[] BuildTargetType;

        public AirAssaultMagic(MagicDataItem stats, TargetingHelper pTargetingHelper, JalvedorBehaviourUpdateGroup pUpdater)
            : base(ID, stats, pTargetingHelper)
        {
            string buildTargetType = stats.GetAttribute<string>(MagicDataItem.MagicAttribute.BuildAssaultTargetType);
            TargetingHelper.SetTargetBuildingType(ref BuildTargetType, buildTargetType);
            fixedDamageToAllBuilding = stats.GetAttribute<int>(MagicDataItem.MagicAttribute.FixedBuildAssault);
            percentDamageToTargetBuilding = stats.GetAttribute<float>(MagicDataItem.MagicAttribute.BuildAssault);
            fixedDamageToUnit = stats.GetAttribute<int>(MagicDataItem.MagicAttribute.FixedAssault);
            percentDamageToUnit = stats.GetAttribute<float>(MagicDataItem.MagicAttribute.Assault);

            // One buffer is allocated here and reused by PreStartMagic and both passes of
            // StartMagic, so each use clears it first.
            targetList = AllocateTargetingBuffer();
            Graphics = new BattleMagicGraphic(ID);
        }

        public override void PreStartMagic(Point2D pPosition)
        {
            targetList.Clear();
            TargetingHelper.GetAvailableTargetsClosestFirst(targetList,
                TargetPhysicalTypeFlags.BuildingsExceptWalls,
                TargetFactionFlags.ENEMIES,
                EntityLivingStateFlags.ALIVE,
                pPosition);
            // With no enemy building the rest is skipped, so the graphics are never pre-started
            // and StartMagic is not handed over.
            if (targetList.Count > 0)
            {
                // Defaults to the closest building. Because the list is ordered closest first, the
                // loop replaces it with the closest building of a listed type, if any.
                targetBuilding = targetList[0] as BattleBuildingEntity;
                for (int i = 0; i < targetList.Count; i++)
                {
                    int findID = (targetList[i] as BattleBuildingEntity).EntityData.ID;
                    if (Array.Exists<int>(BuildTargetType, (int id) => id == findID))
                    {
                        targetBuilding = targetList[i] as BattleBuildingEntity;
                        break;
                    }
                }

                if (targetBuilding != null)
                {
                    // The effect is launched from the chosen tile and aimed at the selected
                    // building's scene position.
                    Vector3 effectPosition = GridUtil.TileCoordToWorldPoint(pPosition, TargetingHelper.Grid, false, Vector3.zero);
                    Graphics.PreStartMagic(effectPosition, GridAOE, StartMagic, targetBuilding.SceneObject.transform.position);

                    // The centre is moved onto the building, so StartMagic's range checks measure
                    // from the building's tile, not the chosen tile.
                    WorldPosition = targetBuilding.SceneObject.transform.position;
                    GridPosition = GridUtil.WorldPointToTileCoord(WorldPosition, TargetingHelper.Grid, false, Vector3.zero);
                }
            }
        }

        public override void StartMagic(Point2D pPosition)
        {
            base.StartMagic(pPosition);

            targetList.Clear();
            TargetingHelper.GetAvailableTargets(targetList, TargetPhysicalTypeFlags.BuildingsExceptWalls, TargetFactionFlags.ENEMIES, EntityLivingStateFlags.ALIVE);

            targetList.FastRemoveUnless(IsInRange);

            for (int i = 0, n = targetList.Count; i < n; ++i)
            {
                IAttackableEntity target = targetList[i];
                // Example: with fixed 100 and percent 0.2, a listed building at 1000 current
                // health takes 100 + 0.2 × 1000 = 300, while an unlisted one takes 100.
                float damageMult = Array.Exists<int>(BuildTargetType, (int id) => id == (target as BattleBuildingEntity).EntityData.ID) ? percentDamageToTargetBuilding : 0;
                ApplyMagicDamage(target, fixedDamageToAllBuilding, damageMult);
            }

            targetList.Clear();
            TargetingHelper.GetAvailableTargets(targetList, TargetPhysicalTypeFlags.Units, TargetFactionFlags.ENEMIES, EntityLivingStateFlags.ALIVE);

            targetList.FastRemoveUnless(IsInRange);

            for (int i = 0, n = targetList.Count; i < n; ++i)
            {
                IAttackableEntity target = targetList[i];
                ApplyMagicDamage(target, fixedDamageToUnit, percentDamageToUnit);
            }

            // All damage lands within this call, so IsPlaying, set by base.StartMagic, is reset
            // and OnMagicEnded fires before it returns.
            OnMagicEnd();
        }
    }
}
