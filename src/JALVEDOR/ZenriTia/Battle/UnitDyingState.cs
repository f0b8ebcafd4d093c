/*
 * Battle state for a unit's death. OnEnter plays the non-looping Die animation, stops mesh
 * effects, disables the damage effect player and then waits for the animator to report that Die
 * has finished. At that point, a hero whose talent controller will revive it returns to Idle, but
 * only once the battle has started. Every other unit is moved to the ground and switched to Dead.
 * The dying talent check runs after that state change in either case.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.StateMachine;
using JALVEDOR.StateMachine;
using JALVEDOR.Animation;

namespace JALVEDOR.ZenriTia.Battle
{
    public class UnitDyingState : BattleState
    {
        public UnitDyingState( BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine )
            : base ( pController, pMobileUnit, pMachine )
        {   
        }
        
        public override void OnEnter()
        {
            Unit.MeshAnimator.Play("Die", false);

            // The handler is removed in OnExit. Other animations raise the same event, so the
            // handler filters by name.
            Unit.MeshAnimator.AnimationFinished += OnDyingAnimationFinishedEventHandler;
            
            MeshAnimatorEffectPlayer meshEffectPlayer = Unit.SceneObject.GetComponent<MeshAnimatorEffectPlayer>();
            // The effect player is an optional component, so it may not be present.
            if(meshEffectPlayer != null)
            {
                meshEffectPlayer.StopAllEffects();
            }
            Unit.DamagetEffectPlayer.Disable();
        }
        
        private void OnDyingAnimationFinishedEventHandler( MeshAnimation pAnimation )
        {
            if( pAnimation.Name.Equals("Die") )
            {
                // The revive decision is made before CheckOnDying runs below. A revived hero gets
                // its damage effects back before returning to Idle.
                if( WillTalentReviveUnit() && Controller.IsBattleStarted)
                {    
                    Unit.DamagetEffectPlayer.Enable();
                    Machine.ChangeToState( (int)UnitStateEnum.Idle );
                }
                else
                {
                    Unit.WarpToGround();
                    Machine.ChangeToState( (int) UnitStateEnum.Dead );
                }
                
                // This runs whether the unit was revived or not. Non-hero units are skipped
                // inside.
                PlayOnDyingTalent();
            }
        }

        private void PlayOnDyingTalent()
        {
            BattleHeroMobileUnit unitAsHero = Unit as BattleHeroMobileUnit;
            if( unitAsHero != null )
            {
                unitAsHero.TalentController.TalentProcessor.CheckOnDying();
            }
        }
        
        private bool WillTalentReviveUnit()
        {
            BattleHeroMobileUnit unitAsHero = Unit as BattleHeroMobileUnit;
            if( unitAsHero != null )
            {
                return unitAsHero.TalentController.WillPlayReviveTalent();
            }

            return false;
        }

        public override void OnProcess()
        {
        }

        public override void OnExit()
        {
            Unit.MeshAnimator.AnimationFinished -= OnDyingAnimationFinishedEventHandler;
        }

    }

}
