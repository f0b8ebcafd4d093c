using System.IO;
using System.Linq;
using JALVEDOR.GameContext;
using JALVEDOR.Util;
using UnityEngine;
using Xunit;

namespace Tests.DebugTools
{
    /// <summary>The memory averages are the means of the rows written, each data write counted once.</summary>
    [Collection("Engine")]
    public class ProfilerTestsTests
    {
        [Fact]
        public void TheAveragesAreTheMeansOfTheRows()
        {
            EngineLoop.Reset();
            string stem = Application.persistentDataPath + "/" + GameContextManager.Instance.GetCurrentContentName();
            File.Delete(stem + "_memoryStats.txt");
            File.Delete(stem + ".averageUnityMemoryFromBuild");
            ProfilerTests profiler = ProfilerTests.Instance;
            profiler.ResetAndroidFrameCounter();
            // The header, then three rows with 4, 8 and 12 MB of textures alive.
            profiler.WriteUnityMemoryStatsToFile();
            // Held here: the engine lists live objects weakly, so a collection would drop unheld textures from the rows.
            var textures = new System.Collections.Generic.List<Texture2D>();
            for (int i = 0; i < 3; i++)
            {
                textures.Add(new Texture2D(1024, 1024));
                profiler.WriteUnityMemoryStatsToFile();
            }
            profiler.WriteUnityMemoryAveragesToFile();
            System.GC.KeepAlive(textures);

            int[] sizes = File.ReadAllLines(stem + "_memoryStats.txt").Skip(1).Select(l => int.Parse(l.Split(',')[5])).ToArray();
            Assert.Equal(new[] { 4, 8, 12 }, sizes);
            Assert.Equal("8", File.ReadAllLines(stem + ".averageUnityMemoryFromBuild")[1].Split(' ')[5]);
        }
    }
}
