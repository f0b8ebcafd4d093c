/*
 * Puts its GameObject into the shake registry for the chosen target on Awake and removes it again
 * on destroy.
 */
using UnityEngine;

namespace JALVEDOR.Effects
{
	public class ShakeTargetRegisterer : MonoBehaviour
	{
		[SerializeField]
		private ShakeTarget respondToShakesForTarget;
		private void Awake()
		{
			ShakeTargetHandler.Register(gameObject, respondToShakesForTarget);
		}

		private void OnDestroy()
		{
			ShakeTargetHandler.Unregister(gameObject, respondToShakesForTarget);
		}
	}
}
