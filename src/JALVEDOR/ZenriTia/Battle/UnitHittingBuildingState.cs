/*
 * Attack loop of a unit against a building, or against a wall standing between the unit and the
 * target it really wants. On entry the unit turns to the building's center, and its first blow
 * lands once the turn is done. Later blows go through the WeaponAttackSynchronizer every
 * AttackInterval while PositionToAttack stays in range. Each tick checks, in order, death,
 * retaliation against a unit that hit it, the end of the target and range, and leaves for Dying,
 * MovingToUnit, Deployed or the desired target, or back to MovingToBuilding.
 */
namespace JALVEDOR.ZenriTia.Battle
{
    using System;
    using JALVEDOR.ZenriTia.Buildings;
    using JALVEDOR.ZenriTia.Data;
    using static JALVEDOR.ZenriTia.Data.BuildingDataBag;
    using JALVEDOR.ZenriTia.SharedData;
    using JALVEDOR.ZenriTia.StateMachine;
    using JALVEDOR.DC;
    using JALVEDOR.StateMachine;
    using UnityEngine;

    public class UnitHittingBuildingState :  BattleState
    {
        public BattleBuildingEntity BuildingTarget { get; private set; }
        
        /// <summary>
        /// The tile of the building the unit aims at; range checks use this tile, not the
        /// building's center.
        /// </summary>
        public Point2D PositionToAttack { get; private set;}

        /// <summary>
        /// Upper bound, in tiles, on the distance at which another wall's destruction makes the
        /// unit reconsider its target.
        /// </summary>
        private const float MAX_WALL_RANGE = 30f;
        /// <summary>
        /// The target behind a wall; null when the building itself is the target.
        /// </summary>
        private IAttackableEntity           desiredTarget;
        private float                       lastTimeHitTarget;
        private WeaponAttackSynchronizer    weaponAttackSynchronizer;
        private BattleSettingsData          battleSettingsData;
        private AbstractBattleMobileUnit    attackerSinceLastUpdate;

        /// <summary>
        /// Stays subscribed to Controller.WallDestroyed for the object's life; its IsEnabled flag
        /// is on only between OnEnter and OnExit.
        /// </summary>
        public ActionProxy<BattleBuildingEntity> wallDestroyedActionProxy;
        
        public UnitHittingBuildingState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine) :  base(pController, pMobileUnit, pMachine)
        {
            // float.MaxValue keeps the timed check in CheckHittingTarget false until the first
            // forced hit stores a real time, since 5 - float.MaxValue is far below any interval.
            lastTimeHitTarget = float.MaxValue;
            
            weaponAttackSynchronizer = new WeaponAttackSynchronizer(pMobileUnit);

            // Hit and wall events are wired once per state object and unwired in Dispose.
            Unit.EntityWasHitEvent += OnBeingHit;
            
            DataContainer<BattleSettingsData> settingsDataContainer = DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS);
            battleSettingsData = settingsDataContainer.Data;
	        
