namespace JALVEDOR.ZenriTia.Battle
{
    /// <summary>
    /// Battle keys that the battle managers send without a prefix (Notify&lt;int&gt;("HERO_KILLED", ...)).
    /// </summary>
    [JALVEDOR.NC.NotificationKeyContainer]
    public static class BattleEvents
    {
        public const string HERO_KILLED = "HERO_KILLED";
        public const string HERO_REVIVED = "HERO_REVIVED";
    }
}
