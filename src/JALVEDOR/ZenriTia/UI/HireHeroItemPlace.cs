namespace JALVEDOR.ZenriTia.UI
{
	/// <summary>
	/// Positions of the items in the hire hero window.
	/// </summary>
	public enum HireHeroItemPlace
	{
		/// <summary>
		/// The member names are lowercase on purpose and must match wherever they are used.
		/// </summary>
		left,
		center,
		right
	}
}
