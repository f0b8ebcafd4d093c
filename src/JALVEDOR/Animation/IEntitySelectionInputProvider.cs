using System;

namespace JALVEDOR.Animation
{
	/// <summary>
	/// Provides input events for selecting entities.
	/// </summary>
	public interface IEntitySelectionInputProvider
	{
		/// <summary>
		/// Event when an entity is selected
		/// </summary>
		event Action<Point2D> OnEntitySelected;
	}
}
