using JALVEDOR.ZenriTia.Battle;

namespace JALVEDOR.ZenriTia.FightClub
{
    /// <summary>
    /// State ids of a fight club unit's machine; the same ids the battle units use.
    /// </summary>
    public static class BattleUnitStateIndices
    {
        public const int MOVING_TO_BUILDING = AbstractBattleMobileUnit.State.MovingToBuilding;
        public const int DEAD               = AbstractBattleMobileUnit.State.Dead;
    }
}
