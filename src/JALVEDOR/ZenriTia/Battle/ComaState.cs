/*
 * Holds a unit still in its Idle animation for a set time and then sends it back to Deployed, or
 * to Dying if it dies in the meantime.
 */
namespace JALVEDOR.ZenriTia.Battle
{
    using JALVEDOR.ZenriTia.StateMachine;
    using JALVEDOR.StateMachine;
    using UnityEngine;

    public class ComaState : BattleState
    {
        /// <summary>
        /// Read only in OnEnter, which copies it into the countdown.
        /// </summary>
        public float MaxNextComaDuration { get; set; }

        float comaDuration;

        public ComaState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine) : base(pController, pMobileUnit, pMachine) { }

        #region Public
        /// <summary>
        /// OnEnter overwrites the countdown, so a value set here lasts only if it is set while the
        /// state is active.
        /// </summary>
        public void SetCurrentComaDuration(float pDuration)
        {
            comaDuration = pDuration;
        }
        #endregion

        #region State specific
        public override void OnEnter()
        {
            Unit.MeshAnimator.Play("Idle", true);
            Unit.Stop();

            comaDuration = MaxNextComaDuration;
        }

        public override void OnProcess()
        {
            if (!Unit.IsAlive)
            {
                OnUnitDead();
            }            
            else
            {
                // Counts down by frame time: with MaxNextComaDuration 2 and steps of 0.5, the
                // fourth tick reaches 0 and switches the state.
                comaDuration -= BattleUtils.Time.DeltaTime;

                if (comaDuration <= 0)
                {
                    Machine.ChangeToState((int)AttackerState.Deployed);
                }
            }
        }

        private void OnUnitDead()
        {
            Machine.ChangeToState((int)AttackerState.Dying);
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
