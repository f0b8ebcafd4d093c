using System;
using UnityEngine;
using JALVEDOR;

/// <summary>
///  Static class containing all utility methods pertaining to grids
/// </summary>
public static class GridUtil
{
	/// <summary>
	/// A fixed seed makes the shared generator give the same sequence on every run.
	/// </summary>
	private const int		RANDOM_BASE_SEED = 195948557;
	private static JalvedorRandom random;
	/// <summary>
	/// These rectangles are reused by every call, so GetRandomBuildingWalkableTile is not
	/// reentrant.
	/// </summary>
	private static Rectangle[] walkableAreas;

	static GridUtil()
	{
		walkableAreas = new Rectangle[4];
		random = new JalvedorRandom( RANDOM_BASE_SEED );
	}

	/// <summary>
	/// A random number generator that use the game seed.
	/// </summary>
	public static JalvedorRandom Random
	{
		get { return random; }
	}

	/// <summary>
	/// Draw a debug grid
	/// </summary>
	public static void DrawDebugGrid( Grid pGrid, Color p_color )
	{
		DrawDebugGrid( pGrid.WorldOrigin, pGrid.Size.x, pGrid.Size.y, pGrid.TileSize.x, pGrid.TileSize.y, p_color );
	}

	/// <summary>
	/// Draw a debug grid
	/// </summary>
	/// <param name="p_gridCenter"> Grid center. </param>
	/// <param name="p_columns"> Columns. </param>
	/// <param name="p_rows"> Rows. </param>
	/// <param name="p_deltaCol"> Delta columns. </param>
	/// <param name="p_deltaRow"> Delta rows. </param>
	/// <param name="p_color"> Grid color. </param>
	public static void DrawDebugGrid( Vector3 p_gridCenter, int p_columns, int p_rows, float p_deltaCol, float p_deltaRow, Color p_color )
	{
		Vector3 startHorizontal = p_gridCenter;
		Vector3 endHorizontal = p_gridCenter;

		// The start is the minimum x and z corner. Lines are drawn on the same plane as
		// gridCenter.y.
		startHorizontal.x -= p_columns * 0.5f * p_deltaCol;
		startHorizontal.z -= p_rows * 0.5f * p_deltaRow;
		endHorizontal.x += p_columns * 0.5f * p_deltaCol;
		endHorizontal.z -= p_rows * 0.5f * p_deltaRow;
		UnityEngine.Debug.DrawLine( startHorizontal, endHorizontal, p_color );

		// This draws p_rows more lines, one per row boundary, p_rows + 1 in total.
		for ( int rowIter = 0; rowIter < p_rows; rowIter++ )
		{
			startHorizontal.z += p_deltaRow;
			endHorizontal.z += p_deltaRow;
			UnityEngine.Debug.DrawLine( startHorizontal, endHorizontal, p_color, -1.0f, true );
		}

		Vector3 startVertical = p_gridCenter;
		Vector3 endVertical = p_gridCenter;

		startVertical.x -= p_columns * 0.5f * p_deltaCol;
		startVertical.z -= p_rows * 0.5f * p_deltaRow;
		endVertical.x -= p_columns * 0.5f * p_deltaCol;
		endVertical.z += p_rows * 0.5f * p_deltaRow;

		UnityEngine.Debug.DrawLine( startVertical, endVertical, p_color, -1.0f, true );

		for ( int colIter = 0; colIter < p_columns; colIter++ )
		{
			startVertical.x += p_deltaCol;
			endVertical.x += p_deltaCol;
			UnityEngine.Debug.DrawLine( startVertical, endVertical, p_color, -1.0f, true );
		}
	}

	/// <summary>
	/// Calculate the real location of grid contents.
	/// </summary>
	/// <param name="p_gridCenter"> Grid center. </param>
	/// <param name="p_columns"> Columns. </param>
	/// <param name="p_rows"> Rows. </param>
	/// <param name="p_deltaCol"> Delta columns. </param>
	/// <param name="p_deltaRow"> Delta rows. </param>
	/// <returns> The real location of grid contents. </returns>
	public static Vector3 TopLeftOffsetFromCenter( Vector3 p_gridCenter, int p_columns, int p_rows, float p_deltaCol, float p_deltaRow )
	{
		Vector3 toReturn = Vector3.zero;

		// The offset is half the grid extent on x and z. The y component stays 0.
		toReturn.x = p_columns * 0.5f * p_deltaCol;
		toReturn.z = p_rows * 0.5f * p_deltaRow;

		return toReturn;
	}

