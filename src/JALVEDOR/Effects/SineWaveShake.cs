/*
 * Moves a GameObject's local position back and forth along a configured vector on a sine curve for
 * a set time. It can also vibrate the device once at the start.
 */
using System;
using System.Collections;
using UnityEngine;

namespace JALVEDOR.Effects
{
	public class SineWaveShake : AbstractShake
	{
		[SerializeField]
		private Vector3 magnitude;
		[SerializeField]
		private int shakes;
		[SerializeField]
		private float durationInSeconds;
		[SerializeField]
		private bool isDeviceVibrating;

		public override void Shake(GameObject pGameObject)
		{
			StartCoroutine(ShakeOverTime(pGameObject));
			if (isDeviceVibrating)
			{
				Handheld.Vibrate();
			}
		}

		/// <summary>
		/// Each frame adds only the change in the sine value and keeps a sum of those changes, then
		/// subtracts the sum at the end, so other movement of the object during the shake is kept.
		/// </summary>
		private IEnumerator ShakeOverTime(GameObject pGameObject)
		{
			Transform targetTransform = pGameObject.transform;

			// Uses wall-clock time, so the shake's length does not depend on Unity's time scale.
			DateTime startingTime = DateTime.Now;
			// shakes counts half-waves: 4 shakes over 2 seconds gives 4 / 2 / 2 = 1 wave per
			// second, which is two full waves with four peaks.
			float sineWavesPerSecond = shakes / durationInSeconds / 2;
			Vector3 deltaPositionSum = Vector3.zero;
			float t = 0;

			float secondsSinceStart = 0;
			while (secondsSinceStart < durationInSeconds)
			{
				DateTime currentTime = DateTime.Now;

				secondsSinceStart = (float)(currentTime - startingTime).TotalSeconds;
				float periodsSinceStart = secondsSinceStart * sineWavesPerSecond;
				float oldT = t;
				t = (float)Math.Sin(periodsSinceStart * 2 * Math.PI);
				float deltaT = t - oldT;
				Vector3 deltaPosition = magnitude * deltaT;
				deltaPositionSum += deltaPosition;
				// If the object was destroyed, the coroutine stops without restoring anything.
				if (targetTransform == null)
				{
					yield break;
				}
				targetTransform.localPosition += deltaPosition;

				yield return new WaitForEndOfFrame();
			}
			if (targetTransform == null)
			{
				yield break;
			}
			// restore normal position
			targetTransform.localPosition -= deltaPositionSum;
		}
	}
}
