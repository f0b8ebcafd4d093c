using UnityEngine;

/// <summary>
/// One gun of a turreted aimer: whether it is aimed and where its projectiles leave.
/// </summary>
public interface IGunTip
{
	bool IsAimed { get; }

	Transform ProjectileLaunchTransform { get; }
}