	/// <summary>
	/// Gets the tiles that was touched in the screen.
	/// </summary>
	/// <returns> The tile coordinates. </returns>
	public static Point2D GetTouchedTileCoords( Grid pGrid )
	{
		return GetTileCoordAtScreenPoint( Input.mousePosition, pGrid );
	}

	/// <summary>
	/// Gets the tile coordinates at screen point.
	/// </summary>
	/// <returns> The tile coordinates. </returns>
	/// <param name="pPixel"> Screen point. </param>
	/// <param name="pGrid"> Grid. </param>
	public static Point2D GetTileCoordAtScreenPoint(Vector3 pPixel, Grid pGrid)
	{
		// Out of bounds by default.
		Point2D toret;
		toret.x = -1;
		toret.y = -1;

		// Camera.main must exist, or this throws.
		Ray touchRay = Camera.main.ScreenPointToRay( pPixel );
		float distToPlane;
		// Touches are projected onto the world plane y = 0.
		Plane groundPlane = new Plane( Vector3.up, 0f );
		if ( groundPlane.Raycast( touchRay, out distToPlane ) )
		{
			Vector3 touchPlanePoint = touchRay.GetPoint( distToPlane );

			// Uses no nav offset and a zero world offset, so the grid is assumed to be centered at
			// the origin.
			toret = GridUtil.WorldPointToTileCoord( touchPlanePoint, pGrid, false, Vector3.zero );
		}

		return toret;
	}
	
