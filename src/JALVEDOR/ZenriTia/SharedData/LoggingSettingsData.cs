/*
 * Holds debug logging switches as one instance kept in DataCenter under DEBUG_LOGGING. The static
 * constructor calls Create, which stores a new instance only when that container is not yet
 * initialized. Every switch starts false.
 */
namespace JALVEDOR.ZenriTia.SharedData
{
	public class LoggingSettingsData
	{
		public static string DEBUG_LOGGING = "JALVEDOR.ZenriTia.SharedData.DebugLoggingData";
		
		/// <summary>
		/// Private, so outside code gets the instance from DataCenter rather than building its own.
		/// </summary>
		private LoggingSettingsData() {}
		
		static LoggingSettingsData() 
		{ 
			Create();
		}

		public bool ShouldLogMobileUnit { get; set; }
		public bool ShouldLogSkillRealTime { get; set; }
		public bool ShouldLogTalentRealTime	{ get; set; }
		public bool ShouldLogGarrisonRealTime { get; set; }
		public bool ShouldLogFightClubSetup { get; set; }
		public bool ShouldLogWeakConnection { get; set; }
		public bool ShouldLogBackUp	{ get; set; }

		public static void Create()
		{
			var dataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<LoggingSettingsData>(DEBUG_LOGGING);
			if(!dataContainer.IsInitialized)
			{
				var info = new LoggingSettingsData();
				dataContainer.Data = info;
			}
		}
	}
}
