namespace JALVEDOR.ZenriTia.Battle
{
    /// <summary>
    /// The same keys as JALVEDOR.NC.Manager.MissionBattleNotification, as the battle code names them.
    /// </summary>
    [JALVEDOR.NC.NotificationKeyContainer]
    public static class MissionBattleNotifications
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.MissionBattle.";

        public const string MISSION_BATTLE_HAS_FINISHED = PREFIX + "MISSION_BATTLE_HAS_FINISHED";
        public const string MISSION_BATTLE_SELECT_UNDEPLOYED_SOLDIER = PREFIX + "MISSION_BATTLE_SELECT_UNDEPLOYED_SOLDIER";
        public const string MISSION_BATTLE_SELECT_UNDEPLOYED_HERO = PREFIX + "MISSION_BATTLE_SELECT_UNDEPLOYED_HERO";
    }
}
