/*
 * Battle state in which a unit attacks a target unit, which the state that switches here sets
 * through Initialize. OnEnter turns the unit to face the target. Only after the facing callback
 * arrives does OnProcess start attacking through WeaponAttackSynchronizer, at most once per
 * AttackInterval. OnProcess moves to Dying when the unit dies. It moves to Idle when the target
 * dies, or to MovingToUnit when the target leaves range. For those last two it first waits until
 * no Attack animation is playing.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.StateMachine;
using JALVEDOR.StateMachine;
using JALVEDOR.Animation;

namespace JALVEDOR.ZenriTia.Battle
{
    public class UnitHittingUnitState : BattleState
    {
        /// <summary>
        /// Starts at float.MinValue so the first range check can attack at once.
        /// </summary>
        private float lastTimeHitTarget;
        private InternalState internalState;
        private WeaponAttackSynchronizer weaponAttackSynchronizer;
        
        public AbstractBattleMobileUnit TargetUnit { get; private set; }
        /// <summary>
        /// The proxy is subscribed once, in the constructor, and removed in Dispose. OnEnter and
        /// OnExit only turn it on and off, so animation events are ignored while the unit is in
        /// another state.
        /// </summary>
        private ActionProxy<MeshAnimation> animationFinishedActionProxy;
        
        public UnitHittingUnitState( BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine )
            : base ( pController, pMobileUnit, pMachine )
        {
            lastTimeHitTarget = float.MinValue;
            weaponAttackSynchronizer = new WeaponAttackSynchronizer(pMobileUnit);
            animationFinishedActionProxy = new ActionProxy<MeshAnimation>( OnAnimationFinished );
            animationFinishedActionProxy.IsEnabled = false;
            
            Unit.MeshAnimator.AnimationFinished += animationFinishedActionProxy.Invoke;
        }
        
        public override void Dispose()
        {
            Unit.MeshAnimator.AnimationFinished -= animationFinishedActionProxy.Invoke;
            base.Dispose();
        }

        public void Initialize( AbstractBattleMobileUnit pTarget )
        {
            TargetUnit = pTarget;
            weaponAttackSynchronizer.SetTarget( pTarget );
        }

        public override void OnEnter()
        {
			internalState = InternalState.FirstFocusTarget;
            animationFinishedActionProxy.IsEnabled = true;
            
            weaponAttackSynchronizer.Init();
            FirstFaceTarget();
        }

        public override void OnProcess()
        {
            // The unit's own death is checked before the target's, so a unit that dies in the same
            // frame as its target goes to Dying.
            if(!Unit.IsAlive)
            {
                OnUnitDead();
                return;
            }
            
            if(!TargetUnit.IsAlive)
            {
                // Leaving is delayed while an Attack animation is still running, so the current
                // swing can finish.
                if(weaponAttackSynchronizer.MobileUnit.MeshAnimator.CurrentAnimation == null
                   || !weaponAttackSynchronizer.MobileUnit.MeshAnimator.CurrentAnimation.Name.Equals("Attack"))
                {
                    OnTargetKilled();
                }
                return;
            }
            
            
            // While the state is still FirstFocusTarget, the unit is turning and does not attack
            // or check range.
            if(internalState == InternalState.KeepFocusingTarget)
            {
                if(IsTargetInRange())
                {
                    CheckHittingTarget();
                }
                else
                {
                    if(weaponAttackSynchronizer.MobileUnit.MeshAnimator.CurrentAnimation == null
                       || !weaponAttackSynchronizer.MobileUnit.MeshAnimator.CurrentAnimation.Name.Equals("Attack"))
                    {
                        OnTargetMoved();
                    }
                }
            }
        }
        public override void OnExit()
        {
            animationFinishedActionProxy.IsEnabled = false;
            TargetUnit = null;
            weaponAttackSynchronizer.SetTarget(null);
        }

        private void CheckHittingTarget()
        {
            float currentTime = BattleUtils.Time.Time;
            // The test is strictly greater than. With AttackInterval 1.0 and a hit at t = 2.0, the
            // next hit can come only after t = 3.0.
            if( currentTime - lastTimeHitTarget > Unit.AttackInterval )
            {
                lastTimeHitTarget = currentTime;
                weaponAttackSynchronizer.PerformAttack();
            }
        }
        
        private void OnUnitDead()
        {
            Machine.ChangeToState( (int)UnitStateEnum.Dying );
        }
        
        private void OnTargetKilled()
        {
            Machine.ChangeToState( (int)UnitStateEnum.Idle );
        }

        private void OnTargetMoved()
        {


            Machine.ChangeToState( (int)UnitStateEnum.MovingToUnit );
            // The target is passed to the moving state after the switch, through the state object
            // the machine holds.
            UnitMovingToUnitState mobileTargetState = (UnitMovingToUnitState) Machine.GetState( (int) UnitStateEnum.MovingToUnit );
            mobileTargetState.Initialize( TargetUnit );
        }

        private void FirstFaceTarget()
        {
            internalState = InternalState.FirstFocusTarget;
            Unit.FacePoint( TargetUnit.CurrentPosition, OnUnitFacingTarget );
        }

        /// <summary>
        /// Only moves from FirstFocusTarget to KeepFocusingTarget. A facing callback at any other
        /// time changes nothing.
        /// </summary>
        private void OnUnitFacingTarget()
        {
            if( internalState == InternalState.FirstFocusTarget )
            {
                internalState = InternalState.KeepFocusingTarget;
            }
        }
        
        private bool IsTargetInRange()
        {
            return BattleUtils.IsInAttackRange( Unit, TargetUnit );
        }

        private void OnAnimationFinished( MeshAnimation animation )
        {
            if(animation.Name.Equals("Attack"))
            {
                // After an attack swing ends, the unit goes back to a non-looping Idle animation
                // until the next attack.
                Unit.MeshAnimator.Play( "Idle", false);
            }
        }

        private enum InternalState
        {
            None, //initial state
            FirstFocusTarget, //focus event has not been triggered yet
            KeepFocusingTarget //when the focus event has been triggered
        }

    }
}
