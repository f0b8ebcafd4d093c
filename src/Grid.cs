using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class that defines Grid.
/// </summary>
public class Grid
{
	private GridTile[][] tiles;				///< Member containing all tiles on this grid.
	private List<IGridEntity> entityList;	///< Member containing all entities that exist on this grid.
	private List<IGridEntity> defendingEntities = new List<IGridEntity>();	///< Member containing entities added with a defend area.

	/// <summary>
	/// Constructor for this class.
	/// </summary>
	/// <param name="pSize"> The number of tiles in this grid. </param>
	/// <param name="pTileSize"> The size of a tile. </param>
	/// <param name="pWorldCenter"> The location of the center of this grid in world space. </param>
	public Grid( Point2D pSize, Vector2 pTileSize, Vector3 pWorldCenter )
	{
		Size			= pSize;
		TileSize		= pTileSize;
		WorldCenter		= pWorldCenter;
		// Derived from the center by subtracting half the grid extent on x and z; with 84x84 tiles
		// of 0.5, the offset is (21, 0, 21).
		WorldOrigin		= pWorldCenter - GridUtil.TopLeftOffsetFromCenter( pWorldCenter, Size.x, Size.y, TileSize.x, TileSize.y );

		// Tiles are indexed [x][y]. The outer array has Size.x columns and each column has Size.y
		// entries.
		tiles			= new GridTile[Size.x][];
		for( int i = 0; i < Size.x; ++i )
		{
			tiles[i] = new GridTile[Size.y];
			for( int j = 0; j < Size.y; ++j )
			{
				tiles[i][j] = new GridTile();
			}
		}
		// The capacity is only an initial size hint. The list grows as entities are added.
		entityList = new List<IGridEntity>( Size.x + Size.y );
	}
	
	//  Getters & Setters
	/// <summary>
	/// Member that retreive and set the number of tiles in this grid.
	/// </summary>
	public Point2D	Size			{ get; private set; }
	/// <summary>
	/// Member that retreive and set the size of a tile.
	/// </summary>
	public Vector2	TileSize		{ get; private set; }
	/// <summary>
	/// Member that retreive and set the origin of grid. (Left Bottom corner)
	/// </summary>
	public Vector3	WorldOrigin		{ get; private set; }
	/// <summary>
	/// Member that retreive and set the location of the center of this grid in world space.
	/// </summary>
	public Vector3	WorldCenter		{ get; private set; }

