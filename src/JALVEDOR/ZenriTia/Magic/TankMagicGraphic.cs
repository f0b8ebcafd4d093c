/*
 * Battle magic graphic for the tank ability, holding the grid the tank moves on. Pre-start takes
 * the Controllable effect instance, links it back to this graphic and runs its input-driven
 * pre-start. That pre-start reports the release point, which becomes GetTargetPosition before the
 * stored completion is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Buildings;

namespace JALVEDOR.ZenriTia.Magic
{
	public class TankMagicGraphic : BattleMagicGraphic
	{
		#region Properties
		
		public Grid Grid { get; set; }
		
		public bool IsEndingMagic { get; set; }
		
		#endregion
		
		#region Fields
		
		private Vector3 targetPosition;
		
		private TankAssaultInputEffectItem tankItem;
		
		#endregion
		
		#region Constructor
		
		public TankMagicGraphic (MagicID pID, Grid pGrid) : base (pID)
		{
			Grid = pGrid;
			IsEndingMagic = false;
		}
		
		#endregion
		
		#region BattleMagicGraphic implementation
		
		public override void PreStartMagic (Vector3 pPosition, int pRadius, Action pOnPreStartCompleted, Vector3 pTargetPosition = default(Vector3))
		{
			// The base call runs without pTargetPosition, so the base uses its default value.
			base.PreStartMagic (pPosition, pRadius, pOnPreStartCompleted);
			
			if(effectInstances != null &&
			   effectInstances.ContainsKey(MagicEffectType.Controllable))
			{
				preStartCallback = pOnPreStartCompleted;
				
				// Peek takes the instance without removing it from effectInstances; it is
				// activated here before its pre-start coroutine starts.
				BaseMagicEffectItem controllableItem = effectInstances[MagicEffectType.Controllable].Peek();
				controllableItem.gameObject.SetActive(true);
				
				tankItem = controllableItem as TankAssaultInputEffectItem;
				tankItem.SetGraphic(this);
				
				JALVEDOR.ZenriTia.Battle.BattleUtils.CoroutineProcessor.StartCoroutine(controllableItem.OnPreStartMagic(pPosition, pRadius, OnPreStartCallback, pTargetPosition));
			}
		}
		
		/// <summary>
		/// Receives the release point as the first parameter and stores it before completing, so
		/// the target is in place before the caller resumes.
		/// </summary>
		private void OnPreStartCallback (params object[] parameters)
		{
			if(parameters != null &&
			   parameters.Length > 0)
			{
				targetPosition = (Vector3) parameters[0];
			}
			if(preStartCallback != null)
			{
				preStartCallback();
			}
		}
		
		/// <summary>
		/// Returns Vector3.zero until the pre-start callback has supplied the release point.
		/// </summary>
		public override Vector3 GetTargetPosition ()
		{
			return targetPosition;
		}
		
		/// <summary>
		/// Returns null before pre-start has linked a tank item; otherwise it returns that item's
		/// per-step building set.
		/// </summary>
		public HashSet<BattleBuildingEntity> GetAffectedBuildingCollection()
		{
			if(tankItem != null)
			{
				return tankItem.GetAffectedBuildingCollection();
			}
			return null;
		}
		
		#endregion
	}
}
