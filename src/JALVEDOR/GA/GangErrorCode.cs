namespace JALVEDOR.GA
{
    /// <summary>
    /// Error codes of the gang (consortia) answers that the client tells apart.
    /// </summary>
    public enum GangErrorCode
    {
        MemberFull = 1,
        VicePresidentFull = 2,
    }
}
