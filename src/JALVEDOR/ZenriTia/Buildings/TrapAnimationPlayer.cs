/*
 * Extends the building animation player with a looping reload animation, named in the inspector,
 * for a used trap, plus a trap damage delay that can be set between 0 and 2 seconds.
 */
using JALVEDOR.Animation;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
    public class TrapAnimationPlayer : BuildingAnimationPlayer
    {
        [SerializeField]
        protected string NeedsReloadAnimationName;

		[Range(0.0f, 2.0f)]
		public float TrapDamageDelaySec = 0.6f;

		public void PlayUsedTrapAnimationState()
        {
			// Used state = reload
			PlayAnimation(new AnimationPlaybackInfo()
				{
					AnimationName = NeedsReloadAnimationName,
					Looping = true,
				}
			);
        }
    }
}
