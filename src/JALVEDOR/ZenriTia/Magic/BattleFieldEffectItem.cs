/*
 * Places a field magic effect with a particle system, scales it to the radius and plays it. It
 * hides itself after the given duration, or after the system's own duration when the given one is
 * zero or less.
 */
using JALVEDOR.ZenriTia.Battle;
using System.Collections;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Magic
{
	public class BattleFieldEffectItem : BaseMagicEffectItem
	{
		public override void OnStartMagic(Vector3 pPosition, int pRadius, float pDuration)
		{
			if (particleSystem != null)
			{
				transform.position = pPosition;
				ScaleStartSize(pRadius);
				particleSystem.Play();
				BattleUtils.CoroutineProcessor.StartCoroutine(DespawnEmitterWhenTimePass(pDuration <= 0 ? particleSystem.duration : pDuration));
			}
		}

		public IEnumerator DespawnEmitterWhenTimePass(float pDuration)
		{
			// The wait uses battle time from BattleUtils.Time, not real time.
			yield return new PauseForSeconds(pDuration, BattleUtils.Time);
			particleSystem.Stop();
			gameObject.SetActive(false);
		}
	}
}
