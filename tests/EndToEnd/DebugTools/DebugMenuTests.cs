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
                // The engine's GUI pass, with the developer's clicks.
                GUI.Click("Debug Menu 2");
                menu.SendMessage("OnGUI");
                DebugMenu2 panel = Object.FindObjectOfType<DebugMenu2>();
                GUI.Click("Reset Tutorial");
                panel.SendMessage("OnGUI");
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
