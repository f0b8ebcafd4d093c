using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using GameHost;
using Xunit;

namespace Tests.EndToEnd.DebugTools
{
    /// <summary>
    /// The developer login screen, booted by the host as the editor opens its scene, logs in through its own
    /// server field (127.0.0.1) with the platform sign-in off and reaches the base. It replaces the running scenes
    /// and logs in anew, so it runs in a host process of its own, not in the shared started game.
    /// </summary>
    public class DebugLoadTests
    {
        [Fact]
        public void DebugLoadSceneLogsInThroughItsOwnServerFieldAndReachesTheBase()
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            foreach (string argument in new[] { typeof(Program).Assembly.Location, "--scene", DebugScenes.DEBUG_LOAD, "--seconds", "60", "--free-ports" })
            {
                start.ArgumentList.Add(argument);
            }
            string data = Directory.CreateTempSubdirectory().FullName;
            start.Environment["GAME_DATA_DIR"] = data;
            List<string> lines = new List<string>();
            using (Process host = Process.Start(start))
            {
                string line;
                while ((line = host.StandardOutput.ReadLine()) != null && !line.Contains("[host] GAME_LOAD_SCREEN_UNLOADED"))
                {
                    lines.Add(line);
                }
                host.Kill(true);
                host.WaitForExit();
                Directory.Delete(data, true);
                Assert.NotNull(line);
            }
            // DebugLoad's own player id (no platform sign-in gave one), sent on to the game server, which loaded its base.
            Assert.Contains(lines, l => l.StartsWith("[StandInServer login] user 44 sent to game server 127.0.0.1:"));
            Assert.Contains("[host] JALVEDOR.NC.Manager.Building.PLAYER_BASE_FULLY_LOADED", lines);
        }
    }
}
