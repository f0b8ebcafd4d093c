/*
 * Places a field particle effect at the cast point and scales it to the magic radius. The
 * pre-start coroutine is held open for blockTime seconds, or for the particle system's duration
 * when blockTime is zero or negative. With no particle system it ends at once.
 */
using System.Collections;
using UnityEngine;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.Core;

namespace JALVEDOR.ZenriTia.Magic
{
	public class BattlePreStartFieldEffectItem : BaseMagicEffectItem
	{
		#region Fields
		
		[SerializeField]
		private float blockTime;

		#endregion
		
		#region Public Methods

        public override IEnumerator OnPreStartMagic(Vector3 pPosition, int pRadius, PreStartCallback pOnPreStartCompleted, Vector3 pTargetPosition)
		{
			if (particleSystem != null)
			{
				// position this instance
				transform.position = pPosition;
				
				// resize particle system based on magic radius
				ScaleStartSize(pRadius);
				particleSystem.Play();
				
				// lock ui until pre-start is complete
				if(blockTime <=0f)
				{
					// The duration is written back into the serialized field, so after the first
					// call every later call reuses that value instead of reading the duration
					// again.
					blockTime = particleSystem.duration;
				}
			    yield return new PauseForSeconds(blockTime, BattleUtils.Time);
			}
		}
		
		#endregion
	}
}
