using JALVEDOR.AI;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using System;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Magic
{
	/// <summary>
	/// Types of effect (VFX) that can be used in a battle magic.
	/// </summary>
	public enum MagicEffectType
	{
		/// <summary>
		/// PreStart matches PreStartMagic, which runs before StartMagic.
		/// </summary>
		OnField,
		OnTarget,
		Controllable,
		PreStart
	}

	/// <summary>
	/// The different effects a magic can have.
	/// </summary>
	public interface IBattleMagicGraphics : IDisposable
	{
		/// <summary>
		/// Load battle magic data and instantiate resources
		/// </summary>
		void Preload();

		/// <summary>
		/// Starts the magic with the informed parameters
		/// </summary>
		/// <param name="pPosition">The center point of the hero's magic</param>
		/// <param name="pRadius">The radius of the magic area</param>
		/// <param name="pDuration">How long the magic will stay active</param>
		void StartMagic(Vector3 pPosition, int pRadius, float pDuration);

		/// <summary>
		/// Starts the magic with a pre start effect
		/// </summary>
		/// <param name="pPosition">The center point of the hero's magic</param>
		/// <param name="pRadius">The radius of the magic area</param>
		/// <param name="pOnPreStartCompleted">The callback to be called when pre start is completed</param>
		void PreStartMagic(Vector3 pPosition, int pRadius, Action pOnPreStartCompleted, Vector3 pTargetPosition = default(Vector3));

		/// <summary>
		/// Receives the update messages from the magic
		/// </summary>
		/// <param name="pCurrentPosition">The position the magic is at for this update</param>
		void UpdateMagic(Vector3 pCurrentPosition);

		/// <summary>
		/// Gets the affected targets so that the emitters can show their effects
		/// </summary>
		/// <param name="pLastAffectedTargets">The last targets this effect has been affected</param>
		void OnTargetsAffected(AStarList<IAttackableEntity> pLastAffectedTargets);

		/// <summary>
		/// Stop's the magic and hides it
		/// </summary>
		void EndMagic();

		/// <summary>
		/// Returns the current magic position
		/// </summary>
		/// <returns>The current position</returns>
		Vector3 GetCurrentPosition();

		/// <summary>
		/// Returns the target position
		/// </summary>
		/// <returns>The target position</returns>
		Vector3 GetTargetPosition();
	}
}