	/// <summary>
	/// Check whether a world point is in the grid.
	/// </summary>
	/// <param name="pPlanePoint">World point.</param>
	/// <param name="pGrid">Grid.</param>
	/// <param name="pOffset">Offset.</param>
	public static bool IsWorldPointInsideGrid(Vector3 pPlanePoint, Grid pGrid, Vector3 pOffset = default(Vector3))
	{	
		// Validates X length
		float xGridMin = pOffset.x - pGrid.Size.x * 0.5f * pGrid.TileSize.x;
		// The upper bound is (Size-1)*half tile, not Size*half tile, which is narrower than the
		// lower-bound extent.
		float xGridMax = pOffset.x + (pGrid.Size.x - 1f) * 0.5f * pGrid.TileSize.x;
		if (pPlanePoint.x < xGridMin || pPlanePoint.x > xGridMax)
		{
			return false;
		}
		
		// Validates Z length
		float zGridMin = pOffset.z - pGrid.Size.y * 0.5f * pGrid.TileSize.y;
		float zGridMax = pOffset.z + (pGrid.Size.y - 1f) * 0.5f * pGrid.TileSize.y;
		if (pPlanePoint.z < zGridMin || pPlanePoint.z > zGridMax)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Converts world position to tile coordinates.
	/// </summary>
	/// <param name="p_planePoint"> World point. </param>
	/// <param name="pGrid"> Grid. </param>
	/// <param name="p_ApplyNavOffset"> Apply nav offset? </param>
	/// <param name="pOffset"> Offset. </param>
	public static Point2D WorldPointToTileCoord( Vector3 p_planePoint, Grid pGrid, bool p_ApplyNavOffset = false, Vector3 pOffset = default(Vector3) )
	{
		// Validates X length
		float xGridMin = pOffset.x - pGrid.Size.x * 0.5f * pGrid.TileSize.x;
		float xGridMax = pOffset.x + (pGrid.Size.x - 1f) * 0.5f * pGrid.TileSize.x;
		if(p_ApplyNavOffset)
		{
			p_planePoint.x -= 0.5f * pGrid.TileSize.x;
		}
		// Points outside the range are clamped, so this always returns a coordinate inside the
		// clamped range and never -1.
		p_planePoint.x = Mathf.Clamp( p_planePoint.x, xGridMin, xGridMax );

		// Get the X coord.
		Point2D tileCoords;
		// With 84 tiles of 0.5, xGridMin is -21. A world x of 0 maps to (0+21)/0.5 = tile 42.
		tileCoords = new Point2D(); tileCoords.x = (int)((p_planePoint.x - xGridMin) / pGrid.TileSize.x);

		// Validate Z length
		float zGridMin = pOffset.z - pGrid.Size.y * 0.5f * pGrid.TileSize.y;
		float zGridMax = pOffset.z + ( pGrid.Size.y - 1f ) * 0.5f * pGrid.TileSize.y;
		if(p_ApplyNavOffset)
		{
			p_planePoint.z -= 0.5f * pGrid.TileSize.y;
		}
		p_planePoint.z = Mathf.Clamp( p_planePoint.z, zGridMin, zGridMax );

		// Get the Z coord.
		tileCoords.y = (int)((p_planePoint.z - zGridMin) / pGrid.TileSize.y);

		return tileCoords;
	}

	/// <summary>
	/// Gets the constraint offset from the rect.
	/// </summary>
	/// <returns>The constraint offset.</returns>
	/// <param name="pRect">Rect.</param>
	/// <param name="pGrid">Grid.</param>
	/// <param name="pConsiderBorders">If set to <c>true</c> p_consider borders.</param>
	public static Point2D GetConstraintOffset( Rectangle pRect, Grid pGrid, bool pConsiderBorders = true )
	{
		Rectangle borders;
		if( pConsiderBorders )
		{
			// Stop auto building rooms in the borders of the grid.
			Point2D border = new Point2D( 2, 2 );
			// Auto-placement keeps a two-tile margin. On an 84 grid, the usable rect starts at 2
			// and spans 80.
			Point2D size = pGrid.Size - border * 2;
			borders = new Rectangle( border, size );
		}
		else
		{
			borders = new Rectangle( new Point2D(), pGrid.Size );
		}

		// Look for an offset that moves the rect inside the borders.
		int offSetX = 0;
		int offSetY = 0;
		if( pRect.TopLeft.x < borders.TopLeft.x )				offSetX = borders.TopLeft.x		- pRect.TopLeft.x;
		if( pRect.TopLeft.y < borders.TopLeft.y )				offSetY = borders.TopLeft.y		- pRect.TopLeft.y;
		// A right or bottom overflow check runs after the left or top one and overrides it, so an
		// oversized rect gets the shifting-back offset.
		if( pRect.BottomRight.x > borders.BottomRight.x)		offSetX = borders.BottomRight.x	- pRect.BottomRight.x;
		if( pRect.BottomRight.y > borders.BottomRight.y )		offSetY = borders.BottomRight.y	- pRect.BottomRight.y;

		return new Point2D( offSetX, offSetY );
	}

	/// <summary>
	/// Lerp a tile coordinate to click positions.
	/// </summary>
	/// <param name="p_TileCoord"> Tile coordinates. </param>
	/// <param name="pGrid"> Grid. </param>
	/// <param name="p_ApplyNavOffset"> Apply nav offset? </param>
	/// <param name="pOffset"> Offset. </param>
	public static Vector3 TileCoordToWorldPoint( Point2D p_TileCoord, Grid pGrid, bool p_ApplyNavOffset = false, Vector3 pOffset = default(Vector3) )
	{
		Vector3 toret = Vector3.zero;
		// This returns the tile center. Tile 0 on an 84-wide 0.5 grid is at x = 0.5*(0.5-42) =
		// -20.75.
		toret.x = pOffset.x + pGrid.TileSize.x * ( p_TileCoord.x + 0.5f - pGrid.Size.x * 0.5f );
		toret.z = pOffset.z + pGrid.TileSize.y * ( p_TileCoord.y + 0.5f - pGrid.Size.y * 0.5f );

		if(p_ApplyNavOffset)
		{
			// The nav offset shifts the result by half a tile, to the tile's corner.
			toret.x -= 0.5f * pGrid.TileSize.x;
			toret.z -= 0.5f * pGrid.TileSize.y;
		}
		return toret;
	}

	/// <summary>
	/// Lerp a tile size in the grid to the world size.
	/// </summary>
	/// <param name="pTileSize">Tile size.</param>
	/// <param name="pGrid">Grid.</param>
	public static Vector3 TileSizeToWorldSize( Point2D pTileSize, Grid pGrid )
	{
		Vector3 toret = Vector3.zero;
		toret.x = pGrid.TileSize.x * pTileSize.x;
		toret.z = pGrid.TileSize.y * pTileSize.y;

		return toret;
	}

	/// <summary>
	/// Converts Grid rectangle to world rect.
	/// </summary>
	/// <returns>The world rect.</returns>
	/// <param name="pRectangle">P rectangle.</param>
	/// <param name="pGrid">Grid.</param>
	public static Rect GetWorldRect( Rectangle pRectangle, Grid pGrid )
	{
		return new Rect() 
		{ 
			x = pGrid.TileSize.x * ( pRectangle.TopLeft.x			- pGrid.Size.x * 0.5f ), 
			y = pGrid.TileSize.y * ( pRectangle.TopLeft.y			- pGrid.Size.y * 0.5f ), 
			width = pRectangle.Size.x * pGrid.TileSize.x, 
			height = pRectangle.Size.y * pGrid.TileSize.y 
		};
	}

	/// <summary>
	/// Converts world rect to grid rect.
	/// </summary>
	/// <returns>The rectangle.</returns>
	/// <param name="pRect">Rect.</param>
	/// <param name="pGrid">Grid.</param>
	public static Rectangle GetRectangle( Rect pRect, Grid pGrid )
	{
		Rectangle toret = new Rectangle();
		// This rounds to the nearest tile instead of truncating, so world rects slightly off the
		// tile lines still snap.
		Point2D topLeft = new Point2D(
			Mathf.RoundToInt( pRect.x / pGrid.TileSize.x + pGrid.Size.x * 0.5f ),
			Mathf.RoundToInt( pRect.y / pGrid.TileSize.y + pGrid.Size.y * 0.5f ) 
			);
		toret.TopLeft = topLeft;

		Point2D size = new Point2D( 
			Mathf.RoundToInt( pRect.width / pGrid.TileSize.x ),
			Mathf.RoundToInt( pRect.height / pGrid.TileSize.y )
			);
		toret.Size = size;

		return toret;
	}

	/// <summary>
	/// Gets the placeable point on grid on given circumstance.
	/// </summary>
	/// <returns>The nearest placeable point around pPoint, or (-1,-1) if none.</returns>
	/// <param name="pGrid">P grid.</param>
	/// <param name="pPoint">Point.</param>
	/// <param name="pSize">Size.</param>
	/// <param name="pBuildBorder">P build border.</param>
	public static Point2D GetPlaceablePoint( Grid pGrid, Point2D pPoint, Point2D pSize, int pBuildBorder )
	{
		// Is placement possible with the original point
		if( pGrid.CanPlaceGridEntity( pPoint, pSize, pBuildBorder ) )
		{
			return pPoint;
		}

		int iter = 0;
		// The search radius grows by one each pass, up to the smaller grid dimension. The result
		// is the first hit found on the nearest ring, not the closest by distance.
		while( iter < pGrid.Size.x && iter < pGrid.Size.y )
		{
			iter += 1;

			// Generate several placement points in a square pattern
			int left = pPoint.x - iter;
			int right = pPoint.x + iter;
			int top = pPoint.y - iter;
			int bottom = pPoint.y + iter;

			// Place point at left side
			for( int row = top; row <= bottom; ++row )
			{
				Point2D placement = new Point2D( left, row );
				if( pGrid.CanPlaceGridEntity( placement, pSize, pBuildBorder ) )
				{
					return placement;
				}
			}

			// Place point at right side
			for( int row = top; row <= bottom; ++row )
			{
				Point2D placement = new Point2D( right, row );
				if( pGrid.CanPlaceGridEntity( placement, pSize, pBuildBorder ) )
				{
					return placement;
				}
			}

			// Place peont at top side
			for( int col = left + 1; col < right; ++col )
			{
				Point2D placement = new Point2D( col, top );
				if( pGrid.CanPlaceGridEntity( placement, pSize, pBuildBorder ) )
				{
					return placement;
				}				
			}

			// Place peont at bottom side
			for( int col = left + 1; col < right; ++col )
			{
				Point2D placement = new Point2D( col, bottom );
				if( pGrid.CanPlaceGridEntity( placement, pSize, pBuildBorder ) )
				{
					return placement;
				}				
			}
		};

		// No tiles available around this point
		return new Point2D( -1, -1 );
	}

	/// <summary>
	/// Gets a random walkable tile from a building object.
	/// </summary>
	/// <returns>The random tile from a building.</returns>
	/// <param name="pGridEntity">P grid entity.</param>
	/// <param name="pRandom">P random.</param>
	public static Point2D GetRandomBuildingWalkableTile( IGridEntity pGridEntity, JalvedorRandom pRandom = null )
	{
		if( pRandom == null )
		{
			// Without an explicit generator, the shared seeded one is used and its sequence
			// advances.
			pRandom = Random;
		}

		Point2D buildingTopLeft = pGridEntity.TopLeftCoords;
		Point2D buildingBottomRight = buildingTopLeft + pGridEntity.Size - new Point2D( 1, 1 );
		Point2D buildingNavTopLeft = buildingTopLeft + pGridEntity.NonWalkableArea.TopLeft;
		Point2D buildingNavBottomRight = buildingNavTopLeft + pGridEntity.NonWalkableArea.Size - new Point2D( 1, 1 );

		// The four areas are the bands around the non-walkable area inside the footprint: top,
		// right, bottom and left.
		walkableAreas[0] = new Rectangle( buildingTopLeft.x, buildingTopLeft.y, buildingNavBottomRight.x, buildingNavTopLeft.y - 1 );
		walkableAreas[1] = new Rectangle( buildingNavBottomRight.x + 1, buildingTopLeft.y, buildingBottomRight.x, buildingNavBottomRight.y );
		walkableAreas[2] = new Rectangle( buildingNavTopLeft.x, buildingNavBottomRight.y + 1, buildingBottomRight.x, buildingBottomRight.y );
		walkableAreas[3] = new Rectangle( buildingTopLeft.x, buildingNavTopLeft.y, buildingNavTopLeft.x - 1, buildingBottomRight.y );

		int randomWalkableArea = 0;
		randomWalkableArea = pRandom.Range( 0, 4 );
		Point2D randomTile = new Point2D();
		randomTile.x = pRandom.Range( walkableAreas[randomWalkableArea].TopLeft.x, walkableAreas[randomWalkableArea].Size.x );
		randomTile.y = pRandom.Range( walkableAreas[randomWalkableArea].TopLeft.y, walkableAreas[randomWalkableArea].Size.y );

		return randomTile;
	}

	/// <summary>
	/// Gets the random walkable tile in radius from a point.
	/// </summary>
	/// <returns>The random walkable tile in radius from a point.</returns>
	/// <param name="pGrid">P grid.</param>
	/// <param name="pPoint">P point.</param>
	/// <param name="pRadius">P radius.</param>
	/// <param name="pRandom">P random.</param>
	public static Point2D GetRandomWalkableTileInRadius( Grid pGrid, Point2D pPoint, float pRadius, JalvedorRandom pRandom = null )
	{
		Point2D tileMin = new Point2D();
		Point2D tileMax = new Point2D();

		// Clamping keeps the search box on the grid. The radius is truncated, so 2.9 acts as 2.
		tileMin.x = Mathf.Clamp( pPoint.x - (int)pRadius, 0, pGrid.Size.x );
		tileMin.y = Mathf.Clamp( pPoint.y - (int)pRadius, 0, pGrid.Size.y );

		tileMax.x = Mathf.Clamp( pPoint.x + (int)pRadius, 0, pGrid.Size.x );
		tileMax.y = Mathf.Clamp( pPoint.y + (int)pRadius, 0, pGrid.Size.y );

		if( pRandom == null )
		{
			pRandom = Random;
		}
		
		Point2D randomTile = new Point2D();
		randomTile.x = pRandom.Range( tileMin.x, tileMax.x );
		randomTile.y = pRandom.Range( tileMin.y, tileMax.y );

		// If the random tile is occupied, the nearest free 1x1 tile is taken instead. This can lie
		// outside the radius, or be (-1,-1) if nothing is free.
		randomTile = GetPlaceablePoint( pGrid, randomTile, new Point2D( 1, 1 ), 0 );

		return randomTile;
	}
}
