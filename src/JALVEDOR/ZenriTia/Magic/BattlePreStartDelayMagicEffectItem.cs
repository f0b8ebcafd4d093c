/*
 * Moves this effect to either the target point or the cast point, depending on
 * IsUseTargetPosition. It then waits StartDelay seconds on BattleUtils.Time before invoking the
 * pre-start callback, which is skipped when it is null.
 */
using System.Collections;
using UnityEngine;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.Core;

namespace JALVEDOR.ZenriTia.Magic
{
	public class BattlePreStartDelayMagicEffectItem : BaseMagicEffectItem
	{
		#region Fields
		
		[SerializeField]
		private float StartDelay;
		[SerializeField]
		private bool IsUseTargetPosition;
		
		#endregion
		
		#region Public Methods

        public override IEnumerator OnPreStartMagic(Vector3 pPosition, int pRadius, PreStartCallback pOnPreStartCallback, Vector3 pTargetPosition)
		{
			if(IsUseTargetPosition)
			{
				transform.position = pTargetPosition;
			}
			else
			{
				transform.position = pPosition;
			}

            // The callback fires only after this pause, so the caller's pre-start phase lasts
            // StartDelay seconds.
            yield return new PauseForSeconds(StartDelay, BattleUtils.Time);
            if (null != pOnPreStartCallback) {
                pOnPreStartCallback();
            }
		}
		
		#endregion
	}
}
