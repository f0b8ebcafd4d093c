/*
 * Attaches a particle effect to the head of an affected mobile unit and plays it. It waits until
 * the particles have stopped, plus a short pause, and then hands itself back through the stored
 * callback.
 */
using System.Collections;
using UnityEngine;
using JALVEDOR.ZenriTia.Battle;

namespace JALVEDOR.ZenriTia.Magic
{
	public class TargetEffectItem : BaseMagicEffectItem
	{
		#region Fields
		
		private System.Action<BaseMagicEffectItem> targetsAffectCallback;
		
		#endregion
		
		#region Public Methods
		
        public override void OnTargetsAffected(IAttackableEntity pLastAffectedTarget, System.Action<BaseMagicEffectItem> pTargetsAffectCallback)
		{
			// Each call replaces the stored callback, so only the latest one is invoked when the
			// particles finish.
			targetsAffectCallback = pTargetsAffectCallback;
			
			AbstractBattleMobileUnit battleEntity = pLastAffectedTarget as AbstractBattleMobileUnit;
			if(battleEntity != null)
			{
				SubtargetLocator locator = battleEntity.SceneObject.GetComponent<SubtargetLocator>();
				// The head transform comes from the target's SubtargetLocator. The local position
				// and scale are then reset, so the effect sits exactly on the head at unit scale.
				transform.parent = locator.HeadTransform;
				
				transform.localPosition = Vector3.zero;
				transform.localScale = Vector3.one;
				
				particleSystem.Play();
				
				BattleUtils.CoroutineProcessor.StartCoroutine(DespawnEmitterWhenFinished());
			}
		}
		
		/// <summary>
		/// Polls isPlaying once per frame. The callback is reached only after the emitter stops on
		/// its own and 0.01 s of battle time has passed.
		/// </summary>
		public IEnumerator DespawnEmitterWhenFinished()
		{
			while(particleSystem.isPlaying)
			{
				yield return null;
			}
            yield return new PauseForSeconds(0.01f, BattleUtils.Time);
            if (targetsAffectCallback != null)
			{
				targetsAffectCallback(this);
			}
		}
		
		#endregion
	}
}
