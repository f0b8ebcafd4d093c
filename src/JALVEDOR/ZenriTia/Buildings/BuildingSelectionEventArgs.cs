using System;
using UnityEngine;
using JALVEDOR.ZenriTia.Buildings;
using System.Linq.Expressions;
using JALVEDOR.Singularity.DataStructures;
using JALVEDOR.UnityEvents;
namespace JALVEDOR.ZenriTia.Buildings
{
	/// <summary>
	/// Arguments for building selection events, such as 'BuildingSelected'.
	/// </summary>
	public class BuildingSelectionEventArgs : EventArgs
	{
		/// <summary>
		/// Internal, so only this assembly creates these arguments.
		/// </summary>
		internal BuildingSelectionEventArgs(ISelectableBuildingEntity bEntity)
		{
			Entity = bEntity;
		}
		// The entity that was selected.
		public ISelectableBuildingEntity Entity
		{
			get;
			private set;
		}
	}
}
