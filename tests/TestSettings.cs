// The engine stand-in and the game's singletons are process-wide: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	internal static class TestSettings
	{
		/// <summary>Each test process keeps its PlayerPrefs and files apart from another running at the same time.</summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void UseOwnDataFolder()
		{
			System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + System.Environment.ProcessId));
		}
	}
}
