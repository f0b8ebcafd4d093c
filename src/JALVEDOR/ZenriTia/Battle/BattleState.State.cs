namespace JALVEDOR.ZenriTia.Battle
{
    public abstract partial class BattleState
    {
        /// <summary>
        /// State ids the shared states switch to, whichever side the unit is on.
        /// </summary>
        public static class State
        {
            public const int UnitDead = (int) GeneralState.Dead;
            public const int Idle     = (int) GeneralState.Idle;
        }
    }
}
