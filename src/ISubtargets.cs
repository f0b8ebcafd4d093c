using System;
using UnityEngine;

/// <summary>
/// The anchor points of a unit that effects and projectiles aim at.
/// </summary>
public interface ISubtargets
{
	/// <summary>
	/// The anchor's transform; only valid once the anchors are loaded.
	/// </summary>
	Transform GetTransform(Subtarget pLocation);

	/// <summary>
	/// Calls back with the anchor's transform now, or when the anchors are loaded.
	/// </summary>
	void GetTransformAsync(Subtarget pLocation, Action<Transform> pCallbackWithResult);
}
