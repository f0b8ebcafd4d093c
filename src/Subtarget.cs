/// <summary>
/// Anchor points of an entity that effects can be attached to.
/// </summary>
public enum Subtarget
{
	/// <summary>
	/// The numeric values are explicit, so code that stores them as integers keeps working if
	/// members are reordered.
	/// </summary>
	CommonEffectsAnchor = 0,
	GroundEffectsAnchor = 1,
	Body = 2,
	Head = 3
}
