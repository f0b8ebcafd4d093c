namespace JALVEDOR.ZenriTia.SharedData
{
    /// <summary>
    /// Status of gift box data.
    /// </summary>
    public enum GiftBoxDataStatus
    {
        /// <summary>
        /// None status.
        /// </summary>
        None = 0,

        /// <summary>
        /// Achievement task completely finished.
        /// </summary>
        Completely = 1,

        /// <summary>
        /// Achievement task not completely finished.
        /// </summary>
        UnCompletely = 2,

        /// <summary>
        /// Gift box data is claimed which can be claimed only once.
        /// </summary>
        Claimed = 3,

        /// <summary>
        /// Gift box data is unclaimed and we can claim  reward from this data.
        /// </summary>
        UnClaimed = 4
    }
}
