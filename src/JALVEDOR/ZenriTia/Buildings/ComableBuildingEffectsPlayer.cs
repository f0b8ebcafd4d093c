/*
 * Adds a coma effect that BuildingEffectPool despawns after the coma's duration, and registers its
 * prefab alongside the base effects.
 */
using JALVEDOR.ZenriTia.Battle;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
	public class ComableBuildingEffectsPlayer : BuildingEffectsPlayer
	{
		[SerializeField]
		protected ParticleSystem ComaEffect;

		public void OnBuildingReceivedComa(float pDuration)
		{
			// A duration of zero or less waits for the effect to stop instead.
			BuildingEffectPool.Instance.SpawnAndPlayEmitter(this.ComaEffect, this.CachedTransform.position, pDuration);
		}

		protected override void OnStart()
		{
			base.OnStart();
			if(this.ComaEffect != null)
			{
				BuildingEffectPool.Instance.RegisterPrefab(this.ComaEffect.gameObject, 1);
			}
		}
	}
}
