using System;
using System.Collections.Generic;
using System.Linq;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.UI;
using StandInServer;
using Xunit;

namespace Tests.EndToEnd.UI
{
    /// <summary>
    /// Selecting a building of the base opens the menu over it with the buttons its kind's jobs use (its level data names
    /// them); each button does its job from there; deselecting closes it.
    /// </summary>
    public class BuildingMenuTests
    {
        private readonly StartedGame game = StartedGame.Instance;

        private static GameSceneContext Context { get { return GameContextManager.Instance.GetCurrentContext<GameSceneContext>(); } }

        /// <summary>The window a menu button opens; cash and booze (collect, remove) go to the server without one.</summary>
        private static readonly Dictionary<string, string> Opens = new Dictionary<string, string>
        {
            { "button_menu_info", "BuildingInfo" }, { "button_menu_levelup", "BuildingInfo" }, { "button_menu_hire", "HireUnit" },
            { "button_menu_upgrade", "TowerSwap" }, { "button_menu_garisson", "TowerGarrison" }, { "button_menu_blackmarket", "Magic" },
            { "button_menu_training", "UnitUpgrade" }, { "button_menu_sell", "PromptPopup" }, { "button_menu_cancel", "PromptPopup" },
            { "button_menu_finish_now", "CostPromptPopup" },
        };

