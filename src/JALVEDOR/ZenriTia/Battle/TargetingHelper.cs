/*
 * Collects attackable entities for battle targeting from the unit and building managers, filtered
 * by physical type, faction and living state. GetAvailableTargets does the gathering, and the
 * other lookups call it first and then narrow or order the same output list by distance from a
 * point. Factions are relative: whether this helper sits on the attacking side decides which
 * concrete side ALLIES and ENEMIES mean. One static comparer is shared by every instance, and its
 * origin is set right before each sort. Nothing clears the output list first, so results are
 * appended to whatever the caller left in it.
 */
namespace JALVEDOR.ZenriTia.Battle
{
    using JALVEDOR.ZenriTia.Buildings;
    using JALVEDOR.ZenriTia.Data;
    using JALVEDOR.ZenriTia.FightClub;
    using JALVEDOR.ZenriTia.Soldier;
    using JALVEDOR.Util.ListExtensions;
    using System;
    using System.Linq;

    public class TargetingHelper
    {
        /// <summary>
        /// Decides whether ALLIES maps to the attacker side and ENEMIES to the defender side, or
        /// the reverse.
        /// </summary>
        private bool IsAttackingTeam = true;

        public TargetingHelper(BattleMobileUnitManager pUnitManager, BattleBuildingManager pBuildingManager, bool pIsAttackingTeam = true)
        {
            this.UnitManager = pUnitManager;
            this.BuildingManager = pBuildingManager;
            this.IsAttackingTeam = pIsAttackingTeam;
        }

        public BattleMobileUnitManager UnitManager { get; private set; }
        public BattleBuildingManager BuildingManager { get; private set; }
        public Grid Grid => BuildingManager.Grid;

        /// <summary>
        /// Static and mutable, so every helper instance shares one origin; each caller must set
        /// origin just before sorting.
        /// </summary>
        private static readonly BattleUtils.SortUnitsByDistance<IAttackableEntity> distanceComparer;
        /// <summary>
        /// Cached delegate bound to distanceComparer, so sorting does not create a new delegate on
        /// each call.
        /// </summary>
        private static readonly AI.AStarList<IAttackableEntity>.CompareFunc SortByDistanceIncreasing;

        static TargetingHelper()
        {
            distanceComparer = new BattleUtils.SortUnitsByDistance<IAttackableEntity>();
            SortByDistanceIncreasing = distanceComparer.Compare;
        }

        public void GetAvailableTargetsClosestFirst(AI.AStarList<IAttackableEntity> pOutput, TargetPhysicalTypeFlags pWhichTargets, TargetFactionFlags pWhichFactions, EntityLivingStateFlags pWhichLivingStates, Point2D pPoint)
        {
            GetAvailableTargets(pOutput, pWhichTargets, pWhichFactions, pWhichLivingStates);

            // The origin must be set before Sort because the comparer reads it on every
            // comparison.
            distanceComparer.origin = pPoint;
            pOutput.Sort(SortByDistanceIncreasing);
        }

        public void GetAvailableTargetsClosestFirst(AI.AStarList<IAttackableEntity> pOutput, TargetPhysicalTypeFlags pWhichTargets, TargetFactionFlags pWhichFactions, EntityLivingStateFlags pWhichLivingStates, Point2D pPoint, float pRadiusSquared)
        {
            // Same as the overload above, but entries whose squared distance is greater than
            // pRadiusSquared are dropped. A point exactly on the radius is kept.
            GetAvailableTargets(pOutput, pWhichTargets, pWhichFactions, pWhichLivingStates);

            // i only advances when an item stays, so the entry that now fills slot i after a
            // removal is checked next. Order does not matter here because the list is sorted
            // afterwards.
            int i = 0;
            while (i < pOutput.Count)
            {
                float distanceToTarget = (pOutput[i].CurrentPosition - pPoint).MagnitudeSquared;

                // remove if item is out of radius
                if (distanceToTarget > pRadiusSquared)
                {
                    pOutput.RemoveAtIgnoreOrdering(i);
                }
                else
                {
                    i++;
                }
            }

            distanceComparer.origin = pPoint;
            pOutput.Sort(SortByDistanceIncreasing);
        }

