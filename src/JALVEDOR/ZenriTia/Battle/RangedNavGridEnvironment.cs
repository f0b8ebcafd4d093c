/*
 * A nav environment in which a path ends once a node lies within Range of the goal. In Flying
 * mode, walkability is ignored when checking goals, starts and neighbor tiles.
 */
using System;
using UnityEngine;
using JALVEDOR.ZenriTia.AI;

namespace JALVEDOR.ZenriTia.Battle
{
	public class RangedNavGridEnvironment : NavGridEnvironment
	{
		public RangedNavGridEnvironment(
			Grid pGrid, 
			NavGridEnvironment.Mode pEnvMode, 
			float pUnitSpeed, 
			float pRange, 
			float pUnitDPS = 100.0f
			) : base(pGrid, pEnvMode, pUnitSpeed, pUnitDPS)
		{
			Range = pRange;
		}
		
		public float Range { get; private set; }
		
		public override bool GoalReached(Point2D pNode, Point2D pGoal)
		{
			// Comparing squared lengths avoids a square root. The test is strict: with Range 3, an
			// offset of (2,2) gives 8 < 9 and is reached, but (3,0) gives 9 and is not. Ground
			// units must also stand on a walkable tile.
			return ((pNode - pGoal).MagnitudeSquared < Range * Range)
				&& ((EnvMode == NavGridEnvironment.Mode.Flying) || this.Grid.IsTileWalkable(pNode));
		}
		
		protected override ushort GetDirectionMask(Point2D pNode, Point2D pParent, Point2D pGoal)
		{
			ushort mask = NavGridEnvironmentUtil.FilterBorders(pNode, this.Grid.Size);
			if (EnvMode != NavGridEnvironment.Mode.Flying)
			{
				mask = (ushort) (mask & NavGridEnvironmentUtil.FilterBlocked(pNode, this.Grid, mask));
				mask = NavGridEnvironmentUtil.FilterNonWalkableDiagonals(pNode, this.Grid, mask);
			}
			
			// When the goal is a non-diagonal neighbor, its direction is added back even if the
			// filters above blocked it. The parent filter is applied after this, so it also covers
			// the goal bit.
			if (NavGridEnvironmentUtil.AreNonDiagonalNeighbors(pNode, pGoal))
			{
				ushort goalMask = NavGridEnvironmentUtil.GetNeighborsMask(pNode, pGoal);
				mask |= goalMask;	
			}
			
			mask = (ushort)(mask & NavGridEnvironmentUtil.FilterParentOrigin(pNode, pParent));
			
			return mask;
		}
		
		public override bool IsValidGoal(Point2D pGoal)
		{
			return this.Grid.IsTileWalkable(pGoal) || EnvMode == NavGridEnvironment.Mode.Flying;
		}

		public override bool IsValidStart(Point2D pStart)
		{
			// A flying start only has to be inside the grid; a ground start must be walkable.
			return (EnvMode == NavGridEnvironment.Mode.Flying && this.Grid.IsInsideGrid(pStart)) || 
					this.Grid.IsTileWalkable(pStart);
		}
	}
}
