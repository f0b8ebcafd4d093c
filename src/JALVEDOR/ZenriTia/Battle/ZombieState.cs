/*
 * Battle state in which a unit wanders aimlessly. On entering, and each time a path ends, it walks
 * to a random walkable tile within DEFAULT_MOVE_RADIUS of where it stands. It returns to Idle when
 * a countdown started from MaxNextZombieDuration reaches zero, or goes to Dying if it dies first.
 * OnExit stops the unit and removes its path-end handler.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.StateMachine;
using JALVEDOR.StateMachine;

namespace JALVEDOR.ZenriTia.Battle
{
    public class ZombieState : BattleState
    {   
        private float zombieDuration;
        private PathFollower pathFollower;

        private float DEFAULT_MOVE_RADIUS = 7.0f;
        
        public ZombieState( BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine )
            : base ( pController, pMobileUnit, pMachine )
        {
        }
        
        /// <summary>
        /// Read at every OnEnter as the starting countdown, in the same time units that
        /// BattleUtils.Time.DeltaTime subtracts.
        /// </summary>
        public float MaxNextZombieDuration
        {
            get;
            set;
        }

        public void SetCurrentZombieDuration( float pDuration )
        {
            zombieDuration = pDuration;
        }

        public override void OnEnter()
        {
            zombieDuration = MaxNextZombieDuration;
            
            pathFollower = Unit.SceneObject.GetComponent< PathFollower >();
            pathFollower.OnTargetReached += OnTargetReached;
            
            MoveToRandomTileInRadius();
        }

        private void OnTargetReached()
        {
            MoveToRandomTileInRadius();
        }

        public override void OnProcess()
        {
            if(!Unit.IsAlive)
            {
                OnUnitDead();
                return;
            }

            // Example: starting at 3 with a DeltaTime of 0.5 each frame, the unit returns to Idle
            // on the sixth frame.
            zombieDuration -= BattleUtils.Time.DeltaTime;
            if( zombieDuration <= 0 )
            {
                Machine.ChangeToState( (int)UnitStateEnum.Idle );
            }
        }
        
        private void OnUnitDead()
        {
            Machine.ChangeToState( (int)UnitStateEnum.Dying );
        }
        
        public override void OnExit()
        {
            Unit.Stop();
            
            if( pathFollower != null )
            {
                pathFollower = Unit.SceneObject.GetComponent< PathFollower >();
                pathFollower.OnTargetReached -= OnTargetReached;
            }
        }
        
        public override void FillDebugStateData (JALVEDOR.ZenriTia.StateMachine.StateDebugData pDebugData)
        {   
        }
        
        private bool MoveToRandomTileInRadius()
        {
            Point2D randomWalkablePosition = GridUtil.GetRandomWalkableTileInRadius( Controller.GroundGrid, Unit.CurrentPosition, DEFAULT_MOVE_RADIUS, Controller.Random );
            // An invalid tile returns false without moving. New tiles are requested only on
            // entering and on target-reached events.
            if(Unit.NavEnvironment.IsValidGoal( randomWalkablePosition ))
            {
                return Unit.MoveToTile( randomWalkablePosition, Unit.NavEnvironment );
            }

            return false;
        }
    }
}
