namespace JALVEDOR.ZenriTia.Consortia
{
    /// <summary>
    /// Values of the consortia protocol.
    /// </summary>
    public static class MessageDefine
    {
        /// <summary>
        /// MSG_RESP_CONSORTIACHATBRO.Type: what changed in the consortia. GangManager reads the
        /// same field as numbers (0 add member, 1 remove member, 3 attributes, 5 level up, 6 buy flag).
        /// </summary>
        public enum eCCConsortiaMdyTypeDefs
        {
            CCCONSORTIASYSTEM_ADDMENBER = 0,
            CCCONSORTIASYSTEM_DELMEMBER = 1,
            CCCONSORTIASYSTEM_BATTLEPOWER_CHANGE = 2,
            CCCONSORTIASYSTEM_ATTRIBUTE = 3,
            CCCONSORTIASYSTEM_SET_JOB = 4,
            CCCONSORTIASYSTEM_LEVLECHANGE = 5,
            CCCONSORTIASYSTEM_BUFFER_UPDATE = 6,
            CCCONSORTIASYSTEM_ANNOUCHANGE = 9,
            CCCONSORTIASYSTEM_DEL_AUTH = 10,
        }
    }
}
