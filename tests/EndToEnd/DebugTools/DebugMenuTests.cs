using JALVEDOR.UI;
using JALVEDOR.ZenriTia.DebugMenu;
using JALVEDOR.ZenriTia.UI;
using StandInServer;
using UnityEngine;
using Xunit;

namespace Tests.EndToEnd.DebugTools
{
    /// <summary>
    /// The debug menu the base's logic scene holds opens on F1; its "Reset Tutorial" reaches the server, and its
    /// Attack ID field takes a typed id that the attack button sends on.
    /// </summary>
    public class DebugMenuTests
    {
        private readonly StartedGame game = StartedGame.Instance;

        [Fact]
        public void F1OpensTheMenuWhoseResetTutorialReachesTheServerAndWhoseAttackFieldTakesATypedId()
        {
            DebugMenuController menu = Object.FindObjectOfType<DebugMenuController>();
            int guide = game.Save.Guide;
            int gold = game.Save.Gold;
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

                // A click into the attack field (it shows the last id used), its id erased and another typed. With no gold
                // for the attack, the attack asks first (a prompt), so the base stays.
                game.ServerSetsMoney(GameServer.MoneyType.Gold, pSave => pSave.Gold = 0);
                string shownId = PlayerPrefs.GetString(DebugMenu2.PREFKEY_DEBUGMENU2_ATTACKID, "44");
                GUI.Click(shownId);
                Input.SimulateTyping(new string('\b', shownId.Length) + "4242");
                game.RunUntil(() => false, 0.1);
                GUI.Click("Attack ID");
                Assert.True(game.RunUntil(() => PlayerPrefs.GetString(DebugMenu2.PREFKEY_DEBUGMENU2_ATTACKID) == "4242"));
                Assert.True(game.RunUntil(() => Object.FindObjectOfType<PromptPopup>() != null || Object.FindObjectOfType<CostPromptPopup>() != null));
            }
            finally
            {
                GUI.ClearClicks();
                WindowManager.Instance.PopAllDialogs();
                menu.PopAll();
                menu.SendMessage("ShowMainMenu", false);
                game.Save.Guide = guide;
                game.ServerSetsMoney(GameServer.MoneyType.Gold, pSave => pSave.Gold = gold);
                game.RunUntil(() => WindowManager.Instance.GetLoadedDialogsCount() == 0, 2);
            }
        }
    }
}
