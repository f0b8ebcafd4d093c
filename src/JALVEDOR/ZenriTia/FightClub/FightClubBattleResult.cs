namespace JALVEDOR.ZenriTia.FightClub
{
	/// <summary>
	/// Enumerates possible combat results from the Fight Club.
	/// </summary>
    public enum FightClubBattleResult
    {
		/// <summary>
		/// This is -1 so that Won gets 0 and Lost gets 1.
		/// </summary>
		Invalid = -1,
        Won,
		Lost
    }
}
