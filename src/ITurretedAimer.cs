using JALVEDOR;
using UnityEngine;

/// <summary>
/// Aims a tower's turrets at its target and idles them when there is none.
/// </summary>
public interface ITurretedAimer
{
	/// <summary>
	/// Gives the random source for idle movement; call before the first UpdateTurret.
	/// </summary>
	void Init(JalvedorRandom pRandom);

	/// <summary>
	/// Turns the turrets one frame towards pTarget; a null algorithm aims straight at it.
	/// </summary>
	void UpdateAim(Vector3 pTarget, AimingAlgorithm pAimAlgorithm, ITime pTime);

	/// <summary>
	/// Call every frame; turrets not aimed since the last call move idly.
	/// </summary>
	void UpdateTurret(ITime pTime);

	/// <summary>
	/// True when at least one gun is aimed.
	/// </summary>
	bool CanFire();

	IGunTip[] GetTurrets();
}
