namespace JALVEDOR.ZenriTia.StateMachine
{
    /// <summary>
    /// State ids shared by attackers and defenders (the values of BattleState.GeneralState), used
    /// by the states that serve both sides.
    /// </summary>
    public enum UnitStateEnum
    {
        MovingToUnit = 100,
        Hitting      = 200,
        Dying        = 300,
        Dead         = 400,
        Idle         = 500,
        Coma         = 600,
        Zombie       = 700
    }
}
