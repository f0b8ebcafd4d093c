/*
 * Builds and filters 8-bit neighbour masks for A* nodes on a square grid, with one bit per compass
 * direction in the order N, NE, E, SE, S, SW, W, NW, which is also the order of arrDirections.
 * Each Filter method takes a mask and returns it with bits cleared for a different reason: moves
 * off the grid, moves back toward the parent, non-walkable tiles, tiles inside a rectangle, or
 * diagonals past a non-walkable flanking tile. Because each returns the narrowed mask, callers can
 * chain them by passing one result into the next. GetNeighbours then turns the remaining bits into
 * neighbour points with their linear or diagonal costs. The other helpers test adjacency, whether
 * a tile has a walkable neighbour, and whether a tile holds a wall building.
 */
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Buildings;
using System;

namespace JALVEDOR.ZenriTia.AI
{
    public static class NavGridEnvironmentUtil
    {
        /// <summary>
        /// Each border mask keeps every bit except the three directions that leave the grid on that
        /// side: 124 clears N, NE and NW; 241 clears NE, E and SE; 199 clears SE, S and SW; and 31
        /// clears SW, W and NW.
        /// </summary>
        private const ushort NORD_BORDER_MASK = 124;
        private const ushort EAST_BORDER_MASK = 241;
        private const ushort SUD_BORDER_MASK = 199;
        private const ushort WEST_BORDER_MASK = 31;

        /// <summary>
        /// Bit positions must match the indices of arrDirections, because GetNeighbours tests bit i
        /// to pick arrDirections[i].
        /// </summary>
        public enum Direction
        {
            None = 0,

            N = 1 << 0,
            NE = 1 << 1,
            E = 1 << 2,
            SE = 1 << 3,
            S = 1 << 4,
            SW = 1 << 5,
            W = 1 << 6,
            NW = 1 << 7,

            All = N | NE | E | SE | S | SW | W | NW
        }

        /// <summary>
        /// One-based ordinal of each direction, so bit (id - 1) of a Direction mask is that
        /// direction and id indexes PARENT_POSITION_MASK, where 0 (None) maps to the unfiltered
        /// mask.
        /// </summary>
        private enum DirectionID
        {
            None = 0,

            N = 1,
            NE = 2,
            E = 3,
            SE = 4,
            S = 5,
            SW = 6,
            W = 7,
            NW = 8,

            COUNT = 9
        }

        /// <summary>
        /// Indexed [dy + 1][dx + 1], so the first row is dy = -1 (south) and the last is dy = +1
        /// (north); the centre cell, a zero delta, is None.
        /// </summary>
        private static readonly DirectionID[][] DELTA_MOV_TO_DIR_ID = new DirectionID[][]
        {
            new DirectionID[] { DirectionID.SW, DirectionID.S,    DirectionID.SE},
            new DirectionID[] { DirectionID.W,  DirectionID.None, DirectionID.E },
            new DirectionID[] { DirectionID.NW, DirectionID.N,    DirectionID.NE}
        };

        /// <summary>
        /// Indexed by the DirectionID of the parent as seen from the node; each entry drops the
        /// direction pointing at the parent and the two directions beside it, because those tiles
        /// are neighbours of the parent as well. For a parent to the north (index 1) the result
        /// keeps E, SE, S, SW and W.
        /// </summary>
        private static readonly ushort[] PARENT_POSITION_MASK = new ushort[]
        {
            (ushort) Direction.All,
            (ushort) (Direction.E | Direction.SE | Direction.S | Direction.SW | Direction.W),
            (ushort) (Direction.SE | Direction.S | Direction.SW | Direction.W | Direction.NW),
            (ushort) (Direction.N | Direction.S | Direction.SW | Direction.W | Direction.NW),
            (ushort) (Direction.N | Direction.NE | Direction.SW | Direction.W | Direction.NW),
            (ushort) (Direction.N | Direction.NE | Direction.E | Direction.W | Direction.NW),
            (ushort) (Direction.N | Direction.NE | Direction.E | Direction.SE | Direction.NW),
            (ushort) (Direction.N | Direction.NE | Direction.E | Direction.SE | Direction.S),
            (ushort) (Direction.NE | Direction.E | Direction.SE | Direction.S | Direction.SW)
        };

        private struct BlockedInfo
        {
            public Point2D deltaMovement;
            public ushort mask;

            public BlockedInfo(Point2D pDeltaMovement, ushort pMask)
            {
                this.deltaMovement = pDeltaMovement;
                this.mask = pMask;
            }
        }

