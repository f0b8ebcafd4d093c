using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.ZenriTia.Buildings.Wall;
using JALVEDOR.AI;
using JALVEDOR.ZenriTia.Configurations;
using JALVEDOR.ZenriTia.Graphics;
using JALVEDOR.Graphics;
using JALVEDOR.ZenriTia.Service.CloudServices;
using JALVEDOR.ZenriTia.Service.NetworkSystem;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.Util;

namespace JALVEDOR.ZenriTia.Buildings
{
	/// <summary>
	/// All is 0xFF rather than ~0, so it covers only the lower eight bits.
	/// </summary>
	[Flags]
	public enum BattleBuildingParticleFXMask
	{
		None        = 0,
		OnHit       = 1 << 0,
		OnDestroy   = 1 << 1,
		OnResourceCollection = 1 << 2,
		/// <summary>
		/// Each of the three effects has its own bit, so they can be switched on one at a time.
		/// </summary>
		All = 0xFF
	}

	public enum BunkerFXPerimeterShape
	{
		Circle,
		Square
	}

	public interface ISelectableBuildingEntity
	{
		void BuildingSelected(BuildingManager pManager, bool pSelected);

		/// <summary>
		/// This is read alongside BuildingSelected to know whether the building is currently
		/// picked.
		/// </summary>
		bool IsPicked { get; }
	}

	/// <summary>
	/// Specifies the invalid firing angle. A firing angle is printed directly to the top of the defense building and specifies by how much it cannot rotate to
	/// </summary>
	[Serializable]
	public struct InvalidFiringAngle
	{
		/// <summary>
		/// Last Yaw (angle in degrees) defined by the last rotation vector set.
		/// </summary>
		public float Yaw;

		/// <summary>
		/// Rotation step (in degrees), informed when designer is editing prefabs.
		/// </summary>
		public float WedgeSize;
	}

	/// <summary>
	/// Specifies a contract for those who want to update their battle buildings states
	/// </summary>
	public interface IUpdatableBattleBuilding
	{
		/// <summary>
		/// Gets called from BuildingManager which is responsible to keep the update calls
		/// </summary>
		void Update();
	}
}