        /// <summary>
        /// Leaves at most one entry in pOutput, the nearest by squared distance. When nothing is
        /// found, the list is left as GetAvailableTargets produced it. If two entries tie, the
        /// first one wins because the test is strictly less than.
        /// </summary>
        public void GetClosetsAvailableTarget(AI.AStarList<IAttackableEntity> pOutput, TargetPhysicalTypeFlags pWhichTargets, TargetFactionFlags pWhichFactions, EntityLivingStateFlags pWhichLivingStates, Point2D pPoint)
        {
            GetAvailableTargets(pOutput, pWhichTargets, pWhichFactions, pWhichLivingStates);

            float minDistance = float.MaxValue;
            IAttackableEntity closestEntity = null;
            for (int i = 0; i < pOutput.Count; ++i)
            {
                float distanceSquared = (pOutput[i].CurrentPosition - pPoint).MagnitudeSquared;
                if (distanceSquared < minDistance)
                {
                    closestEntity = pOutput[i];
                    minDistance = distanceSquared;
                }
            }

            if (closestEntity != null)
            {
                pOutput.Clear();
                pOutput.Add(closestEntity);
            }
        }

        /// <summary>
        /// With filtering off, every unit in the source is copied. With filtering on, a unit is
        /// copied only if its flying or ground kind matches the Flying or Ground bits in
        /// pAcceptableAirGroundTypes.
        /// </summary>
        private static void CopyFilteredByPhysicalType(AI.AStarList<IAttackableEntity> pOutputList, AI.AStarList<AbstractBattleMobileUnit> pSourceList, bool pShouldFilter, TargetPhysicalTypeFlags pAcceptableAirGroundTypes)
        {
            if (pShouldFilter)
            {
                pOutputList.AddRangeIf(pSourceList, IsAcceptablePhysicalType, pAcceptableAirGroundTypes);
            }
            else
            {
                pOutputList.AddRange(pSourceList);
            }
        }

        /// <summary>
        /// Gets all available targets based on the attacker team parameter.
        /// If this helper belongs to the attacking team, enemies refers to the 
        /// defending team. The reverse is also valid.
        /// </summary>
        public void GetAvailableTargets(AI.AStarList<IAttackableEntity> pOutput, TargetPhysicalTypeFlags pWhichTargets, TargetFactionFlags pWhichFactions, EntityLivingStateFlags pWhichLivingStates = EntityLivingStateFlags.ALIVE)
        {
            var targtingBuildings = (pWhichTargets & TargetPhysicalTypeFlags.BuildingsExceptWalls) != 0;
            var targetingWalls = (pWhichTargets & TargetPhysicalTypeFlags.Walls) != 0;
            var targetingHeroes = (pWhichTargets & TargetPhysicalTypeFlags.Heroes) != 0;
            var targetingSoldiers = (pWhichTargets & TargetPhysicalTypeFlags.Soldiers) != 0;
            // The filter is needed only when some but not all of the Heroes bits are requested. If
            // all Heroes bits are set, every hero is copied unfiltered.
            var targetAGFilterForHeroNeeded = (pWhichTargets & TargetPhysicalTypeFlags.Heroes) != TargetPhysicalTypeFlags.Heroes;
            var targetAGFilterForSoldierNeeded = (pWhichTargets & TargetPhysicalTypeFlags.Soldiers) != TargetPhysicalTypeFlags.Soldiers;

            // Turns the relative faction flags into concrete sides. For example, a defending
            // helper asked for ENEMIES targets the attacker side, and an attacking helper asked
            // for ALLIES does too.
            var targetedFactionIsAttacker = (this.IsAttackingTeam && (pWhichFactions & TargetFactionFlags.ALLIES) != 0) || (!this.IsAttackingTeam && (pWhichFactions & TargetFactionFlags.ENEMIES) != 0);
            var targetedFactionIsDefender = (this.IsAttackingTeam && (pWhichFactions & TargetFactionFlags.ENEMIES) != 0) || (!this.IsAttackingTeam && (pWhichFactions & TargetFactionFlags.ALLIES) != 0);

            // targeting those in the attacker faction
            if (targetedFactionIsAttacker)
            {
                // targeting buildings of the attacker faction
                if (targtingBuildings)
                {
                    // In a FightClub match, only the attacker building closest to Point2D.zero is
                    // added, not every building. Any other building manager adds no attacker
                    // buildings here.
                    if (BuildingManager is FightClubBuildingManager)
                    {
                        float distance;
                        var closestBuilding = (BuildingManager as FightClubBuildingManager).GetClosestAttackerBuilding(Point2D.zero, out distance);
                        pOutput.Add(closestBuilding);
                    }
                }

                // targeting heroes of the attacker faction
                if (targetingHeroes)
                {
                    var heroList = this.UnitManager.GetAttackerHeroes().GetAllHeros();

                    CopyFilteredByPhysicalType(pOutput, heroList, targetAGFilterForHeroNeeded, pWhichTargets);
                }

                // targeting soldiers of the attacker faction
                if (targetingSoldiers)
                {
                    var soldierList = this.UnitManager.GetAttackerSoldiers().GetAllSoldiers();

                    CopyFilteredByPhysicalType(pOutput, soldierList, targetAGFilterForSoldierNeeded, pWhichTargets);
                }
            }

            // targeting those in the defender faction
            if (targetedFactionIsDefender)
            {
                // targeting heroes of the defender faction
                if (targetingHeroes)
                {
                    var heroList = this.UnitManager.GetDefenderHeroes().GetAllHeros();
                    CopyFilteredByPhysicalType(pOutput, heroList, targetAGFilterForHeroNeeded, pWhichTargets);
                }

                // targeting soldiers of the defender faction
                if (targetingSoldiers)
                {
                    var soldierList = this.UnitManager.GetDefenderSoldiers().GetAllSoldiers();
                    CopyFilteredByPhysicalType(pOutput, soldierList, targetAGFilterForSoldierNeeded, pWhichTargets);
                }

                // targeting building of the defender faction
                if (targtingBuildings)
                {
                    // The FightClub path adds one defender building closest to the origin and does
                    // not look at the Walls flag. Otherwise, walls are included only when the
                    // Walls bit is set.
                    if (BuildingManager is FightClubBuildingManager)
                    {
                        float distance;
                        var closestBuilding = (BuildingManager as FightClubBuildingManager).GetClosestDefenderBuilding(Point2D.zero, out distance);
                        pOutput.Add(closestBuilding);
                    }
                    else if(targetingWalls)
                    {
                        BuildingManager.GetDefenderBuildingsAttackable(pOutput);
                    }
                    else
                    {
                        BuildingManager.GetDefenderBuildingsAttackableExceptWalls(pOutput);
                    }
                }
            }

            // match the living state
            pOutput.FastRemoveUnless(MatchesDeadOrAlive, pWhichLivingStates);
        }