        /// <summary>
        /// Each entry pairs a neighbour offset with the bits to clear when that neighbour is
        /// blocked: a blocked cardinal tile also removes its two flanking diagonals, which stops
        /// paths cutting its corner, while a blocked diagonal tile removes only itself.
        /// </summary>
        private static readonly BlockedInfo[] BLOCKED_DIRECTION_TO_MASK = new BlockedInfo[]
        {
            // The only way to check that the destination has a tile that is not walkable is to check for direct neighbors.
            new BlockedInfo(new Point2D(0, 1), (ushort) (Direction.N | Direction.NE | Direction.NW)),
            new BlockedInfo(new Point2D(0, -1), (ushort) (Direction.S | Direction.SE | Direction.SW)),
            new BlockedInfo(new Point2D(1, 0), (ushort) (Direction.E | Direction.NE | Direction.SE)),
            new BlockedInfo(new Point2D(-1, 0), (ushort) (Direction.W | Direction.NW | Direction.SW)),

            new BlockedInfo(new Point2D(1, 1), (ushort) Direction.NE),
            new BlockedInfo(new Point2D(1, -1), (ushort) Direction.SE),
            new BlockedInfo(new Point2D(-1, -1), (ushort) Direction.SW),
            new BlockedInfo(new Point2D(-1, 1), (ushort) Direction.NW),
        };

        /// <summary>
        /// Names a diagonal by the two orthogonal offsets that flank it; FilterNonWalkableDiagonals
        /// clears mask when either flanking tile is not walkable.
        /// </summary>
        private struct DiagonalsFilterHelper
        {
            public Point2D delta1;
            public Point2D delta2;
            public int mask;

            public DiagonalsFilterHelper(Point2D pDelta1, Point2D pDelta2, Direction pMask)
            {
                delta1 = pDelta1;
                delta2 = pDelta2;
                mask = (int) pMask;
            }
        }

        /// <summary>
        /// Checks directions only for the tiles diagonally
        /// </summary>
        private static DiagonalsFilterHelper[] diagonalsFilterHelperArray = new DiagonalsFilterHelper[]
        {
            new DiagonalsFilterHelper(new Point2D(0, 1), new Point2D(1, 0), Direction.NE),
            new DiagonalsFilterHelper(new Point2D(0, 1), new Point2D(-1, 0), Direction.NW),

            new DiagonalsFilterHelper(new Point2D(0, -1), new Point2D(1, 0), Direction.SE),
            new DiagonalsFilterHelper(new Point2D(0, -1), new Point2D(-1, 0), Direction.SW),
        };


        private struct DirectionInfo
        {
            public Point2D deltaMovement;
            public bool isDiagonalCost;

            public DirectionInfo(Point2D pDeltaMovement, bool pIsDiagonalCost)
            {
                deltaMovement = pDeltaMovement;
                isDiagonalCost = pIsDiagonalCost;
            }
        }

        /// <summary>
        /// Offsets in Direction bit order, from N clockwise to NW; isDiagonalCost selects which
        /// TileCostInfo cost GetNeighbours charges for that move.
        /// </summary>
        private static readonly DirectionInfo[] arrDirections = new DirectionInfo[]
        {
            new DirectionInfo(new Point2D(0, 1), false),
            new DirectionInfo(new Point2D(1, 1), true),

            new DirectionInfo(new Point2D(1, 0), false),
            new DirectionInfo(new Point2D(1, -1), true),

            new DirectionInfo(new Point2D(0, -1), false),
            new DirectionInfo(new Point2D(-1, -1), true),

            new DirectionInfo(new Point2D(-1, 0), false),
            new DirectionInfo(new Point2D(-1, 1), true),
        };

        /// <summary>
        /// Starts from all eight directions and ANDs in the mask of every border the node lies on,
        /// so a corner node loses five directions; on a 10x10 grid, node (0, 9) keeps only E, SE
        /// and S. Coordinates at or past a border count as on it.
        /// </summary>
        public static ushort FilterBorders(Point2D pNode, Point2D pGridSize)
        {
            ushort mask = (ushort) Direction.All;
            if (pNode.x <= 0)
            {
                mask &= WEST_BORDER_MASK;
            }

            if (pNode.x >= pGridSize.x - 1)
            {
                mask &= EAST_BORDER_MASK;
            }

            if (pNode.y <= 0)
            {
                mask &= SUD_BORDER_MASK;
            }

            if (pNode.y >= pGridSize.y - 1)
            {
                mask &= NORD_BORDER_MASK;
            }

            return mask;
        }

