namespace MSG
{
    /// <summary>
    /// The heroes garrisoned in one building, as the garrison window reads them from the
    /// MSG_BUILDINGBINDHERO record the server sends.
    /// </summary>
    public struct GCMSG_BUILDINGBINDHERO
    {
        public byte HeroLen;
        public byte[] HeroIndexId;

        public static implicit operator GCMSG_BUILDINGBINDHERO(global::MSG_BUILDINGBINDHERO pRecord)
        {
            GCMSG_BUILDINGBINDHERO result = new GCMSG_BUILDINGBINDHERO();
            result.HeroLen = pRecord.HeroLen;
            result.HeroIndexId = pRecord.HeroIndexId;
            return result;
        }
    }
}
