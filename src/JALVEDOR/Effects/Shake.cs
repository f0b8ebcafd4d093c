/*
 * Maps shake triggers to shake actions: Awake creates a ShakeTriggerListener with ShakeTriggered
 * as its callback, and OnDestroy disposes it. When the callback receives a trigger, every
 * configured ShakeEffect with that trigger hands its target and AbstractShake to the shared
 * ShakeTargetHandler.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.Effects
{
	public abstract class AbstractShake : MonoBehaviour
	{
		public abstract void Shake(GameObject pGameObject);
	}


	public class ShakeManager : MonoBehaviour
	{
		private ShakeTriggerListener shakeListener;

		[SerializeField]
		private List<ShakeEffect> shakeEffects = new List<ShakeEffect>(1);

		private ShakeTargetHandler shakeHandler = new ShakeTargetHandler();


		public void Awake()
		{
			this.shakeListener = new ShakeTriggerListener(this.ShakeTriggered);
		}

		private void ShakeTriggered(ShakeTrigger pTrigger)
		{
			var shakes = this.shakeEffects;

			for(int i = 0; i < shakes.Count; i++)
			{
				// There is no break, so all matching entries fire, and duplicate entries shake
				// more than once.
				if(shakes[i].trigger == pTrigger)
				{
					this.shakeHandler.Shake(shakes[i].target, shakes[i].shake);
				}
			}
		}

		private void OnDestroy()
		{
			this.shakeListener.Dispose();
		}

		[System.Serializable]
		public class ShakeEffect
		{
			public ShakeTrigger trigger;
			public AbstractShake shake;
			public ShakeTarget target;
		}
	}
}
