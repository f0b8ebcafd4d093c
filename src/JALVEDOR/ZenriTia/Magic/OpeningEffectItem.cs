/*
 * Plays a radius-scaled particle effect in both the pre-start and start phases. Each phase
 * schedules a timed despawn. A counter makes only the most recently scheduled despawn stop the
 * emitter and deactivate the object, so a pre-start despawn cannot cut short the start effect that
 * follows it.
 */
using System.Collections;
using UnityEngine;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.Core;

namespace JALVEDOR.ZenriTia.Magic
{
	public class OpeningEffectItem : BaseMagicEffectItem
	{
		#region Fields
		
		[SerializeField]
		private bool IsUseTargetPosition;
		
		/// <summary>
		/// Incremented by every despawn request; a waiting despawn acts only if it still holds the
		/// latest value.
		/// </summary>
		private int mDespawnId;
		
		#endregion
		
		#region Public Methods

        /// <summary>
        /// Does not wait on the effect: it yields break right away, so the caller's pre-start
        /// continues while the particles play for their own duration.
        /// </summary>
        public override IEnumerator OnPreStartMagic(Vector3 pPosition, int pRadius, PreStartCallback pOnPreStartCompleted, Vector3 pTargetPosition)
		{
			if (particleSystem != null)
			{
				if(IsUseTargetPosition)
				{
					transform.position = pTargetPosition;
				}
				else
				{
					transform.position = pPosition;
				}

				// resize particle system based on magic radius
				ScaleStartSize(pRadius);
				
				particleSystem.Play();
				
				// performance optimization - Stop emitters after duration has passed
				BattleUtils.CoroutineProcessor.StartCoroutine(DespawnEmitterWhenTimePass(particleSystem.duration));
			}
            yield break;

		}
		
        public override void OnStartMagic(Vector3 pPosition, int pRadius, float pDuration)
		{
			if (particleSystem != null)
			{	
                // position this instance
                transform.position = pPosition;
				
				// resize particle system based on magic radius
				ScaleStartSize(pRadius);
				
				particleSystem.Play();
				
				// performance optimization - Stop emitters after duration has passed
				BattleUtils.CoroutineProcessor.StartCoroutine(DespawnEmitterWhenTimePass(pDuration));
			}
		}

        /// <summary>
        /// Example: pre-start schedules despawn 1 for 3 s, then OnStartMagic at 1 s schedules
        /// despawn 2 for 5 s. At 3 s the first sees mDespawnId 2, not 1, and exits. At 6 s the
        /// second stops the emitter and deactivates the object.
        /// </summary>
        public IEnumerator DespawnEmitterWhenTimePass(float pDuration)
        {
            int despawnId = ++mDespawnId;
            yield return new PauseForSeconds(pDuration, BattleUtils.Time);
            if (despawnId != mDespawnId)
            {
                yield break;
            }
            particleSystem.Stop();
            gameObject.SetActive(false);
        }
		#endregion
	}
}
