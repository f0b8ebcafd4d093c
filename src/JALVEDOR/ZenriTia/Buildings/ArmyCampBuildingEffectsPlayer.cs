/*
 * Adds soldier-training effects to a building: a one-shot ready effect spawned from
 * BuildingEffectPool at a new soldier's position, and a persistent training effect played and
 * stopped in place on its own ParticleSystem.
 */
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
	public class ArmyCampBuildingEffectsPlayer : BuildingEffectsPlayer
	{
		[SerializeField]
		protected ParticleSystem ReadyEffectOnSoldier;

		[SerializeField]
		protected ParticleSystem SoldierTrainingPersistentEffect;

		public void OnSoldierCreated(Vector3 pSoldierPosition)
		{
			if(this.ReadyEffectOnSoldier != null)
			{
				BuildingEffectPool.Instance.SpawnAndPlayEmitter(this.ReadyEffectOnSoldier, pSoldierPosition);
			}
		}

		public void OnBeginSoldierConstruction()
		{
			// The isPlaying check keeps repeated begin calls from restarting the effect; passing
			// true includes child systems.
			if(this.SoldierTrainingPersistentEffect != null && !this.SoldierTrainingPersistentEffect.isPlaying)
			{
				this.SoldierTrainingPersistentEffect.Play(true);
			}
		}

		public void OnEndSoldierConstruction()
		{
			if(this.SoldierTrainingPersistentEffect != null)
			{
				this.SoldierTrainingPersistentEffect.Stop(true);
			}
		}
	}
}
