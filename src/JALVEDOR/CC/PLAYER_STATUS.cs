namespace JALVEDOR.CC
{
    /// <summary>
    /// Status byte of a ranked player; 0 means the player may be attacked.
    /// </summary>
    public enum PLAYER_STATUS : byte
    {
        NONATTACKABLE = 1,
    }
}
