using JALVEDOR.ZenriTia.DebugMenu;
using UnityEngine;
using Xunit;

namespace Tests.EndToEnd.DebugTools
{
    /// <summary>D1: the debug menu the base's logic scene holds opens on F1, and its "Reset Tutorial" reaches the server.</summary>
    public class DebugMenuTests
    {
        private readonly StartedGame game = StartedGame.Instance;

        [Fact]
        public void F1OpensTheMenuWhoseResetTutorialReachesTheServer()
        {
            DebugMenuController menu = Object.FindObjectOfType<DebugMenuController>();
            int guide = game.Save.Guide;
            game.Save.Guide = 7;
            Input.SimulateKeyDown(KeyCode.F1);
            bool shown = game.RunUntil(() => menu.touchCaptureOverlay.activeSelf, 2);
            Input.SimulateKeyUp(KeyCode.F1);
            try
            {
                Assert.True(shown);
                // The developer's clicks, taken by the engine's GUI pass.
                GUI.Click("Debug Menu 2");
                Assert.True(game.RunUntil(() => Object.FindObjectOfType<DebugMenu2>() != null));
                GUI.Click("Reset Tutorial");
                Assert.True(game.RunUntil(() => game.Save.Guide == 0));
            }
            finally
            {
                GUI.ClearClicks();
                menu.PopAll();
                menu.SendMessage("ShowMainMenu", false);
                game.Save.Guide = guide;
            }
        }
    }
}
