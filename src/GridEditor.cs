using UnityEngine;

/// <summary>
/// This runs in the editor so the grid and rects can be drawn while editing.
/// </summary>
[ExecuteInEditMode]
public class GridEditor : MonoBehaviour
{
	/// <summary>
	/// Data.
	/// </summary>
	public GridDefinition	gridData;
	/// <summary>
	/// Rectangles which defines how the grid navigation is 
	/// </summary>
	public Rect[]			rects;

	/// <summary>
	/// Whether to show the grid.
	/// </summary>
	public bool				showGrid	= true;
	/// <summary>
	/// The size and tile size match the grid built by GridDefinition, so gizmo positions line up
	/// with the saved data.
	/// </summary>
	public Grid				groundGrid	= new Grid( new Point2D( 84,84 ), new Vector2( 0.5f, 0.5f ), Vector3.zero );	///< The grid instance

	public void OnRenderObject()
	{
		if( showGrid && groundGrid != null )
		{
			// Debug.DrawLine output shows only in the Scene view or with gizmos enabled.
			GridUtil.DrawDebugGrid( transform.position, groundGrid.Size.x, groundGrid.Size.y, groundGrid.TileSize.x, groundGrid.TileSize.y, Color.red );
		}
	}

	/// <summary>
	/// Draw rects as cubes on the grid.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		foreach( Rect r in rects )
		{
			// The same inclusive end-index reading of width and height is used as in
			// GridDefinition, so the drawn cubes match the walkable tiles.
			for( int i = (int)r.x; i <= (int)r.width; ++i )
			{
				for( int j = (int)r.y; j <= (int)r.height; ++j )
				{
					Point2D tile = new Point2D( i,j );
					Vector3 pos = GridUtil.TileCoordToWorldPoint( tile, groundGrid, false, Vector3.zero  );
					// The cube is flattened to zero height and sized to one 0.5 tile.
					Gizmos.DrawCube( pos, new Vector3( 0.5f, 0f, 0.5f ) );
				}
			}
		}
	}

	/// <summary>
	/// Save rects to grid data, and serialize grid data.
	/// </summary>
	public void SaveData()
	{
		gridData.SaveData( rects );
	}
}
