/*
 * Shows stolen resources as particles above the building. The first theft spawns one effect
 * instance from BattlePool, raises it ResourceStolenEffectYDisplacement above the building and
 * activates it. Each theft after that emits a burst sized by DetermineEmissionCount into the same
 * instance, capped so that live particles stay within MaxParticleCount.
 */
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
    [System.Serializable]
	public class ResourceBuildingEffectsPlayer : BuildingEffectsPlayer
	{
		[SerializeField]
		protected ParticleSystem ResourceStolenEffect;
        [SerializeField] protected int MaxParticleCount = 15;
        [SerializeField] protected float ResourceStolenEffectYDisplacement = 2.0f;
        protected GameObject ResourceStolenEffectInstance;
        protected ParticleSystem stolenEffect;
        [SerializeField] protected int MinEmissionsPerResourceHit = 2;
        [SerializeField] protected int MaxEmissionsPerResourceHit = 3;
        [SerializeField] protected int MinStolenToConsider = 1;
        [SerializeField] protected int MaxStolenToConsider = 100;

        /// <summary>
        /// Maps an amount to an emission count by interpolating between the minimum and maximum
        /// emissions, with Mathf.Lerp clamping the fraction to 0..1. With the defaults, 0 stolen
        /// gives 0. 50 stolen gives (50-1)/100 = 0.49, which lerps to 2.49 and rounds to 2. 60
        /// stolen gives 0.59, which lerps to 2.59 and rounds to 3.
        /// </summary>
        protected int DetermineEmissionCount(int pAmountStolen, int pMaxStealable)
        {
            if (pAmountStolen < MinStolenToConsider)
            {
                return 0;
            }
            float percentage = (float)(pAmountStolen - MinStolenToConsider) / (float)MaxStolenToConsider;
            int result = Mathf.RoundToInt(Mathf.Lerp(MinEmissionsPerResourceHit, MaxEmissionsPerResourceHit, percentage));
            return result;
        }

        public void OnResourceStolen(int pAmountStolen, int pMaxStealable)
		{
            if(ResourceStolenEffectInstance == null)
            {
                ResourceStolenEffectInstance = JALVEDOR.ZenriTia.Battle.BattlePool.Instance.Spawn(this.ResourceStolenEffect.gameObject);
                Vector3 newEffectPosition = new Vector3(transform.position.x, transform.position.y + ResourceStolenEffectYDisplacement, this.CachedTransform.position.z);
                ResourceStolenEffectInstance.transform.position = newEffectPosition;

                ResourceStolenEffectInstance.SetActive(true);
                stolenEffect = ResourceStolenEffectInstance.particleSystem;
            }

            if (ResourceStolenEffectInstance.particleSystem.particleCount < MaxParticleCount)
            {
                int emissionToAdd = DetermineEmissionCount(pAmountStolen, pMaxStealable);
                // Trims the burst to the remaining room: with 14 particles alive and 3 requested,
                // only 1 is emitted.
                if (stolenEffect.particleCount + emissionToAdd > MaxParticleCount)
                {
                    emissionToAdd = MaxParticleCount - stolenEffect.particleCount;
                }
                stolenEffect.Emit(emissionToAdd);
            }
		}

		protected override void OnStart()
		{
			base.OnStart();
		}
	}	
}