	public GridTile[][]		   Tiles		{ get { return tiles; } }
	public List<IGridEntity>   EntityList	{ get { return entityList; } }
	/// <summary>
	/// Function that gets the entity at a position on the grid.
	/// </summary>
	/// <param name="pPosition"> A position on the grid. </param>
	/// <returns> Entity at the position </returns>
	public IGridEntity GetEntityAtPosition( Point2D pPosition )
	{
		// No bounds check is done here. Callers must pass a point that satisfies IsInsideGrid, or
		// indexing throws.
		GridTile gt = tiles[pPosition.x][pPosition.y];
		return gt.EntityInstance;
	}
	/// <summary>
	/// Function that add an entity to the grid.
	/// </summary>
	/// <param name="p_entity"> Entity that would be added to grid. </param>
	/// <param name="pHasDefendArea"> is this entity has defend area? </param>
	public void AddGridEntity( IGridEntity p_entity, bool pHasDefendArea = true )
	{
		// Occupancy is written first and the entity is listed last. Adding the same entity twice
		// marks the same tiles again but lists it twice.
		AddBuilding( p_entity );
		AddBuildingNonWalkableArea( p_entity );
		if( pHasDefendArea )
		{
			AddBuildingDefendArea( p_entity );
			defendingEntities.Add( p_entity );
		}
		entityList.Add( p_entity );
	}
	/// <summary>
	/// Function that add an building area to the grid.
	/// </summary>
	/// <param name="p_entity"> Building that would be added to grid. </param>
	private void AddBuilding( IGridEntity p_entity )
	{
		Point2D placementPoint = p_entity.TopLeftCoords;

		//Validate Parameters
		int startX = Mathf.Clamp( placementPoint.x, 0, Size.x );
		// End bounds are exclusive and clamped to Size, so a footprint that hangs off the grid
		// marks only the part on the grid.
		int endX = Mathf.Clamp( placementPoint.x + p_entity.Size.x, 0, Size.x );
		int startY = Mathf.Clamp( placementPoint.y, 0, Size.y );
		int endY = Mathf.Clamp( placementPoint.y + p_entity.Size.y, 0, Size.y );

		for( int i = startX; i < endX; ++i )
		{
			for( int j = startY; j < endY; ++j )
			{
				tiles[i][j].EntityInstance = p_entity;
			}
		}
	}
	/// <summary>
	/// Function that add an building non-walkable area to the grid.
	/// <para> Entities, adding to grid, could have non-walkable area. ex. CC, Conscriptions, Gambling huts </para>
	/// </summary>
	/// <param name="p_entity"> Building that would be added to grid. </param>
	private void AddBuildingNonWalkableArea( IGridEntity p_entity )
	{
		Point2D placementPoint = p_entity.TopLeftCoords;
		// The non-walkable area is stored relative to the building's top-left tile, so it is
		// shifted into grid space here.
		placementPoint += p_entity.NonWalkableArea.TopLeft;

		int startX = Mathf.Clamp( placementPoint.x, 0, Size.x );
		int endX = Mathf.Clamp( placementPoint.x + p_entity.NonWalkableArea.Size.x, 0, Size.x );
		int startY = Mathf.Clamp( placementPoint.y, 0, Size.y );
		int endY = Mathf.Clamp( placementPoint.y + p_entity.NonWalkableArea.Size.y, 0, Size.y );

		for( int i = startX; i < endX; ++i )
		{
			for( int j = startY; j < endY; ++j )
			{
				tiles[i][j].Walkable = false;
			}
		}
	}
	/// <summary>
	/// Function that add an building defend area to the grid.
	/// </summary>
	/// <param name="p_entity"> Building that would be added to grid. </param>
	private void AddBuildingDefendArea( IGridEntity p_entity )
	{
		Point2D placementPoint = p_entity.TopLeftCoords;
		placementPoint += p_entity.NonWalkableArea.TopLeft;

		// The defend zone is the footprint grown by DefendRange on every side, then clamped to the
		// grid. With range 2, a 3x3 building at (10,10) covers x and y from 8 to 14 inclusive.
		int startX = Mathf.Clamp( p_entity.TopLeftCoords.x - p_entity.DefendRange, 0, Size.x );
		int startY = Mathf.Clamp( p_entity.TopLeftCoords.y - p_entity.DefendRange, 0, Size.y );

		int endX = Mathf.Clamp( p_entity.TopLeftCoords.x + p_entity.Size.x + p_entity.DefendRange, 0, Size.x );
		int endY = Mathf.Clamp( p_entity.TopLeftCoords.y + p_entity.Size.y + p_entity.DefendRange, 0, Size.y );

		for( int i = startX; i < endX; ++i )
		{
			for( int j = startY; j < endY; ++j )
			{
				// After clamping, i and j are already below Size, so this check only matters if
				// the tile arrays differ from Size.
				if( i < tiles.Length && j < tiles[i].Length )
				{
					tiles[i][j].IsDefendArea = true;
				}
			}
		}
	}
	/// <summary>
	/// Function that remove an building from the grid.
	/// </summary>
	/// <param name="p_entity"> Building that would be removed from grid. </param>
	/// <param name="pIsClearDefendArea"> Should the building's defend area be removed? </param>
	public void RemoveGridEntity( IGridEntity p_entity, bool pIsClearDefendArea = true )
	{
		// Cells
		int x = Mathf.Clamp( p_entity.TopLeftCoords.x, 0, Size.x );
		// Despite the names, width and height hold exclusive end coordinates, not extents.
		int width = Mathf.Clamp( p_entity.TopLeftCoords.x + p_entity.Size.x, 0, Size.x );
		int y = Mathf.Clamp( p_entity.TopLeftCoords.y, 0, Size.y );
		int height = Mathf.Clamp( p_entity.TopLeftCoords.y + p_entity.Size.y, 0, Size.y );

		for( int i = x; i < width; ++i )
		{
			for( int j = y; j < height; ++j )
			{
				tiles[i][j].EntityInstance = null;
				// The whole footprint is set walkable again, not just the non-walkable sub-area.
				tiles[i][j].Walkable = true;
			}
		}

		// Defend Area
		defendingEntities.Remove( p_entity );
		if( pIsClearDefendArea )
		{
			// Tiles in this zone are cleared, then the zones of remaining defending buildings are
			// marked again.
			int startX = Mathf.Clamp( p_entity.TopLeftCoords.x - p_entity.DefendRange, 0, Size.x );
			int startY = Mathf.Clamp( p_entity.TopLeftCoords.y - p_entity.DefendRange, 0, Size.y );

			int endX = Mathf.Clamp( p_entity.TopLeftCoords.x + p_entity.Size.x + p_entity.DefendRange, 0, Size.x );
			int endY = Mathf.Clamp( p_entity.TopLeftCoords.y + p_entity.Size.y + p_entity.DefendRange, 0, Size.y );

			for( int i = startX; i < endX; ++i )
			{
				for( int j = startY; j < endY; ++j )
				{
					if( i < tiles.Length && j < tiles[i].Length )
					{
						tiles[i][j].IsDefendArea = false;
					}
				}
			}
			foreach( IGridEntity other in defendingEntities )
			{
				AddBuildingDefendArea( other );
			}
		}
		
		// Only the first matching instance is removed from the list.
		entityList.Remove( p_entity );
	}
	/// <summary>
	/// Function that fetch whether if an entity is placeable on map.
	/// </summary>
	/// <param name="pEntity"> A building expected to be placed on grid. </param>
	/// <param name="p_NoBuildBorder"> The restricted border to build on grid. </param>
	/// <returns> If return true, the entity is able to place on grid. </returns>
	public bool CanPlaceGridEntity( IGridEntity pEntity, int p_NoBuildBorder )
	{
		//Exit if target is out of the grid and restricted border
		if( pEntity.TopLeftCoords.x < p_NoBuildBorder || pEntity.TopLeftCoords.y < p_NoBuildBorder ||
			pEntity.TopLeftCoords.x + pEntity.Size.x > Size.x - p_NoBuildBorder || 
			pEntity.TopLeftCoords.y + pEntity.Size.y > Size.y - p_NoBuildBorder )
		{
			return false;
		}

		//Check on all the nav cells
		for( int i = pEntity.TopLeftCoords.x; i < pEntity.TopLeftCoords.x + pEntity.Size.x; ++i )
		{
			// The border check above guarantees these indices are inside the grid.
			for( int j = pEntity.TopLeftCoords.y; j < pEntity.TopLeftCoords.y + pEntity.Size.y; ++j )
			{
				// Tiles already held by this same entity count as free, so an entity can be
				// re-validated at a position that overlaps its own footprint.
				if( tiles[i][j].EntityInstance != null && tiles[i][j].EntityInstance != pEntity )
				{
					return false;
				}
			}
		}

		return true;
	}
	/// <summary>
	/// Function that fetch whether if an area is placeable on grid.
	/// </summary>
	/// <param name="pTopLeftCoords"> The expected area's position. </param>
	/// <param name="pSize"> The expected area's size. </param>
	/// <param name="p_NoBuildBorder"> The restricted border to build on grid. </param>
	/// <returns> If return true, the entity is able to place on grid. </returns>
	public bool CanPlaceGridEntity( Point2D pTopLeftCoords, Point2D pSize, int p_NoBuildBorder )
	{
		//Exit if target is out of the grid and restricted border
		if( pTopLeftCoords.x < p_NoBuildBorder || pTopLeftCoords.y < p_NoBuildBorder ||
			pTopLeftCoords.x + pSize.x > Size.x - p_NoBuildBorder || 
			pTopLeftCoords.y + pSize.y > Size.y - p_NoBuildBorder )
		{
			return false;
		}

		//Check on all the nav cells
		for( int i = pTopLeftCoords.x; i < pTopLeftCoords.x + pSize.x; ++i )
		{
			for( int j = pTopLeftCoords.y; j < pTopLeftCoords.y + pSize.y; ++j )
			{
				// Unlike the entity overload, any occupant blocks placement here.
				if( tiles[i][j].EntityInstance != null )
				{
					return false;
				}
			}
		}

		return true;
	}
	
