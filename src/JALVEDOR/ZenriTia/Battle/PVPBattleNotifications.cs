/*
 * Names the notification key sent when a PvP battle finishes.
 */
namespace JALVEDOR.ZenriTia.Battle
{
    [JALVEDOR.NC.NotificationKeyContainer]
    public static class PVPBattleNotifications
    {
        public const string PVP_BATTLE_HAS_FINISHED = "JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_FINISHED";
    }
}