            wallDestroyedActionProxy = new ActionProxy<BattleBuildingEntity>(WallDestroyedEventHandler);
            wallDestroyedActionProxy.IsEnabled = false;
            Controller.WallDestroyed += wallDestroyedActionProxy.Invoke;
        }


        public override void Dispose()
        {
            Unit.EntityWasHitEvent -= OnBeingHit;
            
            Controller.WallDestroyed -= wallDestroyedActionProxy.Invoke;
            
            base.Dispose();
        }

        private void OnBeingHit(IAttackableEntity pEntityHit, Damage pDamage)
        {
            if (pDamage.IsRegularDamage())
            {
                attackerSinceLastUpdate = pDamage.AttackerEntity as AbstractBattleMobileUnit;
            }
        }

        /// <summary>
        /// No desired target, the attacker goes and hit and walls in the way or the aimed building  
        /// </summary>
        public void Initialize(BattleBuildingEntity pTarget, Point2D pAimedPos)
        {
            // Both overloads aim the weapon synchronizer at the building, even when a desired
            // target lies behind it.
            PositionToAttack = pAimedPos;
            BuildingTarget = pTarget;
            weaponAttackSynchronizer.SetTarget(pTarget);
            // Clearing it makes IsTargetDestroyed and OnTargetDestroyed consider the building
            // alone.
            desiredTarget = null;
        }

        /// <summary>
        /// The attacker want to hit the building (pTarget) because there is a Wall in between and it direcly follows the path from wall to desiredTarget
        /// </summary>
        /// <param name="pTarget">The wall target</param>
        /// <param name="pDesiredTarget">The unit wish to hit</param>
        /// <param name="pAimedTile">The tile some tile in the wall being attacked</param>
        public void Initialize(BattleBuildingEntity pTarget, IAttackableEntity pDesiredTarget, Point2D pAimedTile)
        {
            PositionToAttack = pAimedTile;
            BuildingTarget = pTarget;
            weaponAttackSynchronizer.SetTarget(pTarget);
            desiredTarget = pDesiredTarget;
        }

        public override void OnEnter()
        {
            // Drops hits recorded while another state was active.
            attackerSinceLastUpdate = null;
            
            weaponAttackSynchronizer.Init();
            // OnUnitFacingTarget runs when the turn completes and forces the first attack without
            // waiting for AttackInterval.
            FaceTarget();
            wallDestroyedActionProxy.IsEnabled = true;
        }

        public override void OnProcess()
        {
            if (!Unit.IsAlive)
            {
                OnUnitDead();
            }
            else if (attackerSinceLastUpdate != null && battleSettingsData.DoUnitsRetaliate)
            {
                // When this branch is taken, the destroyed and range checks below are skipped for
                // this tick, even if no switch happens.
                bool takeAttacker = ShouldSwitchTargets(attackerSinceLastUpdate);

                if (takeAttacker)
                {
                    AttackNewTarget(attackerSinceLastUpdate);

                    attackerSinceLastUpdate = null;
                }
            }
            else
            if (IsTargetDestroyed())
            {
                // Leaving waits while the Attack animation plays, so a swing in progress finishes
                // before the state changes.
                bool attackAnimationInProgress = weaponAttackSynchronizer.MobileUnit.MeshAnimator.CurrentAnimation != null &&
                                                 weaponAttackSynchronizer.MobileUnit.MeshAnimator.CurrentAnimation.Name.Equals("Attack");
                
                if (!attackAnimationInProgress)
                {
                    OnTargetDestroyed();
                }
            }
            else if(BattleUtils.IsInAttackRange(Unit, PositionToAttack))
            {
                // In range, the unit attacks if AttackInterval has passed since its last blow.
                CheckHittingTarget();
            }
            else
            {
                bool attackAnimationInProgress = weaponAttackSynchronizer.MobileUnit.MeshAnimator.CurrentAnimation != null &&
                                                 weaponAttackSynchronizer.MobileUnit.MeshAnimator.CurrentAnimation.Name.Equals("Attack");
                
                if (!attackAnimationInProgress)
                {
                    OnTargetOutOfRange();
                }
            }

            // Cleared on every tick, so only hits since the previous tick are considered.
            attackerSinceLastUpdate = null;
        }

        public override void OnExit()
        {
            weaponAttackSynchronizer.SetTarget(null);
            wallDestroyedActionProxy.IsEnabled = false;
        }

        private bool IsTargetDestroyed()
        {
            // A desired target that has died also ends the wall attack, even while the wall still
            // stands.
            bool desiredTargetDestroyed = desiredTarget != null && desiredTarget.CurrentHealth <= 0;
            return BuildingTarget.IsDestroyed || desiredTargetDestroyed;
        }

        private void OnTargetOutOfRange()
        {
            // The unit walks back to the same tile; the wall case keeps the desired target, while
            // other buildings use the overload that clears it.
            Machine.ChangeToState((int)AttackerState.MovingToBuilding);
            UnitMovingToBuildingState nextState = Machine.GetState((int) AttackerState.MovingToBuilding) as UnitMovingToBuildingState;

            // We do this because a wall is a special kind of building, after destroy it doesn't go back to attack the desired target
            if (BuildingTarget.IsWall())
            {
                nextState.InitializeWithWall(BuildingTarget, desiredTarget, PositionToAttack);
            }
            else
            {
                nextState.Initialize(BuildingTarget, PositionToAttack);
            }
        }

        protected virtual bool ShouldSwitchTargets(AbstractBattleMobileUnit pAttackerUnit)
        {
            // For buildings that are neither towers nor walls, any mobile attacker that hit the
            // unit is worth turning to.
            bool switchTargets = true;
            BuildingType buildingId = (BuildingType) BuildingTarget.EntityData.ID;
            bool isDamagingBuilding = IsDamagingBuilding(buildingId);

            if (isDamagingBuilding)
            {
                // A unit attacking one of the four tower types keeps attacking it.
                switchTargets = false;
            }
            else if (buildingId == BuildingType.Wall)
            {
                // units attacking each other by mistake (ie: they can't actually touch each other)
                bool sameType = pAttackerUnit.MoveType == Unit.AttackTargetType || Unit.AttackTargetType == UnitType.Any;
                // The attacker must have the move type this unit targets, or the unit must target
                // Any, and it must be reachable; otherwise the wall stays the target.
                bool canReach = BattleUtils.CanReachUnitTarget(Unit, pAttackerUnit);
                if (sameType && canReach)
                {
                    // Calculating times
                    bool attackerWithinRange      = IsAttackerWithinRange(pAttackerUnit);
                    float timeForMeToKillAttacker = TimeForMeToKillAttacker(pAttackerUnit);
                    float timeForMeToKillWall     = TimeForMeToKillWall(BuildingTarget);
                    bool timeFavorsMe             = timeForMeToKillAttacker < timeForMeToKillWall; 
                    float timeAttackerKillsMe     = TimeForAttackerToKillMe(pAttackerUnit);
                    bool timeFavorsAttacker       = timeForMeToKillAttacker < timeAttackerKillsMe; 
                    
                    // Example: attacker health 100 over my 20 DPS at coefficient 1 takes 5 s, and
                    // wall health 300 takes 15 s. My health 80 over the attacker's 10 DPS lasts 8
                    // s. Since 5 < 15 and 5 < 8, the unit switches if the attacker is in range. If
                    // my damage rate is zero, float division makes both kill times infinite, so
                    // there is no switch.
                    switchTargets = attackerWithinRange && timeFavorsMe && timeFavorsAttacker;
                }
                else
                {
                    switchTargets = false;
                }
            }

            return switchTargets;
        }

        private static bool IsDamagingBuilding(BuildingType buildingId)
        {
             bool isDamagingBuilding =  buildingId == BuildingType.WatchTower ||
                                       buildingId == BuildingType.MagicTower ||
                                       buildingId == BuildingType.ArcherTower ||
                                       buildingId == BuildingType.CannonTower;
            return isDamagingBuilding;
        }

        private float TimeForAttackerToKillMe(AbstractBattleMobileUnit pAttackerUnit)
        {
            // Seconds for the attacker to kill this unit: my current health divided by its damage
            // per second, scaled by its attack type against my defense type.
            float damageCoefficient = BattleUtils.GetDamageCoefficient(pAttackerUnit.AttackType, Unit.DefenseType);
            float timeAttackerKillsMe = Unit.CurrentHealth / (pAttackerUnit.DamagePerSecond * damageCoefficient);
            return timeAttackerKillsMe;
        }

        private float TimeForMeToKillAttacker(AbstractBattleMobileUnit pAttackerUnit)
        {
            float damageCoefficient = BattleUtils.GetDamageCoefficient(Unit.AttackType, pAttackerUnit.DefenseType);
            float timeForMeToKillAttacker = pAttackerUnit.CurrentHealth / (Unit.DamagePerSecond * damageCoefficient);
            return timeForMeToKillAttacker;
        }

        private float TimeForMeToKillWall(BattleBuildingEntity pWall)
        {
            // The wall's defense type comes from the building data for its ID and level.
            DefendableBuildingLevelData wallLevelData = GameData.Instance.BuildingData.GetBuildingLevelData(pWall.EntityData.ID, pWall.Level) as DefendableBuildingLevelData;

            float damageCoefficient = BattleUtils.GetDamageCoefficient(Unit.AttackType, wallLevelData.Defense.Type);
            float timeForMeToKillWall = pWall.CurrentHealth / (Unit.DamagePerSecond * damageCoefficient);
            return timeForMeToKillWall;
        }

        private bool IsAttackerWithinRange(AbstractBattleMobileUnit pAttackerUnit)
        {
            bool attackerWithinRange = BattleUtils.IsInAttackRange(Unit, pAttackerUnit.CurrentPosition);

            return attackerWithinRange;
        }

        private void AttackNewTarget(AbstractBattleMobileUnit pNewTarget)
        {
            Machine.ChangeToState((int) AttackerState.MovingToUnit);
            UnitMovingToUnitState nextState = Machine.GetState((int) AttackerState.MovingToUnit) as UnitMovingToUnitState;

            nextState.Initialize(pNewTarget);
        }

        private void OnUnitFacingTarget()
        {
            CheckHittingTarget(true);
        }

        private void OnUnitDead()
        {
            Machine.ChangeToState((int) AttackerState.Dying);
        }

        private void OnTargetDestroyed()
        {
            // Only a desired target that is still alive is pursued; otherwise the unit returns to
            // Deployed.
            bool needsToAttackDesiredTarget = desiredTarget != null && desiredTarget.CurrentHealth > 0;

            if (needsToAttackDesiredTarget)
            {
                BattleUtils.PrepareToAttackDesiredTarget(Machine, desiredTarget);
            }
            else
            {
                Machine.ChangeToState((int) AttackerState.Deployed);
            }
        }

        private void WallDestroyedEventHandler(BattleBuildingEntity pWallDestoyed)
        {
            // The cap is the smaller of the unit's wall cost cap and MAX_WALL_RANGE, compared
            // squared to avoid a square root. With a cap of 5, a unit at (10,10) and a destroyed
            // wall with top-left (13,14) give 9 + 16 = 25, which is not below 25, so nothing
            // happens.
            float maxWallCost = Mathf.Min(Unit.NavEnvironment.WallCostCapInTiles, MAX_WALL_RANGE);
            float sqrMaxWallCost = maxWallCost * maxWallCost;
			
            bool currentTargetIsWall = BuildingTarget.IsWall();
            
            // Distance is measured to the destroyed wall's top-left tile, not its center.
            float sqrDistanceToDestroyedBuilding = (Unit.CurrentPosition - pWallDestoyed.TopLeftCoords).MagnitudeSquared;
            bool destroyedWallInRange = sqrDistanceToDestroyedBuilding < sqrMaxWallCost;
            
            // Recalculation applies only when this unit is hitting a different wall and no state
            // change is already under way; the unit is then sent to Deployed.
            bool mustRecalculate = currentTargetIsWall && destroyedWallInRange && BuildingTarget != pWallDestoyed && !Machine.IsChangingState;
            
            if (mustRecalculate)
            {
                Machine.ChangeToState((int) AttackerState.Deployed);
            }
        }

        private void CheckHittingTarget(bool pHitAnyway = false)
        {
            float timestamp = BattleUtils.Time.Time;
            // Example: with interval 1.5, last hit at 10 and the time now 11.6, the gap is 1.6 >
            // 1.5, so the unit attacks and 11.6 becomes the last hit time. pHitAnyway skips the
            // wait.
            if (timestamp - lastTimeHitTarget > Unit.AttackInterval || pHitAnyway)
            {
                lastTimeHitTarget = timestamp;

                weaponAttackSynchronizer.PerformAttack();
            }
        }

        private void FaceTarget()
        {
            // The building center by integer halving, the same point BattleState.FaceBuilding
            // faces.
            Point2D pointToFace = BuildingTarget.TopLeftCoords + new Point2D(BuildingTarget.Size.x >> 1, BuildingTarget.Size.y >> 1);
            Unit.FacePoint(pointToFace, OnUnitFacingTarget);
        }

        private bool IsTargetOnRange()
        {
            bool isOnRange = BattleUtils.IsInAttackRange(Unit, PositionToAttack);
            return isOnRange;
        }
	    
        public override void FillDebugStateData(StateDebugData pDebugData)
        {
            pDebugData.AddData("Target", BuildingTarget.EntityData.Name);
            pDebugData.AddData("Desired", desiredTarget != null ? BattleUtils.GetAttackableEntityDebugName(desiredTarget) : "none");

            pDebugData.AddData("Target Health", BuildingTarget.CurrentHealth.ToString());
            pDebugData.AddData("Attack At", PositionToAttack.ToString());
        }
    }
}
