using CodeStage.AntiCheat.Detectors;
using JALVEDOR.ZenriTia.Cheat;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.UI;
using UnityEngine;
using Xunit;

namespace Tests.Platform
{
    /// <summary>A detection by the anti-cheat detector reaches CheatResponder, which keeps the cheater message on screen.</summary>
    [Collection("Engine")]
    public class CheatResponseTests
    {
        [Fact]
        public void ADetectedMemoryHackKeepsPushingTheCheaterText()
        {
            EngineLoop.Reset();
            GameData.Instance.LoadAsynchronous();
            GameLink.RegisterOverScreenText();
            new GameObject("CheatResponder").AddComponent<CheatResponder>();
            EngineLoop.RunFrames(1, 0.02f);
            Assert.Empty(GameLink.OverScreenLines());

            ObscuredCheatingDetector.ReportCheating();
            EngineLoop.RunFrames(12, 0.02f);

            // One push at once, then one every 0.1 s for as long as the game runs.
            Assert.True(GameLink.OverScreenLines().Count >= 2);
            Assert.All(GameLink.OverScreenLines(), t => Assert.Equal(TextHelper.GetText(1950), t));
        }
    }
}
