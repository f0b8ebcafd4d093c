/*
 * Runs after a unit has died. Damage effects are switched off on entry and back on at exit, and
 * once more than a second has passed the unit is hidden and handed to the mobile unit manager for
 * deactivation.
 */
namespace JALVEDOR.ZenriTia.Battle
{
    using JALVEDOR.StateMachine;

    public class UnitDeadState : BattleState
    {
        private const float WAIT_TIME_BEFORE_DEACTIVATION = 1;

        private float stateEnteredTimestamp;
        private bool wasUnitDeactivated;

        public UnitDeadState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine) : base(pController, pMobileUnit, pMachine)
        {
            wasUnitDeactivated = false;
        }

        public override void OnEnter()
        {
            stateEnteredTimestamp = BattleUtils.Time.Time;
            Unit.DamagetEffectPlayer.Disable();
        }
	    
        public override void OnProcess()
        {
            if (!wasUnitDeactivated)
            {
                float currentTimestamp = BattleUtils.Time.Time;
                float timeSinceDeath = currentTimestamp - stateEnteredTimestamp;

                // The comparison is strictly greater: a state entered at 10.0 deactivates the unit
                // on the first tick after 11.0.
                if (timeSinceDeath > WAIT_TIME_BEFORE_DEACTIVATION)
                {
                    DeactivateUnit();
                }
            }
        }

        private void DeactivateUnit()
        {
            // Only soldier units are hidden and deactivated; for any other unit type this does
            // nothing.
            BattleSoldierMobileUnit soldierMobileUnit = Unit as BattleSoldierMobileUnit;
            
            if (soldierMobileUnit != null)
            {
                soldierMobileUnit.HideUnit();
                Controller.MobileUnitManager.DeactivateUnit(Unit);
            }
        }

        public override void OnExit()
        {
            Unit.DamagetEffectPlayer.Enable();
        }
    }
}
