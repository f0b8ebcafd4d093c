namespace JALVEDOR.ZenriTia.SharedData
{
	/// <summary>
	/// Describes what type of action was taken by server to open a battle replay, either a new report or reopening an existing one.
	/// </summary>
	public enum BattleResultType
	{
		/// <summary>
		/// This is 0, so a value that is never set reads as coming from email.
		/// </summary>
		ResultFromEmail,
		ResultFromBattle
	}

	/// <summary>
	/// What kind of interaction with a battle report button.
	/// </summary>
    public enum ReportUIClickType
    {
        /// <summary>
        /// Inserting a member before the view members would change their numeric values.
        /// </summary>
        ShowButton,
		UnShowButton,

		// Display interactions
        ViewBattleVideo,
        ViewBattleResult,

		// A report item's selection toggle: selecting shows its buttons, deselecting hides them.
		OnClickUp = ShowButton,
		OnClickDown = UnShowButton,

    }
}
