/*
 * Plays a radius-scaled pre-start effect at the cast point and slides two child effects to the
 * target point. startEffectItem moves immediately, and delayEffectItem moves after delayTime. The
 * pre-start coroutine lasts blockTime in total, falling back to the particle duration when
 * blockTime is zero or negative.
 */
using System.Collections;
using UnityEngine;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.Core;

namespace JALVEDOR.ZenriTia.Magic
{
	public class TargetingPreStartEffectItem : BaseMagicEffectItem
	{
		#region Fields
		
		[SerializeField]
		private float blockTime;
		
		#endregion
		
		#region Public Methods
		
		/// <summary>
		/// Both objects are moved by TweenTargetPosition toward pTargetPosition, each over 0.5 s.
		/// </summary>
		public GameObject startEffectItem;
		public GameObject delayEffectItem;
		public float delayTime;
		
        public override IEnumerator OnPreStartMagic(Vector3 pPosition, int pRadius, PreStartCallback pOnPreStartCompleted, Vector3 pTargetPosition)
		{
			// position this instance
			transform.position = pPosition;
			
			// resize particle system based on magic radius
			if (particleSystem != null)
			{
				ScaleStartSize(pRadius);
				// lock ui until pre-start is complete
				particleSystem.Play();
				
				if(blockTime <=0f)
				{
					// Written back to the serialized field, so later calls reuse the first
					// duration read.
					blockTime = particleSystem.duration;
				}
			}
			
			BattleUtils.CoroutineProcessor.StartCoroutine(TweenTargetPosition(startEffectItem.transform, pTargetPosition, 0.5f));
			
            yield return new PauseForSeconds(delayTime, BattleUtils.Time);
			
			BattleUtils.CoroutineProcessor.StartCoroutine(TweenTargetPosition(delayEffectItem.transform, pTargetPosition, 0.5f));
			
            // The two pauses add up to blockTime. For example, blockTime 2 and delayTime 0.5 give
            // pauses of 0.5 and 1.5 seconds.
            yield return new PauseForSeconds(blockTime - delayTime, BattleUtils.Time);

		}
		
        /// <summary>
        /// Eases from the start position to the target with SmoothStep. The first move happens a
        /// frame after the call. Example: at 0.25 s into a 0.5 s tween, fraction is 0.5 and the
        /// object sits at the midpoint. The loop ends on the frame where fraction reaches 1,
        /// leaving the object exactly on the target.
        /// </summary>
        private IEnumerator TweenTargetPosition(Transform pObj, Vector3 pTargetPos, float pDuration)
        {
			Vector3 from = pObj.transform.position;
			Vector3 to = pTargetPos;
			
			float startTime = BattleUtils.Time.Time;

			float fraction = 0f;
			while (fraction < 1f)
			{
				yield return null;
				
				fraction = Mathf.Clamp01((BattleUtils.Time.Time - startTime) / pDuration);
				pObj.position = Vector3.Lerp(from, to, Mathf.SmoothStep(0f, 1f, fraction));
			}
        }

		#endregion
	}
}
