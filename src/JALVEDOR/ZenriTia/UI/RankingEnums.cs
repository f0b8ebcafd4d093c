namespace JALVEDOR.ZenriTia.UI
{
	/// <summary>
	/// Pages of the ranking window.
	/// </summary>
	public enum RankingPage
	{
		/// <summary>
		/// None is -1, and the page values from 0 on match RankingDataPageType.
		/// </summary>
		None = -1,
		First,
		Previous,
		Next,
		Last
	}

	/// <summary>
	/// Kinds of ranking requests.
	/// </summary>
	public enum RankingRequestType
	{
		None = -1,
		Name,
		Ranking
	}
}
