/*
 * Checks the base grid's placement rules with a small IGridEntity of 3 by 3 tiles, whose middle
 * tile is its non-walkable core and whose defend range is one tile. Each test builds its own 40 by
 * 40 grid, places and removes footprints through AddGridEntity and RemoveGridEntity, then asks
 * CanPlaceGridEntity, IsTileWalkable, IsTileDefend and GetEntityAtPosition what they see. Every
 * placement check passes a no-build border of 2 tiles.
 */
using Xunit;

namespace Tests.Buildings
{
    /// <summary>Where a building may stand on the base grid, and what it holds after a move.</summary>
    public class GridPlacementTests
    {
        /// <summary>
        /// Settable properties let a test move a footprint by changing TopLeftCoords, with or
        /// without removing it from the grid first.
        /// </summary>
        private class Footprint : IGridEntity
        {
            public Point2D Size { get; set; }
            public Point2D TopLeftCoords { get; set; }
            public Rectangle NonWalkableArea { get; set; }
            public int DefendRange { get; set; }
        }

        /// <summary>
        /// A fresh grid per test, so no occupied or defended tile carries over from another test.
        /// </summary>
        private static Grid NewGrid() => new Grid(new Point2D(40, 40), new UnityEngine.Vector2(0.5f, 0.5f), UnityEngine.Vector3.zero);

        /// <summary>
        /// The non-walkable rectangle is relative to the top-left. At (10,10) it covers only tile
        /// (11,11), and the defend range of 1 reaches one tile past each edge, for example (9,9).
        /// </summary>
        private static Footprint Building(int pX, int pY) =>
            new Footprint { Size = new Point2D(3, 3), TopLeftCoords = new Point2D(pX, pY), NonWalkableArea = new Rectangle(1, 1, 1, 1), DefendRange = 1 };

        [Fact]
        public void TheNoBuildBorderKeepsBuildingsOffTheGridEdges()
        {
            Grid grid = NewGrid();

            // With a border of 2, a footprint must start at x 2 or more: x 1 is refused and x 2 is
            // accepted.
            Assert.False(grid.CanPlaceGridEntity(Building(1, 10), 2));
            Assert.True(grid.CanPlaceGridEntity(Building(2, 10), 2));
            Assert.True(grid.CanPlaceGridEntity(Building(35, 10), 2));   // ends at 38 = 40 - 2
            Assert.False(grid.CanPlaceGridEntity(Building(36, 10), 2));
            // The overload taking a position and a size applies the same border on y: rows 36 to
            // 38 run past the last allowed row 37.
            Assert.False(grid.CanPlaceGridEntity(new Point2D(10, 36), new Point2D(3, 3), 2));
        }

        [Fact]
        public void OccupiedTilesBlockOthersButNotTheBuildingItself()
        {
            Grid grid = NewGrid();
            Footprint placed = Building(10, 10);
            grid.AddGridEntity(placed);

            // The footprint at (12,12) overlaps tile (12,12) of the footprint placed at 10..12.
            Assert.False(grid.CanPlaceGridEntity(Building(12, 12), 2));
            // Starting at x 13 touches no occupied tile. It lies inside the placed building's
            // defend range, so defended tiles don't block placement.
            Assert.True(grid.CanPlaceGridEntity(Building(13, 10), 2));
            // Re-validating a building over its own footprint (a move by one tile) is allowed,
            // an area check over the same tiles is not.
            placed.TopLeftCoords = new Point2D(11, 10);
            Assert.True(grid.CanPlaceGridEntity(placed, 2));
            Assert.False(grid.CanPlaceGridEntity(placed.TopLeftCoords, placed.Size, 2));
        }

        [Fact]
        public void AMoveFreesTheOldTilesAndOccupiesTheNewOnes()
        {
            Grid grid = NewGrid();
            Footprint building = Building(10, 10);
            grid.AddGridEntity(building);
            // After adding at (10,10), the core tile (11,11) blocks walking and the diagonal tile
            // (9,9) is defended.
            Assert.False(grid.IsTileWalkable(new Point2D(11, 11)));
            Assert.True(grid.IsTileDefend(new Point2D(9, 9)));

            // Removing before TopLeftCoords changes clears the tiles of the old position; the add
            // that follows registers the new ones.
            grid.RemoveGridEntity(building);
            building.TopLeftCoords = new Point2D(20, 20);
            grid.AddGridEntity(building);

            Assert.Null(grid.GetEntityAtPosition(new Point2D(10, 10)));
            Assert.True(grid.IsTileWalkable(new Point2D(11, 11)));
            Assert.False(grid.IsTileDefend(new Point2D(9, 9)));
            // Any tile of the footprint, here (22,22), finds the entity, not only its top-left
            // tile.
            Assert.Same(building, grid.GetEntityAtPosition(new Point2D(22, 22)));
            // A corner of the footprint stays walkable, because only the core tile (21,21) blocks
            // walking.
            Assert.True(grid.IsTileWalkable(new Point2D(20, 20)));
            Assert.False(grid.IsTileWalkable(new Point2D(21, 21)));
            // Removing and re-adding the same entity leaves one entry in EntityList.
            Assert.Single(grid.EntityList);
            Assert.True(grid.CanPlaceGridEntity(Building(10, 10), 2));
        }

        [Fact]
        public void ABuildingsRandomWalkableTileIsOnItsFootprintOutsideItsCore()
        {
            Footprint building = Building(10, 10);
            for (int seed = 1; seed <= 40; seed++)
            {
                // Seeds 1 to 40 make each draw repeatable. Each tile must fall in 10..12 on both
                // axes and differ from the core (11,11).
                Point2D tile = GridUtil.GetRandomBuildingWalkableTile(building, new JALVEDOR.JalvedorRandom(seed));
                Assert.InRange(tile.x, 10, 12);
                Assert.InRange(tile.y, 10, 12);
                Assert.NotEqual(new Point2D(11, 11), tile);
            }
        }

        [Fact]
        public void TilesTwoBuildingsDefendStayDefendedWhenOneLeaves()
        {
            Grid grid = NewGrid();
            Footprint first = Building(10, 10), second = Building(13, 10);
            grid.AddGridEntity(first);
            grid.AddGridEntity(second);

            grid.RemoveGridEntity(first);

            // Tile (12,10) lies in the removed building's footprint and also one tile left of the
            // second building, which spans 13..15. It stays defended, while (9,10), which only the
            // first building defended, is cleared.
            Assert.True(grid.IsTileDefend(new Point2D(12, 10)));
            Assert.False(grid.IsTileDefend(new Point2D(9, 10)));
        }
    }
}
