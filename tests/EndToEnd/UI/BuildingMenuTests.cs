using System.Linq;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.UI;
using Xunit;

namespace Tests.EndToEnd.UI
{
    /// <summary>Selecting a building of the base opens the menu over it with the buttons its level data names; deselecting closes it.</summary>
    public class BuildingMenuTests
    {
        private readonly StartedGame game = StartedGame.Instance;

        [Fact]
        public void SelectedBuildingShowsItsMenuUntilDeselected()
        {
            GameSceneContext context = GameContextManager.Instance.GetCurrentContext<GameSceneContext>();
            int[] special = { 2, 3, 11, 12, 13, 14, 15, 20, 21, 22, 23 };
            PlayerBuildingEntity building = context.GroundGrid.EntityList.OfType<PlayerBuildingEntity>().First(b => b.Level >= 0 && b.RemainingUpgradeTime == 0
                && !special.Contains(b.EntityData.ID) && new[] { 1, 2 }.All(GameData.Instance.BuildingData.GetBuildingLevelData(b.EntityData.ID, b.Level).ButtonType.Contains));

            // A tap on the building, through the world camera to its BuildingEntityInput.
            // A menu left open by an earlier selection goes at the end of the frame in which another building is selected.
            game.Tap(building.SceneObject.transform.position);
            string name = GameData.Instance.Textdata.GetTextEntry(building.EntityData.NameId).Text;
            TargetFollowingMenu[] menus = null;
            Assert.True(game.RunUntil(() => (menus = UnityEngine.Object.FindObjectsOfType<TargetFollowingMenu>()).Length == 1 && menus[0].MenuTitle.text.StartsWith(name), 2));
            TargetFollowingMenu menu = menus[0];
            string[] icons = menu.GetComponentsInChildren<TargetFollowingMenuButton>().Where(b => b.gameObject.activeSelf)
                .SelectMany(b => b.GetComponentsInChildren<UISprite>()).Select(s => s.spriteName).ToArray();
            Assert.Contains("button_menu_info", icons);
            Assert.Contains("button_menu_levelup", icons);

            // A tap on free ground.
            Point2D free = GridUtil.GetPlaceablePoint(context.GroundGrid, new Point2D(10, 40), new Point2D(2, 2), 2);
            game.Tap(GridUtil.TileCoordToWorldPoint(free + new Point2D(1, 1), context.GroundGrid));
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<TargetFollowingMenu>().Length == 0, 2));
        }
    }
}
