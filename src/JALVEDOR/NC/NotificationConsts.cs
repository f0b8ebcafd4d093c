namespace JALVEDOR.NC
{
	/// <summary>
	/// Leading parts of notification keys. Context keys read "JALVEDOR.NC.Context.&lt;Name&gt;.KEY",
	/// manager keys "JALVEDOR.NC.Manager.&lt;Name&gt;.KEY", the spelling the listeners use as literals.
	/// </summary>
	public static class NotificationConsts
	{
		public const string CONTEXT = "JALVEDOR.NC.Context.";
		public const string MANAGER = "JALVEDOR.NC.Manager.";
	}
}
