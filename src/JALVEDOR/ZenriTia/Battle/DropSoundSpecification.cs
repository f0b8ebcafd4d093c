namespace JALVEDOR.ZenriTia.Battle
{
    /// <summary>
    /// Sound effect ids played when a unit is dropped on the battlefield.
    /// </summary>
    public static class DropSoundSpecification
    {
        public const string BattleDropUnit = "Battle_Drop_Unit";
        public const string BattleDropBoss = "Battle_Drop_Boss";
    }
}