	#region Rects
	/// <summary>
	/// Function that fetch whether if an rectangle area is on the grid.
	/// </summary>
	/// <param name="p_rect"> An rectangle area expected to keep on grid. </param>
	/// <param name="p_NoBuildBorder"> The restricted border to build on grid. </param>
	/// <returns> If return true, this rectangle is completely on grid. </returns>
	public bool IsRectangleInGrid( Rectangle p_rect, int p_NoBuildBorder )
	{
		//Exit if target is out of the grid and restricted border
		if( p_rect.TopLeft.x < p_NoBuildBorder || p_rect.TopLeft.y < p_NoBuildBorder ||
			p_rect.TopLeft.x + p_rect.Size.x > Size.x - p_NoBuildBorder || 
			p_rect.TopLeft.y + p_rect.Size.y > Size.y - p_NoBuildBorder )
		{
			return false;
		}
		
		// Only bounds are checked here. Occupancy is not.
		return true;
	}
	/// <summary>
	/// Function that fetch whether if a rectangle area is placeable on grid.
	/// </summary>
	/// <param name="p_rect"> An rectangle area expected to place on grid. </param>
	/// <param name="p_NoBuildBorder"> The restricted border to build on grid. </param>
	/// <returns> If return true, this rectangle is able to place on grid. </returns>
	public bool IsAreaFree( Rectangle p_rect, int p_NoBuildBorder )
	{
		//Exit if target is out of the grid and restricted border
		if( !IsRectangleInGrid( p_rect, p_NoBuildBorder ) )
		{
			return false;
		}
		
		//Check on all the nav cells
		for( int i = p_rect.TopLeft.x; i < p_rect.TopLeft.x + p_rect.Size.x; ++i )
		{
			for( int j = p_rect.TopLeft.y; j < p_rect.TopLeft.y + p_rect.Size.y; ++j )
			{
				if( tiles[i][j].EntityInstance != null )
				{
					return false;
				}
			}
		}
		
		return true;
	}
	#endregion //Rects
	
