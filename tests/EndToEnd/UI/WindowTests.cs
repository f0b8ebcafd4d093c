using System;
using System.Collections.Generic;
using System.Linq;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.UI;
using StandInServer;
using Xunit;

namespace Tests.EndToEnd.UI
{
    /// <summary>Every window the code opens by name opens through WindowManager in the running game and its close button closes it.</summary>
    public class WindowTests : IDisposable
    {
        private readonly StartedGame game = StartedGame.Instance;

        /// <summary>A window that failed stays on WindowManager's stack and blocks the next: pop it, each case starts on an empty stack.</summary>
        public void Dispose()
        {
            DialogInfo left = WindowManager.Instance.GetDialogAtDepth(0);
            if (left != null && left.dialogSceneController != null)
            {
                WindowManager.Instance.PopDialog();
                game.RunUntil(() => WindowManager.Instance.GetLoadedDialogsCount() == 0, 2);
            }
        }

        /// <summary>
        /// Scene name → the OpenWindow call the screens make (arguments from the player's save). The gang's own windows
        /// (GangManagement, GangFlags) open only for a player in a gang with a guild hall: GangTests opens them.
        /// </summary>
        private static readonly Dictionary<string, Action<PlayerSave>> Openers = new Dictionary<string, Action<PlayerSave>>
        {
            { "Mission", s => MissionSection.OpenWindow() },
            { "SelectLanguage", s => SelectLanguageSection.OpenWindow(false) },
            { "Shop", s => ShopSection.OpenWindowToCatagory(ShopSection.ShopCatagoryType.Stash) },
            { "HereBeGangsters", s => HBGSection.OpenWindow() },
            { "FreeGold", s => FreeGoldPopup.OpenWindow() },
            { "Setting", s => SettingSection.OpenWindow() },
            { "InfoPopup", s => InfoPopup.OpenStreetCredWindow() },
            { "PromptPopup", s => PromptPopup.OpenNeedFightersWindow() },
            { "HeroBag", s => HeroBagSection.OpenWindow(1) },
            { "ReputationRanking", s => ReputationRankingSection.OpenWindow() },
            { "FightClub", s => FightClubSection.OpenWindow() },
            { "BattleReport", s => ReportsSection.OpenWindow() },
            { "BuildingInfo", s => Open(s, BuildingDataBag.BuildingType.TownHall, BuildingInfoSection.OpenWindowInfo) },
            { "GameConnect", s => GameConnect.OpenWindow() },
            { "UnitInfo", s => UnitInfoSection.OpenInfoWindow(1, 1) },
            { "Ranking", s => RankingSection.OpenWindow() },
            { "Promotion", s => PromotionSection.OpenWindow("text", "title", null, "http://127.0.0.1/") },
            { "BossRecruit", s => HeroHireSection.OpenWindow(1) },
            { "GangSearch", s => GangSearchSection.OpenWindow() },
            { "TowerSwap", s => Open(s, BuildingDataBag.BuildingType.WatchTower, TowerTypeSwapSection.OpenWindow) },
            { "GiftBox", s => GiftBoxSection.OpenWindow() },
            { "Achievements", s => AchievementSection.OpenWindow() },
            { "WebView", s => WebViewSection.OpenWindow("http://127.0.0.1/", "title") },
            { "MascotGreeting", s => MascotGreeting.OpenWindow("text") },
            { "TowerGarrison", s => Open(s, BuildingDataBag.BuildingType.WatchTower, GarrisonSection.OpenWindow) },
            { "CostPromptPopup", s => CostPromptPopup.OpenSpeedUnitUpgradeWindow(1) },
            { "Role", s => RoleSection.OpenWindow() },
            { "GangJoin", s => GangJoinSection.OpenWindow() },
            { "Chat", s => ChatSection.OpenWindow() },
            { "HireUnit", s => Open(s, BuildingDataBag.BuildingType.Barrack, (i, b, l) => HireUnitSection.OpenWindow(i, l)) },
            { "GangFlagInfo", s => GangFlagInfoSection.OpenWindowInfo(101) },
            { "UnitUpgrade", s => UnitUpgradeSection.OpenWindow() },
            { "Magic", s => MagicSection.OpenWindow(0) },
            { "TutorialInfoWindow", s => TutorialInfoWindow.OpenWindow(JALVEDOR.ZenriTia.Tutorial.TutorialManager.GameTutorial.BASE, null) },
        };

