namespace JALVEDOR.ZenriTia.Data
{
    /// <summary>
    /// Kinds of resources
    /// </summary>
    public enum ResourceType
    {
        Gold,
        Crystal,
        /// <summary>
        /// Unknown is last, so it has value 2.
        /// </summary>
        Unknown
    }
}
