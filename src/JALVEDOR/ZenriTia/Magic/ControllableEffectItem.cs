/*
 * Plays a particle effect at the cast point when the magic starts. A coroutine on the shared
 * battle coroutine processor then stops the emitter and deactivates the object once pDuration
 * seconds of battle time have passed.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.Battle;
using System.Collections;
using JALVEDOR.Core;

namespace JALVEDOR.ZenriTia.Magic
{
	public class ControllableEffectItem : BaseMagicEffectItem
	{
		#region Public Methods

        public override void OnStartMagic(Vector3 pPosition, int pRadius, float pDuration)
		{
			if (particleSystem != null)
			{
				CachedTransform.position = pPosition;
				
				particleSystem.Play();
				
				// performance optimization - Stop emitters after duration has passed
				BattleUtils.CoroutineProcessor.StartCoroutine(DespawnEmitterWhenTimePass(pDuration));
			}
		}
		
		/// <summary>
		/// Runs on BattleUtils.CoroutineProcessor rather than on this object. Deactivating the
		/// object at the end therefore does not cut the wait short.
		/// </summary>
		public IEnumerator DespawnEmitterWhenTimePass(float pDuration)
		{
            yield return new PauseForSeconds(pDuration, BattleUtils.Time);

			particleSystem.Stop();
			gameObject.SetActive(false);
		}
		
		#endregion
	}
}
