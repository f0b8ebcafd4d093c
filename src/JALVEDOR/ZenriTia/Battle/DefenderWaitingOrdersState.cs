/*
 * Idle behaviour of a defender bound to a base building. It stands for IDLE_DURATION seconds,
 * walks to a random walkable tile of the building, and repeats. It leaves for MovingToUnit when
 * the building reports attackers in sight, taking the closest one, or when a mobile unit has hit
 * it and the battle settings allow retaliation. Hits are recorded by an event handler between
 * ticks, read in OnProcess and cleared there on every tick.
 */
namespace JALVEDOR.ZenriTia.Battle
{
    using System.Collections.Generic;
    using JALVEDOR.AI;
    using JALVEDOR.ZenriTia.AI;
    using JALVEDOR.ZenriTia.Buildings;
    using JALVEDOR.ZenriTia.SharedData;
    using JALVEDOR.ZenriTia.StateMachine;
    using JALVEDOR.DC;
    using JALVEDOR.StateMachine;
    using UnityEngine;

    public class DefenderWaitingOrdersState : BattleState
    {
        /// <summary>
        /// Seconds between the end of one random walk and the start of the next.
        /// </summary>
        private const float IDLE_DURATION = 2.5f;

        public BattleDefensiveBuildingEntity BaseBuilding { get; private set; }
        public NavGridEnvironment DefensiveNavEnvironment { get; private set; }
        
        /// <summary>
        /// The last list received from the building, kept only for the debug output.
        /// </summary>
        private ICollection<AbstractBattleMobileUnit> debugEnemySoldiers;

        private float idlingStartTimestamp;
        private InternalState internalState;
        /// <summary>
        /// Set by OnBeingHit, then read and cleared by OnProcess on every tick.
        /// </summary>
        private AbstractBattleMobileUnit attackerSinceLastUpdate;
        private BattleSettingsData battleSettingsData;
        
        public DefenderWaitingOrdersState(BattleDefensiveBuildingEntity pBuildingBase,BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine) : base(pController, pMobileUnit, pMachine)
        {
            BaseBuilding = pBuildingBase;
            
            // Subscribed for the life of the object rather than per activation; Dispose removes
            // it.
            Unit.EntityWasHitEvent += OnBeingHit;

            // A separate navigation environment built from the unit's grid, mode and speed, used
            // only for the random walks.
            DefensiveNavEnvironment = new NavGridEnvironment(pMobileUnit.NavEnvironment.Grid,  pMobileUnit.NavEnvironment.EnvMode, pMobileUnit.NavEnvironment.MoveSpeed, 100);

            DataContainer<BattleSettingsData> settingsDataContainer = DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS);
            battleSettingsData = settingsDataContainer.Data;
        }

        public override void Dispose()
        {
            Unit.EntityWasHitEvent -= OnBeingHit;
            
            base.Dispose();
        }

        private void OnBeingHit(IAttackableEntity  pEntityHit, Damage pDamage)
        {
            if (pDamage.IsRegularDamage())
            {
                // The cast gives null when the attacker is not a mobile unit, so hits from
                // buildings never trigger retaliation.
                attackerSinceLastUpdate = pDamage.AttackerEntity as AbstractBattleMobileUnit;
            }
        }



        public override void OnEnter()
        {
            // Drops any hit recorded while the state was inactive.
            attackerSinceLastUpdate = null;
            
            if (!Unit.IsAlive)
            {
                OnUnitDead();
            }          
            else if (Controller.IsBattleStarted)
            {
                // Before the battle starts nothing is subscribed and the unit stays where it is.
                BaseBuilding.AttackersOnSightChanged += AttackerOnSightChangedEventHandler;

                Unit.PathFollower.Stop();
                Unit.PathFollower.OnTargetReached += OnUnitRandomWalkFinished;
                internalState = InternalState.Idling;
                // Using float.MinValue as the start makes the first idle check see a huge elapsed
                // time, so the first walk begins on the next tick rather than after 2.5 seconds.
                idlingStartTimestamp = float.MinValue;
            }
        }

