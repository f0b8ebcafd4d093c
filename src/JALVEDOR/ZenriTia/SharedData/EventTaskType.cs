namespace JALVEDOR.ZenriTia.SharedData
{
    public enum EventTaskType
    {
        /// <summary>
        /// Normal is 0 and is the default value.
        /// </summary>
        Normal = 0,
        Shop = 1,
        Web = 2,
        /// <summary>
        /// An event without a target: the Normal kind.
        /// </summary>
        Null = Normal
    }
}
