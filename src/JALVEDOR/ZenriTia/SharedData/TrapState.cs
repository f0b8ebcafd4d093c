namespace JALVEDOR.ZenriTia.SharedData
{
	/// <summary>
	/// Denotes the state of a trap.
	/// </summary>
	public enum TrapState
	{
		/// <summary>
		/// Ready to trigger.
		/// </summary>
		Ready,

		/// <summary>
		/// Already has triggered.
		/// </summary>
		Triggered
	}
}