        public override void OnProcess()
        {
            // Death is checked first, then retaliation, then the idle timer.
            if (!Unit.IsAlive)
            {
                OnUnitDead();
            }
            else if (attackerSinceLastUpdate != null && battleSettingsData.DoUnitsRetaliate)
            {
                OnTargetFound(attackerSinceLastUpdate);
            }
            else if (internalState == InternalState.Idling)
            {
                float currentTimestamp = BattleUtils.Time.Time;
                float timeIdling = currentTimestamp - idlingStartTimestamp;

                if (timeIdling > IDLE_DURATION)
                {
                    MoveToRandomTileInBuildingArea();
                }
            }
	        
            // Cleared on every path through, so only hits since the last tick count.
            attackerSinceLastUpdate = null;
        }

        public override void OnExit()
        {
            BaseBuilding.AttackersOnSightChanged -= AttackerOnSightChangedEventHandler;
            // Removing handlers that were never added, as when the battle had not started, has no
            // effect.
            Unit.PathFollower.OnTargetReached -= OnUnitRandomWalkFinished;
        }

        private void AttackerOnSightChangedEventHandler(ICollection<AbstractBattleMobileUnit> pAttackers)
        {
            debugEnemySoldiers = pAttackers;
            // Picks the attacker closest to the unit; a null result leaves the defender waiting.
            AbstractBattleMobileUnit target = BattleUtils.GetClosestUnit(pAttackers, Unit.CurrentPosition, Unit.AttackTargetType, -1);

            if (target != null)
            {
                OnTargetFound(target);
            }
        }

        private void OnUnitRandomWalkFinished()
        {
            // Runs when a walk ends and restarts the idle timer, so the next walk starts
            // IDLE_DURATION seconds later.
            idlingStartTimestamp = BattleUtils.Time.Time;
            internalState = InternalState.Idling;
        }

        private void MoveToRandomTileInBuildingArea()
        {
            Point2D walkDestination = GridUtil.GetRandomBuildingWalkableTile(BaseBuilding, Controller.Random);

            Unit.PathFollower.Stop();
            
            bool destinationFound = false;

            // The random tile can still be unwalkable on the follower's grid, so it is checked
            // before pathfinding.
            if (Unit.PathFollower.Grid.IsTileWalkable(walkDestination))
            {
                var result = NavGridPathfinderManager.Instance.FindPath(Unit.PathFollower.CurrentTile, walkDestination, DefensiveNavEnvironment);
                if (result == AStar<Point2D>.SearchResult.SR_PathFound)
                {
                    internalState = InternalState.Walking;

                    // The path is read from the pathfinder after a successful search on the
                    // defensive environment.
                    Unit.PathFollower.Path = NavGridPathfinderManager.Instance.GetPath(0, walkDestination, Unit.PathFollower.Grid);
                    destinationFound = true;
                }
            }

            // Either failure counts as a finished walk: the state drops back to Idling with a
            // fresh timestamp and tries again after IDLE_DURATION.
            if (!destinationFound)
            {
                internalState = InternalState.Walking;

                OnUnitRandomWalkFinished();
            }
        }

        private void OnUnitDead()
        {
            Machine.ChangeToState((int) DefenderState.Dying);
        }

        private void OnTargetFound(AbstractBattleMobileUnit pTargetUnit)
        {
            Machine.ChangeToState((int) DefenderState.MovingToUnit);
            UnitMovingToUnitState movingToUnit = Machine.GetState((int)DefenderState.MovingToUnit) as UnitMovingToUnitState;

            movingToUnit.Initialize(pTargetUnit);
        }
        
        public override void FillDebugStateData(StateDebugData pDebugData)
        {
            // Shows the base as name and index, then one numbered line per attacker from the last
            // sight update, starting at 1.
            pDebugData.AddData("Base", BaseBuilding.EntityData.Name + "_" + BaseBuilding.IndexId);

            int attackersCount = debugEnemySoldiers != null ? debugEnemySoldiers.Count : 0;
            pDebugData.AddData("Attackers", attackersCount.ToString());

            if (debugEnemySoldiers != null)
            {
                int i = 1;
                foreach (var attacker in debugEnemySoldiers)
                {
                    pDebugData.AddData("  " + i, attacker.DebugName + "_" + attacker.DebugId);
                    i++;
                }
            }
        }
        
        private enum InternalState
        {
            Idling     = 0,
            Walking    = 1
        }
    }
}
