/// <summary>
/// A timed modifier applied to a unit.
/// </summary>
public struct UnitModifier
{
	/// <summary>
	/// The entry is active while the current time is below StartTime plus Duration.
	/// </summary>
	public UnitModifierType ModifierType;
	public float Duration;
	public float StartTime;
	public object Data;
}

/// <summary>
/// Kinds of unit modifiers.
/// </summary>
public enum UnitModifierType
{
	/// <summary>
	/// This is the only kind, so every modifier currently disables its unit.
	/// </summary>
	Disabled = 0
}
