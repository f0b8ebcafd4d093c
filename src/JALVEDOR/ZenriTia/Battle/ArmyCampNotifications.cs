namespace JALVEDOR.ZenriTia.Battle
{
    [JALVEDOR.NC.NotificationKeyContainer]
    public static class ArmyCampNotifications
    {
        /// <summary>
        /// Sent by the battle managers with (army camp id, soldier id).
        /// </summary>
        public const string ARMY_CAMP_KILLED_SOLDIER = "JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_KILLED_SOLDIER";
    }
}