        private static DirectionID DeltaMovmentToDirectionID(Point2D pDeltaMovement)
        {
            // Clamping each component to -1..1 turns any delta into a compass heading, so (5, -3)
            // becomes (1, -1), which reads row 0, column 2, which is SE.
            pDeltaMovement.x = UnityEngine.Mathf.Clamp(pDeltaMovement.x, -1, 1);
            pDeltaMovement.y = UnityEngine.Mathf.Clamp(pDeltaMovement.y, -1, 1);

            pDeltaMovement.x = pDeltaMovement.x + 1;
            pDeltaMovement.y = pDeltaMovement.y + 1;

            return DELTA_MOV_TO_DIR_ID[pDeltaMovement.y][pDeltaMovement.x];
        }

        /// <summary>
        /// Checks it those nodes are neighbors.
        /// </summary>
        public static bool AreNeighbors(Point2D pNode1, Point2D pNode2)
        {
            // Chebyshev distance of exactly one: the eight surrounding tiles qualify, the node
            // itself does not.
            Point2D delta = pNode1 - pNode2;
            return Math.Abs(delta.x) <= 1 && Math.Abs(delta.y) <= 1 && pNode1 != pNode2;
        }

        /// <summary>
        /// Checks it those nodes are neighbors.
        /// </summary>
        public static bool AreNonDiagonalNeighbors(Point2D pNode1, Point2D pNode2)
        {
            // True only for the four tiles that share an edge, at distance one along x or along y.
            Point2D delta = pNode1 - pNode2;
            return ((Math.Abs(delta.x) <= 1 && delta.y == 0) || (Math.Abs(delta.y) <= 1 && delta.x == 0)) && pNode1 != pNode2;
        }

        public static ushort GetNeighborsMask(Point2D pStart, Point2D pEnd)
        {
            Point2D delta = pEnd - pStart;
            ushort mask = (ushort) DeltaMovmentToDirectionID(delta);
            // Operator precedence makes this 1 << (id - 1), turning the DirectionID into its
            // Direction bit; a step of (1, 1) gives id 2 and mask 2, which is NE. Longer deltas
            // are clamped to their heading first.
            return (ushort) (1 << mask - 1);
        }

        /// <summary>
        /// Find neighbors sensitive mask, the one that only returns neighbors that are reachable for expanded node.
        /// </summary>
        public static ushort FilterParentOrigin(Point2D pNode, Point2D pParent)
        {
            // A parent more than one tile away gets no pruning and the full mask is returned; a
            // parent equal to the node maps to None and also yields All.
            Point2D delta = pParent - pNode;

            if (delta.x < -1 || delta.x > 1 || delta.y < -1 || delta.y > 1)
            {
                return (ushort) Direction.All;
            }

            else
            {
                return PARENT_POSITION_MASK[(int) DeltaMovmentToDirectionID(delta)];
            }
        }

        /// <summary>
        /// Given a node and the current mask, returns a mask that represents the valid neighbors of node.
        /// </summary>
        public static ushort FilterBlocked(Point2D pNode, Grid pGrid, ushort pCurrentMask = (ushort) Direction.All)
        {
            // Walks the eight BLOCKED_DIRECTION_TO_MASK entries and skips any whose bits are
            // already cleared, so earlier filters save tile lookups here.
            for (int i = 0; i < (int) DirectionID.COUNT - 1; ++i)
            {
                if ((pCurrentMask & BLOCKED_DIRECTION_TO_MASK[i].mask) == 0)
                {
                    continue;
                }

                Point2D sample = pNode + BLOCKED_DIRECTION_TO_MASK[i].deltaMovement;
                bool isWalkable = pGrid.IsTileWalkable(sample);
                bool isWall = IsWall(sample, pGrid);

                // A tile counts as blocked only if it is not walkable and is not a wall building,
                // so walls stay in the mask as reachable neighbours.
                bool isBlocked = !isWalkable && !isWall;
                if (isBlocked)
                {
                    pCurrentMask &= (ushort) ~BLOCKED_DIRECTION_TO_MASK[i].mask;
                }
            }

            return pCurrentMask;
        }

