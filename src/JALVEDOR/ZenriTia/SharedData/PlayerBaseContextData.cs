namespace JALVEDOR.ZenriTia.SharedData
{
	#region === CLASS PlayerBaseContextData ==========================================
	//
	// -----------------------------------------------------------------------------
	/// <summary>
	/// This class define the base context data.
	/// </summary> 
	/// 
	// -----------------------------------------------------------------------------
	public class PlayerBaseContextData
	{
		// Tables of some PlayerPrefs keys. The key is fragment and is combined with a prefix. 
		// -------------------------------------------------------------------------
		#region --- CONST -----------------------------------------------------------
		private const string PREFIX = "JALVEDOR.ZenriTia.SharedData.PlayerBaseContextData.";
		#endregion // CONST
		
		#region --- VALUE -----------------------------------------------------------
		/// <summary>
		/// The full key is the class prefix followed by PLAYER_BASE_CAMERA.
		/// </summary>
		public const string PLAYER_BASE_CAMERA = PREFIX+"PLAYER_BASE_CAMERA";
		#endregion // VALUE
	}
	#endregion // CLASS PlayerBaseContextData
}
