using UnityEngine;

/// <summary>
/// Gives the direction to aim along from pFrom (a joint or launch point) to hit pTo; turret
/// rotators aim along it and projectile flyers supply the one their flight needs.
/// </summary>
public delegate Vector3 AimingAlgorithm(Vector3 pFrom, Vector3 pTo);
