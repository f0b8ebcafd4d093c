/*
 * Hits a building without ever switching targets. ShouldSwitchTargets always returns false, so a
 * FightClub unit keeps attacking its current building until the base state leaves on its own.
 */
namespace JALVEDOR.ZenriTia.FightClub
{
    using JALVEDOR.ZenriTia.Battle;
    using JALVEDOR.StateMachine;

    public class FightClubUnitHittingBuildingState : UnitHittingBuildingState
    {
        public FightClubUnitHittingBuildingState(BattleController pController,
            AbstractBattleMobileUnit pMobileUnit,
            StateMachine<int> pMachine)
            : base(pController, pMobileUnit, pMachine)
        {
            
        }

        protected override bool ShouldSwitchTargets(AbstractBattleMobileUnit pAttackerUnit)
        {
            return false;
        }
    }
}