        /// <summary>
        /// Parses a comma-separated list of integers into a new array that replaces the caller's
        /// array. Null or empty input leaves the caller's array as it is. A piece that fails to
        /// parse becomes 0, since TryParse sets its out value to zero on failure. For example, "3,
        /// 7,x" becomes [3, 7, 0].
        /// </summary>
        public void SetTargetBuildingType(ref int[] pBuildTargetType, string pTargetBuildingTypeStr)
        {
            if (!string.IsNullOrEmpty(pTargetBuildingTypeStr))
            {
                string[] targetBuildingTypeStr = pTargetBuildingTypeStr.Split(",".ToCharArray());
                pBuildTargetType = new int[targetBuildingTypeStr.Length];

                for (int i = 0; i < targetBuildingTypeStr.Length; i++)
                {
                    int targetType = -1;
                    int.TryParse(targetBuildingTypeStr[i].Trim(), out targetType);

                    pBuildTargetType[i] = targetType;
                }
            }
        }

        /// <summary>
        /// If the pLivingStates param contains ALIVE, the check will include alive enemies. The same goes for the DEAD leftover parameter.
        /// </summary>
        private static bool MatchesDeadOrAlive(IAttackableEntity x, EntityLivingStateFlags pLivingStates)
        {
            // Health of zero or below counts as dead. If both flags are passed, every entity
            // matches; if neither is passed, none do.
            return
                (x.CurrentHealth > 0 && (pLivingStates & EntityLivingStateFlags.ALIVE) != 0) ||
                (x.CurrentHealth <= 0 && (pLivingStates & EntityLivingStateFlags.DEAD) != 0);
        }

        /// <summary>
        /// Flying units pass if the flags contain Flying, ground units pass if the flags contain Ground.
        /// </summary>
        private static bool IsAcceptablePhysicalType(IAttackableEntity x, TargetPhysicalTypeFlags pPhysicalType)
        {
            // Each unit is either flying or ground, so passing both Flying and Ground accepts
            // every unit.
            return (BattleUtils.IsFlyingUnit(x) && (pPhysicalType & TargetPhysicalTypeFlags.Flying) != 0) || 
                (!BattleUtils.IsFlyingUnit(x) && (pPhysicalType & TargetPhysicalTypeFlags.Ground) != 0);
        }
    }
}