        public static IEnumerable<object[]> Windows => Openers.Keys.Select(k => new object[] { k });

        [Theory]
        [MemberData(nameof(Windows))]
        public void WindowOpensAndItsCloseButtonClosesIt(string pScene)
        {
            // A window piece that throws (a tab in its Awake or Start, an item in its OnDestroy) is a broken window.
            using Thrown thrown = new Thrown();
            Openers[pScene](game.Save);
            Assert.True(game.RunUntil(() => Shown(pScene) != null, 5), pScene + " did not open");
            WindowSceneController window = Shown(pScene);
            // Its pieces' Start runs in the frame after it shows.
            int shown = UnityEngine.Time.frameCount;
            Assert.True(game.RunUntil(() => UnityEngine.Time.frameCount > shown + 1));
            // A paged window (the tutorial's) shows its next page over the last: its button is pressed on every page.
            for (WindowSceneController page = window, pressed = null; page != pressed; )
            {
                Close(pressed = page);
                game.RunUntil(() => (page = Shown(pScene) ?? pressed) != pressed || WindowManager.Instance.GetLoadedDialogsCount() == 0, 5);
            }
            Assert.True(game.RunUntil(() => window == null && WindowManager.Instance.GetLoadedDialogsCount() == 0, 5), pScene + " did not close");
            thrown.None();
        }

        [Fact]
        public void AWindowClosedWhileStillQueuedLeavesTheNextWindowOpening()
        {
            using Thrown thrown = new Thrown();
            MascotGreeting.OpenWindow("text");
            Assert.True(game.RunUntil(() => Shown("MascotGreeting") != null, 5));
            // Queued behind the greeting (as a window restored after a battle is), then every window closed before it loads.
            ReportsSection.OpenWindow();
            WindowManager.Instance.PopAllDialogs();
            Assert.True(game.RunUntil(() => WindowManager.Instance.GetLoadedDialogsCount() == 0, 5));
            SettingSection.OpenWindow();
            Assert.True(game.RunUntil(() => Shown("Setting") != null, 5), "Setting did not open");
            WindowManager.Instance.PopAllDialogs();
            Assert.True(game.RunUntil(() => WindowManager.Instance.GetLoadedDialogsCount() == 0, 5));
            thrown.None();
        }

        /// <summary>The close button the window's frame carries: the popup frame's, the section frame's close, else the window's own.</summary>
        private static void Close(WindowSceneController pWindow)
        {
            PromptBackWindow frame = pWindow.GetComponentInChildren<PromptBackWindow>(true);
            SubsectionWindow section = pWindow.GetComponentInChildren<SubsectionWindow>(true);
            if (frame != null)
            {
                frame.OnCloseButton();
            }
            else if (section != null)
            {
                section.SendMessage("OnClick");
            }
            else
            {
                foreach (string method in new[] { "OnClose", "GreetingClicked", "OnNextButtonPress" })
                {
                    pWindow.SendMessage(method, UnityEngine.SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        private static WindowSceneController Shown(string pScene)
        {
            DialogInfo top = WindowManager.Instance.GetDialogAtDepth(0);
            return top != null && top.name == pScene && top.state == DialogInfo.DialogState.ShowAnimationFinished ? (WindowSceneController)top.dialogSceneController : null;
        }

        private static BuildingState Find(PlayerSave pSave, BuildingDataBag.BuildingType pType)
        {
            return pSave.Buildings.First(b => BuildingDataBag.GetBuildingType(b.BuildingId) == pType);
        }

        private static void Open(PlayerSave pSave, BuildingDataBag.BuildingType pType, Action<int, int, int> pOpen)
        {
            BuildingState building = Find(pSave, pType);
            pOpen(building.IndexId, building.BuildingId, building.Level);
        }
    }
}