        [Fact]
        public void SelectedBuildingShowsTheButtonsOfItsKindEachWorkingUntilDeselected()
        {
            using Thrown thrown = new Thrown();
            int[] special = { 2, 3, 11, 12, 13, 14, 15, 20, 21, 22, 23 };
            PlayerBuildingEntity vault = Context.GroundGrid.EntityList.OfType<PlayerBuildingEntity>().First(b => b.Level >= 0 && b.RemainingUpgradeTime == 0
                && !special.Contains(b.EntityData.ID) && new[] { 1, 2 }.All(GameData.Instance.BuildingData.GetBuildingLevelData(b.EntityData.ID, b.Level).ButtonType.Contains));
            PressEach(vault, "button_menu_info", "button_menu_levelup");

            PressEach(Idle(BuildingDataBag.BuildingType.GoldMine), "button_menu_cash");
            PressEach(Idle(BuildingDataBag.BuildingType.ManaMine), "button_menu_booze");
            PressEach(Idle(BuildingDataBag.BuildingType.Barrack), "button_menu_hire");
            PressEach(Idle(BuildingDataBag.BuildingType.WatchTower), "button_menu_upgrade");
            PressEach(Idle(BuildingDataBag.BuildingType.ArcherTower), "button_menu_upgrade", "button_menu_garisson");
            PressEach(Idle(BuildingDataBag.BuildingType.RelicHall), "button_menu_blackmarket");
            PressEach(Idle(BuildingDataBag.BuildingType.TrainingCenter), "button_menu_training");
            PressEach(ArmyJobSetup.OnGrid(ArmyJobSetup.Spawn(game, 101)), "button_menu_sell");
            // The stump's remove button shows its price (100 gold); with the gold, pressed, the stump goes.
            PlayerBuildingEntity stump = ArmyJobSetup.OnGrid(ArmyJobSetup.Spawn(game, 201));
            ArmyJobSetup.Grant(game, GameServer.MoneyType.Gold, 100);
            TargetFollowingMenuButton removeStump = Select(game, stump).Single(b => Icon(b) == "button_menu_cash");
            Assert.Equal("100", Price(removeStump));
            removeStump.ButtonClicked();
            Assert.True(game.RunUntil(() => ArmyJobSetup.OnGrid(stump.IndexId) == null));

            // A mine under upgrade offers finish-now and cancel in place of level up; the cancel prompt's OK ends the upgrade.
            PlayerBuildingEntity mine = Context.GroundGrid.EntityList.OfType<PlayerBuildingEntity>().First(b => b.EntityData.ID == (int)BuildingDataBag.BuildingType.GoldMine
                && b.Level >= 0 && b.Level < GameData.Instance.BuildingData.GetBuildingLevelCount(b.EntityData.ID) - 1 && b.RemainingUpgradeTime == 0);
            BuildingUpgradeCost cost = GameData.Instance.BuildingData.GetBuildingLevelData(mine.EntityData.ID, mine.Level + 1).UpgradeCost;
            ArmyJobSetup.Grant(game, GameServer.MoneyOf(cost.Currency), (int)cost.Amount);
            NotificationCenter.Instance.Notify(BuildingManagerNotification.DO_UPGRADE_BUILDING, new BuildingManagerNotification.TransactionInfo { buildingId = mine.IndexId });
            Assert.True(game.RunUntil(() => ArmyJobSetup.OnGrid(mine.IndexId).RemainingUpgradeTime > 0));
            mine = ArmyJobSetup.OnGrid(mine.IndexId);
            Assert.DoesNotContain("button_menu_levelup", PressEach(mine, "button_menu_cash", "button_menu_finish_now", "button_menu_cancel"));
            UnityEngine.Object.FindObjectOfType<PromptPopup>().OnConfirmButton();
            Assert.True(game.RunUntil(() => ArmyJobSetup.OnGrid(mine.IndexId).RemainingUpgradeTime == 0));
            Screens.PopAll(game);

            // A tap on free ground.
            Point2D free = GridUtil.GetPlaceablePoint(Context.GroundGrid, new Point2D(10, 40), new Point2D(2, 2), 2);
            game.Tap(GridUtil.TileCoordToWorldPoint(free + new Point2D(1, 1), Context.GroundGrid));
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<TargetFollowingMenu>().Length == 0, 2));
            thrown.None();
        }

        /// <summary>
        /// A rock's remove button shows its price, 200 mana; with 70, pressed, it opens the gem prompt for the rest, and
        /// confirmed, the rock goes for the mana and those gems (less the gems found under it, which the screen shows).
        /// </summary>
        [Fact]
        public void RockShortOfManaGoesForTheManaAndTheGemsItsPromptAsks()
        {
            using Thrown thrown = new Thrown();
            PlayerBuildingEntity rock = ArmyJobSetup.OnGrid(ArmyJobSetup.Spawn(game, 202));
            int gemsForTheRest = UIUtil.ConvertResourceToGems(200 - 70, BuildingUpgradeCost.CurrencyType.Crystal);
            game.ServerSetsMoney(GameServer.MoneyType.Mana, s => s.Mana = 70);
            ArmyJobSetup.Grant(game, GameServer.MoneyType.Gems, gemsForTheRest);
            int gems = game.Save.Gems;
            int found = 0;
            NotifyDelegate<BuildingManagerNotification.FactoryBuildingInfo> onFound = pInfo => found = pInfo.level;
            NotificationCenter.Instance.AddListener(BuildingManagerNotification.FACTORY_RESOURCES_COLLECTED, onFound);

            TargetFollowingMenuButton remove = Select(game, rock).Single(b => Icon(b) == "button_menu_booze");
            Assert.Equal("200", Price(remove));
            remove.ButtonClicked();
            Assert.True(game.RunUntil(() => Screens.Top<CostPromptPopup>() != null, 5));
            Screens.Top<CostPromptPopup>().OnConfirmButton();
            Assert.True(game.RunUntil(() => ArmyJobSetup.OnGrid(rock.IndexId) == null && StartedGame.Player.Gems == gems - gemsForTheRest + found));
            NotificationCenter.Instance.RemoveListener(BuildingManagerNotification.FACTORY_RESOURCES_COLLECTED, onFound);
            Assert.Null(ArmyJobSetup.Saved(game, rock.IndexId));
            Assert.Equal((0, 0, gems - gemsForTheRest + found), (StartedGame.Player.Mana, game.Save.Mana, game.Save.Gems));
            Screens.PopAll(game);
            thrown.None();
        }

        /// <summary>A finished building of the kind, placed through the build job when the base has none.</summary>
        private PlayerBuildingEntity Idle(BuildingDataBag.BuildingType pType)
        {
            return ArmyJobSetup.OnGrid(ArmyJobSetup.Building(game, pType).IndexId);
        }

        /// <summary>
        /// Selects pBuilding by a tap on it and checks its menu
        /// holds pButtons; presses each (a fresh menu each time) and checks the window it opens, which is then closed.
        /// The last press's window stays open. Gives the menu's button icons.
        /// </summary>
        private string[] PressEach(PlayerBuildingEntity pBuilding, params string[] pButtons)
        {
            string[] icons = null;
            foreach (string pressed in pButtons)
            {
                Screens.PopAll(game);
                TargetFollowingMenuButton[] buttons = Select(game, pBuilding);
                icons = buttons.Select(Icon).ToArray();
                Assert.All(pButtons, b => Assert.Contains(b, icons));
                buttons.First(b => Icon(b) == pressed).ButtonClicked();
                string window;
                if (Opens.TryGetValue(pressed, out window))
                {
                    Assert.True(game.RunUntil(() => Screens.TopName() == window, 5), pressed + " did not open " + window);
                }
            }
            return icons;
        }

        /// <summary>pBuilding selected by a tap on it; gives the shown buttons of the menu over it.</summary>
        internal static TargetFollowingMenuButton[] Select(StartedGame pGame, PlayerBuildingEntity pBuilding)
        {
            Context.BuildingManager.DeselectBuilding();
            Assert.True(pGame.RunUntil(() => UnityEngine.Object.FindObjectsOfType<TargetFollowingMenu>().Length == 0, 2));
            // A tap on the building, through the world camera to its BuildingEntityInput.
            pGame.Tap(pBuilding.SceneObject.transform.position);
            string name = GameData.Instance.Textdata.GetTextEntry(pBuilding.EntityData.NameId).Text;
            TargetFollowingMenu[] menus = null;
            Assert.True(pGame.RunUntil(() => (menus = UnityEngine.Object.FindObjectsOfType<TargetFollowingMenu>()).Length == 1 && menus[0].MenuTitle.text.StartsWith(name), 2));
            return menus[0].GetComponentsInChildren<TargetFollowingMenuButton>().Where(b => b.gameObject.activeSelf).ToArray();
        }

        /// <summary>The price the button shows.</summary>
        internal static string Price(TargetFollowingMenuButton pButton)
        {
            return pButton.GetComponentsInChildren<UILabel>(true).First(l => l.name == "CurrencyLabel").text;
        }

        /// <summary>The button's icon sprite name (button_menu_...).</summary>
        internal static string Icon(TargetFollowingMenuButton pButton)
        {
            return pButton.GetComponentsInChildren<UISprite>().Select(s => s.spriteName).First(n => n != null && n.StartsWith("button_menu_"));
        }
    }
}
