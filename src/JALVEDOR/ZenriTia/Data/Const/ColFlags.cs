namespace JALVEDOR.ZenriTia.Data.Const
{
	/// <summary>
	/// Console colour flags a logger takes for its lines (the value of a console colour).
	/// </summary>
	public static class ColFlags
	{
		public const int FG_LightBlue = (int)System.ConsoleColor.Cyan;
	}
}
