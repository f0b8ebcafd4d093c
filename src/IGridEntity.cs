/// <summary>
/// Anything that occupies tiles of a Grid (buildings, wall rows, editor test entities).
/// </summary>
public interface IGridEntity
{
	/// <summary>
	/// Number of tiles the entity covers on x and y.
	/// </summary>
	Point2D Size { get; }

	/// <summary>
	/// Tile of the entity's top left corner on the grid.
	/// </summary>
	Point2D TopLeftCoords { get; }

	/// <summary>
	/// The blocked part of the entity, relative to TopLeftCoords.
	/// </summary>
	Rectangle NonWalkableArea { get; }

	/// <summary>
	/// Tiles around the entity that count as its defend area.
	/// </summary>
	int DefendRange { get; }
}
