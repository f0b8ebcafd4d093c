namespace JALVEDOR.ZenriTia.FightClub
{
    /// <summary>
    /// State slots of a fight club hero's state machine. The numbers are those of
    /// BattleState.AttackerState, since the shared battle states (dying, hitting, moving to a unit)
    /// change to those slots.
    /// </summary>
    public enum BattleUnitStateIndices
    {
        DEPLOYED = 0,
        MOVING_TO_BUILDING = 1,
        MOVING_TO_UNIT = 100,
        HITTING_BUILDING = 102,
        HITTING_UNIT = 200,
        DYING = 300,
        DEAD = 400,
        IDLE = 500,
        COMA = 600
    }
}
