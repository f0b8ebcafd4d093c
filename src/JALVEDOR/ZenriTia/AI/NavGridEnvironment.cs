using System.Collections.Generic;
using JALVEDOR.AI;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.AI
{
    /// <summary>
    /// A* search space over the battle grid for one unit. Attackers may path through walls at a
    /// cost of the tiles they could have walked while breaking the wall (capped), defenders go
    /// around walls, flyers ignore everything but the grid borders.
    /// </summary>
    public class NavGridEnvironment : AStarEnvironment<Point2D>
    {
        public enum Mode
        {
            Attack,
            Defence,
            Flying
        }

        /// <summary>
        /// Cap used when no BattleSettingsData was created.
        /// </summary>
        private const float DEFAULT_WALL_COST_CAP_IN_TILES = 15.0f;

        /// <summary>
        /// How much the cap grows each time the unit runs into the same wall again.
        /// </summary>
        private const float WALL_COST_CAP_INCREASE_IN_TILES = 5.0f;

        private static readonly TileCostInfo TILE_COST = new TileCostInfo(1.0f, 1.41421356f);

        private readonly List<Point2D> neighboursBuffer = new List<Point2D>(8);
        private readonly List<float> costsBuffer = new List<float>(8);

        public NavGridEnvironment(Grid pGrid, Mode pEnvMode, float pMoveSpeed, float pUnitDPS = 100.0f)
        {
            Grid = pGrid;
            EnvMode = pEnvMode;
            MoveSpeed = pMoveSpeed;
            UnitDPS = pUnitDPS;

            WallCostCapInTiles = DEFAULT_WALL_COST_CAP_IN_TILES;
            DataContainer<BattleSettingsData> settings = DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS);
            if (settings.Data != null)
            {
                WallCostCapInTiles = settings.Data.WallCostCapInTiles;
            }
        }

        public Grid Grid { get; private set; }

        public Mode EnvMode { get; private set; }

        /// <summary>
        /// Unit speed in world units per second.
        /// </summary>
        public float MoveSpeed { get; private set; }

        /// <summary>
        /// Damage per second the unit deals to a wall in its way.
        /// </summary>
        public float UnitDPS { get; private set; }

        /// <summary>
        /// Largest extra cost, in tiles, a wall on the path can add.
        /// </summary>
        public float WallCostCapInTiles { get; private set; }

        public void IncreaseWallCostCap()
        {
            WallCostCapInTiles += WALL_COST_CAP_INCREASE_IN_TILES;
        }

        /// <summary>
        /// Octile distance: the cheapest walk on an empty grid, so it never overestimates.
        /// </summary>
        public float HeuristicCost(Point2D pNode, Point2D pGoal)
        {
            int dx = System.Math.Abs(pGoal.x - pNode.x);
            int dy = System.Math.Abs(pGoal.y - pNode.y);
            int diagonal = System.Math.Min(dx, dy);
            int straight = System.Math.Max(dx, dy) - diagonal;
            return straight * TILE_COST.linearCost + diagonal * TILE_COST.diagonalCost;
        }

        public virtual bool GoalReached(Point2D pNode, Point2D pGoal)
        {
            return pNode == pGoal;
        }

        public virtual bool IsValidGoal(Point2D pGoal)
        {
            return Grid.IsInsideGrid(pGoal);
        }

        public virtual bool IsValidStart(Point2D pStart)
        {
            return Grid.IsInsideGrid(pStart);
        }

        public void GetNeighbours(Point2D pNode, Point2D pParent, Point2D pGoal, ICollection<Point2D> pNeighboursOUT, ICollection<float> pCostsOUT)
        {
            ushort mask = GetDirectionMask(pNode, pParent, pGoal);

            neighboursBuffer.Clear();
            costsBuffer.Clear();
            NavGridEnvironmentUtil.GetNeighbours(pNode, mask, TILE_COST, neighboursBuffer, costsBuffer);

            for (int i = 0; i < neighboursBuffer.Count; ++i)
            {
                Point2D neighbour = neighboursBuffer[i];
                float cost = costsBuffer[i];

                if (EnvMode != Mode.Flying && neighbour != pGoal && NavGridEnvironmentUtil.IsWall(neighbour, Grid))
                {
                    if (EnvMode == Mode.Defence)
                    {
                        continue;
                    }

                    cost += GetWallCost(neighbour);
                }

                pNeighboursOUT.Add(neighbour);
                pCostsOUT.Add(cost);
            }
        }

        /// <summary>
        /// Tiles the unit could walk while breaking the wall at pTile; a broken wall costs nothing.
        /// </summary>
        protected float GetWallCost(Point2D pTile)
        {
            BuildingEntity building = Grid.GetEntityAtPosition(pTile) as BuildingEntity;
            BattleBuildingEntity battleWall = building as BattleBuildingEntity;

            if (battleWall == null)
            {
                return WallCostCapInTiles;
            }

            if (battleWall.CurrentHealth <= 0)
            {
                return 0;
            }

            if (UnitDPS <= 0)
            {
                return WallCostCapInTiles;
            }

            float secondsToBreak = battleWall.CurrentHealth / UnitDPS;
            float tiles = secondsToBreak * MoveSpeed / Grid.TileSize.x;
            return UnityEngine.Mathf.Min(tiles, WallCostCapInTiles);
        }

        protected virtual ushort GetDirectionMask(Point2D pNode, Point2D pParent, Point2D pGoal)
        {
            ushort mask = NavGridEnvironmentUtil.FilterBorders(pNode, Grid.Size);
            if (EnvMode != Mode.Flying)
            {
                mask = NavGridEnvironmentUtil.FilterBlocked(pNode, Grid, mask);
                mask = NavGridEnvironmentUtil.FilterNonWalkableDiagonals(pNode, Grid, mask);
            }

            // The goal tile may be blocked (a building); a step onto it stays allowed.
            if (NavGridEnvironmentUtil.AreNeighbors(pNode, pGoal))
            {
                mask |= NavGridEnvironmentUtil.GetNeighborsMask(pNode, pGoal);
            }

            mask = (ushort) (mask & NavGridEnvironmentUtil.FilterParentOrigin(pNode, pParent));

            return mask;
        }
    }
}
