/*
 * Pauses a unit: it plays the Idle animation, stops any mesh effects and then does nothing on each
 * tick until the machine is switched elsewhere.
 */
namespace JALVEDOR.ZenriTia.Battle
{
    using JALVEDOR.ZenriTia.StateMachine;
    using JALVEDOR.StateMachine;
    using UnityEngine;

    public class IdleState : BattleState
    {
        public IdleState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine) : base(pController, pMobileUnit, pMachine) { }

        #region State specific
        public override void OnEnter()
        {
            Unit.MeshAnimator.Play("Idle", true);

            MeshAnimatorEffectPlayer meshAnimatorEffectPlayer = Unit.SceneObject.GetComponent<MeshAnimatorEffectPlayer>();
            // Units without a MeshAnimatorEffectPlayer component simply skip stopping the effects.
            if (meshAnimatorEffectPlayer != null)
            {
                meshAnimatorEffectPlayer.StopAllEffects();
            }
        }

        public override void OnProcess()
        {

        }

        public override void OnExit()
        {

        }

        public override void FillDebugStateData(StateDebugData pDebugData)
        {

        }
        #endregion
    }
}
