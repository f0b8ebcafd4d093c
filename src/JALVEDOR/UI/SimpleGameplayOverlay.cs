/*
 * Base overlay with no visuals: the immediate methods do nothing, and the timed ones store the
 * callback and run it at the end of the frame through a coroutine.
 */
using System;
using System.Collections;

namespace JALVEDOR.UI
{
	public class SimpleGameplayOverlay : IScreenOverlay
	{
		Action callback;

		public virtual void HideOverlayImmediately()
		{
		}

		public virtual void ShowOverlayImmediately()
		{
		}

		public virtual void HideOverlay(System.Action callbackWhenDone)
		{
			callback = callbackWhenDone;
			JALVEDOR.Util.MonoBehaviourUtility.Instance.StartCoroutine(CallCalback());
		}

		public virtual void ShowOverlay(System.Action callbackWhenDone)
		{
			callback = callbackWhenDone;
			JALVEDOR.Util.MonoBehaviourUtility.Instance.StartCoroutine(CallCalback());
		}

		IEnumerator CallCalback()
		{
			yield return new UnityEngine.WaitForEndOfFrame();
			if (callback != null)
			{
				// A second call in the same frame replaces the stored callback; the first
				// coroutine runs it and the second finds null.
				Action current = callback;
				callback = null;
				current();
			}
			yield return null;
		}
	}
}
