/*
 * Battle state that walks a unit to a fixed grid point and switches to Idle when the path follower
 * reports arrival. Initialize sets the point, and OnEnter plans the path to it with no target
 * unit.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.StateMachine;
using JALVEDOR.StateMachine;
using JALVEDOR.ZenriTia.AI;

namespace JALVEDOR.ZenriTia.Battle
{
    public class UnitMovingToWaypointState : UnitMovingToTargetState
    {
        /// <summary>
        /// Set by Initialize and read only in OnEnter, so it must be set before the state is
        /// entered.
        /// </summary>
        private Point2D WaypointPosition;
        
        public UnitMovingToWaypointState( BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine )
            : base ( pController, pMobileUnit, pMachine )
        {
            
        }

        protected override void OnTargetReachedEventHandler()
        {
            Machine.ChangeToState( (int) UnitStateEnum.Idle );
        }
        
        public void Initialize( Point2D pWaypointPosition )
        {
            WaypointPosition = pWaypointPosition;    
        }
        
        public override void OnEnter()
        {
            Unit.PathFollower.OnTargetReached += OnTargetReachedEventHandler;
            RecalculatePathToTarget( WaypointPosition, null );
        }

    }

}
