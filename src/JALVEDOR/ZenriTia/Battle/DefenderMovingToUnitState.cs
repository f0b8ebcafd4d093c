/*
 * A defender chasing an attacker listens, while this state is active, to its base building's list
 * of attackers in sight. It gives up the chase and returns to WaitingOrders once its target is no
 * longer in that list.
 */
namespace JALVEDOR.ZenriTia.Battle
{
    using System;
    using System.Collections.Generic;
    using JALVEDOR.ZenriTia.Buildings;
    using JALVEDOR.StateMachine;

    public class DefenderMovingToUnitState :  UnitMovingToUnitState
    {
        private BattleDefensiveBuildingEntity unitBaseBuilding;
        
        public DefenderMovingToUnitState(BattleDefensiveBuildingEntity pUnitBaseBuilding,BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine) : base(pController, pMobileUnit, pMachine)
        {
            unitBaseBuilding = pUnitBaseBuilding;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // The handler is added after the base setup and removed in OnExit before the base
            // exit, so it runs only while this state is active.
            unitBaseBuilding.AttackersOnSightChanged += OnAttackersOnSightChangedEventHandler;
        }

        public override void OnProcess()
        {
            base.OnProcess();
        }

        public override void OnExit()
        {
            unitBaseBuilding.AttackersOnSightChanged -= OnAttackersOnSightChangedEventHandler;
            base.OnExit();
        }

        protected override bool IsAffectedByWalls()
        {
            // Defenders find their paths without regard to walls.
            return false;
        }

        private void OnAttackersOnSightChangedEventHandler(ICollection<AbstractBattleMobileUnit> pAttackers)
        {
            // Any update that no longer holds the target ends the chase, even if other attackers
            // are still in sight.
            if (!pAttackers.Contains(TargetUnit))
            {
                OnTargetHasRunAway();
            }
        }

        private void OnTargetHasRunAway()
        {
            DefenderWaitingOrdersState idleState = Machine.GetState((int) DefenderState.WaitingOrders) as DefenderWaitingOrdersState;
            
            Machine.ChangeToState((int) DefenderState.WaitingOrders);
        }
    }
}
