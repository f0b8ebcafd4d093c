/// <summary>
/// Distinguishes aiming at a single target from aiming at an area.
/// </summary>
public enum TargetingType
{
	OnTarget = 1,
	OnArea = 2
}