        /// <summary>
        /// Computes an AStarNode neighbors filter mask in order to ignore invalid neighbors
        /// </summary>
        public static ushort FilterRectangle(Point2D pNode, Rectangle pRect, ushort pCurrentMask = (ushort) Direction.All)
        {
            // Same walk as FilterBlocked, except that a neighbour counts as blocked when it lies
            // inside pRect, not by grid walkability.
            for (int i = 0; i < (int) DirectionID.COUNT - 1; ++i)
            {
                if ((pCurrentMask & BLOCKED_DIRECTION_TO_MASK[i].mask) == 0)
                {
                    continue;
                }

                Point2D sample = pNode + BLOCKED_DIRECTION_TO_MASK[i].deltaMovement;
                if (pRect.Contains(sample))
                {
                    pCurrentMask &= (ushort) ~BLOCKED_DIRECTION_TO_MASK[i].mask;
                }
            }

            return pCurrentMask;
        }

        public static ushort FilterNonWalkableDiagonals(Point2D pNode, Grid pGrid, ushort pCurrentMask = (ushort) Direction.All)
        {
            int answerMask = (int) pCurrentMask;

            for (int i = 0; i < diagonalsFilterHelperArray.Length; ++i)
            {
                var helper = diagonalsFilterHelperArray[i];

                Point2D p1 = pNode + helper.delta1;
                Point2D p2 = pNode + helper.delta2;

                // If either orthogonal tile beside a diagonal is non-walkable, that diagonal is
                // dropped; unlike FilterBlocked, wall buildings get no exemption here.
                if (!pGrid.IsTileWalkable(p1) || !pGrid.IsTileWalkable(p2))
                {
                    answerMask &= ~helper.mask;
                }
            }

            return (ushort) answerMask;
        }

        public static bool HasValidNeighbor(Point2D pPoint, Grid pGrid)
        {
            bool isValid = false;

            // Returns on the first walkable tile among the eight; a tile with no walkable tile
            // around it returns false.
            for (int i = 0; i < arrDirections.Length; ++i)
            {
                Point2D sample = pPoint + arrDirections[i].deltaMovement;

                if (pGrid.IsTileWalkable(sample))
                {
                    isValid = true;
                    break;
                }
            }

            return isValid;
        }

        public static bool HasValidNonDiagonalNeighbor(Point2D pPoint, Grid pGrid)
        {
            // Checks only the four edge neighbours, in the order N, S, E, W.
            if (pGrid.IsTileWalkable(pPoint + new Point2D(0, 1)))
            {
                return true;
            }

            if (pGrid.IsTileWalkable(pPoint + new Point2D(0, -1)))
            {
                return true;
            }

            if (pGrid.IsTileWalkable(pPoint + new Point2D(1, 0)))
            {
                return true;
            }

            if (pGrid.IsTileWalkable(pPoint + new Point2D(-1, 0)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Appends rather than replaces, so the caller must clear both collections beforehand; they
        /// stay parallel, with each cost at the same position as its point. Bit i selects
        /// arrDirections[i], which is why Direction and arrDirections share their order.
        /// </summary>
        public static void GetNeighbours(Point2D p_node, ushort pCurrentMask, TileCostInfo pCostInfo, System.Collections.Generic.ICollection<Point2D> p_NeighboursOUT, System.Collections.Generic.ICollection<float> p_CostsOUT)
        {
            for (int i = 0; i < arrDirections.Length; ++i)
            {
                if ((pCurrentMask & (1 << i)) != 0)
                {
                    p_NeighboursOUT.Add(p_node + arrDirections[i].deltaMovement);
                    p_CostsOUT.Add(arrDirections[i].isDiagonalCost ? pCostInfo.diagonalCost : pCostInfo.linearCost);
                }
            }
        }        

        public static bool IsWall(Point2D pTile, Grid pGrid)
        {
            var entity = pGrid.GetEntityAtPosition(pTile);

            if (entity != null)
            {
                var building = entity as BuildingEntity;

                // Reports a wall only for a BuildingEntity whose data ID equals 13; any other
                // entity, or an empty tile, gives false.
                if (building != null && building.EntityData.ID == 13)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsIntactBattleWall(Point2D pTile, Grid pGrid)
        {
            var entity = pGrid.GetEntityAtPosition(pTile);
            // The cast yields null for an empty tile or a non-building entity, and that null is
            // passed to BattleUtils unchanged.
            var building = entity as BuildingEntity;
            bool isIntactWall = BattleUtils.IsIntactBattleWall(building);
            return isIntactWall;
        }
    }
}
