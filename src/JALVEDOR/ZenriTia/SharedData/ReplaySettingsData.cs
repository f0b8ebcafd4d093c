using System.Linq;
using JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.SharedData
{
    public class ReplaySettingsData
    {
        public static string DEBUG_REPLAY = "JALVEDOR.ZenriTia.SharedData.ReplaySettingsData";

        // Prevent from external construction
        ReplaySettingsData()
        { }

        /// <summary>
        /// The static constructor runs once, before the first use of the type, so the defaults are
        /// registered without an explicit call.
        /// </summary>
        static ReplaySettingsData()
        {
            Create();
        }

        public bool ShouldSaveMissionReplayFile { get; set; }
        public bool ShouldSavePvPReplayFile     { get; set; }
        public bool ShouldSaveFightClubReplayFile { get; set; }
        /// <summary>
        /// Should use a template to construct the URL. Use {0} to specify where the replay's file name should be put, and {1} to specify where the game server's ID should be put.
        /// </summary>
        public string ReplayUploadServerUrl     { get; set; }
        public string ReplayDownloadServerUrl   { get; set; }

        public static void Create()
        {
            DataContainer<ReplaySettingsData> data = DataCenter.Instance.GetData<ReplaySettingsData>(DEBUG_REPLAY);

            // Defaults are written only when the container is still uninitialized, so settings
            // stored earlier are not overwritten. Calling Create again is harmless.
            if (!data.IsInitialized)
            {
                ReplaySettingsData settings             = new ReplaySettingsData();
                settings.ShouldSaveMissionReplayFile    = false;
                settings.ShouldSavePvPReplayFile        = false;
                settings.ShouldSaveFightClubReplayFile  = false;
                // String.Format fills {0} with the replay file name and {1} with the server ID,
                // e.g. "r1.dat" and 7 give video=r1.dat&g_id=7.
                settings.ReplayUploadServerUrl          = "http://replay-storage.example/push.php?video={0}&g_id={1}";
                settings.ReplayDownloadServerUrl        = "http://replay-storage.example/pull.php?video={0}&g_id={1}";
                data.Data = settings;
            }
        }
    }
}
