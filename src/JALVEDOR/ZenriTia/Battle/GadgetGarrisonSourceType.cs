namespace JALVEDOR.ZenriTia.Battle
{
    /// <summary>
    /// Army camp ids for attacking soldiers that come from no army camp of the player.
    /// </summary>
    public static class GadgetGarrisonSourceType
    {
        /// <summary>
        /// The preset soldiers of the tutorial battle; no real camp has a negative id.
        /// </summary>
        public const int GADGET_GARRISON_SOURCE_TYPE_TUTORIAL = -1;
    }
}
