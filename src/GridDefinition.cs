/*
 * Builds an 84 by 84 navigation grid with every tile blocked, then reopens the tiles covered by
 * each stored Rect; SaveData replaces the stored rects with copies of the given ones.
 */
using UnityEngine;

[System.Serializable]
public class GridDefinition : ScriptableObject
{
	/// <summary>
	/// Rect which defines how the grid navigation is 
	/// </summary>
	public Rect[] rects;

	public Grid GetGridByDefinition()
	{
		Grid grid = new Grid( new Point2D( 84,84 ), new Vector2( 0.5f, 0.5f ), Vector3.zero );
		foreach( GridTile[] row in grid.Tiles )
		{
			foreach( GridTile col in row )
			{
				col.Walkable = false;
			}
		}

		foreach( Rect r in rects )
		{
			// Width and height act as inclusive end column and row, not extents: a Rect at x 2
			// with width 5 opens columns 2 through 5.
			for( int i = (int)r.x; i <= (int)r.width; ++i )
			{
				for( int j = (int)r.y; j <= (int)r.height; ++j )
				{
					grid.Tiles[i][j].Walkable = true;
				}
			}
		}
		return grid;
	}

	public void SaveData( Rect[] pRects )
	{
		rects = new Rect[pRects.Length];
		for( int i = 0; i < pRects.Length; ++i )
		{
			rects[i].x = pRects[i].x;
			rects[i].y = pRects[i].y;
			rects[i].width = pRects[i].width;
			rects[i].height = pRects[i].height;
		}
	}
}