	public bool IsInsideGrid( Point2D pTileCoord )
	{
		// Tile coordinates are valid from 0 to Size-1 on each axis.
		return ( pTileCoord.x >= 0 && pTileCoord.x < Size.x && pTileCoord.y >= 0 && pTileCoord.y < Size.y );
	}
	/// <summary>
	/// Function that fetch whether if the tile is walkable.
	/// </summary>
	/// <param name="p_TileCoord"> A position on the grid. </param>
	/// <returns> If return true, the tile is walkable. </returns>
	public bool IsTileWalkable( Point2D p_TileCoord )
	{
		// The bounds test short-circuits, so out-of-grid points return false instead of throwing.
		return IsInsideGrid( p_TileCoord ) && tiles[p_TileCoord.x][p_TileCoord.y].Walkable;
	}

	/// <summary>
	/// Function that clear all of the tiles on the grid.
	/// </summary>
	public void Clear()
	{
		foreach( GridTile[] row in tiles )
		{
			foreach( GridTile tile in row )
			{
				tile.Reset();
			}
		}
		// Resetting makes every tile walkable, empty and outside any defend zone again.
		entityList.Clear();
		defendingEntities.Clear();
	}

	/// <summary>
	/// Function that get defend area in a bool map.
	/// </summary>
	/// <returns> A Bool map of the defend area. If a tile is defendable, return true </returns>
	public bool[][] GetDefendArea()
	{
		//Creates a grid
		bool[][] toret = new bool[Size.x][];
		for( int i = 0; i < Size.x; ++i )
		{
			toret[i] = new bool[Size.y];
			for( int j = 0; j < Size.y; ++j )
			{
				// The result is a copy. Later changes to tiles are not reflected in it.
				toret[i][j] = tiles[i][j].IsDefendArea;
			}
		}
		
		return toret;
	}
	/// <summary>
	/// Get a tile is a defend area or not.
	/// </summary>
	/// <param name="pPoint"> A position of a tile. </param>
	/// <param name="pBorder"> Border to calculate tile position. </param>
	public bool IsTileDefend( Point2D pPoint, int pBorder = 0 )
	{
		// Points inside the border band, or outside the grid, report false rather than throwing.
		if( pPoint.x >= pBorder && pPoint.x < Size.x - pBorder && pPoint.y >= pBorder && pPoint.y < Size.y - pBorder )
		{
			return tiles[pPoint.x][pPoint.y].IsDefendArea;
		}
		return false;
	}

	public override string ToString()
	{
		string toret = string.Empty;

		// Each output line is one x column listed over y, so the text is the grid transposed. 0
		// means walkable and 1 means blocked.
		foreach ( GridTile[] row in Tiles )
		{
			foreach ( GridTile col in row )
			{
				if ( col.Walkable )
				{
					toret += "0";
				}
				else
				{
					toret += "1";
				}
			}

			toret += "\n";
		}

		return toret;
	}
}
